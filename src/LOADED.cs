using System.Collections;

public class LOADED : GameState
{
	public override IEnumerator Enter(GameStateEnum OldState)
	{
		// The UI goes on after the transition: a multiplayer ride waits there for the other player, and back can
		// cancel that wait.
		StartCoroutine(IController<GameController>.Instance.UIManager.EnterLoaded(FindObjectOfType<Player>()));
		yield return SoundFade.Instance.FadeIn(1f);
	}

	public override IEnumerator Exit(GameStateEnum NewState)
	{
		IController<GameController>.Instance.UIManager.ExitLoaded();
		yield break;
	}

	public override void UpdateState()
	{
		IController<GameController>.Instance.UIManager.UpdateLoaded();
	}
}
