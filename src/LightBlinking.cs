/*
 * Flickers a Light: whenever no fade is running, Update starts a coroutine that moves the
 * intensity to a random value between minRange and maxRange over 0.1 to 0.25 s.
 */
using UnityEngine;
using System.Collections;

public class LightBlinking : MonoBehaviour
{
	private Light lightComponent;
	private bool isFading;
	public float minRange = 0.5f;
	public float maxRange = 3.0f;
	
	
	void Awake()
	{
		this.lightComponent = GetComponent<Light>();
	}
	
	
	void Update()
	{
		if(!isFading)
		{
			float fadeTime = Random.Range(0.1f, 0.25f);
			float targetValue = Random.Range(minRange, maxRange);
			StartCoroutine(UpdateFade(fadeTime, targetValue));
		}
	}
	
	
	IEnumerator UpdateFade(float fadeTime, float targetValue)
	{
		// Set here so that Update starts no second fade until this one ends.
		isFading = true;

		if (fadeTime == 0)
		{
			this.lightComponent.intensity = targetValue;
			yield return null;
		}
		
		// Progress per second; a 0.2 s fade gives 5, so timeToGo reaches 1 after about 12 frames
		// at 60 fps.
		float interval = 1/fadeTime;
		float timeToGo = 0.0f;
		float alphaInitialValue = this.lightComponent.intensity;
		float alphaActualValue = alphaInitialValue;

		while( timeToGo < 1 ) 
		{
			if( alphaActualValue != targetValue )
			{
				alphaActualValue = Mathf.Lerp(alphaInitialValue, targetValue, timeToGo);
				alphaActualValue = (float.IsNaN(alphaActualValue)) ? 0 : alphaActualValue;
				this.lightComponent.intensity = alphaActualValue;
			}

			timeToGo += interval * Time.deltaTime;
			yield return null;
		}

		isFading = false;
		
	}
}
