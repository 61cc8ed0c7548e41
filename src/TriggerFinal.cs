/*
 * On player entry, waits Delay seconds if it is positive, fades the sound over half a second, then
 * ends the player's scenario.
 */
using UnityEngine;
using System.Collections;

public class TriggerFinal : MonoBehaviour
{
	public float Delay;
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			StartCoroutine(End());
		}
	}

	IEnumerator End()
	{
		if(this.Delay > 0)
		{
			yield return new WaitForSeconds(this.Delay);
		}
		yield return SoundFade.Instance.FadeOut(0.5f);
		FindObjectOfType<Player>().EndScenario();
	}
}
