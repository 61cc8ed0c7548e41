using System.Collections;
using UnityEngine;

/// <summary>
/// What the game states ask of the headset's user interface; UIManagerOculus and UIManagerOpenVR answer it.
/// </summary>
public abstract class UIManager : MonoBehaviour
{
	public GameObject Tutorial;

	public abstract void EnterMenu();
	public abstract void UpdateMenu();
	public abstract void ExitMenu();
	public abstract IEnumerator EnterLoaded(Player player);
	public abstract void UpdateLoaded();
	public abstract void ExitLoaded();
	public abstract void BackToMenu();
}
