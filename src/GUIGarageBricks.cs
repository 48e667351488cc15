/*
 * Draws an upgrade level bar from child images. In the editor, while not playing, Update keeps the
 * child count equal to _countUpgrades (clamped to 1..10) by destroying trailing children or
 * cloning the first child, then reapplies CurrentUpgrade. At runtime, Start collects one Animator
 * per child. CurrentUpgrade fades in the first N bricks in the default color, and Upgrades tints
 * one brick green and enables an animator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GUIGarageBricks : MonoBehaviour
{
	[SerializeField]
	private int _countUpgrades;

	[SerializeField]
	private int _currentUpgrade;

	private RectTransform mainRect;

	[SerializeField]
	private Color _defaultColor;

	[SerializeField]
	private Color _greenColor;

	[SerializeField]
	private List<Animator> _animators = new List<Animator>();

	private void Start()
	{
		this.mainRect = base.GetComponent<RectTransform>();
		// Rebuilding from scratch keeps list entry i matching child i, which Upgrades relies on
		// when it indexes _animators.
		this._animators.Clear();
		for (int i = 0; i < base.transform.childCount; i++)
		{
			this._animators.Add(base.transform.GetChild(i).GetComponent<Animator>());
		}
	}

	private void Update()
	{
		if (!Application.isPlaying)
		{
			this._countUpgrades = Mathf.Clamp(this._countUpgrades, 1, 10);
			RectTransform component = base.GetComponent<RectTransform>();
			while (component.childCount > this._countUpgrades)
			{
				UnityEngine.Object.DestroyImmediate(component.GetChild(component.childCount - 1).gameObject);
			}
			while (component.childCount < this._countUpgrades)
			{
				// Cloning needs child 0 as a template, so with no children the loop logs an error
				// and stops instead of spinning forever.
				if (component.childCount == 0)
				{
					UnityEngine.Debug.LogError("There No child");
					return;
				}
				GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(component.GetChild(0).gameObject);
				gameObject.transform.parent = base.transform;
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.localPosition = Vector3.zero;
			}
			this.CurrentUpgrade = this._currentUpgrade;
		}
	}

	public int CurrentUpgrade
	{
		get
		{
			return this._currentUpgrade;
		}
		set
		{
			// The value is clamped to 0.._countUpgrades. For example, with 5 bricks, setting 3
			// leaves bricks 0–2 opaque and 3–4 transparent, with every brick's animator disabled.
			this._currentUpgrade = Mathf.Clamp(value, 0, this._countUpgrades);
			for (int i = 0; i < this._countUpgrades; i++)
			{
				Image component = base.GetComponent<RectTransform>().GetChild(i).GetComponent<Image>();
				component.GetComponent<Animator>().enabled = false;
				component.color = this._defaultColor;
				Color color = component.color;
				color.a = ((i < this._currentUpgrade) ? 1 : 0);
				component.color = color;
			}
		}
	}

	public void Upgrades(int idUpgrade)
	{
		// Stores the clamped id as the current level. The image at idUpgrade turns green, and the
		// animator at the clamped index is enabled.
		this._currentUpgrade = Mathf.Clamp(idUpgrade, 0, this._countUpgrades);
		Image component = base.GetComponent<RectTransform>().GetChild(idUpgrade).GetComponent<Image>();
		this._animators[this._currentUpgrade].enabled = true;
		component.color = this._greenColor;
	}
}
