/*
 * Maps an integer id to a parallax name string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SCRParallax : ScriptableObject
{
	public List<Parallax> ListParallax;

	public string GetParallax(int id)
	{
		// The id must exist in ListParallax: Find returns null for an unknown id, and reading
		// parallax from null throws.
		return ListParallax.Find(w=>w.index == id).parallax;
	}
	[Serializable]
	public class Parallax
	{
		public int index;
		public string parallax;
	}
}
