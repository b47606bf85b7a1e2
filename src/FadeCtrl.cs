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
		// target は 0 か 1 なので、0～1 に収めればちょうど止まる
		float step = Time.deltaTime / FADE_TIME;
		fadealpha = Mathf.Clamp01(target > fadealpha ? fadealpha + step : fadealpha - step);
		widget.alpha = fadealpha;
	}

	public void fadeOut () {
		target = 1.0f;
	}

	public void fadeIn () {
		target = 0.0f;
	}
}
