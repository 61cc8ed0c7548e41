using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one GameState per state. A change runs Exit of the old state and Enter of the new one as coroutines;
/// a change asked during a transition is honoured once the transition ends.
/// </summary>
public class StateMachine : MonoBehaviour
{
	private Dictionary<GameStateEnum, GameState> States;
	private GameState CurrentState;
	private bool Changing;
	private bool HasPendingState;
	private GameStateEnum PendingState;

	void Awake()
	{
		States = new Dictionary<GameStateEnum, GameState>();
		AddState<BootGame>(GameStateEnum.BootGame);
		AddState<MENU>(GameStateEnum.MENU);
		AddState<BUYING>(GameStateEnum.BUYING);
		AddState<LOADING>(GameStateEnum.LOADING);
		AddState<LOADED>(GameStateEnum.LOADED);
		AddState<PLAYING>(GameStateEnum.PLAYING);
	}

	private void AddState<T>(GameStateEnum state) where T : GameState
	{
		T gameState = gameObject.AddComponent<T>();
		gameState.State = state;
		States.Add(state, gameState);
	}

	public GameState GetCurrentState()
	{
		return CurrentState;
	}

	public bool ChangePending
	{
		get
		{
			return HasPendingState;
		}
	}

	public void ChangeState(GameStateEnum state)
	{
		if (Changing)
		{
			PendingState = state;
			HasPendingState = true;
			return;
		}
		StartCoroutine(Transition(state));
	}

	private IEnumerator Transition(GameStateEnum state)
	{
		Changing = true;
		GameStateEnum oldState = state;
		if (CurrentState != null)
		{
			oldState = CurrentState.State;
			CurrentState.InTransition = true;
			yield return StartCoroutine(CurrentState.Exit(state));
			CurrentState.InTransition = false;
		}

		CurrentState = States[state];
		CurrentState.InTransition = true;
		yield return StartCoroutine(CurrentState.Enter(oldState));
		CurrentState.InTransition = false;
		Changing = false;

		if (HasPendingState)
		{
			HasPendingState = false;
			ChangeState(PendingState);
		}
	}
}
