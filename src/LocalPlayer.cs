/// <summary>
/// Player record for this device, with an added server-role flag.
/// </summary>
public class LocalPlayer : PlayerMatchmaking
{
	public bool IsServer = false;
}
