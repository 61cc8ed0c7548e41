/*
 * A game state whose entry starts a store purchase for the SKU of the scenario chosen to load, and
 * does nothing else.
 */
using System.Collections;

public class BUYING : GameState
{
	public override IEnumerator Enter(GameStateEnum OldState)
	{
		GameController game = IController<GameController>.Instance;
		game.InAppPurchasedManager.InitiatePurchase(game.ScenarioManager.CurrentScenarioToLoad.SKU);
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
