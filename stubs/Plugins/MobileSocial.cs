// Stands in for Stan's Assets Mobile Social Plugin (SPFacebook, FB_PostResult). There is no network
// and no Facebook session, so a post is not made and reports failure through OnPostingCompleteAction.
using System;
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

    public static SPFacebook Instance
    {
        get { return instance ?? (instance = new SPFacebook()); }
    }

    public void PostImage(string caption, Texture2D image)
    {
        Debug.Log("SPFacebook: not logged in, image not posted");
        if (OnPostingCompleteAction != null)
            OnPostingCompleteAction(new FB_PostResult(false));
    }
}
