// Stand-in for Unity's UI namespaces: UnityEngine.UI.Image (colour and fill kept), and the namespaces UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.Playables and UnityEngine.AI, which the scripts only name in a using.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_FillAmount = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}

namespace UnityEngine.Events
{
    internal static class Namespace { }
}

namespace UnityEngine.EventSystems
{
    internal static class Namespace { }
}

namespace UnityEngine.Playables
{
    internal static class Namespace { }
}

namespace UnityEngine.AI
{
    internal static class Namespace { }
}
