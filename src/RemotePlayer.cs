/// <summary>
/// PlayerMatchmaking with no members of its own; P2PManager keys these by ID.
/// </summary>
public class RemotePlayer : PlayerMatchmaking
{
}
