/*
 * On player entry, fades one source out and stops it, while fading another in from silence, both
 * over fadeTime. isFading blocks new triggers until a fade ends.
 */
using System.Collections;
using UnityEngine;

public class TriggerChangeSound : MonoBehaviour 
{
	public AudioSource audioTofadeOut;
	public AudioSource audioTofadeIn;
	bool isFading;
	
	public float fadeTime = 2.0f;
	YieldInstruction fadeInstruction = new WaitForEndOfFrame();
	
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") 
		   && 
		   !isFading)
		{
			if(this.audioTofadeOut != null)
			{
				StartCoroutine(FadeOut(this.audioTofadeOut));
			}
			if(this.audioTofadeIn != null)
			{
				StartCoroutine(FadeIn(this.audioTofadeIn));
			}
			
		}
	}
	
	IEnumerator FadeIn(AudioSource audio)
	{
		float elapsedTime = 0;
		// The source's starting volume becomes the ceiling for the fade-in.
		float maxVolume = audio.volume;
		audio.volume = 0;
		float volume = 0;
		isFading = true;
		
		audio.Play();
		
		while(elapsedTime < this.fadeTime)
		{
			elapsedTime += Time.deltaTime;
			// With fadeTime 2 and a ceiling of 0.5, the volume is 0.3 after 0.6 s and holds at 0.5
			// from 1 s on.
			volume = Mathf.Clamp01(elapsedTime/this.fadeTime);
			audio.volume = Mathf.Clamp(volume, 0, maxVolume);
			yield return fadeInstruction;
		}
		
		this.isFading = false;
	}
	
	IEnumerator FadeOut(AudioSource audio)
	{
		float elapsedTime = 0;
		float volumeInit = audio.volume;
		float volume = 0;
		isFading = true;
		
		while(elapsedTime < this.fadeTime)
		{
			elapsedTime += Time.deltaTime;
			// Starting from 1.0 with a 2 s fade, the volume is 0.5 after 1 s.
			volume = volumeInit - Mathf.Clamp01(elapsedTime/this.fadeTime);
			audio.volume = volume;
			yield return fadeInstruction;
		}
		
		audio.Stop();
		isFading = false;
	}
}
