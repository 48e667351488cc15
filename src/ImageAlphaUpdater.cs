/*
 * Marks the graphic's layout, vertices and material dirty every second frame, so Unity rebuilds it
 * while its alpha changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Patch for bug with rendering Image component. See https://forum.unity3d.com/threads/ui-alpha-fade-images-with-graphics-disappear.370929/
/// </summary>
[RequireComponent(typeof(MaskableGraphic))]
public class ImageAlphaUpdater : MonoBehaviour {
	private MaskableGraphic m_image;
	public MaskableGraphic image
	{
		get{
			if(m_image == null) m_image = GetComponent<MaskableGraphic>();
			return m_image;
		}
	}
	private bool canUpdate;
	
	
	void Update()
	{
		// Toggling the flag halves the rebuild rate.
		canUpdate = !canUpdate;
		if(canUpdate)image.SetAllDirty();
	}
}
