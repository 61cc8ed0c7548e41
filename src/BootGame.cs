using System.Collections;

/// <summary>
/// Lists the store's products and purchases, saves them, then goes to the menu.
/// </summary>
public class BootGame : GameState
{
	public override IEnumerator Enter(GameStateEnum OldState)
	{
		InAppPurchasedManager store = IController<GameController>.Instance.InAppPurchasedManager;
		StartCoroutine(store.Initialize());
		while (!store.AlreadyListed)
		{
			yield return null;
		}
		store.UpdateProductInformation();
		IController<GameController>.Instance.ChangeState(GameStateEnum.MENU);
	}

	public override IEnumerator Exit(GameStateEnum NewState)
	{
		yield break;
	}

	public override void UpdateState()
	{
	}
}
