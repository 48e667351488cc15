/*
 * Asset listing tools, each pairing a display name with a path string, with no lookup logic of its
 * own.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SCRLevelDesignTools : ScriptableObject
{
	[SerializeField]public List<ToolItem> tools = new List<ToolItem>();

	[Serializable]
	public struct ToolItem
	{
		public string name;
		public string path;
	}
}
