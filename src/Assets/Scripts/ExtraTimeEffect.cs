/*
 * Shows a "+N" label whose font grows with N, so 3 gives size 55.
 */
using UnityEngine;


public class ExtraTimeEffect : MonoBehaviour
{
    public UILabel label;

    public void SetTime(int time)
    {
        label.text = string.Format("+{0}", time);
        label.fontSize = 40 + time * 5;
    }

}
