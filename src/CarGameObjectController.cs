/*
 * Drives the rim color, rim power and USE_AIM keyword of the renderer's shared material from the
 * serialized fields every frame, in the editor as well as in play mode. Start records the
 * material's original values, and OnDisable and OnDestroy write them back during play, so changes
 * made while playing do not stay in the material asset.
 */
using UnityEngine;
using VolumetricLines.Utils;

[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class CarGameObjectController : MonoBehaviour
{
	public const string RIMPOWER = "_RimPower";
	public const string RIMCOLOR = "_RimColor";
	public const string USEAIM = "USE_AIM";
	MeshRenderer meshRender;

	[SerializeField]
	Color color;

	[SerializeField]
	float rimPower;

	[SerializeField]
	bool useAim;



	bool changeColor = false;
	bool changeRimPower = false;
	bool changeUseAim = false;

	Color beginColor;
	float beginRimPower;
	bool beginUseAim;

	void Start ()
	{
		meshRender = GetComponent<MeshRenderer> ();
		beginColor = meshRender.sharedMaterial.GetColor (RIMCOLOR);
		beginRimPower = meshRender.sharedMaterial.GetFloat (RIMPOWER);
		beginUseAim = meshRender.sharedMaterial.IsKeywordEnabled (USEAIM);
	}

	/// <summary>
	/// Writes every frame, not only when a value changed, so Inspector edits apply at once; because
	/// the material is shared, every renderer using it changes too.
	/// </summary>
	void Update ()
	{
		if (UseAim) {
			meshRender.sharedMaterial.EnableKeyword (USEAIM);
		} else {
			meshRender.sharedMaterial.DisableKeyword (USEAIM);
		}

		meshRender.sharedMaterial.SetColor (RIMCOLOR, RimColor);
		meshRender.sharedMaterial.SetFloat (RIMPOWER, RimPower);
	}

	void OnDestroy ()
	{
		// In edit mode the values are left in place, so changes made there persist on the
		// material.
		if (!Application.isPlaying)
			return;

		if (beginUseAim) {
			meshRender.sharedMaterial.EnableKeyword (USEAIM);
		} else {
			meshRender.sharedMaterial.DisableKeyword (USEAIM);
		}

		meshRender.sharedMaterial.SetColor (RIMCOLOR, beginColor);
		meshRender.sharedMaterial.SetFloat (RIMPOWER, beginRimPower);
	}

	void OnDisable ()
	{
		// Same restore as OnDestroy, so disabling returns the material to its recorded state even
		// while the object lives on.
		if (!Application.isPlaying)
			return;

		if (beginUseAim) {
			meshRender.sharedMaterial.EnableKeyword (USEAIM);
		} else {
			meshRender.sharedMaterial.DisableKeyword (USEAIM);
		}

		meshRender.sharedMaterial.SetColor (RIMCOLOR, beginColor);
		meshRender.sharedMaterial.SetFloat (RIMPOWER, beginRimPower);
	}

	/// <summary>
	/// Gets or sets the color of the rim.
	/// </summary>
	/// <value>The color of the rim.</value>
	[ExposeProperty]
	public Color RimColor {
		get {
			return color;
		}
		set {
			changeColor = true;
			color = value;
		}
	}

	/// <summary>
	/// Gets or sets the rim power.
	/// </summary>
	/// <value>The rim power.</value>
	[ExposeProperty]
	public float RimPower {
		get {
			return rimPower;
		}
		set {
			changeRimPower = true;
			rimPower = value;
		}
	}

	/// <summary>
	/// Gets or sets the use aim.
	/// </summary>
	/// <value>The use aim.</value>
	[ExposeProperty]
	public bool UseAim {
		get {
			return useAim;
		}
		set {
			changeColor = true;
			useAim = value;
		}
	}
}
