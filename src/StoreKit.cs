/*
 * Cloud service authorization states, and capabilities with the values 0, 1 and 256 rather than a
 * run of consecutive numbers.
 */
using UnityEngine;

public enum SK_CloudServiceAuthorizationStatus {NotDetermine, Denied, Restricted, Authorized}
public enum SK_CloudServiceCapability {None = 0, MusicCatalogPlayback = 1, AddToCloudMusicLibrary = 256}
