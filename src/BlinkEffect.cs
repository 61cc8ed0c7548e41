using System.Collections;
using UnityEngine;

/// <summary>
/// A short flash of an overlay in front of the camera.
/// </summary>
public class BlinkEffect : MonoBehaviour
{
	public static BlinkEffect Instance;
	public Material BlinkMaterial;
	public float BlinkTime = 0.2f;

	void Awake()
	{
		Instance = this;
	}

	public void Blink()
	{
		StartCoroutine(BlinkRoutine());
	}

	private IEnumerator BlinkRoutine()
	{
		Color color = BlinkMaterial.color;
		float elapsed = 0;
		while (elapsed < BlinkTime)
		{
			color.a = 1 - elapsed / BlinkTime;
			BlinkMaterial.color = color;
			elapsed += Time.deltaTime;
			yield return null;
		}
		color.a = 0;
		BlinkMaterial.color = color;
	}
}
