/*
 * Any collider entering this trigger makes the scenario chooser present its current scenario.
 */
using UnityEngine;

public class TriggerStopPoint : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		IController<GameController>.Instance.ScenarioManager.Chooser.OnStopPoint();
	}
}
