/*
 * Simulates lightning on the scene skybox. After a random wait, Update starts Blink, which runs
 * two to four flashes; each flash raises a skybox float parameter and then eases it back. Blink
 * then plays a random clip from clips and picks the next wait. isFading is set inside UpdateFade
 * and keeps Update from starting a second Blink while a flash runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class LightningBlink : MonoBehaviour
{
	
	public AudioClip[] clips;
	public float minTimeToPlay = 20.0f;
	public float maxTimeToPlay = 60.0f;
	public string paramName = "_AtmosphereThickness";
	
	
	Material skybox;
	float initExposure;
	bool isFading;
	float timeToPlay;
	float lastTimeToplay;
	
	
	
	void Start()
	{
		this.skybox = RenderSettings.skybox;
		// This is the baseline that every flash returns to and that OnDestroy restores.
		this.initExposure = skybox.GetFloat(paramName);
	}
	
	
	void Update()
	{
		if(!isFading 
		    && ((Time.time - lastTimeToplay) > timeToPlay) 
		)
		{
			StartCoroutine(Blink());
		}
	}
	
	
	IEnumerator Blink()
	{
		// Integer Range excludes the maximum, so there are 2, 3 or 4 flashes.
		int timesToBlink = Random.Range(2, 5);
		
		for(int i = 0; i < timesToBlink; i++)
		{
			float timeValue = Random.Range(0.25f, 0.5f);
			float targetValue = Random.Range(this.initExposure, 1.3f);
			yield return StartCoroutine(UpdateFade(timeValue, targetValue));
		}
		
		this.GetComponent<AudioSource>().PlayOneShot(clips[Random.Range(0, clips.Length)]);
		
		// The next blink starts once Time.time passes lastTimeToplay plus a wait of minTimeToPlay
		// to maxTimeToPlay seconds.
		this.lastTimeToplay = Time.time;
		this.timeToPlay = Random.Range(minTimeToPlay, maxTimeToPlay);		
	}

	
	
	IEnumerator UpdateFade(float fadeTime, float targetValue)
	{
		isFading = true;
		
		if (fadeTime == 0)
		{
			this.skybox.SetFloat(this.paramName, targetValue);
			yield return null;
		}
		
		float interval = 1/fadeTime;
		float timeToGo = 0.0f;
		float alphaInitialValue = this.skybox.GetFloat(this.paramName);
		float alphaActualValue = alphaInitialValue;
		
		while( timeToGo < 1 ) 
		{
			if( alphaActualValue != targetValue )
			{
				alphaActualValue = Mathf.Lerp(alphaInitialValue, targetValue, timeToGo);
				alphaActualValue = (float.IsNaN(alphaActualValue)) ? 0 : alphaActualValue;
				this.skybox.SetFloat(this.paramName, alphaActualValue);
			}
			
			timeToGo += interval * Time.deltaTime;
			yield return null;
		}
		
		
		// Refreshes the ambient lighting from the changed skybox at the peak of the flash.
		DynamicGI.UpdateEnvironment();
		
		
		// The second phase eases back to initExposure over the same duration.
		timeToGo = 0.0f;
		alphaInitialValue = this.skybox.GetFloat(this.paramName);
		alphaActualValue = alphaInitialValue;
		targetValue = this.initExposure;
		
		while( timeToGo < 1 ) 
		{
			if( alphaActualValue != targetValue )
			{
				alphaActualValue = Mathf.Lerp(alphaInitialValue, targetValue, timeToGo);
				alphaActualValue = (float.IsNaN(alphaActualValue)) ? 0 : alphaActualValue;
				this.skybox.SetFloat(this.paramName, alphaActualValue);
			}
			
			timeToGo += interval * Time.deltaTime;
			yield return null;
		}
		
		this.skybox.SetFloat(this.paramName, this.initExposure);
				
		isFading = false;
		
		DynamicGI.UpdateEnvironment();
	}
	
	void OnDestroy()
	{
		// Puts the parameter back so that the shared skybox material is not left at a flash value.
		this.skybox.SetFloat(this.paramName, this.initExposure);
	}
}
