using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
    /// <summary>What the screen shows: the scene, the active popups, labels with their text, progress bars.</summary>
    public static class Show
    {
        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==");
            foreach (MonoBehaviour mb in Object.FindObjectsOfType<MonoBehaviour>())
                if (mb.GetType().Name.EndsWith("Popup") && mb.isActiveAndEnabled) sb.AppendLine("popup " + mb.GetType().Name);
            foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
                if (label.enabled && !string.IsNullOrEmpty(label.text)) sb.AppendLine("label " + PathOf(label.transform) + ": " + label.text.Replace("\n", " / "));
            foreach (UIProgressBar bar in Object.FindObjectsOfType<UIProgressBar>())
                sb.AppendLine("bar " + PathOf(bar.transform) + ": " + bar.value.ToString("0.00"));
            return sb.ToString().TrimEnd();
        }
    }
}
