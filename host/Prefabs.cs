using UnityEngine;

namespace Host
{
    /// <summary>The prefabs Resources loads: blank placeholders carrying the game's component, named as the data names them.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
        }
    }
}
