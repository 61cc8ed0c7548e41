/*
 * Runs the VR menu carousel, which brings each scenario in on its own track cart. A left or right
 * click records a direction, restores the track's drive settings and fades out the preview audio;
 * SelectScenario then spawns the next scenario's cart at StartPoint. When that cart reaches the
 * stop trigger, OnStopPoint shows the scenario's text, preview sound and play or buy sprite.
 * StopCart then saves the track's acceleration and brakes and zeroes them so the cart halts.
 * InTransition blocks most input from the moment a cart leaves until the next one stops.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using ZenFulcrum.Track;
using UnityEngine.UI;

public class ScenarioChooser : MonoBehaviour
{
	public Text Title;
	public Text Subtitle;
	public VRInteractiveItem LeftButton;
	public VRInteractiveItem RightButton;
	public VRInteractiveItem PlayBuyButton;
	public VRInteractiveItem SingleplayerButton;
	public VRInteractiveItem MultiplayerButton;
	public VRInteractiveItem Preview;
	public Sprite PlayImage;
	public Sprite BuyImage;
	public Transform StartPoint;
	public Track StartTrack;
	public Animator AnimatorItem;

	public AudioClip BeepSound1;
	public AudioClip BeepSound2;

	/// <summary>
	/// Cycled in order; the index wraps around in both directions.
	/// </summary>
	public Scenario[] Scenarios;
	public GameObject SkyboxPreview;
	[HideInInspector]
	public bool PreviewIsVisible = false;
	public AudioSource AudioPreview;

	private Scenario CurrentScenario;
	/// <summary>
	/// Replaced in Start by the controller's LastScenarioIndex, so the carousel resumes next to the
	/// last scenario chosen.
	/// </summary>
	private int CurrentIndex = -1;
	/// <summary>
	/// Direction of the next step: 1 after a right click and -1 after a left click; SelectScenario
	/// tests only whether it is positive.
	/// </summary>
	private short LastFlagIndex;

	/// <summary>
	/// True while a cart travels between stop points or the menu is leaving; most handlers return
	/// early while it is set.
	/// </summary>
	private bool InTransition;
	private bool Downloading;

	// Variables to storage the original track proprieties
	private float accelerationTargetSpeed;
	/// <summary>
	/// StopCart fills these fields and OnLeaveStopPoint writes them back, so they hold the values
	/// of the track the current cart stopped on.
	/// </summary>
	private float accelerationMaxForce;
	private float brakesTargetSpeed;
	private float brakesMaxForce;
	private float maxForce;


	private void Awake()
	{
		// Falls back to an Animator on this object or a parent when none is assigned in the
		// inspector.
		if (AnimatorItem == null)
		{
			AnimatorItem = GetComponentInParent<Animator>();
		}
	}

	// Use this for initialization
	void Start()
	{
		Downloading = false;
		// The buttons start hidden; OnStopPoint reveals the play button once a cart has stopped.
		AnimatorItem.SetBool("PlayButtonShow", false);
		AnimatorItem.SetBool("SinglePlayerButtonShow", false);
		AnimatorItem.SetBool("MultiPlayerButtonShow", false);

		CurrentIndex = IController<GameController>.Instance.LastScenarioIndex;
		Debug.Log("ScenarioChooser Start LastScenarioIndex: " + CurrentIndex);
		AddListners();
	}

	private void AddListners()
	{
		LeftButton.OnOver += HandleLeftOver;
		LeftButton.OnOut += HandleLeftOut;
		LeftButton.OnClick += HandleLeftClick;
		RightButton.OnOver += HandleRightOver;
		RightButton.OnOut += HandleRightOut;
		RightButton.OnClick += HandleRightClick;
		PlayBuyButton.OnOver += HandlePlayOver;
		PlayBuyButton.OnOut += HandlePlayOut;
		PlayBuyButton.OnClick += HandlePlayClick;
		SingleplayerButton.OnOver += HandleSingleplayerOver;
		SingleplayerButton.OnOut += HandleSingleplayerOut;
		SingleplayerButton.OnClick += HandleSingleplayerClick;
		MultiplayerButton.OnOver += HandleMultiplayerOver;
		MultiplayerButton.OnOut += HandleMultiplayerOut;
		MultiplayerButton.OnClick += HandleMultiplayerClick;
		Preview.OnOver += HandlePreviewOver;
		Preview.OnOut += HandlePreviewOut;
		Preview.OnClick += HandlePreviewClick;
	}

	public void RemoveListners()
	{
		LeftButton.OnOver -= HandleLeftOver;
		LeftButton.OnOut -= HandleLeftOut;
		LeftButton.OnClick -= HandleLeftClick;
		RightButton.OnOver -= HandleRightOver;
		RightButton.OnOut -= HandleRightOut;
		RightButton.OnClick -= HandleRightClick;
		PlayBuyButton.OnOver -= HandlePlayOver;
		PlayBuyButton.OnOut -= HandlePlayOut;
		PlayBuyButton.OnClick -= HandlePlayClick;
		SingleplayerButton.OnOver -= HandleSingleplayerOver;
		SingleplayerButton.OnOut -= HandleSingleplayerOut;
		SingleplayerButton.OnClick -= HandleSingleplayerClick;
		MultiplayerButton.OnOver -= HandleMultiplayerOver;
		MultiplayerButton.OnOut -= HandleMultiplayerOut;
		MultiplayerButton.OnClick -= HandleMultiplayerClick;
		Preview.OnOver -= HandlePreviewOver;
		Preview.OnOut -= HandlePreviewOut;
		Preview.OnClick -= HandlePreviewClick;
	}

	public void HandleLeftOver()
	{
		AnimatorItem.SetBool("LeftButtonOver", true);
		HandleOver(LeftButton.transform.position);
	}

	public void HandleLeftOut()
	{
		AnimatorItem.SetBool("LeftButtonOver", false);
		HandleOut();
	}

	public void HandleLeftClick()
	{
		// A value of -1 makes SelectScenario step backwards.
		LastFlagIndex = -1;
		HandleClick();
	}

	public void HandleRightOver()
	{
		AnimatorItem.SetBool("RightButtonOver", true);
		HandleOver(RightButton.transform.position);
	}

	public void HandleRightOut()
	{
		AnimatorItem.SetBool("RightButtonOver", false);
		HandleOut();
	}

	public void HandleRightClick()
	{
		LastFlagIndex = 1;
		HandleClick();
	}

	public void HandleOver(Vector3 soundPosition)
	{
		if (InTransition)
		{
			return;
		}
		// The hover beep plays at the button's position at a fifth of full volume.
		AudioSource.PlayClipAtPoint(BeepSound1, soundPosition, 0.2f);
	}

	void HandleOut()
	{
		if (InTransition)
		{
			return;
		}
	}

	void HandleClick()
	{
		if (InTransition)
		{
			return;
		}

		// The single and multiplayer buttons are hidden before leaving so they are not still shown
		// for the next scenario.
		AnimatorItem.SetBool("SinglePlayerButtonShow", false);
		AnimatorItem.SetBool("MultiPlayerButtonShow", false);
		OnLeaveStopPoint();
	}

	public void HandlePlayOver()
	{
		AnimatorItem.SetBool("PlayButtonOver", true);
		HandleOver(PlayBuyButton.transform.position);
	}

	public void HandlePlayOut()
	{
		AnimatorItem.SetBool("PlayButtonOver", false);
	}

	public void HandlePlayClick()
	{
		// Scenarios marked Soon can be neither played nor bought, so the click does nothing.
		if (InTransition || CurrentScenario.Soon)
		{
			return;
		}
		// Set before branching so that both the load path and the buy path see which scenario was
		// chosen.
		IController<GameController>.Instance.ScenarioManager.CurrentScenarioToLoad = CurrentScenario;
		if (CurrentScenario.Allowed || CurrentScenario.Free)
		{
			if (!CurrentScenario.Soon)
			{
				if (!Downloading)
				{
					// On Oculus the player first picks single or multiplayer; on other platforms
					// single-player starts straight away.
					if (IController<GameController>.Instance.IsOculus)
					{
						AnimatorItem.SetBool("PlayButtonShow", false);
						AnimatorItem.SetBool("SinglePlayerButtonShow", true);
						AnimatorItem.SetBool("MultiPlayerButtonShow", true);
					}
					else
					{
						IController<GameController>.Instance.SimulationType = SimulationType.SINGLEPLAYER;
						ChangePlayProprieties();
					}
				}
			}
		}
		else
		{
			// Locks input while the game state moves to buying.
			InTransition = true;
			IController<GameController>.Instance.ChangeState(GameStateEnum.BUYING);
		}
	}

	private void HandleSingleplayerOver()
	{
		AnimatorItem.SetBool("SinglePlayerButtonOver", true);
		HandleOver(SingleplayerButton.transform.position);
	}

	private void HandleSingleplayerOut()
	{
		AnimatorItem.SetBool("SinglePlayerButtonOver", false);
		HandleOut();
	}

	private void HandleSingleplayerClick()
	{
		if (InTransition)
		{
			return;
		}
		IController<GameController>.Instance.SimulationType = SimulationType.SINGLEPLAYER;
		ChangePlayProprieties();
	}

	private void HandleMultiplayerOver()
	{
		AnimatorItem.SetBool("MultiPlayerButtonOver", true);
		HandleOver(MultiplayerButton.transform.position);
	}

	private void HandleMultiplayerOut()
	{
		AnimatorItem.SetBool("MultiPlayerButtonOver", false);
		HandleOut();
	}

	private void HandleMultiplayerClick()
	{
		if (InTransition)
		{
			return;
		}
		IController<GameController>.Instance.SimulationType = SimulationType.MULTIPLAYER;
		ChangePlayProprieties();
	}

	public void HandlePreviewOver()
	{
		if (InTransition)
		{
			return;
		}
		AudioSource.PlayClipAtPoint(BeepSound2, Preview.transform.position, 0.5f);

		Text textPreview = Preview.GetComponentInChildren<Text>();
		// Tints the preview label while it is hovered; HandlePreviewOut restores its resting
		// color.
		textPreview.color = new Color(1, 0.5568628f, 0);
	}

	void HandlePreviewOut()
	{
		Text textPreview = Preview.GetComponentInChildren<Text>();
		textPreview.color = new Color(0.654902f, 0.79607844f, 0.9137255f);
	}

	void HandlePreviewClick()
	{
		if (InTransition)
		{
			return;
		}
	}

	private void ChangePlayProprieties()
	{
		InTransition = true;
		// Clearing CurrentScenario also ends a running OnSaleBlink loop, since its scenario no
		// longer matches, and makes a later OnLeaveStopPoint skip restoring the track values.
		CurrentScenario = null;
		IController<GameController>.Instance.ChangeState(GameStateEnum.LOADING);
	}

	public void SelectPreviousScenario()
	{
		// Routes through the click handler so that the same InTransition guard applies as for
		// button input.
		HandleLeftClick();
	}

	public void SelectNextScenario()
	{
		HandleRightClick();
	}

	private void SelectScenario()
	{
		if (Scenarios.Length > 0)
		{
			// Stays set until StopCart runs for the new cart at the stop trigger.
			InTransition = true;

			if (LastFlagIndex > 0)
			{
				// Forward wraps around: with 3 scenarios, index 2 becomes 3 % 3 = 0, and a
				// starting index of -1 becomes 0.
				CurrentIndex = ++CurrentIndex % Scenarios.Length;
			}
			else
			{
				// Backward wraps around: from 0 the decrement gives -1, so Length - 1 is used
				// instead, which is 2 with 3 scenarios.
				CurrentIndex = --CurrentIndex >= 0 ? CurrentIndex : Scenarios.Length - 1;
			}
			// Stored on the controller so that a later Start resumes from this index.
			IController<GameController>.Instance.LastScenarioIndex = CurrentIndex;
			CurrentScenario = Scenarios[CurrentIndex];

			// A new cart is spawned on each step; this method does not remove the previous cart.
			GameObject newCart = Instantiate(CurrentScenario.CartPrefab, StartPoint.position, StartPoint.rotation);
			CurrentScenario.Cart = newCart.GetComponent<TrackCart>();
			// The cart must start on StartTrack so that StopCart later finds a CurrentTrack to
			// brake.
			CurrentScenario.Cart.CurrentTrack = StartTrack;
		}
	}

	public void OnStopPoint()
	{
		// Called by TriggerStopPoint when any collider enters the stop trigger; it expects
		// CurrentScenario to be set.
		Title.text = CurrentScenario.Name;
		Subtitle.text = CurrentScenario.Description;
		if (CurrentScenario.OnSale)
		{
			StartCoroutine(OnSaleBlink());
		}

		AudioPreview.clip = CurrentScenario.PreviewClip;
		AudioPreview.Play();
		SoundFade.Instance.FadeIn(0.5f, AudioPreview);

		// A scenario is playable when it is owned or free and not marked Soon; otherwise the
		// button shows the buy sprite.
		bool playable = (CurrentScenario.Allowed || CurrentScenario.Free) && !CurrentScenario.Soon;
		if (playable)
		{
			PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite = PlayImage;
		}
		else
		{
			PlayBuyButton.GetComponentInChildren<SpriteRenderer>().sprite = BuyImage;
		}
		AnimatorItem.SetBool("PlayButtonShow", true);
		StopCart();
	}

	IEnumerator OnSaleBlink()
	{
		// Captured so that the loop stops once another scenario becomes current or the sale flag
		// is cleared.
		Scenario scenario = CurrentScenario;
		while (CurrentScenario == scenario && scenario.OnSale)
		{
			Subtitle.enabled = !Subtitle.enabled;
			// Each cycle shows the subtitle for 1 second and hides it for 0.5 seconds; the
			// subtitle is left visible when the loop ends.
			yield return new WaitForSeconds(Subtitle.enabled ? 1 : 0.5f);
		}
		Subtitle.enabled = true;
	}

	private void StopCart()
	{
		TrackCart cart = CurrentScenario.Cart;
		if (cart.CurrentTrack)
		{
			// The track's drive settings are saved before they are overridden so that
			// OnLeaveStopPoint can put them back.
			accelerationTargetSpeed = cart.CurrentTrack.acceleration.targetSpeed;
			accelerationMaxForce = cart.CurrentTrack.acceleration.maxForce;
			brakesTargetSpeed = cart.CurrentTrack.brakes.targetSpeed;
			brakesMaxForce = cart.CurrentTrack.brakes.maxForce;

			// A zero target speed with no acceleration force, plus brakes at force 10, holds the
			// cart still on this track.
			cart.CurrentTrack.acceleration.targetSpeed = 0;
			cart.CurrentTrack.acceleration.maxForce = 0;
			cart.CurrentTrack.brakes.targetSpeed = 0;
			cart.CurrentTrack.brakes.maxForce = 10;
			// Input unlocks only when the cart has a track; without one, InTransition stays set.
			InTransition = false;
		}
	}

	private void OnLeaveStopPoint()
	{
		if (InTransition)
		{
			return;
		}
		InTransition = true;

		if (CurrentScenario)
		{
			TrackCart cart = CurrentScenario.Cart;
			// Puts back the values saved by StopCart, releasing the hold on the stopped cart.
			if (cart.CurrentTrack)
			{
				cart.CurrentTrack.acceleration.targetSpeed = accelerationTargetSpeed;
				cart.CurrentTrack.acceleration.maxForce = accelerationMaxForce;
				cart.CurrentTrack.brakes.targetSpeed = brakesTargetSpeed;
				cart.CurrentTrack.brakes.maxForce = brakesMaxForce;
			}
		}

		StartCoroutine(WaitForNextCart());
	}

	IEnumerator WaitForNextCart()
	{
		Preview.gameObject.SetActive(false);
		AnimatorItem.SetBool("PlayButtonShow", false);

		// Waits for the 0.75-second audio fade before stopping the clip and spawning the next
		// cart.
		yield return SoundFade.Instance.FadeOut(0.75f, AudioPreview);

		AudioPreview.Stop();
		SelectScenario();
	}

	void OnDestroy()
	{
		// Unsubscribes from the buttons' events so they no longer call into this destroyed
		// component.
		RemoveListners();
	}
}
