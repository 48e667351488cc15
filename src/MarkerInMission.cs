// Config asset Config/CNFMarkerMap: the map marker of each task type.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MarkerInMission : ScriptableObject
{
	[Serializable]
	public class Marker
	{
		public MANTaskManager.eTypeTask task;
		public Texture2D texture;
	}

	public List<Marker> markers = new List<Marker>();

	public Texture2D FindMarker(MANTaskManager.eTypeTask task)
	{
		Marker marker = markers.Find(w => w.task == task);
		return marker != null ? marker.texture : null;
	}
}
