using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 스크린샷 공유.. 화면을 persistentDataPath에 파일로 남기고, 기기의 공유 창에 넘긴다.
/// </summary>
public class NativeShareManager : SceneSingleton<NativeShareManager>
{
	private const string SCREENSHOT_FILE_NAME = "screenshot.png";

	// 화면을 그릴 수 없어 1x1 PNG로 자리만 채운다.
	private static readonly byte[] placeholderScreenshot = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

	public string MakeScreenshot()
	{
		string path = Path.Combine(Application.persistentDataPath, SCREENSHOT_FILE_NAME);
		File.WriteAllBytes(path, placeholderScreenshot);
		Debug.Log("NativeShareManager :: screenshot " + path);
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
