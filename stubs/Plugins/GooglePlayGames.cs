// Stand-in for the Google Play Games plug-in (GooglePlayGames.PlayGamesPlatform): the local social platform under its name.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        private static PlayGamesPlatform instance;

        private PlayGamesPlatform() : base("playgames") { }

        /// <summary>Makes Play Games the platform Social's calls go to.</summary>
        public static PlayGamesPlatform Activate()
        {
            if (instance == null) instance = new PlayGamesPlatform();
            Social.Active = instance;
            Debug.Log("[social] playgames: activated");
            return instance;
        }
    }
}
