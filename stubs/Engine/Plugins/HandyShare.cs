// Stand-in for the native share plug-in: a share is recorded in Log (with the image file's state) instead of leaving the app.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class HandyShare
{
    public enum RegisterPlatformType { Weixin }
    public enum ShareTo { Weixin, WeixinMoments }

    // What the app asked the share SDK to do, in order; each is logged too.
    public static readonly List<string> Log = new List<string>();

    public static void RegisterPlatform(RegisterPlatformType platform, string appId)
    {
        Record("register " + platform + " appId=" + appId);
    }

    public static void ShareImage(ShareTo to, string imageFilePath, string title)
    {
        FileInfo f = new FileInfo(imageFilePath);
        Record("share image to " + to + ": " + imageFilePath + " (" + (f.Exists ? f.Length + " bytes" : "missing") + "), title=" + title);
    }

    static void Record(string entry)
    {
        Log.Add(entry);
        Debug.Log("HandyShare: " + entry);
    }
}
