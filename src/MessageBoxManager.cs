/*
 * Shows a translated message and hides it CloseTime seconds later; CancelInvoke makes a new
 * message restart that timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxManager : MonoBehaviour
{
	public GameObject MessageBox;
	public Text MessageText;
	public float CloseTime = 5f;

	public void ShowMessageBox(string text)
	{
		MessageText.text = Language.Get(text);
		MessageBox.SetActive(true);
		CancelInvoke();
		Invoke("CloseMessageBox", CloseTime);
	}

	void CloseMessageBox()
	{
		MessageBox.SetActive(false);
	}
}
