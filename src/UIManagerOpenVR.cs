/*
 * OpenVR handlers for the game state machine: the menu hooks do nothing, and entering the loaded
 * stage shows the tutorial and camera, then fades in. Fire1 starts play, and Escape returns to the
 * menu.
 */
using UnityEngine;
using System.Collections;

public class UIManagerOpenVR : UIManager
{
	public override void EnterMenu()
	{
	}

	public override void UpdateMenu()
	{
	}

	public override void ExitMenu()
	{
	}

	public override IEnumerator EnterLoaded(Player player)
	{
		if (player)
		{
			if (Tutorial)
			{
				Instantiate(Tutorial, player.transform);
			}
			player.MainCamera.gameObject.SetActive(true);
		}

		yield return ScreenFade.Instance.FadeIn(1f);
	}

	public override void UpdateLoaded()
	{
		if (Input.GetButtonDown("Fire1"))
		{
			IController<GameController>.Instance.ChangeState(GameStateEnum.PLAYING);
		}
	}

	public override void ExitLoaded()
	{
	}

	public override void BackToMenu()
	{
		// Reacts on key release with no debounce, and ignores presses made in the menu or while
		// loading.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (IController<GameController>.Instance.StateMachine.GetCurrentState().State != GameStateEnum.MENU)
			{
				if (IController<GameController>.Instance.StateMachine.GetCurrentState().State != GameStateEnum.LOADING)
				{
					IController<GameController>.Instance.ChangeState(GameStateEnum.MENU);
				}
			}
		}
	}
}
