/*
 * Runs a star-rating prompt: the toggles act as stars, and the rate button appears once a star is
 * chosen. A rating of three or less opens a feedback email, while four or more opens the store
 * link. Opening the window blocks the cross menu and registers Later with the back-button manager;
 * closing undoes both and clears the stars.
 */
using UnityEngine;
using UnityEngine.UI;


public class GUIRateUs : MonoBehaviour
{
    public Toggle[] toggles;
    public Button rateBtn;
    public GameObject deactiveBtn;

    public Button closeBtn;
    public Button laterBtn;
    public Button neverBtn;

    public GameObject window1;
    public GameObject window2;

    int rate;

    void Start()
    {
        rateBtn.onClick.AddListener(() => RateClick());
        laterBtn.onClick.AddListener(() => Later());
        neverBtn.onClick.AddListener(() => NeverAsk());
        closeBtn.onClick.AddListener(() => SecondPhase());
    }

    void AddListeners()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            int index = i;

            // Listeners are removed while ToggleChangeValue sets isOn on every toggle, so those
            // changes don't re-enter this handler, and are then added back.
            toggles[i].onValueChanged.AddListener((bool change) =>
            {
                RemoveListeners();
                ToggleChangeValue(index);
                AddListeners();
            });
        }
    }

    void RemoveListeners()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].onValueChanged.RemoveAllListeners();
        }
    }

    void SecondPhase()
    {
        window2.SetActive(true);
        window1.SetActive(false);
    }

    void Rate()
    {
        Application.OpenURL(SCRLinkSettings.Instance.androidLink);

        GlobalGame.Instance.LogEvent("Clicked Rate Us", new System.Collections.Generic.Dictionary<string, object>() { { "Value", rate } });
    }

    void MessagePls()
    {
        RateFeedback.EmailUs("FEEDBACK/SUGGESTION", string.Empty);
    }

    void RateClick()
    {
        // The player is marked as rated whichever path follows.
        ProgressCokies.progressGame.rated = true;

        if (rate <= 3)
            MessagePls();
        else
            Rate();

        gameObject.SetActive(false);
    }

    void NeverAsk()
    {
        ProgressCokies.progressGame.rated = true;
        gameObject.SetActive(false);
    }

    void Later()
    {
        MANInputBackManager.Instance.DestroyLast(Later);
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        if (LogicCrossMenu.Instance != null)
            LogicCrossMenu.Instance.Block();

        ToggleChangeValue(-1);
        window1.SetActive(true);

        MANInputBackManager.Instance.RegisterAction(Later);

        window2.SetActive(false);

        AddListeners();
    }

    void OnDisable()
    {
        MANInputBackManager.Instance.DestroyLast(Later);
        if (LogicCrossMenu.Instance != null)
            LogicCrossMenu.Instance.UnBlock();

        ToggleChangeValue(-1);
        RemoveListeners();
    }

    /// <summary>
    /// Toggles 0 to index are turned on and rate becomes index + 1, so the third star gives rate 3.
    /// Index -1 clears all stars, sets rate to 0 and shows the inactive button in place of the rate
    /// button.
    /// </summary>
    void ToggleChangeValue(int index)
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            toggles[i].isOn = i <= index;
        }

        rate = index + 1;

        deactiveBtn.SetActive(rate <= 0);

        rateBtn.gameObject.SetActive(rate > 0);
    }
}
