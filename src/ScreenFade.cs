/*
 * FadeIn and FadeOut run a Fade coroutine on this component that moves the alpha of FadeMaterial
 * from its current value to 0 or 1. The camera is blanked only once FadeOut ends, and FadeIn
 * restores the saved mask first, so the scene shows while the overlay clears.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades an overlay in front of the camera. A finished fade-out also stops the camera from drawing (culling mask 0).
/// </summary>
public class ScreenFade : MonoBehaviour
{
	public static ScreenFade Instance;
	public Material FadeMaterial;
	/// <summary>
	/// -1 sets every layer, so a FadeIn with no earlier FadeOut restores a full mask.
	/// </summary>
	private int savedCullingMask = -1;

	void Awake()
	{
		Instance = this;
	}

	public Coroutine FadeIn(float time)
	{
		Camera camera = Camera.main;
		if (camera && camera.cullingMask == 0)
		{
			camera.cullingMask = savedCullingMask;
		}
		return StartCoroutine(Fade(time, 0));
	}

	public Coroutine FadeOut(float time)
	{
		return StartCoroutine(FadeOutRoutine(time));
	}

	private IEnumerator FadeOutRoutine(float time)
	{
		yield return StartCoroutine(Fade(time, 1));
		Camera camera = Camera.main;
		if (camera && camera.cullingMask != 0)
		{
			savedCullingMask = camera.cullingMask;
			camera.cullingMask = 0;
		}
	}

	private IEnumerator Fade(float time, float alpha)
	{
		Color color = FadeMaterial.color;
		float startAlpha = color.a;
		float elapsed = 0;
		while (elapsed < time)
		{
			elapsed += Time.deltaTime;
			color.a = Mathf.Lerp(startAlpha, alpha, elapsed / time);
			FadeMaterial.color = color;
			yield return null;
		}
		color.a = alpha;
		FadeMaterial.color = color;
	}
}
