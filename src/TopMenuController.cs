/*
 * Runs the top menu. On start it matches the sound toggles to the stored on/off preferences,
 * starts the title music and shows the debug object only in debug builds. It then fetches a
 * notice, or failing that the server time, to choose between an info box and a banner. Panel
 * methods switch menu sections on and off, together or one at a time. The BGM and SE toggles flip
 * the stored PlayerPrefs value, apply it through SoundManager, relabel the toggle and save at
 * once, sharing one debounce timestamp.
 */
using UnityEngine;
using System.Collections;

public class TopMenuController : MonoBehaviour {

	public static TopMenuController instance;

	public GameObject	top_panel;
	public GameObject	snow_panel;
	public GameObject	ranking_list_panel;
	public GameObject	map_panel;

	public GameObject	banner;
	public GameObject	config;
	public GameObject	info_obj;

	public GameObject	debug_obj;

	/// <summary>
	/// Time of the last accepted sound toggle, shared by ToggleBGM and ToggleSE.
	/// </summary>
	private float		butOldTime;

	private Color		checked_color = new Color(70,70,70);
	private Color		not_check_color = new Color(35,29,74);

	void Awake(){
		instance = this;
	}

	// Use this for initialization
	void Start () {
		// Stops any spinner left running, such as the one StageSelectController.DoFadeOut starts.
		Handheld.StopActivityIndicator();

		if(!Debug.isDebugBuild){
			CloseDebug();
		}else{
			ShowDebug();
		}

		// Banner and info start hidden; the OpenBanner coroutine shows at most one of them once
		// its request returns.
		CloseBanner();
		CloseInfo();
		StartCoroutine("OpenBanner");

		// A missing key counts as 1, meaning on, the same default SoundManager.Awake uses.
		int bgm = PlayerPrefs.GetInt("bgm",1);
		int se 	= PlayerPrefs.GetInt("se",1);

		SoundManager.Instance.PlayBGM(0);

		// GameObject.Find returns null for an absent or inactive object, so each UI update below
		// is skipped in that case.
		GameObject bgm_toggle_label =  GameObject.Find("bgm_toggle_label");
		GameObject bgm_checkmark 	=  GameObject.Find("BGMCheckmark");
		if(bgm == 0){
			if(bgm_toggle_label != null){
				// The bracketed hex prefix is NGUI color markup, giving the off and on labels
				// different colors.
				bgm_toggle_label.GetComponent<UILabel>().text ="[464646]オフ";
			}

			if(bgm_checkmark != null){
				bgm_checkmark.GetComponent<UISprite>().enabled = false;
			}

		}else{
			if(bgm_toggle_label != null){
				bgm_toggle_label.GetComponent<UILabel>().text ="[231D4A]オン";
			}

			if(bgm_checkmark != null){
				bgm_checkmark.GetComponent<UISprite>().enabled = true;
			}
		}

		GameObject se_toggle_label =  GameObject.Find("se_toggle_label");
		GameObject se_checkmark 	=  GameObject.Find("SECheckmark");
		if(se == 0){
			if(se_toggle_label != null){
				se_toggle_label.GetComponent<UILabel>().text ="[464646]オフ";
			}
			
			if(se_checkmark != null){
				se_checkmark.GetComponent<UISprite>().enabled = false;
			}			
		}else{
			if(se_toggle_label != null){
				se_toggle_label.GetComponent<UILabel>().text ="[231D4A]オン";
			}
			
			if(se_checkmark != null){
				se_checkmark.GetComponent<UISprite>().enabled = true;
			}				
		}
	}

//===========================================
// パネル表示更新
//===========================================
	public void ShowPanel(){
		top_panel.SetActive(true);
		snow_panel.SetActive(true);
		ranking_list_panel.SetActive(true);
		map_panel.SetActive(true);
	}

	public void ClosePanel(){
		top_panel.SetActive(false);
		snow_panel.SetActive(false);
		ranking_list_panel.SetActive(false);
		map_panel.SetActive(false);
	}

	//===========================================
	// ボタン式パネル表示更新
	//===========================================
	public void ToggleTopPanel(){
		if(top_panel.activeSelf){
			top_panel.SetActive(false);
		}else{
			top_panel.SetActive(true);
		}
	}
	
	public void ToggleSnowPanel(){
		if(snow_panel.activeSelf){
			snow_panel.SetActive(false);
		}else{
			snow_panel.SetActive(true);
		}
	}
	
	public void ToggleRankingListPanel(){
		if(ranking_list_panel.activeSelf){
			ranking_list_panel.SetActive(false);
		}else{
			ranking_list_panel.SetActive(true);
		}
	}

	public void ToggleMapPanel(){
		if(map_panel.activeSelf){
			map_panel.SetActive(false);
		}else{
			map_panel.SetActive(true);
		}
	}

//===========================================
// バナー等表示・非表示
//===========================================
	public void ShowBanner(){
		banner.SetActive(true);
	}
	public void CloseBanner(){
		banner.SetActive(false);
	}

	public void ShowConfig(){
		config.SetActive(true);
	}
	public void CloseConfig(){
		config.SetActive(false);
	}

	public void ShowInfo(){
		info_obj.SetActive(true);
	}
	public void CloseInfo(){
		info_obj.SetActive(false);
	}

	public void ShowDebug(){
		debug_obj.SetActive(true);
	}
	public void CloseDebug(){
		debug_obj.SetActive(false);
	}


//===========================================
// 時間取得
//===========================================
IEnumerator OpenBanner(){
	string info_url = "http://runner.example/runner/c_notice";
	WWW	rs = new WWW(info_url);
	
	// Yielding the WWW resumes the coroutine once the download finishes or fails.
	yield return rs;
	
	// A non-empty notice wins: it fills the info box and the time check is skipped.
	if(rs.error == null && rs.text != string.Empty){
		ShowInfo();
		UILabel info_label = info_obj.GetComponentInChildren<UILabel>();
		if(info_label != null){
			info_label.text = rs.text;
		}
	}else{
		string time_url = "http://runner.example/runner/c_server_time";
		WWW	result = new WWW(time_url);
		yield return result;
		if(result.error == null){
			// The server text must match this exact format, or ParseExact throws and the coroutine
			// ends without showing anything.
			System.DateTime	now_time 	= System.DateTime.ParseExact(result.text, "yyyy-MM-dd HH:mm:ss",null);
			System.DateTime	open_time 	= System.DateTime.ParseExact("2015-01-19 00:00:00", "yyyy-MM-dd HH:mm:ss",null);
			// At or after the fixed opening moment the banner shows and the info box hides; before
			// it, both stay hidden.
			if(now_time >= open_time){
				ShowBanner();
				CloseInfo();
			} 
		}
	}
}

//===========================================
// その他ボタン等
//===========================================
	public void ToggleBGM(){
		// Within 0.1 s of the last accepted toggle of either kind, the press is ignored; a BGM
		// toggle at 5.00 s blocks an SE toggle at 5.05 s.
		if(Time.time < butOldTime + 0.1f){
			return;
		}
		int bgm = PlayerPrefs.GetInt("bgm",1);

		GameObject bgm_toggle_label =  GameObject.Find("bgm_toggle_label");
		GameObject bgm_checkmark 	=  GameObject.Find("BGMCheckmark");
		// The stored value, not the label, decides the new state: only 1 turns off, and any other
		// value turns on.
		if(bgm == 1){
			SoundManager.Instance.BGMOnOff(false);

			if(bgm_toggle_label != null){
				bgm_toggle_label.GetComponent<UILabel>().text ="[464646]オフ";
			}

			if(bgm_checkmark != null){
				bgm_checkmark.GetComponent<UISprite>().enabled = false;
			}
			PlayerPrefs.SetInt ("bgm", 0);
		}else{
			SoundManager.Instance.BGMOnOff(true);

			if(bgm_toggle_label != null){
				bgm_toggle_label.GetComponent<UILabel>().text ="[231D4A]オン";
			}

			if(bgm_checkmark != null){
				bgm_checkmark.GetComponent<UISprite>().enabled = true;
			}
			PlayerPrefs.SetInt ("bgm", 1);

		}

		// Saving right away keeps the choice even if the app quits before PlayerPrefs would
		// otherwise write it.
		PlayerPrefs.Save();
		butOldTime = Time.time;
	}

	public void ToggleSE(){
		if(Time.time < butOldTime + 0.1f){
			return;
		}
		int se 		= PlayerPrefs.GetInt("se",1);

		GameObject se_toggle_label =  GameObject.Find("se_toggle_label");
		GameObject se_checkmark 	=  GameObject.Find("SECheckmark");
		// Turning effects off here also silences voices, since SEOnOff sets both volumes.
		if(se == 1){
			SoundManager.Instance.SEOnOff(false);

			if(se_toggle_label != null){
				se_toggle_label.GetComponent<UILabel>().text ="[464646]オフ";
			}
			
			if(se_checkmark != null){
				se_checkmark.GetComponent<UISprite>().enabled = false;
			}	
			PlayerPrefs.SetInt ("se", 0);
		}else{
			SoundManager.Instance.SEOnOff(true);

			if(se_toggle_label != null){
				se_toggle_label.GetComponent<UILabel>().text ="[231D4A]オン";
			}
			
			if(se_checkmark != null){
				se_checkmark.GetComponent<UISprite>().enabled = true;
			}	
			PlayerPrefs.SetInt ("se", 1);
			
		}
		
		PlayerPrefs.Save();
		butOldTime = Time.time;
	}
}
