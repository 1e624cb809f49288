using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 뒤로 가기 키(Escape). 켜져 있는 BackKey 중 마지막에 켜진 것이 씬에서 연결한 onBackKey 를 실행한다.
/// </summary>
public class BackKey : MonoBehaviour
{
    public List<EventDelegate> onBackKey = new List<EventDelegate>();

    /// <summary>
    /// Shared by all instances, in order of enabling. Removing and then re-adding moves a
    /// re-enabled key to the end.
    /// </summary>
    static List<BackKey> enabledBackKeys = new List<BackKey>();
    static bool handled;

    void OnEnable()
    {
        enabledBackKeys.Remove(this);
        enabledBackKeys.Add(this);
    }

    void OnDisable()
    {
        enabledBackKeys.Remove(this);
    }

    void Update()
    {
        // 마지막에 켜진 BackKey 만, 한 번 누름에 한 번 처리한다 (처리하며 꺼진 BackKey 다음 것이 같은 누름을 또 받지 않게)
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            handled = false;
            return;
        }
        // The list is non-empty here, because Update only runs on an enabled instance, which
        // OnEnable has listed.
        if (!handled && enabledBackKeys[enabledBackKeys.Count - 1] == this)
        {
            handled = true;
            EventDelegate.Execute(onBackKey);
        }
    }
}
