public enum AndroidPlatformType
{
	PlayGames,
	GameCircle,
}
