/*
 * Deactivates its own GameObject as soon as Start runs, so the button stays hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIRestorePurchasesButton : MonoBehaviour
{
    public Button btn;

	void Start ()
    {
        gameObject.SetActive(false);
    }
	
}
