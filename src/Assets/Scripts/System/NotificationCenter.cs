/*
 * Dispatches named notifications to lists of callbacks: observers register per name,
 * SendNotification calls them at once with a Notification carrying the name and optional userInfo,
 * and PostNotification defers that send through a coroutine on this singleton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Notification
{
	public string name;
	public IDictionary userInfo;

	public Notification(string name, IDictionary userInfo)
	{
		this.name = name;
		this.userInfo = userInfo;
	}
}

/// <summary>
/// 이름(Message.X)으로 알림을 주고받는다. Send는 바로, Post는 다음 프레임(또는 delay초 뒤)에 전달.
/// </summary>
public class NotificationCenter : SceneSingleton<NotificationCenter>
{
	private Dictionary<string, List<Action<Notification>>> observerDict = new Dictionary<string, List<Action<Notification>>>();

	public void AddObserver(Action<Notification> observer, string name, object sender = null)
	{
		List<Action<Notification>> observers;
		if (!observerDict.TryGetValue(name, out observers))
		{
			observers = new List<Action<Notification>>();
			observerDict.Add(name, observers);
		}

		// Registering the same callback twice under one name keeps a single entry, so it runs once
		// per send.
		if (!observers.Contains(observer))
		{
			observers.Add(observer);
		}
	}

	/// <summary>
	/// Removes the callback from every name's list; lists left empty stay in the dictionary.
	/// </summary>
	public void RemoveObserver(Action<Notification> observer)
	{
		foreach (List<Action<Notification>> observers in observerDict.Values)
		{
			observers.Remove(observer);
		}
	}

	public void SendNotification(string name, IDictionary userInfo = null)
	{
		List<Action<Notification>> observers;
		if (!observerDict.TryGetValue(name, out observers))
		{
			return;
		}

		Notification notification = new Notification(name, userInfo);

		// 핸들러가 도중에 등록/해제해도 되도록 복사본으로 돈다.
		foreach (Action<Notification> observer in observers.ToArray())
		{
			// A handler that ran earlier in this loop may have removed this one from the live
			// list, so it is skipped.
			if (!observers.Contains(observer))
			{
				continue;
			}

			// 파괴된 오브젝트의 핸들러는 버린다.
			if (observer.Target is UnityEngine.Object owner && owner == null)
			{
				// Unity's overloaded == reports a destroyed object as null although the reference
				// remains, so its handler is dropped from the live list instead of being called.
				observers.Remove(observer);
				continue;
			}

			observer(notification);
		}
	}

	public void PostNotification(string name, IDictionary userInfo = null)
	{
		StartCoroutine(PostNotificationCoroutine(name, userInfo, 0f));
	}

	public void PostNotification(string name, IDictionary userInfo, float delay)
	{
		StartCoroutine(PostNotificationCoroutine(name, userInfo, delay));
	}

	// delay는 실제 시간: 광고와 팝업이 Time.timeScale을 0으로 멈춘 동안에도 도착해야 한다.
	IEnumerator PostNotificationCoroutine(string name, IDictionary userInfo, float delay)
	{
		// A delay of zero or less still waits one frame, so a post never reaches observers in the
		// frame it was made.
		if (delay > 0f)
		{
			yield return new WaitForSecondsRealtime(delay);
		}
		else
		{
			yield return null;
		}

		SendNotification(name, userInfo);
	}
}
