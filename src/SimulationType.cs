/// <summary>
/// Whether a session is single- or multiplayer; MENU calls PlatformManager.Cancel for MULTIPLAYER.
/// </summary>
public enum SimulationType
{
	SINGLEPLAYER,
	MULTIPLAYER
}
