/*
 * Ends the run when the player touches this trigger while the main camera renders at least one
 * layer: it fades the screen, plays this object's sound, fades the audio, then calls the player's
 * EndScenario.
 */
using UnityEngine;
using System.Collections;

public class Death : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player") && Camera.main != null && Camera.main.cullingMask != 0)
		{
			ScreenFade.Instance.FadeOut(0.25f);
			StartCoroutine(SplashAndReload());
		}
	}

	IEnumerator SplashAndReload()
	{
		float fadeTime = 1.0f;
		var audio = this.GetComponent<AudioSource>();
		if(audio)
		{
			audio.Play();
			// Waits so that the one-second sound fade finishes with the clip; a 3 s clip waits 2 s
			// before the fade starts.
			yield return new WaitForSeconds(audio.clip.length - fadeTime);
		}
		yield return SoundFade.Instance.FadeOut(fadeTime);
		FindObjectOfType<Player>().EndScenario();
	}
}
