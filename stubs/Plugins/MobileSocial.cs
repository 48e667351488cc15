// Stands in for Stan's Assets Mobile Social Plugin (SPFacebook, FB_PostResult). No network: one local
// player logs in here, answered on the next frame; a post by a logged-in player is kept in Posts, otherwise it
// reports failure.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FB_PostResult
{
    public FB_PostResult(bool succeeded)
    {
        IsSucceeded = succeeded;
    }

    public bool IsSucceeded { get; private set; }
}

public class SPFacebook
{
    public static Action OnLogOut;
    public static Action<FB_PostResult> OnPostingCompleteAction;

    private static SPFacebook instance;

    public readonly List<string> Posts = new List<string>();

    public bool IsLoggedIn { get; private set; }

    public string UserName
    {
        get { return "Local Player"; }
    }

    public static SPFacebook Instance
    {
        get { return instance ?? (instance = new SPFacebook()); }
    }

    public void Login(Action<bool> callback)
    {
        new GameObject("SPFacebook login").AddComponent<NextFrame>().action = () =>
        {
            IsLoggedIn = true;
            callback(true);
        };
    }

    public void Logout()
    {
        IsLoggedIn = false;
        if (OnLogOut != null)
            OnLogOut();
    }

    public void PostImage(string caption, Texture2D image)
    {
        if (IsLoggedIn)
            Posts.Add(caption);
        Debug.Log("SPFacebook: image " + (IsLoggedIn ? "posted" : "not posted, not logged in"));
        if (OnPostingCompleteAction != null)
            OnPostingCompleteAction(new FB_PostResult(IsLoggedIn));
    }

    private class NextFrame : MonoBehaviour
    {
        public Action action;

        private void Update()
        {
            Destroy(gameObject);
            action();
        }
    }
}
