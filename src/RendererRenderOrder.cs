/*
 * Empty component that can only be added to a GameObject that has a Renderer.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class RendererRenderOrder : MonoBehaviour {
}
