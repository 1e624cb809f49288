/*
 * Captures the screen to a fixed file name, hands that file from persistentDataPath to the device
 * share sheet, and deletes it on request.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 스크린샷 공유.. 화면을 persistentDataPath에 파일로 남기고, 기기의 공유 창에 넘긴다.
/// </summary>
public class NativeShareManager : SceneSingleton<NativeShareManager>
{
	private const string SCREENSHOT_FILE_NAME = "screenshot.png";

	/// <summary>
	/// Returns the bare file name, not a path; ShareScreenshotShare and DeleteScreenshot join it
	/// with persistentDataPath.
	/// </summary>
	public string MakeScreenshot()
	{
		ScreenCapture.CaptureScreenshot(SCREENSHOT_FILE_NAME);
		Debug.Log("NativeShareManager :: screenshot " + SCREENSHOT_FILE_NAME);
		return SCREENSHOT_FILE_NAME;
	}

	public void DeleteScreenshot()
	{
		File.Delete(Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE_NAME));
	}

	public void ShareScreenshotShare(string fileName, string message, string url, bool chooser)
	{
		ShareSheet.Share(Path.Combine(Application.persistentDataPath, fileName), message, url, chooser);
	}
}
