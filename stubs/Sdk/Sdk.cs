// Stand-ins for the ad SDK and the analytics SDK: a video counts as watched to its end at once, and
// analytics events are only logged.
using System;
using UnityEngine;

public class CytarenSdk
{
    private static CytarenSdk instance;

    public static CytarenSdk Instance
    {
        get { return instance ?? (instance = new CytarenSdk()); }
    }

    public static DateTime LastWatchTime { get; private set; }

    public bool Released { get; private set; }

    public void ReleaseSdk()
    {
        Released = true;
    }

    public static void PlayVideo(Action onWatched)
    {
        onWatched();
    }

    public static void SetLastWatchTime()
    {
        LastWatchTime = DateTime.Now;
    }
}

public class FlurryLogger
{
    private static FlurryLogger instance;

    public static FlurryLogger Instance
    {
        get { return instance ?? (instance = new FlurryLogger()); }
    }

    public void PVP_Pressed()
    {
        Debug.Log("Flurry: PVP_Pressed");
    }

    public void Change_name()
    {
        Debug.Log("Flurry: Change_name");
    }
}
