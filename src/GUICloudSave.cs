/*
 * Shows a two-step confirmation before replacing the local save with the cloud save. Show resets
 * step to 0 and fills in the cloud save's coins and level. Yes moves from window1 to window2, and
 * a second Yes replaces the save and reloads the cross menu. No at step 1 goes back to window1,
 * and No at step 0 closes the panel. OnClose fires whenever the object is disabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class GUICloudSave : MonoBehaviour
{
    public Action OnClose;
    private int step;
    public Button btnYes;
    public Button btnNo;

    public Text coinsNumber;
    public Text levelNumber;

    public GameObject window1;
    public GameObject window2;


    // Use this for initialization
    void Start()
    {
        btnYes.onClick.AddListener(() => { ClickedOK(); });
        btnNo.onClick.AddListener(() => { ClickedNO(); });

    }

    public void Show()
    {
        step = 0;
        gameObject.SetActive(true);
        window1.gameObject.SetActive(true);
        window2.gameObject.SetActive(false);
        coinsNumber.text = GameWrapper.loadedLevelCoins.ToString();
        levelNumber.text = string.Format("{0} {1}", MANLocalizationManager.Instance.GetWord("Lvl*"), GameWrapper.loadedLevelDistance);
    }

    void ClickedOK()
    {
        if (step == 0)
        {
            step++;
            window2.SetActive(true);
            window1.SetActive(false);
        }
        else
        {
            // Only reached at step 1, after the player has confirmed twice.
            GameWrapper.ReplaceLocalSaveFromCloud();
            MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu,true,true);
        }

    }

    void ClickedNO()
    {
        if (step == 0)
        {
            // Disabling the object triggers OnDisable, which invokes OnClose.
            gameObject.SetActive(false);
        }
        else
        {
            step--;
            window2.SetActive(false);
            window1.SetActive(true);
        }
    }


    private void OnDisable()
    {
        if (OnClose != null)
        {
            OnClose();
        }
    }
}
