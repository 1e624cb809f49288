/*
 * Schedules and cancels Android local notifications by calling static methods on a Java plugin
 * class through Unity's Android bridge. The two short overloads turn a fire date or a time span
 * into whole seconds and pass them to the full overload. The full overload packs the color into
 * one ARGB int and converts seconds to milliseconds before the call. Each method opens its own
 * AndroidJavaClass and disposes it when the call returns.
 */
using System;
using UnityEngine;

internal class AndroidLocalNotification
{
	public enum NotificationExecuteMode
	{
		Inexact,
		Exact,
		ExactAndAllowWhileIdle
	}

    public static void SendNotification(int id, DateTime fireDate, string title, string message, Color color)
	{
		// DateTime.Now is local time, so fireDate is compared as local time, and a date already
		// past gives a negative delay.
		var delay = fireDate - System.DateTime.Now;
		// The cast drops fractional seconds, so a delay of 90.9 s is sent as 90 s.
		SendNotification(id, (long)delay.TotalSeconds, title, message, color, true, true, true, string.Empty, NotificationExecuteMode.Inexact);
	}
	
    public static void SendNotification(int id, TimeSpan delay, string title, string message)
	{
		SendNotification(id, (long)delay.TotalSeconds, title, message, Color.white, true, true, true, string.Empty, NotificationExecuteMode.Inexact);
	}

	public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "", NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
	{
		using AndroidJavaClass pluginClass = new AndroidJavaClass(fullClassName);
		// Packs the Color32 bytes as 0xAARRGGBB. For example, opaque white (255,255,255,255) gives
		// -1, because alpha 255 shifted by 24 sets the sign bit.
		int color = (bgColor.a << 24) | (bgColor.r << 16) | (bgColor.g << 8) | bgColor.b;
		// The delay is multiplied by 1000 to get milliseconds, the booleans go as 0 or 1, and
		// executeMode goes as its enum ordinal. The message is passed in two argument positions.
		pluginClass.CallStatic("SetNotification", id, delay * 1000L, title, message, message, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "app_icon", color, (int)executeMode, mainActivityClassName);
	}

    public static void CancelNotification(int id)
	{
		using AndroidJavaClass pluginClass = new AndroidJavaClass(fullClassName);
		pluginClass.CallStatic("CancelPendingNotification", id);
	}
	
    public static void CancelAllNotifications()
	{
		using AndroidJavaClass pluginClass = new AndroidJavaClass(fullClassName);
		pluginClass.CallStatic("CancelAllPendingNotifications");
	}
	
	private static string fullClassName = "com.pribezo.utility.LocalNotificationManager";
	private static string mainActivityClassName = "com.unity3d.player.UnityPlayerActivity";
}
