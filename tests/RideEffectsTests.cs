/*
 * Loads the first scenario and fires the scene's named triggers by entering them with the Player,
 * or with the Cart where given, then checks the effect on the cart, camera, objects, sounds and
 * lights. Several effects are gradual, so each test runs simulated time just past the expected
 * duration before asserting. For example, fades are checked after about two seconds, and removal
 * of the final track between 6.5 and 7 seconds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using ZenFulcrum.Track;
using Xunit;

public class RideEffectsTests : GameTest
{
	[Fact]
	public void TrackTriggersMoveStopAndRemoveTheCart()
	{
		Player player = Load();
		TrackCart cart = player.cart;
		Enter("CartJumping", "Cart");
		Assert.True(cart.IsJumping);

		// The result depends on the cart's track: as loaded it snaps to Lift, and with the track
		// cleared to null it snaps to Descent, frees the rigidbody, plays the trigger's sound and
		// starts a blink.
		Enter("SnapToTrack");
		Assert.Equal("Lift", cart.CurrentTrack.name);
		cart.CurrentTrack = null;
		Enter("SnapToTrack");
		Assert.Equal("Descent", cart.CurrentTrack.name);
		Assert.Equal(RigidbodyConstraints.None, cart.GetComponent<Rigidbody>().constraints);
		Assert.True(Named("SnapToTrack").GetComponent<AudioSource>().isPlaying);
		Assert.True(Scenes.BlinkMaterial.color.a > 0);

		// The final track is still active at 6.5 s and hidden by 7 s, when the cart is also
		// disabled.
		Enter("TriggerFinalTrack", "Cart");
		Scenes.Run(6.5f);
		Assert.True(Named("Lift").activeSelf);
		Scenes.Run(0.5f);
		Assert.False(Named("Lift").activeSelf);
		Assert.False(cart.enabled);

		Enter("TriggerEndPoint", "Cart");
		Scenes.Run(0.1f);
		// Unity's overloaded == reports a destroyed object as null, so this passes once the end
		// point has destroyed the cart.
		Assert.True(cart == null);
	}

	[Fact]
	public void CameraTriggersChangeFogFarPlaneLayersAndLens()
	{
		Player player = Load();
		Camera camera = player.MainCamera;
		// The skybox and fog switch at once, while fog end, far plane and the SmallObjects cull
		// distance reach their targets after about two seconds.
		Enter("TriggerCameraFar");
		Assert.Equal(CameraClearFlags.Skybox, camera.clearFlags);
		Assert.Equal("NightSky", camera.GetComponent<Skybox>().material.name);
		Assert.True(RenderSettings.fog);
		Scenes.Run(2.1f);
		Assert.Equal(100, RenderSettings.fogEndDistance);
		Assert.Equal(150, camera.farClipPlane);
		Assert.Equal(50, camera.layerCullDistances[LayerMask.NameToLayer("SmallObjects")]);

		int particles = LayerMask.GetMask("Particles");
		int smallObjects = LayerMask.GetMask("SmallObjects");
		Enter("TriggerLayer");
		// The masks are tested bit by bit: the trigger clears the Particles layer and leaves
		// SmallObjects set.
		Assert.Equal(0, camera.cullingMask & particles);
		Assert.Equal(smallObjects, camera.cullingMask & smallObjects);

		AQUAS_LensEffects lens = camera.GetComponent<AQUAS_LensEffects>();
		Scenes.Run(0.5f);
		Enter("WaterfallSpray");
		Assert.True(lens.rundown);
		Assert.Equal(0, lens.t);
	}

	[Fact]
	public void ObjectTriggersShowHiddenObjectsAndForceLods()
	{
		Load();
		// Start state: the bridge is hidden, all forest renderers are off, and the house is forced
		// to LOD 2.
		Assert.False(Named("Bridge").activeSelf);
		Assert.Equal(0, Named("Forest").GetComponentsInChildren<Renderer>().Count(r => r.enabled));
		Assert.Equal(2, Named("House").GetComponent<LODGroup>().forcedLOD);

		Enter("TriggerObject");
		Enter("TriggerRenderer");
		Enter("TriggerForceLOD");
		// Tower is itself a trigger and ends forced to LOD 1, while the church is forced to LOD 0.
		Enter("Tower");
		Scenes.Run(0.1f);
		Assert.True(Named("Bridge").activeSelf);
		Assert.Equal(3, Named("Forest").GetComponentsInChildren<Renderer>().Count(r => r.enabled));
		Assert.Equal(0, Named("Church").GetComponent<LODGroup>().forcedLOD);
		Assert.Equal(1, Named("Tower").GetComponent<LODGroup>().forcedLOD);
	}

	[Fact]
	public void SoundTriggersPlaySwapAndToggleSounds()
	{
		Load();
		AudioSource sound = Named("TriggerSound").GetComponent<AudioSource>();
		Enter("TriggerSound");
		Assert.True(sound.isPlaying);
		Assert.False(Named("Rocks").GetComponent<Rigidbody>().isKinematic);
		// A second entry toggles the sound off; the first entry played it and released the rocks
		// by clearing isKinematic.
		Enter("TriggerSound");
		Assert.False(sound.isPlaying);

		Enter("TriggerChangeSound");
		// After about two seconds, wind is silent and river plays at full volume.
		Scenes.Run(2.1f);
		Assert.False(Named("Wind").GetComponent<AudioSource>().isPlaying);
		Assert.True(Named("River").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(1, Named("River").GetComponent<AudioSource>().volume);

		Enter("TriggerTimeline");
		Assert.Equal(PlayState.Playing, Named("Birds").GetComponent<PlayableDirector>().state);
	}

	[Fact]
	public void LightsBlinkAndTheStatueTurnsToTheCamera()
	{
		Player player = Load();
		Light lamp = Named("Lamp").GetComponent<Light>();
		// Ten samples 0.3 s apart must all lie in 0.5 to 3 and not all be equal, so the lamp
		// really varies.
		float[] intensities = Enumerable.Range(0, 10).Select(i => { Scenes.Run(0.3f); return lamp.intensity; }).ToArray();
		Assert.All(intensities, value => Assert.InRange(value, 0.5f, 3f));
		Assert.True(intensities.Distinct().Count() > 1);

		Material sky = RenderSettings.skybox;
		Assert.Equal(1, sky.GetFloat("_AtmosphereThickness"));
		// 280 steps of 0.25 s cover 70 seconds, enough for a burst up to 60 seconds away; the loop
		// stops as soon as the thickness rises above 1.
		float highest = 1;
		// The first burst comes at the scene's start, the next 20 to 60 seconds after it.
		for (int i = 0; i < 280 && highest == 1; i++)
		{
			Scenes.Run(0.25f);
			highest = Mathf.Max(highest, sky.GetFloat("_AtmosphereThickness"));
		}
		Assert.True(highest > 1);
		Assert.True(DynamicGI.UpdateEnvironmentCalls > 0);

		Transform statue = Named("LooktAt").transform;
		Enter("LooktAt");
		Scenes.Run(0.1f);
		Vector3 toCamera = player.MainCamera.transform.position - statue.position;
		// Only yaw is compared, to one decimal place, and pitch stays 0, so the statue turns about
		// the vertical axis.
		Assert.Equal(Quaternion.LookRotation(toCamera).eulerAngles.y, statue.eulerAngles.y, 1);
		Assert.Equal(0, statue.eulerAngles.x, 1);
	}
}
