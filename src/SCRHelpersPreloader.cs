/*
 * Asset holding a list of strings, one of which GetHelp picks at random.
 */
using System.Collections.Generic;
using System;
using UnityEngine;


[Serializable]
public class SCRHelpersPreloader : ScriptableObject
{
	public List<string> listObject = new List<string>();

	public string GetHelp()
	{
		// Integer Random.Range excludes its upper bound, so any index from 0 to Count-1 can come
		// out; an empty list yields string.Empty.
		if(listObject.Count != 0)
			return listObject[UnityEngine.Random.Range(0, listObject.Count)];
		
		return string.Empty;
	}
}
