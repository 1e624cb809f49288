/*
 * Schedules and cancels Android local notifications, keeping a saved dictionary from each message
 * key to the id of the notification last scheduled for it. Scheduling under a key that is already
 * stored cancels the earlier notification first, so the map holds only the newest id per key.
 * Removing one notification or all of them looks the ids up in the same saved map, and clearing
 * all cancels every stored id before the saved file is reset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class LocalNotification
{
    // LocalNotification id 정보를 저장할 파일이름.
    public static string LOCAL_NOTIFICATION_FILE_NAME = "schduled_notification_id_data";

    /// <summary>
	/// FireDate에 푸시로 알림
	/// </summary>
	/// <param name="FireDate">알림을 시작하는 시간</param>
	/// <param name="title">Notification Title</param>
	/// <param name="message">Notification Message</param>
	public static void AddPushNotification(DateTime fireDate, string title, string message)
    {
        // The long tick count is truncated to its low 32 bits, so the id can be negative, and two
        // calls within the same tick would get the same id.
        int id = (int)DateTime.Now.Ticks;
        {
            Dictionary<string, int> notificationIdDict = Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME);
            if (notificationIdDict.ContainsKey(message))
            {
                AndroidLocalNotification.CancelNotification(notificationIdDict[message]);
            }
            // The map is keyed by the untranslated message, so it is written before the message is
            // localized below; RemovePushNotification must be given that same key.
            notificationIdDict[message] = id;
            Utility.saveDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME, notificationIdDict);
            message = Localization.Get(message, true);
            AndroidLocalNotification.SendNotification(id, fireDate, title, message, Color.clear);
        }
    }

    /// <summary>
	/// 모든 LocalNotification을 삭제.. 
	/// </summary>
    public static void RemoveAllPushNotification()
    {
        var notificationIds = Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME).Values;

        foreach (var item in notificationIds)
        {
            AndroidLocalNotification.CancelNotification(item);
        }
        // The saved file is reset only after every stored id has been cancelled, so no scheduled
        // id is forgotten while it is still pending.
        Utility.resetSavedData(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME);
    }

    /// <summary>
	/// 특정 LocalNotification 취소합니다.
	/// </summary>
	/// <param name="message">취소할 Notification의 message</param>
	public static void RemovePushNotification(string message)
    {
        Dictionary<string, int> notificationIdDict = Utility.loadDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME);
        if (notificationIdDict.ContainsKey(message))
        {
            int id = notificationIdDict[message];
            AndroidLocalNotification.CancelNotification(id);
            notificationIdDict.Remove(message);
        }
        // The map is saved even when the key was absent, which rewrites the file unchanged.
        Utility.saveDictionary<string, int>(LocalNotification.LOCAL_NOTIFICATION_FILE_NAME, notificationIdDict);
    }
}
