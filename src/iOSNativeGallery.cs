/*
 * Enums for interface idiom, swipe direction and gallery image format.
 * ISN_InterfaceIdiom.Undefined is -1, outside the range that starts at 0.
 */
using UnityEngine;

public enum ISN_InterfaceIdiom {Phone, Pad, Undefined = -1}
public enum ISN_SwipeDirection {Up, Down, Left, Right}
public enum IOSGalleryLoadImageFormat {PNG, JPEG}
