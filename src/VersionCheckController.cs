/*
 * Checks the app version against the server when the scene starts, then shows either the top panel
 * or an update prompt. Start finds the UI objects by name, shows a loading indicator and hides the
 * OK button, then DoVersionCheck fetches the latest version string. Any difference from the local
 * version shows the update message and the OK button; an exact match shows the top panel with a
 * connecting title. GoStore opens the app's store page.
 */
using UnityEngine;
using System.Collections;

public class VersionCheckController : MonoBehaviour {

	public GameObject top_panel;
	public GameObject version_panel;

	private GameObject yes_btn;

	private GameObject indicator;
	private GameObject ok_button;
	private GameObject title_obj;
	private GameObject text_obj;
	
	private UILabel title;
	private UILabel text;

	// Use this for initialization
	void Start () {
		yes_btn = GameObject.Find ("VersionOKButton");
		indicator = GameObject.Find ("VersionIndicator");
		if (indicator != null) {
			indicator.SetActive(true);
		}
		ok_button = GameObject.Find ("VersionOKButton");
		if (ok_button != null) {
			ok_button.SetActive(false);
		}
		title_obj = GameObject.Find ("VersionTitle");
		if (title_obj != null) {
			title = title_obj.GetComponent<UILabel> ();
		}
		text_obj = GameObject.Find ("VersionCheckText");
		if (text_obj != null) {
			text = text_obj.GetComponent<UILabel> ();
		}
		VersionCheck ();
	}
	public void VersionCheck() {	
		StartCoroutine ("DoVersionCheck");
	}

	public IEnumerator DoVersionCheck() {

		// バージョンチェック
		string version = SoundManager.Instance.AppVersionGet ();
		MyDebug.Log (version);
		
		string url = "http://api.example/runner/c_version_get";

		WWW result = new WWW(url);
		
		yield return result;

		// If the request fails, neither panel changes and the indicator stays on.
		if (result.error == null) {
			MyDebug.Log (result.text);
			// 最新バージョンでない場合
			if(result.text != version) {
				top_panel.SetActive(false);
				version_panel.SetActive(true);
				if(title != null) {
					title.text = "アップデート";
				}
				if(text != null) {
					text.text = "アプリがバージョンアップされました。\nストアよりアプリのアップデートをお願いします。";
				}
				if(indicator != null) {
					indicator.SetActive(false);
				}
				if(ok_button != null) {
					ok_button.SetActive(true);
				}
			} else {
				version_panel.SetActive(false);
				top_panel.SetActive(true);
				if(title != null) {
					title.text = "通信中・・・";
				}
				if(text != null) {
					text.text = string.Empty;
				}
				if(indicator != null) {
					indicator.SetActive(true);
				}
				if(ok_button != null) {
					ok_button.SetActive(false);
				}
			}
		}
	}
	
	public void GoStore() {
		Application.OpenURL("market://details?id=com.example.game");
	}
}
