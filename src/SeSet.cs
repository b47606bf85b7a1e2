/*
 * A button handler that plays the BUTTON sound effect through SoundManager.Instance.
 */
using UnityEngine;

public class SeSet : MonoBehaviour {

	// ボタンの効果音
	public void ButtonSE () {
		SoundManager.Instance.PlaySE(SOUNDNUMBER.BUTTON);
	}
}
