/*
 * Plays the director on player entry; PreStartTimeline plays it, waits to the end of the frame,
 * then pauses it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

public class TriggerTimeline : MonoBehaviour
{

	public PlayableDirector timeline;
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") 
		   && this.timeline != null)
		{
			timeline.Play();
		}
	}

	IEnumerator PreStartTimeline()
	{
		this.timeline.Play();
		yield return new WaitForEndOfFrame();
		this.timeline.Pause();
	}
}
