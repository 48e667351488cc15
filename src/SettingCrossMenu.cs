/*
 * Runs the settings panel of the cross menu, whose tabs 0–5 are controls, language, credits,
 * audio, reset progress and tutorial. A tab button starts PlayAnimationSettingButtons, which uses
 * ActiveWindowsSetting to show only that panel and its highlight and then fades the panel's
 * CanvasGroup in over timerLoad seconds. OnEnable opens the controls tab, registers the back
 * action and subscribes to Facebook and reset events; OnDisable unsubscribes and saves the
 * tutorial toggle. Back hands off to the HUD controller in Pause or Settings state, and otherwise
 * plays the closing animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Class for setting menu panel in cross menu
/// </summary>
public class SettingCrossMenu : MonoBehaviour
{

	#region Public Fields

	public Button LanguageButton;
	public Button ControlsButton;
	public Button CreditsButton;
	public Button BackButton;
	public Button AudioButton;
	public Button ResetProgressButton;
	public Button TutorialButton;
	public Button FaceBookLogout;
	public Button ConnectGp;

	public GameObject SelectedLanguageButton;
	public GameObject SelectedControlsButton;
	public GameObject SelectedCreditsButton;
	public GameObject SelectedAudioButton;
	public GameObject SelectedResetProgressButton;
	public GameObject SelectedBackButton;
	public GameObject SelectedConnectGp;
	public GameObject SelectedFb;

	public GameObject LanguagePanel;
	public GameObject ControlsPanel;
	public GameObject TutorialPanel;
	public GameObject CreditsPanel;
	public GameObject AudioPanel;
	public GameObject ProgressResetPanel;

	private CanvasGroup langGroup;
	private CanvasGroup controlsGroup;
	private CanvasGroup creditsGroup;
	private CanvasGroup audioGroup;
	private CanvasGroup helpGroup;
	private CanvasGroup resetProgress;
	private CanvasGroup tutorialGroup;

	public Button NextControls;

	public Slider soundSlider;
	public Slider musicSlider;

	public List<GameObject> ListControls = new List<GameObject>();

	private bool isFirst = true;

	public static int CountClick;

	/// <summary>
	/// Fade-in length in seconds. PlayAnimationSettingButtons converts it to milliseconds, so the
	/// default 0.2 gives a 200 ms fade.
	/// </summary>
	public float timerLoad = 0.2f;
	public GUIResetProgress ResetProgress;

	#endregion


	#region Singleton


	private static SettingCrossMenu _instance;

	#endregion


	#region Private fields

	/// <summary>
	/// Tab reopened when the reset event reports false. OnEnable sets it to 0 (controls). The reset
	/// tab (4) never stores itself here, so that case returns to the tab opened before it.
	/// </summary>
	private int lastWindow = 0;

	private int indexActiveButton;

	#endregion

	#region Inspector params

	public Animator AnimationPlay;

	[SerializeField] private Toggle tutorialToggle;

	[SerializeField] private Text SingIn;
	[SerializeField] private Text Logout;

	#endregion

	#region MonoBehaviour callbacks

	void Awake()
	{
		// Fetched in Awake and not in Start because OnEnable calls DisableObject, which uses
		// resetProgress, and OnEnable runs before Start on first activation.
		resetProgress = ProgressResetPanel.GetComponent<CanvasGroup>();
	}


	void OnEnable()
	{
		// Opens on the controls tab without a fade: DisableObject clears every panel and
		// highlight, and then the controls pair is switched on directly.
		AnimationPlay.Play("Options");
		DisableObject();

		SelectedControlsButton.SetActive(true);
		ControlsPanel.SetActive(true);
		tutorialToggle.isOn = ProgressCokies.progressGame.showTutorial;

		// Paired with DestroyLast in ClickHandlerBack, which removes this same delegate when back
		// is handled.
		MANInputBackManager.Instance.RegisterAction(ClickHandlerBack);

		if (ResetProgress != null)
		{
			// Removing in OnDisable with a new delegate of the same method works because delegate
			// removal matches target and method, not the delegate instance.
			ResetProgress.IsReset += new GUIResetProgress.CancelReset(ResetProgress_IsReset);
		}

		SPFacebook.OnLogOut += SPFacebook_OnLogOut;

		Lorvizo.Social.FBLeaderboard.OnUserLoggedIn += FBLeaderboard_OnUserLoggedIn;

		FaceBookLogout.gameObject.SetActive(true);
		// Cleared before adding, so repeated enables don't stack logout/login handlers on the
		// button.
		FaceBookLogout.onClick.RemoveAllListeners();

		FaceBookLogout.onClick.AddListener(delegate
		{
			// Init runs on every click. The click logs out only when the user is logged in and
			// Facebook is initialised, and logs in otherwise.
			Lorvizo.Social.FBLeaderboard.Init();
			if (Lorvizo.Social.FBLeaderboard.IsUserLoggedIn && Lorvizo.Social.FBLeaderboard.IsFBInited)
			{
				Lorvizo.Social.FBLeaderboard.LogOut();

			}
			else
			{
				Lorvizo.Social.FBLeaderboard.LogIn();
			}


		});

		if (Lorvizo.Social.FBLeaderboard.IsFBInited && Lorvizo.Social.FBLeaderboard.IsUserLoggedIn)
		{
			SingIn.gameObject.SetActive(false);
			Logout.gameObject.SetActive(true);
		}
		else if (!Lorvizo.Social.FBLeaderboard.IsUserLoggedIn)
		{
			SingIn.gameObject.SetActive(true);
			Logout.gameObject.SetActive(false);
		}

		if (MANGameManager.CurrentState == MANGameManager.eStates.Garage || MANGameManager.CurrentState == MANGameManager.eStates.CrossMenu)
		{
			ResetProgressButton.gameObject.SetActive(true);
		}
		else
		{
			ResetProgressButton.gameObject.SetActive(false);
		}



		lastWindow = 0;

		// The Facebook button, switched on above without a condition, is hidden again outside the
		// Garage and CrossMenu states.
		if ((MANGameManager.CurrentState == MANGameManager.eStates.Garage || MANGameManager.CurrentState == MANGameManager.eStates.CrossMenu))
		{

			FaceBookLogout.gameObject.SetActive(true);

		}
		else
		{
			FaceBookLogout.gameObject.SetActive(false);
		}
	}

	void OnDisable()
	{
		Lorvizo.Social.FBLeaderboard.OnUserLoggedIn -= FBLeaderboard_OnUserLoggedIn;
		SPFacebook.OnLogOut -= SPFacebook_OnLogOut;

		if (ResetProgress != null)
		{
			ResetProgress.IsReset -= new GUIResetProgress.CancelReset(ResetProgress_IsReset);
		}

		// Stores the toggle back into the progress data it was loaded from in OnEnable.
		ProgressCokies.progressGame.showTutorial = tutorialToggle.isOn;
	}

	private void FBLeaderboard_OnUserLoggedIn(bool obj)
	{
		// Only a successful login changes the labels; a false value leaves them as they are.
		if (obj)
		{
			SingIn.gameObject.SetActive(false);
			Logout.gameObject.SetActive(true);

		}
	}
	private void ResetProgress_IsReset(bool res)
	{
		// A false result reopens the tab stored in lastWindow, with its fade.
		if (!res)
		{
			StartCoroutine(PlayAnimationSettingButtons(lastWindow));
		}
	}



	void Start()
	{
		#region Button Handlers initialization
		// Start runs once per component, so these listeners are added only once, unlike the
		// Facebook button listener rebuilt in each OnEnable.
		ControlsButton.onClick.AddListener(() => { ClickHandlerControls(); });
		CreditsButton.onClick.AddListener(() => { ClickHandlerCredirs(); });
		LanguageButton.onClick.AddListener(() => { ClickHandlerLanguage(); });
		BackButton.onClick.AddListener(() => { ClickHandlerBack(); });
		#endregion

		langGroup = LanguagePanel.GetComponent<CanvasGroup>();
		controlsGroup = ControlsPanel.GetComponent<CanvasGroup>();
		creditsGroup = CreditsPanel.GetComponent<CanvasGroup>();
		audioGroup = AudioPanel.GetComponent<CanvasGroup>();
		tutorialGroup = TutorialPanel.GetComponent<CanvasGroup>();

		if (AudioButton != null)
		{
			AudioButton.onClick.AddListener(() => { ClickHandlerAudio(); });
		}

		if (NextControls != null)
		{
			NextControls.onClick.AddListener(() => { ClickHandlerNextControls(); });
		}

		if (ResetProgressButton != null)
		{
			ResetProgressButton.onClick.AddListener(() => { ClickHandlerResetProgress(); });
		}

		if (TutorialButton != null)
		{
			TutorialButton.onClick.AddListener(() => { ClickHandlerTutorial(); });
		}

		isFirst = true;
	}
#endregion






	private void SPFacebook_OnLogOut()
	{
		SingIn.gameObject.SetActive(true);
		Logout.gameObject.SetActive(false);
	}

	/// <summary>
	/// Clicks the handler resetProgress.
	/// </summary>
	void ClickHandlerResetProgress()
	{
		// Static, so the count is shared by all instances and kept across enables; nothing here
		// resets it.
		CountClick++;

		StartCoroutine(PlayAnimationSettingButtons(4));
	}

	/// <summary>
	/// Clicks the handler audio.
	/// </summary>
	void ClickHandlerAudio()
	{
		StartCoroutine(PlayAnimationSettingButtons(3));
		lastWindow = 3;
	}

	/// <summary>
	/// Clicks the handler next controls.
	/// </summary>
	void ClickHandlerNextControls()
	{
		// Outside the Settings state this cycles the saved control scheme 0→1→2→0 (for example 2
		// becomes 0) and shows the matching ListControls entry, so the list needs at least three
		// entries. In Settings it sends a "Change" event and shows the current scheme without
		// changing it.
		if (MANGameManager.CurrentState != MANGameManager.eStates.Settings)
		{
			foreach (var c in ListControls)
			{
				c.SetActive(false);
			}

			ProgressCokies.progressGame.controls = (ProgressCokies.progressGame.controls == 2) ? 0 : ProgressCokies.progressGame.controls + 1;

			ListControls[ProgressCokies.progressGame.controls].SetActive(true);
		}
		else
		{
			LogicHUDController.Instance.SetEvantSetValue("Change");
			foreach (var c in ListControls)
			{
				c.SetActive(false);
			}

			ListControls[ProgressCokies.progressGame.controls].SetActive(true);
		}

	}

	/// <summary>
	/// Clicks the handler back.
	/// </summary>
	void ClickHandlerBack()
	{
		// Removes this back action, which OnEnable registered, before handling back.
		MANInputBackManager.Instance.DestroyLast(ClickHandlerBack);
		if (MANGameManager.CurrentState == MANGameManager.eStates.Pause || MANGameManager.CurrentState == MANGameManager.eStates.Settings)
		{
			LogicHUDController.Instance.ClickHandlerBackInOption();

		}
		else
		{
			SelectedBackButton.SetActive(true);
			// Timing is read from this object's Animator, while the close trigger is set on
			// AnimationPlay.
			StartCoroutine(PlayAnimationBack(GetComponent<Animator>()));
		}

	}

	/// <summary>
	/// Clicks the handler controls.
	/// </summary>
	void ClickHandlerControls()
	{
		foreach (var c in ListControls)
		{
			c.gameObject.SetActive(false);
		}
		ListControls[ProgressCokies.progressGame.controls].gameObject.SetActive(true);

		StartCoroutine(PlayAnimationSettingButtons(0));
		lastWindow = 0;
	}

	/// <summary>
	/// Clicks the handler credirs.
	/// </summary>
	void ClickHandlerCredirs()
	{
		StartCoroutine(PlayAnimationSettingButtons(2));
		lastWindow = 2;
	}

	/// <summary>
	/// Clicks the handler language.
	/// </summary>
	void ClickHandlerLanguage()
	{

		StartCoroutine(PlayAnimationSettingButtons(1));
		lastWindow = 1;
	}



	void ClickHandlerTutorial()
	{
		StartCoroutine(PlayAnimationSettingButtons(5));
		lastWindow = 5;
	}

	/// <summary>
	/// Disables the object.
	/// </summary>
	private void DisableObject()
	{
		// Hides all six panels and all highlights, including SelectedFb and SelectedConnectGp,
		// which no tab switches back on.
		LanguagePanel.gameObject.SetActive(false);
		ControlsPanel.gameObject.SetActive(false);
		CreditsPanel.gameObject.SetActive(false);
		AudioPanel.gameObject.SetActive(false);
		resetProgress.gameObject.SetActive(false);
		TutorialPanel.gameObject.SetActive(false);

		SelectedAudioButton.SetActive(false);
		SelectedControlsButton.SetActive(false);
		SelectedCreditsButton.SetActive(false);
		SelectedLanguageButton.SetActive(false);
		SelectedResetProgressButton.SetActive(false);
		SelectedBackButton.SetActive(false);
		SelectedFb.SetActive(false);
		SelectedConnectGp.SetActive(false);
	}
	void ActiveWindowsSetting(int index)
	{
		DisableObject();

		// An index outside 0–5 leaves everything hidden. Tab 5 shows its panel with no highlight,
		// because no highlight exists for it.
		switch (index)
		{

			case 0:
				{
					ControlsPanel.gameObject.SetActive(true);

					SelectedControlsButton.SetActive(true);
					break;
				}
			case 1:
				{
					LanguagePanel.gameObject.SetActive(true);
					SelectedLanguageButton.SetActive(true);
					break;
				}
			case 2:
				{
					CreditsPanel.gameObject.SetActive(true);

					SelectedCreditsButton.SetActive(true);
					break;
				}

			case 3:
				{
					AudioPanel.gameObject.SetActive(true);

					SelectedAudioButton.SetActive(true);
					break;
				}
			case 4:
				{
					resetProgress.gameObject.SetActive(true);

					SelectedResetProgressButton.SetActive(true);
					break;

				}

			case 5:
				{
					TutorialPanel.gameObject.SetActive(true);
					break;
				}

		}

	}



	#region Coroutines
	/// <summary>
	/// Plaies the animation back.
	/// </summary>
	/// <returns>The animation back.</returns>
	/// <param name="an">An.</param>
	IEnumerator PlayAnimationBack(Animator an)
	{
		LogicCrossMenu.Instance.ActiveMarkerCrossMenu();
		MusicManager.OnFireCrossmenu();
		AnimationPlay.SetTrigger("OptionsBackOrSubwindow");

		// Waits until the end of the frame so the trigger has been applied before the state length
		// is read. The wait uses unscaled time, so it still ends when timeScale is 0.
		yield return new WaitForEndOfFrame();

		// During a transition on layer 0, the length of the state being entered is used instead of
		// the current one.
		var MaxTime = an.IsInTransition(0) ? an.GetNextAnimatorStateInfo(0).length : an.GetCurrentAnimatorStateInfo(0).length;

		float currentTime = 0;

		while (currentTime < MaxTime)
		{
			currentTime += Time.unscaledDeltaTime;
			yield return new WaitForEndOfFrame();
		}
		this.gameObject.SetActive(false);

		if (MANGameManager.CurrentState != MANGameManager.eStates.Settings)
		{

			LogicCrossMenu.Instance.UnBlock();
		}
		SelectedBackButton.SetActive(false);
		MusicManager.SetInterfaceMusic();

	}

	/// <summary>
	/// Plaies the animation setting buttons.
	/// </summary>
	/// <returns>The animation setting buttons.</returns>
	/// <param name="indexLoad">Index load.</param>
	IEnumerator PlayAnimationSettingButtons(int indexLoad)
	{
		ActiveWindowsSetting(indexLoad);
		// Alpha is elapsed wall-clock milliseconds divided by TimePlay. With timerLoad 0.2 (200
		// ms), 100 ms gives 0.5. The loop ends after the first frame where delta reaches TimePlay.
		// If timerLoad is 0, the loop never runs and the alpha is left unchanged.
		System.DateTime start = System.DateTime.Now;
		float delta = 0;
		float TimePlay = timerLoad * 1000;
		while (delta < TimePlay)
		{

			float current = System.DateTime.Now.Second;
			delta = (float)System.DateTime.Now.Subtract(start).TotalMilliseconds;
			switch (indexLoad)
			{

				case 0:
					{
						controlsGroup.alpha = delta / TimePlay;
						break;
					}
				case 1:
					{
						langGroup.alpha = delta / TimePlay;
						break;
					}
				case 2:
					{
						creditsGroup.alpha = delta / TimePlay;
						break;
					}

				case 3:
					{
						audioGroup.alpha = delta / TimePlay;
						break;
					}
				case 4:
					{
						resetProgress.alpha = delta / TimePlay;
						break;
					}
				case 5:
					{
						tutorialGroup.alpha = delta / TimePlay;
						break;
					}

			}


			yield return new WaitForEndOfFrame();

		}


	}

	#endregion


}
