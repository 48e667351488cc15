/*
 * Holds a dialog controller and a serializable list that pairs each garage tutorial type with a
 * dialog name; it has no behavior of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDataTutorial : MonoBehaviour
{


    [System.Serializable]
    public class Tutorials
    {
        public eTypeTurorial type;
        public string NameDialog;
    }
    public enum eTypeTurorial
    {
        none,
        upgradeCar,
        shop,
        collectCar,
        /// <summary>
        /// Alias with the same value as none.
        /// </summary>
        Nothing = none
    }

    public GUIDialogueController dialog;

    public List<Tutorials> tutorialGarage = new List<Tutorials>();
}
