/*
 * Drives the game from boot to the scenario menu, into a ride and back, and checks the state
 * machine's current state after each step. Every test starts from a fresh boot, because the
 * GameTest constructor resets the engine host and platform service. The helpers then advance
 * simulated time with Scenes.Run, so each assertion depends on the wait before it.
 * StateMachineTests pins down the transition rules: a state reports InTransition while it is
 * entering, a change asked for mid-transition is applied afterwards, and Escape during loading is
 * ignored.
 */
using System.Linq;
using UnityEngine;
using ZenFulcrum.Track;
using Xunit;

public class GameFlowTests : GameTest
{
	[Fact]
	public void BootReachesTheMenuAndTheArrowsBrowseTheScenarios()
	{
		Boot();
		Assert.Equal(GameStateEnum.MENU, State);

		ShowScenario(1);
		Assert.Equal("Alpine Lift", Chooser.Title.text);
		Assert.Equal("Play", Chooser.PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite.name);
		Assert.True(Chooser.AudioPreview.isPlaying);
		// Precision 1 rounds both values to one decimal place, so a speed below 0.05 counts as
		// stopped.
		Assert.Equal(0, Scenes.Scenarios[0].Cart.GetVelocityOnTrack().magnitude, 1);

		// The d-pad advances like a right click; four seconds let the chooser settle before the
		// title is read.
		OVRInput.Press(OVRInput.Button.DpadRight);
		Scenes.Run(4);
		Assert.Equal("Lost Mine", Chooser.Title.text);

		// Two left clicks from the second scenario pass the first and wrap to the last one, which
		// shows Buy rather than Play.
		Click("left", 4);
		Click("left", 4);
		Assert.Equal("Volcano", Chooser.Title.text);
		Assert.Equal("Buy", Chooser.PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite.name);
	}

	[Fact]
	public void AFreeScenarioIsRiddenAloneOnOculus()
	{
		Player player = Load();
		Assert.Equal(GameStateEnum.LOADED, State);
		Assert.True(player.MainCamera.gameObject.activeInHierarchy);
		Assert.NotNull(Object.FindObjectOfType<TutorialUI>());
		Assert.Equal(0, Scenes.FadeMaterial.color.a);
		Assert.Equal(1, AudioListener.volume);

		// Twelve seconds give time for both the bar-closing trigger and the cart's movement, and
		// the player must ride within one unit of the cart.
		Input.Press("Fire1");
		Scenes.Run(12);
		Assert.Equal(GameStateEnum.PLAYING, State);
		Assert.Equal(UnityEngine.Playables.PlayState.Playing, player.timeline.state);
		Assert.Contains("CloseBars", player.CartAnimator.Triggers);
		Assert.True(player.cart.GetVelocityOnTrack().magnitude > 0);
		Assert.True(Vector3.Distance(player.transform.position, player.cart.transform.position) < 1);
	}

	[Fact]
	public void OnOpenVrPlayLoadsAtOnceAndFire1StartsTheRide()
	{
		// Without Oculus, Load skips the single or multi choice, so the play click loads
		// single-player directly and Fire1 starts the ride within 0.2 s.
		Player player = Load(false);
		Assert.Equal(GameStateEnum.LOADED, State);
		Assert.Equal(SimulationType.SINGLEPLAYER, Game.SimulationType);

		Input.Press("Fire1");
		Scenes.Run(0.2f);
		Assert.Equal(GameStateEnum.PLAYING, State);
		Assert.True(player.Playing);
	}

	[Fact]
	public void BackReturnsToAFreshMenuAndAsksToQuitInTheOculusMenu()
	{
		Load();
		Input.Press("Fire1");
		Scenes.Run(1);
		Press(KeyCode.Escape, 4);
		Assert.Equal(GameStateEnum.MENU, State);
		// The ?? folds a null title into the empty string, so both count as a freshly built
		// chooser.
		Assert.Equal("", Chooser.Title.text ?? "");
		Assert.Null(Object.FindObjectOfType<Player>());

		// The counter is read first so that only the Back press is measured; in the menu, Back
		// asks to quit instead of changing state.
		int asked = OVRManager.ConfirmQuitRequests;
		OVRInput.Press(OVRInput.Button.Back);
		Scenes.Run(0.2f);
		Assert.Equal(asked + 1, OVRManager.ConfirmQuitRequests);
		Assert.Equal(GameStateEnum.MENU, State);
	}

	[Fact]
	public void TriggerFinalEndsTheRide()
	{
		Load();
		Enter("TriggerFinal");
		Scenes.Run(4);
		Assert.Equal(GameStateEnum.MENU, State);
	}

	[Fact]
	public void DeathEndsTheRideAndASecondHitAfterTheScreenIsHiddenDoesNothing()
	{
		Load();
		Input.Press("Fire1");
		Scenes.Run(0.5f);
		// The first death hides everything, with culling mask 0, within half a second.
		Enter("Death");
		Scenes.Run(0.5f);
		Assert.Equal(0, Camera.main.cullingMask);
		Enter("Death");
		Scenes.Run(6);
		Assert.Equal(GameStateEnum.MENU, State);
		ScenarioChooser chooser = Chooser;
		Scenes.Run(6);
		// The same chooser instance six seconds later shows that the second hit did not return to
		// the menu again and rebuild it.
		Assert.Same(chooser, Chooser);
	}

	[Fact]
	public void AScenarioWithoutItsBundleShowsTheMessageAndReturnsToTheMenu()
	{
		Boot();
		ShowScenario(2);
		Assert.Equal("Lost Mine", Chooser.Title.text);
		Click("play");
		Click("single");
		Scenes.Run(2);
		// Together with the next check, this requires the localized text rather than the raw key.
		Assert.Equal(Language.Get("MESSAGE_CONNECT_INTERNET_02"), Game.MessageBoxManager.MessageText.text);
		Assert.NotEqual("MESSAGE_CONNECT_INTERNET_02", Game.MessageBoxManager.MessageText.text);
		Scenes.Run(3);
		Assert.Equal(GameStateEnum.MENU, State);
		Assert.Null(Object.FindObjectOfType<Player>());
	}
}

public class StateMachineTests : GameTest
{
	[Fact]
	public void AStateIsInTransitionWhileItsEnterRuns()
	{
		Boot();
		ShowScenario(1);
		Click("play");
		// A 0.05 s wait after the single-player click catches the machine inside LOADING's enter
		// step.
		Click("single", 0.05f);
		Assert.Equal(GameStateEnum.LOADING, State);
		Assert.True(Game.StateMachine.GetCurrentState().InTransition);
		Scenes.Run(4);
		Assert.False(Game.StateMachine.GetCurrentState().InTransition);
	}

	[Fact]
	public void AChangeAskedDuringATransitionIsHonouredAfterIt()
	{
		Boot();
		ShowScenario(1);
		Click("play");
		Click("single", 0.05f);
		// The change is deferred: the state stays LOADING now and becomes MENU within six seconds.
		Game.ChangeState(GameStateEnum.MENU);
		Assert.Equal(GameStateEnum.LOADING, State);
		Scenes.Run(6);
		Assert.Equal(GameStateEnum.MENU, State);
	}

	[Fact]
	public void BackIsIgnoredWhileLoading()
	{
		Boot(false);
		ShowScenario(1);
		Click("play", 0.05f);
		Assert.Equal(GameStateEnum.LOADING, State);
		// Escape during loading has no effect, and four seconds later the load has finished
		// normally.
		Press(KeyCode.Escape, 4);
		Assert.Equal(GameStateEnum.LOADED, State);
	}
}
