// Starts the game as Unity starts it in the boot scene, taps what a user taps and prints the log and the scene
// that ends up loaded.
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Debug.Log("Host: saved data in " + Application.persistentDataPath + ": " + Saved());
        Boot.Build().TapThrough();
        Debug.Log("Host: scene loaded: " + SceneManager.GetActiveScene().name + "; " + Saved());
    }

    static string Saved()
    {
        return PlayerPrefs.HasKey(nameof(ProgressCokies)) ? "progress saved" : "no progress saved";
    }
}
