/*
 * Holds the Text element that shows a matchmaking message.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchmakingMessageBox : MonoBehaviour
{
	public Text Message1;
}
