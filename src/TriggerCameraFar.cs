/*
 * On player entry, turns fog on or off and starts a coroutine that blends the fog distances,
 * density and colour, plus the camera background, to new values over transitionTime. It can also
 * swap the skybox. When the blend ends, the coroutine writes the exact final values and, if
 * changeCameraFar is set, changes the far plane and per-layer culling.
 */
using UnityEngine;
using System.Collections;

public class TriggerCameraFar : MonoBehaviour {
		
	public float newStartDistance;
	public float newEndDistance = 100;
	public float newFar = 150;
	public float newSmallObjectsFar = 50;
	
	public Color newColor = new Color(0.3254902f, 0.41960785f, 0.3254902f);
	
	public float newFogDensity = 0.03f;
	
	public bool changeCameraFar;
	public bool excludeSkybox;
	
	public bool enableFog = true;
	public Material setSkybox;
	
	public float transitionTime = 2;
	
	void Awake()
	{
	}
	
	void OnTriggerEnter(Collider other)
	{	
		if(!other.CompareTag("Player"))
		{
			return;
		}

		RenderSettings.fog = enableFog;

		StartCoroutine(FogTransition());
		
		if(this.excludeSkybox)
		{
			// If setSkybox is set, the code below switches this back to Skybox.
			Camera.main.clearFlags = CameraClearFlags.SolidColor;
		}
		
		if(this.setSkybox)
		{
			Camera.main.clearFlags = CameraClearFlags.Skybox;
			if(RenderSettings.skybox != this.setSkybox)
			{
				RenderSettings.skybox = this.setSkybox;
				var skybox = Camera.main.GetComponent<Skybox> ();
				if(skybox == null)
				{
					// Gives the camera its own Skybox component so that it draws setSkybox.
					skybox = Camera.main.gameObject.AddComponent<Skybox>();
				}

				skybox.material = this.setSkybox;
			}
		}
	}
	
	IEnumerator FogTransition()
	{
		// Progress per second; a 2 s transition gives 0.5, so timeToGo reaches 1 after about 120
		// frames at 60 fps.
		float interval = 1/transitionTime;
		float timeToGo = 0.0f;
		
		float initialStartDistance 	= RenderSettings.fogStartDistance;
		float initialEndDistance	= RenderSettings.fogEndDistance;
		float initialFogDensity 	= RenderSettings.fogDensity;
		Color initialColor			= RenderSettings.fogColor;
		
		float startDistance = initialStartDistance;
		float endDistance = initialEndDistance;
		float fogDensity = initialFogDensity;
		Color color = initialColor;
		
		while( timeToGo < 1 ) 
		{
			startDistance 	= Mathf.Lerp(initialStartDistance, 	this.newStartDistance, 	timeToGo);
			endDistance 	= Mathf.Lerp(initialEndDistance, 	this.newEndDistance, 	timeToGo);
			fogDensity 		= Mathf.Lerp(initialFogDensity, 	this.newFogDensity, 	timeToGo);
			color 			= Color.Lerp(initialColor, 			this.newColor, 			timeToGo);

			if(enableFog)
			{
				RenderSettings.fogStartDistance = startDistance;
				RenderSettings.fogEndDistance 	= endDistance;
				RenderSettings.fogColor			= color;
				RenderSettings.fogDensity		= fogDensity;
			}

			if(Camera.main)
			{
				// The background follows the fog colour so that solid-colour clears match the fog.
				Camera.main.backgroundColor		= color;
			}

			timeToGo += interval * Time.deltaTime;
			yield return null;
		}

		// The loop stops just short of 1, so the exact targets are written here.
		if(enableFog)
		{
			RenderSettings.fogStartDistance = this.newStartDistance;
			RenderSettings.fogEndDistance 	= this.newEndDistance;
			RenderSettings.fogColor			= this.newColor;
			RenderSettings.fogDensity		= this.newFogDensity;
		}

		if(Camera.main)
		{
			Camera.main.backgroundColor	= newColor;
		}

		if(changeCameraFar && Camera.main)
		{
			Camera.main.farClipPlane = this.newFar;
			// Layers left at 0 use farClipPlane; Particles are culled at 15 and SmallObjects at
			// newSmallObjectsFar.
			float[] distances = new float[32];
			distances[LayerMask.NameToLayer("Particles")] 		= 15f;
			distances[LayerMask.NameToLayer("SmallObjects")] 	= this.newSmallObjectsFar;
			Camera.main.layerCullDistances = distances;	
		}
	}
}
