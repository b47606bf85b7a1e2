/*
 * Moves the Fade widget's alpha toward 0 or 1 by deltaTime/0.5 each frame, so a full fade takes
 * half a second; fadeOut and fadeIn only set the goal.
 */
using UnityEngine;

/// <summary>
/// 画面のフェード。fadealpha 0 で透明、1 で不透明。Fade オブジェクトのウィジェットの alpha に反映する
/// </summary>
public class FadeCtrl : MonoBehaviour {

	public float fadealpha = 0.0f;

	private const float FADE_TIME = 0.5f;		// フェードにかかる秒数
	private float target = 0.0f;
	private UIWidget widget;

	void Awake () {
		widget = GetComponent<UIWidget>();
		widget.alpha = fadealpha;
	}

	void Update () {
		fadealpha = Mathf.MoveTowards(fadealpha, target, Time.deltaTime / FADE_TIME);
		widget.alpha = fadealpha;
	}

	public void fadeOut () {
		target = 1.0f;
	}

	public void fadeIn () {
		target = 0.0f;
	}
}
