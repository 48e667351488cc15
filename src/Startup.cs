/*
 * Boot controller. Awake sets up analytics, frame rate, orientation and screen sleep, then gates
 * GlobalGame.Init behind the Android external-storage read permission. If the permission is
 * granted, the splash shows and init runs at once. Otherwise a permission panel and its event
 * system are shown, and the permission callback switches to the splash and runs init. Restored
 * in-app purchases are also handled: after a two-second delay, premium currency is credited for
 * each recognized gold pack.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Startup : MonoBehaviour
{
    public GameObject splashGO;
    public GameObject permissionGO;
    public Button okPermission;
    
    private bool isGame;
    [SerializeField] private EventSystem _eventSystem;
    
    private void Awake()
    {
        Amplitude amplitude = Amplitude.Instance;
        amplitude.trackSessionEvents(true);
        amplitude.logging = true;
        amplitude.init("YOUR_AMPLITUDE_API_KEY");

        Time.timeScale = 1f;
        // targetFrameRate only takes effect while vSyncCount is 0, which the next line sets.
        Application.targetFrameRate = 45;
        QualitySettings.vSyncCount = 0;
        
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        // Only the two landscape orientations can be auto-rotated to.
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToLandscapeLeft = true;

        InAppManager.OnRetrieve += OnRetrieve;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        
        bool isPermitted = UniAndroidPermission.IsPermitted (AndroidPermission.READ_EXTERNAL_STORAGE); 
        splashGO.gameObject.SetActive (isPermitted);
        permissionGO.gameObject.SetActive (!isPermitted);
        // The event system is active only while the permission panel shows, so that its OK button
        // can receive clicks.
        _eventSystem.gameObject.SetActive(!isPermitted);
        if(isPermitted)
            GlobalGame.Init();
        else
        {
            // The callback is registered only when the permission is missing; it shows the splash
            // and then starts init.
            okPermission.onClick.AddListener(()=>{ UniAndroidPermission.RequestPermission (AndroidPermission.READ_EXTERNAL_STORAGE, HandleActionPermissionsRequestCompleted); });
        }
    }

    private void SetGame()
    {
        splashGO.gameObject.SetActive(true);
        permissionGO.gameObject.SetActive(false);
        isGame = false;
    }
    
    private void HandleActionPermissionsRequestCompleted()
    {
        SetGame();
        GlobalGame.Init();
    }
    
    private void OnApplicationFocus(bool focus)
    {
        // On regaining focus with the permission now granted, only the splash is switched on;
        // GlobalGame.Init is not called here.
        if (focus && !isGame)
        {
            bool isPermitted = UniAndroidPermission.IsPermitted (AndroidPermission.READ_EXTERNAL_STORAGE);
            if (isPermitted)
                SetGame();                
        }
    }
    
    private void OnRetrieve(string[] obj)
    {
        StartCoroutine(SetRetrieve(obj));
    }

    private IEnumerator SetRetrieve(string[] obj)
    {
        // The coroutine runs on this component, so it stops if the object is destroyed or
        // deactivated before the two seconds pass.
        yield return new WaitForSeconds(2);
        for (int i = 0; i < obj.Length; i++)
        {
            SettingRetrieve(obj[i]);
        }
    }

    private void SettingRetrieve(string obj)
    {
        // Stays -1 for any identifier that is not one of the four gold packs, and the check below
        // skips those; packs 1 to 4 map to prem entries 0 to 3.
        int index = -1;

        switch (obj)
        {
            case "com.talrinix.game.free.deadparadise.goldpack1":
                index = 0;
                        break;
            case "com.talrinix.game.free.deadparadise.goldpack2":
                index = 1;
                        break;
            case "com.talrinix.game.free.deadparadise.goldpack3":
                index = 2;
                        break;
            case "com.talrinix.game.free.deadparadise.goldpack4":
                index = 3;
                        break;
        }

        if (obj.Contains("goldpack") && index >= 0)
        {
            // Each restored pack credits the count configured at its index, tracks a restore event
            // and increments the purchase counter.
            ProgressCokies.shop.AddPremMoney(ConfigLoader.ShopConfig.prem[index].count,
                "Retrieve after bought", "Startup");
            AppFlyerWrapper.Instance.TrackEvent("inapp_BuyRestore",obj);
            ProgressCokies.progressGame.countBuys++;
            
        }
    }
    
    private void ConfUpd()
    {
        DPGameConfig.Init();
    }

    private void OnPlayerData()
    {
        GlobalGame.Init();
    }

    private IEnumerator InventoryUpd()
    {
        float time = 0;
        while (time < 1f)
        {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    private void Update()
    {
    }
}
