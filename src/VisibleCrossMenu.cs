using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for showing element in cross menu panel
/// </summary>
public class VisibleCrossMenu : MonoBehaviour
{

    #region Public Fields
    public Button AchieventButton;
    public Button LeaderBoardButton;
    public GameObject SettingPanel;
    public GameObject RealMap;
    public GameObject BarElement;
	public GameObject connectionFailed;
	public GameObject connectionSuccess;

	public GameObject TintSallon;

	public CanvasGroup TapToContinue;
	public MissionLoadMultiTasks Map;
	public GUIBriefingWindow briefWindow;
	public GUICloudSave cloudSave;
	public GUIRewardVideoWindow rewardVideo;
	public GUIWeekGameTasks weekMission;
    public GameObject AreYouSure;
    public Button OKExitButton;
    public Button CancelExitButton;

    public void SetBriefing(bool show, int id = 0, System.Action callback = null)
    {
        briefWindow.IsActive = show;
        briefWindow.onClose = callback;
        briefWindow.SetLevelMision(id);
    }

    #endregion




	#region Public methods

	/// <summary>
	/// Sets the visible map.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetVisibleMap(bool value)
	{
		if (RealMap != null)
		{
			RealMap.SetActive(value);
		}
	}

	/// <summary>
	/// Sets the visible setting.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetVisibleSetting(bool value)
	{
		if (SettingPanel != null)
		{
			SettingPanel.SetActive(value);
		}
	}

	/// <summary>
	/// Sets the visible bar.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void SetVisibleBar(bool value)
	{
		if (BarElement != null)
		{
			BarElement.SetActive(value);
		}
	}

	#endregion
}
