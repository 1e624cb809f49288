// Stand-in for the Amazon GameCircle plug-in (global GameCircleSocial and GameCircleManager): the local social platform under its name.
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCircleSocial : Local
{
    private static GameCircleSocial instance;

    private GameCircleSocial() : base("gamecircle") { }

    public static GameCircleSocial Instance { get { return instance ?? (instance = new GameCircleSocial()); } }
}

/// <summary>The plug-in's scene object; the game only creates it.</summary>
public class GameCircleManager : MonoBehaviour
{
}
