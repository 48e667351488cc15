/*
 * Asset of shader and timing settings: three shaders and an animation curve, hologram colours with
 * a time and a min-max range, a shorter all-car hologram variant, and animation timing with a
 * start scale.
 */
using UnityEngine;

public class SCRSkinnerSettings : ScriptableObject
{
	// Shader
	[Header("Shader")]
	public Shader normalShader;
	public Shader golographicShader;
	public Shader gameShader;
	public AnimationCurve animBehaviour;

	// Hologram settings
	[Header("Hologram")]
	public Color hologramColor = Color.white;
	public Color colorShadow = Color.black;
	public float time = 4f;
	/// <summary>
	/// minFernel and maxFernel bound one range, 0.3 to 0.8 by default, while the all-car pair
	/// defaults to 0.2 to 0.3.
	/// </summary>
	public float minFernel = 0.3f;
	public float maxFernel = 0.8f;

	// All car Hologram
	[Header("All Car Hologram")]
	public float timeAll = 2f;
	public float minFernelAll = 0.2f;
	public float maxFernelAll = 0.3f;

	// Animation settings
	[Header("Animation Settings")]
	public float timeToNormal = 0.3f;
	public float settingDelay = 0.1f;
	public float startScale = 1.2f;


}
