/*
 * Shows or hides three cross-menu tutorial arrows from a tutorial step id, each arrow owning its
 * own range of steps.
 */
using UnityEngine;

public class GUITutorialCrossmenu : MonoBehaviour
{
  public TutorialItem garageArrow;
  public TutorialItem saloonArrow;
  public TutorialItem mapArrow;

  public void GarageShow()
  {
    this.garageArrow.go.SetActive(true);
  }

  public void SetTutorial(int id)
  {
    // Ranges are inclusive: with from 2 and to 4, ids 2 to 4 show the arrow and 5 hides it.
    this.garageArrow.go.SetActive(id >= this.garageArrow.from && id <= this.garageArrow.to);
    this.saloonArrow.go.SetActive(id >= this.saloonArrow.from && id <= this.saloonArrow.to);
    this.mapArrow.go.SetActive(id >= this.mapArrow.from && id <= this.mapArrow.to);
  }

  [System.Serializable]
  public struct TutorialItem
  {
    public GameObject go;
    public int from;
    public int to;
  }
}
