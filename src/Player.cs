/*
 * Player rig that rides a detached track cart. Awake detaches the cart and seats the camera. Start
 * stores the track's acceleration and brake settings and zeroes them, and Play runs an intro and
 * then restores them. Once Playing is set, Update eases this transform toward the cart each frame,
 * following more tightly at higher speed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;

public class Player : PlayerStarter 
{
	public bool Playing;
	public ZenFulcrum.Track.TrackCart cart;
	public Animator CartAnimator;
	public Camera MainCamera;
	
	public Transform LeftCameraSpawpoint;
	public Transform RightCameraSpawpoint;
	
	public float GearVR_YOffset;
	public float Rift_YOffset;
	
	public AudioSource ReleasePressure;
	
	public PlayableDirector timeline;
	
	Transform cartTr;
	Transform tr;
	
	float accelerationTargetSpeed;
	float accelerationMaxForce;
	float brakesTargetSpeed;
	float brakesMaxForce;
	
	float maxForce;
	float smoothFollow;
	public float minSmoothFollow = 0.1f;
	public float maxSmoothFollow = 0.75f;
	public float maxSpeed = 50;
	
	
	void Awake () 
	{		
		tr					= transform;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		if(cart == null)
		{
			cart	= GetComponentInChildren<ZenFulcrum.Track.TrackCart>();
		}
		
		cartTr				= cart.transform;
		// Unparented so that the cart moves on its own while this rig follows it.
		cartTr.parent		= null;
		
		if(MainCamera == null)
		{
			MainCamera	= Camera.main;
		}
		
		FixCameraPosition();
		
		AudioListener.volume = 0;
	}
	
	
	void Start () 
	{
		Debug.Log("Start with: " + UnityEngine.VR.VRSettings.renderScale);
		// One entry per layer; 0 leaves a layer culled at the far clip plane, while Particles are
		// culled beyond 15 units.
		float[] distances = new float[32];
		distances[LayerMask.NameToLayer("Particles")] = 15f;
		MainCamera.layerCullDistances = distances;
		

		if(this.cart.CurrentTrack)
		{
			this.accelerationTargetSpeed	= this.cart.CurrentTrack.acceleration.targetSpeed;
			this.accelerationMaxForce		= this.cart.CurrentTrack.acceleration.maxForce;
			this.brakesTargetSpeed			= this.cart.CurrentTrack.brakes.targetSpeed;
			this.brakesMaxForce				= this.cart.CurrentTrack.brakes.maxForce;
		
			this.cart.CurrentTrack.acceleration.targetSpeed = 0;
			this.cart.CurrentTrack.acceleration.maxForce 	= 0;
			this.cart.CurrentTrack.brakes.targetSpeed 		= 0;
			// Zeroes the drive and sets brake force to 10 until PlayRoutine restores the saved
			// values.
			this.cart.CurrentTrack.brakes.maxForce 			= 10;
		}
		
		SnapToCart();
	}
	
	void FixCameraPosition()
	{
		float yOffset = GearVR_YOffset;
	
		LeftCameraSpawpoint.localPosition = new Vector3(LeftCameraSpawpoint.localPosition.x, yOffset, -0.7f);
		RightCameraSpawpoint.localPosition = new Vector3(RightCameraSpawpoint.localPosition.x, yOffset, -0.7f);
		
		// Integer Range excludes 2, so the left and right seats have equal odds.
		if(Random.Range(0, 2) == 0)
		{
			MainCamera.transform.parent = LeftCameraSpawpoint;
		}
		else
		{
			MainCamera.transform.parent = RightCameraSpawpoint;
		}
		
		MainCamera.transform.localPosition = Vector3.zero;
		MainCamera.transform.localRotation = Quaternion.identity;
	}
	
	public override void Play () 
	{
		if(!this.Playing)
		{
			StartCoroutine(PlayRoutine());	
		}
	}
	
	IEnumerator PlayRoutine() 
	{
		// Set first so that repeated Play calls start nothing and following begins during the
		// intro.
		this.Playing = true;

		if(this.timeline != null)
		{
			this.timeline.Play();
			// Gives the timeline 9.5 s before the bars close; the track values stay zeroed during
			// this time.
			yield return new WaitForSeconds(9.5f);
		}
		
		if(this.CartAnimator != null)
		{
			this.CartAnimator.SetTrigger("CloseBars");
			this.ReleasePressure.Play();
			yield return new WaitForSeconds(1.5f);
		}

		if(this.cart.CurrentTrack)
		{
			this.cart.CurrentTrack.acceleration.targetSpeed = this.accelerationTargetSpeed;
			this.cart.CurrentTrack.acceleration.maxForce 	= this.accelerationMaxForce;
			this.cart.CurrentTrack.brakes.targetSpeed 		= this.brakesTargetSpeed;
			this.cart.CurrentTrack.brakes.maxForce 			= this.brakesMaxForce;
		}
	}
	
	
	void Update() 
	{
		if(this.Playing)
		{
			FollowTrackCart();
		}
	}
	
	void SnapToCart()
	{
		tr.position = cartTr.position;
		tr.rotation = cartTr.rotation;
	}
	
	void FollowTrackCart()
	{
		if(this.cart.CurrentTrack != null)
		{
			// Maps speed from 0 to maxSpeed onto minSmoothFollow to maxSmoothFollow. At 25 of 50
			// this gives 0.1 + 0.65 × 0.5 = 0.425 of the gap closed per frame, and faster speeds
			// clamp at 0.75.
			smoothFollow = Mathf.Lerp(minSmoothFollow, maxSmoothFollow, Mathf.InverseLerp(0, this.maxSpeed, this.cart.GetVelocityOnTrack().magnitude));
		}
		else
		{
			smoothFollow = maxSmoothFollow;
		}
		tr.position = Vector3.Lerp(tr.position, cartTr.position,smoothFollow);

		tr.rotation = Quaternion.Lerp(tr.rotation, cartTr.rotation, smoothFollow);
	}

	void UpdateRenderViewportScale()
	{
		float value;
		if(UnityEngine.VR.VRStats.TryGetGPUTimeLastFrame(out value))
		{
			Debug.Log("lastGPUTime: " + value);
			float finalValue = this.MyGetBestVPScale(value);
			UnityEngine.VR.VRSettings.renderViewportScale = finalValue;
		}
		else
		{
			Debug.Log("Can't get lastGPUTime!");
		}
	}

	private float MyGetBestVPScale(float value)
	{
		// Scale comes from the last GPU frame time, floored to tenths: a time of 20 gives √0.55 ≈
		// 0.74, which is returned as 0.7.
		float scale = Mathf.Sqrt(11/value);
		scale = Mathf.Floor(scale*10)/10f;
		Debug.Log("Scale: " + scale);
		return scale;
	}
	
	IEnumerator Reload()
	{
		if(Playing)
		{
			// Reloads scene 0 only while Playing, and only after a one-second screen fade.
			yield return ScreenFade.Instance.FadeOut(1);
			SceneManager.LoadSceneAsync(0);
		}
	}
}
