// The boot scene as Unity loads it: its objects are created inactive, get their components and serialized fields
// (private [SerializeField] ones set as Unity's deserializer sets them), then are activated so Awake/OnEnable run.
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Boot
{
    public GameObject permission;
    public Button ok;
    public Button tap;
    string loaded;

    public static Boot Build()
    {
        var boot = new Boot();
        SceneManager.sceneLoaded += (scene, mode) => { if (mode == LoadSceneMode.Single) boot.loaded = scene.name; };

        EventSystem events = Create("EventSystem", null).AddComponent<EventSystem>();
        GameObject canvas = Create("Canvas", null);
        GameObject splash = Create("Splash", canvas);
        boot.permission = Create("Permission", canvas);
        boot.ok = Create("OK", boot.permission).AddComponent<Button>();

        var tap = splash.AddComponent<GUISplashScreenTap>();
        tap.tapButton = boot.tap = Create("TapButton", splash).AddComponent<Button>();
        tap.tapButton.interactable = false;
        tap.fbButton = Create("FacebookButton", splash).AddComponent<Button>();
        tap.fbScreen = Create("FacebookWindow", splash).AddComponent<FBWindowNice>();
        tap.fbScreen.gameObject.SetActive(false);
        tap.FbFail = Create("FacebookFail", splash);
        tap.FbFail.SetActive(false);
        Serialized(tap, "_eventSystem", events);

        var startup = canvas.AddComponent<Startup>();
        startup.splashGO = splash;
        startup.permissionGO = boot.permission;
        startup.okPermission = boot.ok;
        Serialized(startup, "_eventSystem", events);

        events.gameObject.SetActive(true);
        canvas.SetActive(true);
        return boot;
    }

    // What a user does: OK on the permission panel if it shows, then a tap on the splash; gives the scene that loads.
    public string TapThrough()
    {
        PlayerLoop.RunFrames(1);
        if (permission.activeInHierarchy)
        {
            Debug.Log("Host: the permission panel shows; tapping OK");
            ok.onClick.Invoke();
        }
        PlayerLoop.RunFrames(2);
        Debug.Log("Host: tapping the splash");
        tap.onClick.Invoke();
        return RunUntilLoaded();
    }

    // Runs frames until a scene other than "Empty" has replaced the boot scene, then a second more so that the
    // loading transition ends; gives the scene's name.
    string RunUntilLoaded()
    {
        for (int i = 0; i < 600 && (loaded == null || loaded == "Empty"); i++)
            PlayerLoop.RunFrames(1);
        PlayerLoop.RunFrames(30);
        return loaded;
    }

    // A root is created inactive, so nothing under it wakes before its fields are set.
    static GameObject Create(string name, GameObject parent)
    {
        var go = new GameObject(name);
        if (parent == null)
            go.SetActive(false);
        else
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
