/*
 * Abstract state component: Enter and Exit are coroutines given the state being left or entered,
 * and UpdateState does per-frame work.
 */
using System.Collections;
using UnityEngine;

public enum GameStateEnum
{
	BootGame,
	MainMenu,
	Playing,
	MENU,
	BUYING,
	LOADING,
	LOADED,
	PLAYING
}

public abstract class GameState : MonoBehaviour
{
	public bool InTransition;
	public GameStateEnum State;
	
	public abstract IEnumerator Enter(GameStateEnum OldState);
	public abstract IEnumerator Exit(GameStateEnum NewState);
	public abstract void UpdateState();
}
