using System.Collections;
using UnityEngine.SceneManagement;

public class MENU : GameState
{
	public override IEnumerator Enter(GameStateEnum OldState)
	{
		GameController game = IController<GameController>.Instance;
		if (OldState == GameStateEnum.BUYING)
		{
			// A purchase may have been made, so the store is listed again before the scenarios are unlocked.
			yield return StartCoroutine(game.InAppPurchasedManager.Initialize());
			game.InAppPurchasedManager.UpdateProductInformation();
		}
		if (game.SimulationType == SimulationType.MULTIPLAYER)
		{
			game.PlatformManager.Cancel();
		}
		// The boot scene is the menu scene, so it is only loaded again when coming back from elsewhere.
		if (OldState != GameStateEnum.BootGame)
		{
			SoundFade.Instance.FadeOut(1f);
			yield return ScreenFade.Instance.FadeOut(1f);
			yield return SceneManager.LoadSceneAsync(0);
			yield return ScreenFade.Instance.FadeIn(1f);
		}

		foreach (Scenario scenario in game.ScenarioManager.Chooser.Scenarios)
		{
			scenario.Allowed = PlayerConfiguration.GetProductAllowed(scenario.SKU) == "1";
			scenario.Price = PlayerConfiguration.GetProductPrice(scenario.SKU);
		}
		yield return SoundFade.Instance.FadeIn(1f);
		game.UIManager.EnterMenu();
	}

	public override IEnumerator Exit(GameStateEnum NewState)
	{
		IController<GameController>.Instance.UIManager.ExitMenu();
		yield break;
	}

	public override void UpdateState()
	{
		IController<GameController>.Instance.UIManager.UpdateMenu();
	}
}
