/*
 * Starts the scene's Player when entered; leaving and per-frame updates do nothing.
 */
using System.Collections;

public class PLAYING : GameState
{
	public override IEnumerator Enter(GameStateEnum OldState)
	{
		FindObjectOfType<Player>().Play();
		yield break;
	}

	public override IEnumerator Exit(GameStateEnum NewState)
	{
		yield break;
	}

	public override void UpdateState()
	{
	}
}
