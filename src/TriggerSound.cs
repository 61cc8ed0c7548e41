/*
 * On player entry, starts the sound if it is stopped or stops it if it is playing, and blinks if
 * Blink is set. It also makes every Rigidbody on this object and its children non-kinematic.
 */
using UnityEngine;

public class TriggerSound : MonoBehaviour
{
	public bool Blink;
	public AudioSource audio;
	
	void Awake()
	{
		if(this.audio == null)
		{
			this.audio = GetComponent<AudioSource>();
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			if(this.audio)
			{
				if(!this.audio.isPlaying)
				{
					this.audio.Play();
				}
				else
				{
					this.audio.Stop();
				}
			}
			
			if(this.Blink)
			{
				BlinkEffect.Instance.Blink();
			}

			var bodies = GetComponentsInChildren<Rigidbody>();
			for(int i = 0; i < bodies.Length; i++)
			{
				bodies[i].isKinematic = false;	
			}

		}
	}
}
