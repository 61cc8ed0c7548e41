using UnityEngine;

public abstract class PlayerStarter : MonoBehaviour
{
	public abstract void Play();

	/// <summary>
	/// The ride is over: back to the menu.
	/// </summary>
	public void EndScenario()
	{
		IController<GameController>.Instance.ChangeState(GameStateEnum.MENU);
	}
}
