using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 뒤로 가기 키(Escape). 켜져 있는 BackKey 중 마지막에 켜진 것이 씬에서 연결한 onBackKey 를 실행한다.
/// </summary>
public class BackKey : MonoBehaviour
{
    public List<EventDelegate> onBackKey = new List<EventDelegate>();

    static List<BackKey> enabledBackKeys = new List<BackKey>();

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
        // 마지막에 켜진 BackKey 만 처리한다
        if (Input.GetKeyDown(KeyCode.Escape) && enabledBackKeys[enabledBackKeys.Count - 1] == this)
        {
            EventDelegate.Execute(onBackKey);
        }
    }
}
