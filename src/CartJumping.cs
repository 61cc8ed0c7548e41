/*
 * When any collider enters this trigger, the assigned cart's jumping flag is set to this
 * component's value.
 */
using UnityEngine;
using ZenFulcrum.Track;

public class CartJumping : MonoBehaviour
{
	public TrackCart cart;
	public bool isJumping;

	void OnTriggerEnter(Collider other)
	{
		cart.IsJumping = isJumping;
	}
}
