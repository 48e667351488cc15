/*
 * Splash screen controller that applies the saved volumes on start. A tap then continues to the
 * cross menu if the tutorial is passed, or otherwise to the tutorial. The event system and tap
 * button are turned on only after the first frame ends. A Facebook login button sits alongside,
 * and the first successful login grants a one-time reward from config and opens the Facebook
 * screen.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using Lorvizo.Audio;
using Lorvizo.Social;
using System.Collections;

public class GUISplashScreenTap : MonoBehaviour
{
    public Button fbButton;
    public Button tapButton;

    public FBWindowNice fbScreen;
    public GameObject FbFail;

    public bool _isInit = false;

    [SerializeField]
    private EventSystem _eventSystem;

    private void Start()
    {
        AudioManager.instance.musicVolume = ProgressCokies.progressGame.musicVolume;
        AudioManager.instance.soundVolume = ProgressCokies.progressGame.soundVolume;
        MusicManager.SoundPreloader();

        tapButton.gameObject.SetActive(true);
        tapButton.onClick.RemoveAllListeners();
        tapButton.onClick.AddListener(() =>
        {
            // _isInit is set in OnEnable, which runs before Start, so it is already true by the
            // time the tap can be clicked.
            if (!_isInit) return;
            if (ProgressCokies.progressGame.TutorialPassed)
            {
                MANGameManager.LoadScene(MANGameManager.eScenes.CrossMenu, true, false);
            }
            else
            {
                MANLevelBuilder.LoadTutorial();
                ProgressCokies.progressGame.showPoliticks = true;
            }
        });

        fbButton.onClick.AddListener(FBLeaderboard.LogIn);
        // The event is static, so the handler is removed in OnDestroy to keep it from reaching a
        // destroyed screen.
        FBLeaderboard.OnUserLoggedIn += OnEnableUser;

        StartCoroutine(NextFrame());
    }

    private IEnumerator NextFrame()
    {
        yield return new WaitForEndOfFrame();
        _eventSystem.gameObject.SetActive(true);
        tapButton.interactable = true;
    }

    public void OnEnable()
    {
        _isInit = true;
    }

    void OnEnableUser(bool helloworld)
    {
        Debug.Log("is ok user");

        DisableMusic();

        fbButton.gameObject.SetActive(FBLeaderboard.IsFBInited && !FBLeaderboard.IsUserLoggedIn);

        // FirstConnectFacebook makes this reward pay only once. Coins, gold and fuel come from the
        // same config entries, and gold and fuel are also recorded with their source.
        if (helloworld && !ProgressCokies.progressGame.FirstConnectFacebook)
        {
            fbScreen.gameObject.SetActive(true);
            ProgressCokies.progressGame.FirstConnectFacebook = true;

            ProgressCokies.shop.money += DPGameConfig.GetFaceBook()["Coins"];

            ProgressCokies.shop.AddPremMoney(DPGameConfig.GetFaceBook()["Gold"], "Facebook connect", "Splash Screen");

            ProgressCokies.progressGame.CountFuel += DPGameConfig.GetFaceBook()["Fuel"];
            DPPrices.AddFuelPack(DPGameConfig.GetFaceBook()["Fuel"], "Facebook connect", "Splash Screen");
        }
    }

    private void OnDestroy()
    {
        FBLeaderboard.OnUserLoggedIn -= OnEnableUser;
    }

    void UserConnectError()
    {
        DisableMusic();
        FbFail.gameObject.SetActive(true);
    }

    void DisableMusic()
    {
        MusicManager.SoundPreloader();
    }
}
