/*
 * Finds the first SpamPosition in ListNameScene whose ListMission contains the given mission name,
 * scanning the list in order.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MissionPointsList : MonoBehaviour {

	public List<SpamPosition> ListNameScene;

    public SpamPosition FindSpam(string nameMission)
    {
        for (int i = 0; i < ListNameScene.Count; i++)
        {
            if (ListNameScene[i].ListMission.FindIndex(s => s == nameMission) != -1)
            {
                return ListNameScene[i];
            }
        }
        // Reached only when the loop found no match, so for a non-null name this search matches
        // nothing either.
        return ListNameScene.Find(d => d.ListMission.Find(w => w == nameMission) == nameMission);
    }

}
