/*
 * Shows the first n images of the list as the difficulty: 3 shows images 0 to 2, and zero or less
 * hides them all.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUIDifficultyIndicator : MonoBehaviour
{

    [SerializeField]
    private List<Image> difficulties = new List<Image>();

    public void SetDifficulty(int difficulty)
    {
        for (int i = 0; i < difficulties.Count; i++)
        {
            difficulties[i].gameObject.SetActive(i < difficulty);
        }
    }
}
