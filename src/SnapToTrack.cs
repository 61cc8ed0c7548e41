/*
 * When the player enters and its cart has no track, aligns the cart to this trigger and puts it on
 * track. It then frees the cart's Rigidbody constraints, plays the sound if it is not already
 * playing, and blinks.
 */
using UnityEngine;

public class SnapToTrack : MonoBehaviour 
{
	public ZenFulcrum.Track.Track track;
	
	Transform tr;
	AudioSource audio;
	
	void Awake()
	{
		tr			= transform;
		audio = GetComponent<AudioSource>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			Player player = other.transform.GetComponent<Player>();
			ZenFulcrum.Track.TrackCart cart = player.cart;

			// A cart that is already on a track is left alone.
			if(cart != null && cart.CurrentTrack == null)
			{
				Transform cartTr = cart.transform;
				cartTr.rotation = tr.rotation;
				cart.CurrentTrack = this.track;
				Rigidbody body = cartTr.GetComponent<Rigidbody>();
				body.constraints = RigidbodyConstraints.None;

				if(this.audio != null && !this.audio.isPlaying)
				{
					audio.Play();
				}
				BlinkEffect.Instance.Blink();
			}
		}
	}
}
