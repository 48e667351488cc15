/*
 * Confirm dialog for wiping progress. Yes resets saved progress, loads the tutorial, stops audio
 * effects and raises IsReset(true); No hides the dialog and raises IsReset(false). The No button
 * may be left unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIResetProgress : MonoBehaviour
{
    public Button YesReset;
    public Button NoReset;

    public delegate void CancelReset(bool res);

    public GameObject TextParent;

    public event CancelReset IsReset;

    // Use this for initialization
    void Start()
    {
        YesReset.onClick.AddListener(() => { ClickHandlerYesReset(); });

        if (NoReset != null)
            NoReset.onClick.AddListener(() => { ClickHandlerNoReset(); });
    }

    void ClickHandlerYesReset()
    {
        ProgressCokies.ResetProgress();

        MANLevelBuilder.LoadTutorial();

        MusicManager.DisableAudioEfectToFinish();

        if (IsReset != null)
            IsReset(true);
    }

    void ClickHandlerNoReset()
    {
        gameObject.SetActive(false);
        if (IsReset != null)
            IsReset(false);
    }
}
