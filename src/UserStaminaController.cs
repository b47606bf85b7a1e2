/*
 * Tracks the player's stamina count from the server and shows a countdown to the next recovery.
 * GetUserStamina posts the user id and stores the count and the last recovery time, then starts
 * SetStaminaTimes, which compares that time with server time to set the countdown. Update shows
 * the timer only while the count is below 10, ticks it down and asks the server again whenever it
 * passes zero; resuming the app also asks again. SetUserStamina spends stamina for the chosen
 * stage, then loads that stage's scene or hands control back to the stage select screen.
 */
using UnityEngine;
using System.Collections;

public class UserStaminaController : MonoBehaviour {

	/// <summary>
	/// Set in Awake to this component; a later instance's Awake replaces it.
	/// </summary>
	public static UserStaminaController instance;

	private GameObject stamina_time_obj;
	/// <summary>
	/// Seconds left until the next recovery; once it drops below zero, Update resets it and
	/// refetches the count.
	/// </summary>
	private float stamina_time;
	private UILabel stamina_min_label;
	private UILabel stamina_max_label;
	private UILabel stamina_time_minute;
	private UILabel stamina_time_second;
	private int stamina_min;
	private int stamina_max;
	/// <summary>
	/// Last recovery time as sent by the server, in yyyy-MM-dd HH:mm:ss form; while it is null or
	/// empty the countdown is not recalculated.
	/// </summary>
	private string last_ecovery_time;
	void Awake() {
		instance = this;
	}
	// Use this for initialization
	void Start () {
		MyDebug.Log (PlayerPrefs.GetString ("user_id", string.Empty));
		// A stored ban flag ends setup here, so the labels stay unset and Start sends no stamina
		// request.
		if (PlayerPrefs.GetInt ("ban_user", 0) == 1) {
			ServerNotificationController.instance.OpenBanPanel ();
			return;
		} else {
			stamina_time = 0f;
			stamina_time_obj = GameObject.Find ("stamina_time_obj");
			// The labels and the first request depend on this object, so in a scene without it
			// Start requests nothing.
			if (stamina_time_obj != null) {
				stamina_min_label = GameObject.Find ("stamina_min").GetComponent<UILabel> ();
				stamina_max_label = GameObject.Find ("stamina_max").GetComponent<UILabel> ();
				stamina_time_minute = GameObject.Find ("stamina_time_minute").GetComponent<UILabel> ();
				stamina_time_second = GameObject.Find ("stamina_time_second").GetComponent<UILabel> ();
				stamina_time_minute.text = "0";
				stamina_time_second.text = "00";
				GetStamina();
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if (ServerNotificationController.instance.maintenance == true) {
			return;
		}
		// A count of 10 or more hides the timer; any lower count shows it and runs it.
		if (stamina_min > 9) {
			if (stamina_time_obj != null) {
				stamina_time_obj.SetActive (false);
			}
		} else if (stamina_min < 10) {
			// タイマー表示
			if (stamina_time_obj != null) {
				stamina_time_obj.SetActive (true);
			}

			// 5分経てば値取得APIを叩きに行く
			if (stamina_time < 0) {
				stamina_time = 5 * 60;
				GetStamina();
			}

			// タイマー減らす
			stamina_time -= Time.deltaTime;
			
			// タイマー分、秒で表示
			if (stamina_time_minute != null) {
				stamina_time_minute.text = string.Format("{0:0}", System.Math.Floor( stamina_time/60));
				stamina_time_second.text = string.Format("{0:00}", System.Math.Floor(stamina_time%60));
			}
			
		}
	}

	void OnApplicationPause(bool pauseStatus) {
		// paused to active
		if(!pauseStatus) 
		{
			// Time has passed while the app was paused, so the count is refetched on resume.
			GetStamina();
		}

	}

	// 復活時間の取得
	public void SetStaminaTime() {
		// Coroutines are started by name, so renaming SetStaminaTimes, GetUserStamina or
		// SetUserStamina breaks these calls without a compile error.
		StartCoroutine ("SetStaminaTimes");
	}

	// 現在の個数の取得
	public void GetStamina() {
		StartCoroutine ("GetUserStamina");
	}

	// 個数の更新
	public void SetStaminaMin() {
		StartCoroutine ("SetUserStamina");
	}
	// 現在の個数の取得
	public int GetUserStaminaMin() {
		return stamina_min;
	}
	// 最大の個数の取得
	public int GetUserStaminaMax() {
		return stamina_max;
	}

	public IEnumerator SetStaminaTimes() {
		// Only a count below 10 needs a countdown; otherwise it is cleared to zero.
		if(stamina_min < 10) {
			string url = "http://api.example/runner/c_server_time";

			WWW result = new WWW(url);
			yield return result;

			// On a failed request or a missing recovery time, the countdown keeps its current
			// value.
			if(result.error == null && last_ecovery_time != null && last_ecovery_time != string.Empty) {
				// サーバー時間の日付取得
				System.DateTime now_time = System.DateTime.ParseExact(result.text, "yyyy-MM-dd HH:mm:ss", null);
					// 最後に回復した時間を取得
				System.DateTime last_recovery_time = System.DateTime.ParseExact(last_ecovery_time, "yyyy-MM-dd HH:mm:ss", null);
				// +5分した時間を取得
				System.DateTime five_minutes_later = last_recovery_time.AddMinutes(5);
				// 比較
				System.TimeSpan ts = (five_minutes_later - now_time);
				// Example: last recovery 12:00:00 and server time 12:03:20 give 12:05:00 minus
				// 12:03:20, which is 100 seconds.
				stamina_time = (float)ts.TotalSeconds;
			}
		} else {
			stamina_time = 0;

		}
	}

	public IEnumerator GetUserStamina () {

		string url = "http://api.example/runner/c_user_stamina";
		
		// User_idがもらえていなかった場合は初期化しない
		WWWForm form = new WWWForm();
		try {
			if (PlayerPrefs.GetString ("user_id", string.Empty) != string.Empty) {
				if(PlayerPrefs.GetString ("user_id", string.Empty).Length >= 11) {
					// An id of 11 or more characters is sent without its last 10 characters, so a
					// 15-character id sends its first 5; a shorter non-empty id adds no uid field.
					form.AddField ("uid", PlayerPrefs.GetString ("user_id", string.Empty).Remove (PlayerPrefs.GetString ("user_id", string.Empty).Length - 10, 10));
				}
			} else {
				form.AddField ("uid", string.Empty);
			}
		} catch(UnityException e) {
			MyDebug.Log(e);
		}
		WWW result = new WWW( url, form );
		yield return result;
		
		if ( result.error == null ) {
			// 何か返答があった場合
			if (result.text != string.Empty && result.text.IndexOf("NG") == -1) {
				try {
					// "BAN" anywhere in the reply sets the flag and reloads TopMenu once; clearing an
					// existing flag also reloads TopMenu.
					if(result.text.IndexOf("BAN") >= 0) {
						if (PlayerPrefs.GetInt("ban_user", 0) != 1) {
							PlayerPrefs.SetInt("ban_user", 1);				
							Application.LoadLevel ("TopMenu");
						}
					} else {
						if (PlayerPrefs.GetInt("ban_user", 0) == 1) {
							PlayerPrefs.SetInt("ban_user", 0);				
							Application.LoadLevel ("TopMenu");
						}
						JSONObject json = new JSONObject(result.text, false);
						
						if(json != null) { 
							if(json.Count > 0) {
								// The count may arrive as a JSON number or as a string; str is
								// null for a number, so both forms end up in stamina_min.
								if(json[0].GetField("befor_stamina").str == null) {
									if (stamina_min_label != null) stamina_min_label.text = json[0].GetField("befor_stamina").n + string.Empty;
									stamina_min = (int)json[0].GetField("befor_stamina").n;
									
								} else {
									if (stamina_min_label != null) stamina_min_label.text = json[0].GetField("befor_stamina").str;
									stamina_min = int.Parse(json[0].GetField("befor_stamina").str);
								}
								last_ecovery_time = json[0].GetField("last_ecovery_time").str;
								// The countdown calculation starts only after last_ecovery_time
								// has been stored.
								SetStaminaTime();
							}
						} else {
							if (stamina_min_label != null) stamina_min_label.text = "0";
							stamina_min = 0;
							last_ecovery_time = string.Empty;
						}
					}
				} catch(UnityException e ) {
					MyDebug.Log(e);
				}
			}
		} else {
			// A failed request shows and stores a count of zero.
			if (stamina_min_label != null) stamina_min_label.text = "0";
			stamina_min = 0;
		}
	}

	
	
	public IEnumerator SetUserStamina () {
		
		string url = "http://api.example/runner/c_user_stamina/stamina_use";
		
		// User_idがもらえていなかった場合は初期化しない
		WWWForm form = new WWWForm();
		if (PlayerPrefs.GetString ("user_id", string.Empty) != string.Empty) {
			if(PlayerPrefs.GetString ("user_id", string.Empty).Length >= 11) {
				form.AddField ("uid", PlayerPrefs.GetString("user_id", string.Empty).Remove (PlayerPrefs.GetString ("user_id", string.Empty).Length - 10, 10)  );
			}
			form.AddField ("stg_type", PlayerPrefs.GetString ("stg_type", string.Empty));
		} else {
			form.AddField ("uid", string.Empty);
			form.AddField ("stg_type", string.Empty);
		}
		
		WWW result = new WWW( url, form );
		yield return result;
		
		if ( result.error == null ) {
			// On success the count is refetched and the scene named sc plus the stage type loads;
			// for example, stage type 2 loads sc2.
			if (result.text.IndexOf("NG") == -1) {
				GetStamina();
				// 選択したステージをいれる
				StageSelectController.instance.OffTapGuard();
				string stg_type = PlayerPrefs.GetString ("stg_type", string.Empty);				
				Application.LoadLevel ("sc" + stg_type);
			} else {
				// A refusal or network error releases the tap guard and fades the stage select
				// screen back in, without changing scenes.
				StageSelectController.instance.OffTapGuard();
				StageSelectController.instance.DoFadeIn();
			}
		} else {
			StageSelectController.instance.OffTapGuard();
			StageSelectController.instance.DoFadeIn();
		}
	}

#region デバッグ用
	public void SetUserStaminaDebug() {
		// Does nothing outside debug builds; the coroutine checks again in case it is started
		// directly.
		if (Debug.isDebugBuild) {
			StartCoroutine ("DoSetUserStaminaDebug");
		}
	}

	public IEnumerator DoSetUserStaminaDebug() {
		if (Debug.isDebugBuild) {
			UIInput mInput = GameObject.Find ("Input").GetComponent<UIInput> (); 
			string url = "http://api.example/runner/c_develop_user/user_stamina_update";
			WWWForm form = new WWWForm();
			if (PlayerPrefs.GetString ("user_id", string.Empty) != string.Empty) {
				if(PlayerPrefs.GetString ("user_id", string.Empty).Length >= 11) {
					form.AddField ("uid", PlayerPrefs.GetString ("user_id", string.Empty).Remove (PlayerPrefs.GetString ("user_id", string.Empty).Length - 10, 10)  );
				}
				// The recovery amount comes from the Input field with symbols stripped and
				// defaults to 10 when empty; without a user id the form is sent with no fields.
				if(NGUIText.StripSymbols(mInput.value) != string.Empty) {
					form.AddField ("recovery", NGUIText.StripSymbols(mInput.value));				
				} else {
					form.AddField ("recovery", "10");
				}
			}
			
			WWW result = new WWW( url, form );
			yield return result;
		}
	}

	#endregion
}
