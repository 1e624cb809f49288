// Stand-in for Unity's ScreenCapture: nothing is rendered, so a capture writes a 1 x 1 PNG where Unity would write the screen.
using System;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        private static readonly byte[] blankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        /// <summary>Writes the capture to filename, relative to persistentDataPath as on a device.</summary>
        public static void CaptureScreenshot(string filename)
        {
            // Written at once, unlike Unity's end-of-frame write.
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), blankPng);
        }
    }
}
