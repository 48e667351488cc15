/*
 * Asset holding one mission name with start and finish dialog per day, looked up by day index.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class SCRFbTexts : ScriptableObject
{
	public List<TextsFb> fbtexts = new List<TextsFb>();

	public TextsFb GetFbText(int day)
	{
		// Any day at or past the list length yields null instead of an entry.
		if(day >= fbtexts.Count)
			return null;

		return fbtexts[day];
	}

	[Serializable]
	public class TextsFb
	{
		public string nameMission;
		public string startDialog;
		public string finishDialog;
	}
}
