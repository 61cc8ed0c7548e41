/*
 * Checks the in-app store against the stubbed platform: products listed at boot, saved prices and
 * allowed flags, and the BUYING state on a locked scenario with its outcome in release, debug,
 * offline and purchased setups. The third scenario, index 2 in Scenes.Scenarios and reached with
 * three right clicks, is the unpaid one throughout.
 */
using System.Linq;
using UnityEngine;
using Oculus.Platform;
using Xunit;

public class StoreTests : GameTest
{
	[Fact]
	public void BootSavesEveryProductEncryptedAndLocksTheUnpaidScenario()
	{
		Boot();
		Assert.Equal("$2.99", PlayerConfiguration.GetProductPrice("JUNGLE_FALLS"));
		Assert.Equal("$1.99", PlayerConfiguration.GetProductPrice("VOLCANO"));
		Assert.Equal("0", PlayerConfiguration.GetProductAllowed("JUNGLE_FALLS"));
		// The raw PlayerPrefs entry must differ from the price that PlayerConfiguration returns,
		// so the price is not stored as plain text.
		Assert.NotEqual("$2.99", PlayerPrefs.GetString("JUNGLE_FALLS_PRICE", ""));
		Assert.False(Scenes.Scenarios[2].Allowed);
		Assert.Equal("$2.99", Scenes.Scenarios[2].Price);

		ShowScenario(3);
		Assert.Equal("Jungle Falls", Chooser.Title.text);
		Assert.Equal("Buy", Chooser.PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void InAReleaseBuildTheCheckoutFailsAndTheScenarioStaysLocked()
	{
		Boot();
		ShowScenario(3);
		// A one-frame wait at 60 frames per second catches BUYING before the checkout answers.
		Click("play", 1f / 60);
		Assert.Equal(GameStateEnum.BUYING, State);
		Scenes.Run(5);
		Assert.Equal(GameStateEnum.MENU, State);
		// The failure shows only in the engine log; the scenario stays locked both in memory and
		// in saved configuration.
		Assert.Contains(EngineHost.Log, line => line.Contains("LaunchCheckoutFlowCallback Error"));
		Assert.False(Scenes.Scenarios[2].Allowed);
		Assert.Equal("0", PlayerConfiguration.GetProductAllowed("JUNGLE_FALLS"));
	}

	[Fact]
	public void InADebugBuildTheMessageNamesTheSkuAndBackReturnsToTheMenu()
	{
		Boot(true, true);
		ShowScenario(3);
		Click("play");
		Assert.Equal(GameStateEnum.BUYING, State);
		Assert.Contains("JUNGLE_FALLS", Game.MessageBoxManager.MessageText.text);
		Assert.True(Game.MessageBoxManager.MessageBox.activeSelf);
		// The message box stays open in debug; Escape leaves BUYING for the menu.
		Press(KeyCode.Escape, 5);
		Assert.Equal(GameStateEnum.MENU, State);
	}

	[Fact]
	public void WithNoInternetTheListingStillEnds()
	{
		Boot(true, false, false);
		Assert.Equal(GameStateEnum.MENU, State);
		Assert.Empty(((InAppPurchasedManagerOculus)Game.InAppPurchasedManager).ProductList);
		Assert.Equal("", PlayerConfiguration.GetProductPrice("JUNGLE_FALLS"));
	}

	[Fact]
	public void APurchaseMakesTheScenarioPlayableOnceTheStoreIsListedAgain()
	{
		Boot();
		ShowScenario(3);
		// Registering the purchase before play lets the checkout succeed, returning to the menu
		// within six seconds with the scenario allowed.
		PlatformService.AddPurchase("JUNGLE_FALLS");
		Click("play");
		Scenes.Run(6);
		Assert.Equal(GameStateEnum.MENU, State);
		Assert.True(Scenes.Scenarios[2].Allowed);

		// The button changes to Play only after moving away and back; play then shows the
		// multiplayer button instead of buying.
		Click("left", 4);
		Click("right", 4);
		Assert.Equal("Play", Chooser.PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite.name);
		Click("play");
		Assert.True(Chooser.GetComponent<Animator>().GetBool("MultiPlayerButtonShow"));
	}
}
