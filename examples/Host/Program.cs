// Starts the game as Unity starts it in the boot scene, taps what a user taps (the permission OK button when the
// panel shows, then the splash) and prints the log and the scene that ends up loaded.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Debug.Log("Host: saved data in " + Application.persistentDataPath);
        Boot boot = Boot.Build();
        PlayerLoop.RunFrames(1);
        if (boot.permission.activeInHierarchy)
        {
            Debug.Log("Host: the permission panel shows; tapping OK");
            boot.ok.onClick.Invoke();
        }
        PlayerLoop.RunFrames(2);
        Debug.Log("Host: tapping the splash");
        boot.tap.onClick.Invoke();
        boot.RunUntilLoaded();
        Debug.Log("Host: scene loaded: " + SceneManager.GetActiveScene().name);
    }
}
