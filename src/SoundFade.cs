/*
 * FadeIn and FadeOut start one coroutine on this component that lerps from the volume present at
 * its start to 1 or 0 over the given seconds. The target is written again after the loop, so a
 * time of 0 or less jumps straight to it. Awake publishes Instance, which MENU reaches for.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a source's volume, or the listener's volume when no source is given.
/// </summary>
public class SoundFade : MonoBehaviour
{
	public static SoundFade Instance;

	void Awake()
	{
		Instance = this;
	}

	public Coroutine FadeIn(float time, AudioSource source = null)
	{
		return StartCoroutine(Fade(time, 1, source));
	}

	public Coroutine FadeOut(float time, AudioSource source = null)
	{
		return StartCoroutine(Fade(time, 0, source));
	}

	private IEnumerator Fade(float time, float volume, AudioSource source)
	{
		bool listener = source == null;
		float startVolume = listener ? AudioListener.volume : source.volume;
		float elapsed = 0;
		while (elapsed < time)
		{
			elapsed += Time.deltaTime;
			SetVolume(listener, source, Mathf.Lerp(startVolume, volume, elapsed / time));
			yield return null;
		}
		SetVolume(listener, source, volume);
	}

	private void SetVolume(bool listener, AudioSource source, float volume)
	{
		if (listener)
		{
			AudioListener.volume = volume;
		}
		else
		{
			source.volume = volume;
		}
	}
}
