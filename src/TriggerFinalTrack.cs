/*
 * When any collider enters, plays this object's sound after 2 s; 4.75 s later it hides the track
 * and disables the cart component.
 */
using UnityEngine;
using System.Collections;

public class TriggerFinalTrack : MonoBehaviour 
{
	public ZenFulcrum.Track.Track track;
	public ZenFulcrum.Track.TrackCart cart;
				
	void OnTriggerEnter(Collider other)
	{
		StartCoroutine(Play());
	}

	IEnumerator Play()
	{
		yield return new WaitForSeconds(2.0f);
		GetComponent<AudioSource>().Play();

		yield return new WaitForSeconds(4.75f);
		this.track.gameObject.SetActive(false);
		this.cart.enabled = false;
	}
}
