/*
 * Shows a tutorial 2.5 s after start, hides it after 5 s and shows it again 5 s later, repeating
 * until the player is Playing. After that it hides and schedules its own destruction 2 s later.
 */
using UnityEngine;

public class TutorialUI : MonoBehaviour 
{
	Player Player;
	Animator animator;

	bool alreadyPlayed;
	bool isShowing;

	void Start () 
	{
		if(this.Player == null)
		{
			this.Player = FindObjectOfType<Player>();
		}

		this.animator = GetComponent<Animator>();

		Invoke("Show", 2.5f);
	}

	void Show()
	{	
		if(!this.alreadyPlayed)
		{
			this.isShowing = true;
			this.animator.SetTrigger("Start");

			Invoke("Hide", 5.0f);
		}
	}

	void Hide()
	{
		if(this.isShowing)
		{
			this.animator.SetTrigger("Exit");
		}
		if(this.alreadyPlayed)
		{
			Destroy(gameObject, 2.0f);
		}
		else
		{
			Invoke("Show", 5.0f);
		}
	}

	void Update()
	{	
		if(this.Player != null && this.Player.Playing)
		{
			this.alreadyPlayed = true;
			this.Hide();
		}
		else if(Camera.main != null)
		{
			// Turns the parent to face the camera while waiting.
			transform.parent.LookAt(Camera.main.transform);
		}
	}
}
