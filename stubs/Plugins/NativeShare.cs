// Stand-in for the device's share sheet (the share intent a native share plug-in opens): it keeps what it was last handed and logs it.
using UnityEngine;

public static class ShareSheet
{
    public static string lastFilePath;
    public static string lastText;
    public static string lastUrl;
    public static bool lastChooser;

    public static void Share(string filePath, string text, string url, bool chooser)
    {
        lastFilePath = filePath;
        lastText = text;
        lastUrl = url;
        lastChooser = chooser;
        Debug.Log("[share] " + filePath + " \"" + text + "\"" + (string.IsNullOrEmpty(url) ? "" : " " + url));
    }
}
