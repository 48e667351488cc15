// Stands in for UniAndroidPermission (Android runtime permissions): a permission is granted once it is
// requested, for the rest of the process.
using System;
using System.Collections.Generic;

public enum AndroidPermission
{
    READ_EXTERNAL_STORAGE
}

public class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission)
    {
        return granted.Contains(permission);
    }

    public static void RequestPermission(AndroidPermission permission, Action onAllow)
    {
        granted.Add(permission);
        if (onAllow != null)
            onAllow();
    }
}
