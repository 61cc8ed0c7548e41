/*
 * Pairs a platform user with its avatar; ID reads the user's ID.
 */
using Oculus.Platform.Models;

public class PlayerMatchmaking
{
	public User User;
	public OvrAvatar OvrAvatar;

	public ulong ID
	{
		get
		{
			return User.ID;
		}
	}
}
