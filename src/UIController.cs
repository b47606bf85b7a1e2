/*
 * Runs the HUD and every modal dialog of a stage scene as a state machine that is polled each
 * frame. The machine is keyed on the shared GameSystemController state, which this class both
 * reads and rewrites. Update refreshes the timer, coin and life displays, then runs the branch for
 * the current state; dialogs grow and shrink by one PopCalc step per frame, and the click handlers
 * move the state on only once their dialog is fully open. On a clear it chains server requests
 * (server time, then the encrypted result post, then stamina) and animates the score tally; on a
 * game over it reports the loss and checks stamina before offering retry. httpConnectPhase is one
 * step counter shared by every networked state, so each new sequence has to start with it at 0.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions; 		//正規表現
using System.Collections.Generic;
using System;
using System.Security.Cryptography;


/// <summary>
/// Start looks up scene objects named GameSystemController, HttpConnector and Fade, plus the named
/// NGUI widgets. Find returns null for any missing name, and the chained GetComponent call then
/// throws.
/// </summary>
public class UIController : MonoBehaviour	{

	/// <summary>
	/// All fields are static, so their values outlive this component and carry across scene loads.
	/// Start resets every field except Id each time a stage loads, and it overwrites Id only when a
	/// stored user id exists.
	/// </summary>
	struct UserData
	{
		/// <summary>
		/// The trimmed user id. It is passed to every server request and sent unencrypted as uid,
		/// and postResult refuses to post while it is still null.
		/// </summary>
		public static string Id = null;
		/// <summary>
		/// Chooses the scene NextLoadLevel reloads on retry. It is also sent with the result post
		/// and with the stamina request made on retry.
		/// </summary>
		public static int StgType = 0;
		/// <summary>
		/// Filled from the server's befor_stamina field. A value above 0 keeps retry usable; on the
		/// game-over path, 0 leads to the stamina-zero screen.
		/// </summary>
		public static int Stamina = 0;
		/// <summary>
		/// The running clear score shown by the tally. Start seeds it with 100000, and the CLEAR_*
		/// states subtract the time penalty, then add lives and coins.
		/// </summary>
		public static int Score = 0;
		/// <summary>
		/// 0 means no rank was received, which makes CLEAR_DISP_RANKING skip the rank stamp
		/// entirely.
		/// </summary>
		public static int Rank = 0;
	}

	private GameSystemController gsc;
	/// <summary>
	/// Saved just before each switch to ERROR_NETWORK, so the network-error retry can return to the
	/// state whose request failed and run it again from phase 0.
	/// </summary>
	private GameSystemController.State preState;			// 直前State
	private SeSet ssc;										// 効果音再生
	private HttpConnector serv;
	/// <summary>
	/// Step counter within the current state. 0 starts a request, 1 to 3 poll serv.state for
	/// successive requests, and 4 or more means the network part is done. GAMEOVER also reuses it
	/// as a plain animation step.
	/// </summary>
	private int httpConnectPhase;
	/// <summary>
	/// Reply of the server-time request, used as the Salt for every encrypted field in postResult.
	/// postResult therefore has to run only after that request has succeeded.
	/// </summary>
	private string serverTime;

	/// <summary>
	/// Holds the most recently started request, so each TIMEOUT branch can StopCoroutine the exact
	/// instance it launched.
	/// </summary>
	private IEnumerator coroutine = null;

	private FadeCtrl fadeCtrl;

	public GameObject[] Life;								// ライフ画像

	private UILabel minute_label;
	private UILabel second_label;
	private UILabel mirisecond_label;
	
	private UILabel coin_gold_label;
	private UILabel coin_silver_label;
	private UILabel coin_bronze_label;
	
	private UISprite dash_button;
	private UISprite jump_button;
	
	private UITexture bg_dialog;
	
	private UISprite pause_dialog;
	private UILabel pause_label;
	
	private UISprite result_dialog;							// リザルト(クリア)
	private UILabel result_minute_label;
	private UILabel result_second_label;
	private UILabel result_mirisecond_label;
	private GameObject result_clear_time_container;
	private GameObject result_score_container;
	private UILabel result_score_label;
	private GameObject result_ranking_container;
	private UILabel result_ranking_label;
	private GameObject social_button_container;
	private UISprite result_retry_button;
	private UISprite result_menu_button;
	
	private UISprite error_network_dialog;					// エラー：ネットワーク
	
	private UISprite error_access_dialog;					// エラー：アクセス失敗
	
	private UISprite error_cheat_dialog;					// エラー：不正なデータ
	private UILabel error_cheat_label;

	private UISprite maintenance_dialog;					// メンテナンス中

	/// <summary>
	/// Eight labels named LabelGameOver0 to LabelGameOver7. Start hides them and the GAMEOVER state
	/// shows them all in the same frame.
	/// </summary>
	private UILabel[] gameover_label;
	private UISprite gameover_dialog;
	private UISprite gameover_retry_button;
	
	private UISprite stamina_zero_dialog;

	/// <summary>
	/// PopCalc adds 1 / dialogPopFrame to a dialog's scale every frame. At 0.5 that is 2.0 per
	/// frame, so a dialog reaches full size (clamped to 1) in a single frame; a value of 10 would
	/// take 10 frames.
	/// </summary>
	public float dialogPopFrame = 0.5f;						// ダイアログの出現時間

	/// <summary>
	/// These waits count frames, not seconds: each is decremented by 1 per Update, so their real
	/// length depends on the frame rate.
	/// </summary>
	public float resultDispWaitFrame = 30.0f;				// スコア計算結果の表示時間
	public float resultCalcWaitFrame = 3.0f;				// スコア計算時間
	public float resultCalcCoinWaitFrame = 1.0f;			// スコア計算時間(コイン)
	/// <summary>
	/// Number of batches counted so far for the current coin colour. The batch size is
	/// ceil(calcCoinCount / 10) squared, and the counter returns to 1 when a colour runs out.
	/// </summary>
	private int calcCoinCount = 1;							// スコア計算時間(コイン)(計算回数)
	public float resultCalcLifeWaitFrame = 6.0f;			// スコア計算時間(ライフ)
	public float rankStampWaitFrame = 60.0f;				// 順位「印」を表示させるまでの時間
	/// <summary>
	/// One countdown shared by all clear-result states. Each state reloads it just before handing
	/// over to the next.
	/// </summary>
	private float resultWaitFrame;							// リザルト演出の待ち時間

	public float gameoverTextDispWaitFrame = 30.0f;			// 「GameOver」を表示する時間
	public float gameoverDialogDispWaitFrame = 60.0f;		// ロゴを表示する時間
	private float gameoverWaitFrame;						// GameOverの演出時間

	/// <summary>
	/// Set by OnClickSkipScoreCalc and cleared only in Start. Once set, it zeroes the wait of every
	/// remaining result step in this scene, including the wait in RESULT.
	/// </summary>
	private bool effectSkipFlg = false;						// 演出をスキップするかどうか

	/// <summary>
	/// Becomes true at the end of the first Update, so OnApplicationPause calls that arrive before
	/// the scene has run a frame are ignored.
	/// </summary>
	private bool devicePauseChkFlg = false;
	                                      
	// Use this for initialization
	private void Start()	{						// 必要な要素の取得

		// Each Find relies on an object with exactly that name being present in the loaded scene.
		gsc = GameObject.Find("GameSystemController").GetComponent<GameSystemController>(); 
		ssc = this.gameObject.GetComponent<SeSet>();								// SE再生コンポーネント取得
		serv = GameObject.Find("HttpConnector").GetComponent<HttpConnector>();		// サーバ用
		httpConnectPhase = 0;
		serverTime = string.Empty;
		fadeCtrl = GameObject.Find("Fade").GetComponent<FadeCtrl>();
		                                                        
		minute_label = GameObject.Find("Minute").GetComponent<UILabel>();
		second_label = GameObject.Find("Second").GetComponent<UILabel>();
		mirisecond_label = GameObject.Find("MiriSecond").GetComponent<UILabel>();

		coin_gold_label = GameObject.Find("LabelCoinGold").GetComponent<UILabel>();
		coin_silver_label = GameObject.Find("LabelCoinSilver").GetComponent<UILabel>();
		coin_bronze_label = GameObject.Find("LabelCoinBronze").GetComponent<UILabel>();
		
		dash_button = GameObject.Find("BtnDashPush").GetComponent<UISprite>();
		jump_button = GameObject.Find("BtnJumpPush").GetComponent<UISprite>();
		dash_button.gameObject.SetActive(false);							// ダッシュボタンの非表示
		jump_button.gameObject.SetActive(false);							// ジャンプボタンの非表示

		// Resets the shared counters for a fresh run. Life starts at 3, matching the Life[0] to
		// Life[2] icons that LifeToggleOff addresses.
		gsc.Score = 0;
		gsc.Coin = 0;
		gsc.CoinC = 0;
		gsc.CoinS = 0;
		gsc.CoinG = 0;
		gsc.Life = 3;					// ライフ 3で初期化
		
		// SetUILabel touches only serv and the timer and coin labels, all of which are already
		// assigned at this point; the dialogs fetched below are not needed by it.
		SetUILabel();					// UILabel セット
		
		bg_dialog = GameObject.Find("DialogBackground").GetComponent<UITexture>();
		
		pause_dialog = GameObject.Find("PauseDialog").GetComponent<UISprite>();
		pause_label = GameObject.Find("LabelPause").GetComponent<UILabel>();
		
		result_dialog = GameObject.Find("ResultDialog").GetComponent<UISprite>();
		result_minute_label = GameObject.Find("ResultClearMinute").GetComponent<UILabel>();
		result_second_label = GameObject.Find("ResultClearSecond").GetComponent<UILabel>();
		result_mirisecond_label = GameObject.Find("ResultClearMiriSecond").GetComponent<UILabel>();
		result_clear_time_container = GameObject.Find("ResultClearTimeContainer");
		result_score_container = GameObject.Find("ResultScoreContainer");
		result_score_label = GameObject.Find("ResultScore").GetComponent<UILabel>();
		result_ranking_container = GameObject.Find("ResultRankingContainer");
		result_ranking_label = GameObject.Find("ResultRanking").GetComponent<UILabel>();
		social_button_container = GameObject.Find("SocialButtonContainer");
		result_retry_button = GameObject.Find("BtnResultRetry").GetComponent<UISprite>();
		result_menu_button = GameObject.Find("BtnResultMenu").GetComponent<UISprite>();
		
		error_network_dialog = GameObject.Find("ErrorNetworkDialog").GetComponent<UISprite>();
		
		error_access_dialog = GameObject.Find("ErrorAccessDialog").GetComponent<UISprite>();
		
		error_cheat_dialog = GameObject.Find("ErrorCheatDialog").GetComponent<UISprite>();
		error_cheat_label = GameObject.Find("LabelErrorCheat").GetComponent<UILabel>();

		maintenance_dialog = GameObject.Find("MaintenanceDialog").GetComponent<UISprite>();

		stamina_zero_dialog = GameObject.Find("StaminaZeroDialog").GetComponent<UISprite>();
		
		gameover_dialog = GameObject.Find("GameOverDialog").GetComponent<UISprite>();
		gameover_retry_button = GameObject.Find("BtnGameOverRetry").GetComponent<UISprite>();
		gameover_label = new UILabel[8];
		// The loop bound matches the eight-element array, and the labels are looked up by index
		// suffix 0 to 7.
		for(int i = 0; i <= 7; i++)
		{
			gameover_label[i] = GameObject.Find("LabelGameOver" + i).GetComponent<UILabel>();
			gameover_label[i].gameObject.SetActive(false);
		}
		
		//ポーズ時のダイアログの位置調整
		bg_dialog.gameObject.transform.position = pause_dialog.gameObject.transform.position;
		
		//結果発表の順位の大きさ調整
		result_ranking_label.gameObject.transform.localScale = new Vector3(10, 10, 10);
		
		// The first wait after the result dialog opens uses resultCalcWaitFrame; every later step
		// reloads from resultDispWaitFrame.
		resultWaitFrame = resultCalcWaitFrame;
		calcCoinCount = 1;
		effectSkipFlg = false;

		// リザルト(クリア)時
		bg_dialog.gameObject.SetActive(false);
		// Every result piece starts hidden, and the CLEAR_* states turn them on one at a time as
		// the tally advances.
		result_clear_time_container.SetActive(false);
		result_score_container.SetActive(false);
		result_ranking_container.SetActive(false);
		social_button_container.SetActive(false);
		result_retry_button.gameObject.SetActive(false);
		result_menu_button.gameObject.SetActive(false);
		
		//Post用の情報
		if(PlayerPrefs.GetString("user_id", string.Empty) != string.Empty)
		{
			// Keeps all but the last 10 characters of the stored user id; for example, a
			// 26-character value becomes its first 16 characters.
			UserData.Id = PlayerPrefs.GetString("user_id", string.Empty).Remove(PlayerPrefs.GetString("user_id", string.Empty).Length - 10, 10);
		} else 	{
			MyDebug.Log("userID empty");
		}

		// UserData 値セット
		UserData.StgType = SoundManager.Instance.StageSelGet();
		UserData.Stamina = 0;
		// The starting clear score. The time penalty is taken from it, which mirrors fp = 100000 -
		// seconds * 100 in postResult.
		UserData.Score = 100000;
		UserData.Rank = 0;
		
	}
                                              
	// Update is called once per frame
	private void Update()	{
		
		// The HUD refresh runs every frame, before the state branch, so counts that the tally
		// states lower show up at once.
		SetUILabel();								// UILabel セット
		
		// LifeToggleOff only hides icons. As the life tally lowers gsc.Life, the icons go out one
		// per step.
		LifeToggleOff(gsc.Life);					// ライフの点灯制御
		DashJumpBtnToggle();						// ダッシュボタン、ジャンプボタンの表示(Toggle Active)

		// Each branch below is polled once per frame. The network branches never block; they
		// simply check serv.state again on the next frame.
		switch(gsc.state){
		// Update keeps running while Time.timeScale is 0, and PopCalc steps per frame without
		// using deltaTime, so the pause dialog still animates during the pause.
		case GameSystemController.State.PAUSE:		// ポーズ時
			// ポーズ画面
			ShowPauseDialog();
			break;

		case GameSystemController.State.PAUSE_GIVEUP:		// ポーズ時(ギブアップ)
		case GameSystemController.State.PAUSE_CANCEL:		// ポーズ時(キャンセル)
			// Both outcomes first shrink the pause dialog; HidePauseDialog only acts on the choice
			// once the scale has reached 0.
			HidePauseDialog();
			break;

		case GameSystemController.State.CLEAR:
			// リザルト(クリア)
			bg_dialog.gameObject.SetActive(true);
			// Phase 0 prepares serv and starts the server-time request. It runs only once, because
			// the phase becomes 1 in the same frame.
			if(httpConnectPhase == 0)
			{
				serv.setUp(30.0f);
				coroutine = serv.getServerTime();
		        StartCoroutine(coroutine);
				httpConnectPhase = 1;
			}
			else if(httpConnectPhase == 1)
			{
				if(serv.state == HttpConnector.State.CONNECTING)
				{
					// 通信中は待機
				}
				else if(serv.state == HttpConnector.State.OK)
				{
					// The server time is stored before postResult reads it as the salt. postResult
					// starts its own request coroutine, and phase 2 then waits for that post to
					// answer.
					serverTime = serv.getResponse();
					postResult();
					
					httpConnectPhase = 2;
				}
				else if(serv.state == HttpConnector.State.NG)
				{
					// NG switches to the cheat-error dialog; debug builds append the server
					// response to the message.
					gsc.state = GameSystemController.State.ERROR_CHEAT;

					if(!Debug.isDebugBuild)
						error_cheat_label.text = "不正なデータが送信されました";
					else
						error_cheat_label.text = "不正なデータが送信されました:" + serv.getResponse();
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.TIMEOUT)
				{
					// A timeout stops the running coroutine before raising the access-error
					// dialog.
					StopCoroutine(coroutine);
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.NOTREACHABLE)
				{
					// Only the unreachable case saves preState, because only the network-error
					// retry returns to the previous state.
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.MAINTENANCE)
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.BAN)
				{
					// BAN stores ban_user = 1 in PlayerPrefs and goes straight to the menu without
					// showing a dialog.
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}
			else if(httpConnectPhase == 2)
			{
				if(serv.state == HttpConnector.State.CONNECTING)
				{
					// 通信中は待機
				}
				else if(serv.state == HttpConnector.State.OK)
				{
					int rank;
					// The result post replies with the rank as integer text; any non-numeric reply
					// is treated as an access error. A rank of 0 still passes here and later
					// suppresses the rank stamp.
					if(Int32.TryParse(serv.getResponse(), out rank) == true)
					{
						UserData.Rank = rank;
	
						// A successful rank starts the stamina request in the same frame.
						serv.setUp(30.0f);
						coroutine = serv.getUserStamina(UserData.Id);
				        StartCoroutine(coroutine);
						httpConnectPhase = 3;
					} else 	{
						gsc.state = GameSystemController.State.ERROR_ACCESS;
						httpConnectPhase = 0;
					}
				}
				else if(serv.state == HttpConnector.State.NG)
				{
					gsc.state = GameSystemController.State.ERROR_CHEAT;

					if(!Debug.isDebugBuild)
						error_cheat_label.text = "不正なデータが送信されました";
					else
						error_cheat_label.text = "不正なデータが送信されました:" + serv.getResponse();
					httpConnectPhase = 0;
				} 
				else if(serv.state == HttpConnector.State.TIMEOUT)
				{
					StopCoroutine(coroutine);
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.NOTREACHABLE)
				{
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.MAINTENANCE)
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.BAN)
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}
			else if(httpConnectPhase == 3)
			{
				if(serv.state == HttpConnector.State.CONNECTING)
				{
					// 通信中は待機
				}
				else if(serv.state == HttpConnector.State.OK)
				{
					// Retry stays usable only when the parsed stamina is above 0; otherwise the
					// button is greyed out.
					string stamina = serv.getJsonParam(serv.getResponse(), "befor_stamina");
					int setStamina = 0;
					
					if(Int32.TryParse(stamina, out setStamina) == true)
					{
						UserData.Stamina = setStamina;
						//残りスタミナが0ならリトライボタンをグレーアウト
						if(UserData.Stamina > 0)
							setEnabledButton(ref result_retry_button, true);
						else
							setEnabledButton(ref result_retry_button, false);
						httpConnectPhase = 4;
					} else 	{
						// Stamina failures are not fatal on the clear screen. A parse failure, NG,
						// timeout or unreachable reply only greys out retry and still continues to
						// the result; only maintenance and ban leave the screen.
						setEnabledButton(ref result_retry_button, false);		// スタミナ取得失敗時にはゲームに戻る
						httpConnectPhase = 4;
					}

				}
				else if(serv.state == HttpConnector.State.NG)
				{
					setEnabledButton(ref result_retry_button, false);
					httpConnectPhase = 4;
				} 
				else if(serv.state == HttpConnector.State.TIMEOUT)
				{
					StopCoroutine(coroutine);
					setEnabledButton(ref result_retry_button, false);
					httpConnectPhase = 4;
				}
				else if(serv.state == HttpConnector.State.NOTREACHABLE)
				{
					setEnabledButton(ref result_retry_button, false);
					httpConnectPhase = 4;
				}
				else if(serv.state == HttpConnector.State.MAINTENANCE)
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.BAN)
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}
			else if(httpConnectPhase >= 4)
			{
				// From phase 4 onward, ShowResultDialog is called every frame, growing the dialog
				// until its scale reaches 1.
				ShowResultDialog();
				
				// ダイアログが表示完了していたら次の演出
				if(result_dialog.gameObject.transform.localScale.x >= 1.0f)
				{
					// The countdown only starts once the dialog is fully open.
					if(effectSkipFlg == true)
						resultWaitFrame = 0.0f;

					if(resultWaitFrame > 0.0f)
						resultWaitFrame--;
					else						
					{
						resultWaitFrame = resultDispWaitFrame;					                     
						result_clear_time_container.SetActive(true);
						// Resetting the phase here lets the next networked state start its own
						// sequence from 0.
						gsc.state = GameSystemController.State.CLEAR_CALC_SCORE_TIME;
						httpConnectPhase = 0;
					}
				}
			}
			break;

		case GameSystemController.State.CLEAR_CALC_SCORE_TIME:
			// クリアスコア計算(タイム)
			if(effectSkipFlg == true)
				resultWaitFrame = 0.0f;

			if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else {
				// The time penalty is 100 per whole second of playTimer. For example, 83.7 s
				// floors to 83 and takes 8300, leaving 91700; the score is clamped at 0 for runs
				// of 1000 seconds or more.
				UserData.Score -= (int)(Math.Floor(gsc.playTimer) * 100);

				if(UserData.Score < 0)
					UserData.Score = 0;

				result_score_label.text = "" + UserData.Score;
				result_score_container.SetActive(true);
				// The score after the time penalty stays on screen twice as long as the other
				// pauses.
				resultWaitFrame = resultDispWaitFrame * 2;
				gsc.state = GameSystemController.State.CLEAR_DISP_SCORE_TIME;
			}
			break;

		case GameSystemController.State.CLEAR_DISP_SCORE_TIME:
			// クリアスコア表示(タイム)
			if(effectSkipFlg == true)
				resultWaitFrame = 0.0f;

			if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else
			{
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.CLEAR_CALC_SCORE_LIFE;
			}
			break;

		case GameSystemController.State.CLEAR_CALC_SCORE_LIFE:
			// クリアスコア計算(ライフ)
			if(effectSkipFlg == true)
			{
				// Skipping adds every remaining life at 100 each in one frame and goes straight to
				// the display step with no wait.
				resultWaitFrame = 0.0f;
				
				UserData.Score += (gsc.Life * 100);
				gsc.Life = 0;
				result_score_label.text = "" + UserData.Score;

				gsc.state = GameSystemController.State.CLEAR_DISP_SCORE_LIFE;
			}
			else if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else if(gsc.Life > 0)
			{
				// Without a skip, one life is counted per step: it adds 100, then waits
				// resultCalcLifeWaitFrame frames. Two lives, for example, add 200 over two steps.
				gsc.Life = gsc.Life - 1;
				UserData.Score += 100;
				result_score_label.text = "" + UserData.Score;
				resultWaitFrame = resultCalcLifeWaitFrame;
			}
			else
			{
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.CLEAR_DISP_SCORE_LIFE;
			}
			break;

		case GameSystemController.State.CLEAR_DISP_SCORE_LIFE:
			// クリアスコア表示(ライフ)
			if(effectSkipFlg == true)
				resultWaitFrame = 0.0f;

			if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else
			{
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.CLEAR_CALC_SCORE_COIN;
			}
			break;
			
		case GameSystemController.State.CLEAR_CALC_SCORE_COIN:
			// クリアスコア計算(コイン)
			if(effectSkipFlg == true)
			{
				// Skipping adds every remaining coin at once: gold 5, silver 3, bronze 1. For
				// example, 10 gold, 5 silver and 20 bronze add 85.
				resultWaitFrame = 0.0f;
				
				UserData.Score += (gsc.CoinG * 5);
				UserData.Score += (gsc.CoinS * 3);
				UserData.Score += gsc.CoinC;

				gsc.Coin = 0;
				gsc.CoinC = 0;
				gsc.CoinS = 0;
				gsc.CoinG = 0;

				result_score_label.text = "" + UserData.Score;

				gsc.state = GameSystemController.State.CLEAR_DISP_SCORE_COIN;
			}
			else if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else if(gsc.CoinG > 0)
			{
				// Batch size is ceil(calcCoinCount / 10) squared: steps 1 to 10 take 1 coin, 11 to
				// 20 take 4, 21 to 30 take 9. With 25 gold, ten single steps are followed by 4, 4,
				// 4 and a final 3 capped to what is left, adding 125 in 14 steps.
				int minusCoin = (int)(Math.Pow(Math.Ceiling(calcCoinCount / 10.0f), 2));

				if(gsc.CoinG < minusCoin)
					minusCoin = gsc.CoinG;

				gsc.CoinG -= minusCoin;
				UserData.Score += minusCoin * 5;
				result_score_label.text = "" + UserData.Score;
				resultWaitFrame = resultCalcCoinWaitFrame;
				
				// The counter is reset when a colour is used up, so the next colour starts again
				// with single coins.
				if(gsc.CoinG > 0)
					calcCoinCount++;
				else
					calcCoinCount = 1;
			}
			else if(gsc.CoinS > 0)
			{
				// Silver is counted the same way at 3 points each, but only after gold has reached
				// 0.
				int minusCoin = (int)(Math.Pow(Math.Ceiling(calcCoinCount / 10.0f), 2));

				if(gsc.CoinS < minusCoin)
					minusCoin = gsc.CoinS;

				gsc.CoinS -= minusCoin;
				UserData.Score += minusCoin * 3;
				result_score_label.text = "" + UserData.Score;
				resultWaitFrame = resultCalcCoinWaitFrame;
				
				if(gsc.CoinS > 0)
					calcCoinCount++;
				else
					calcCoinCount = 1;
			}
			else if(gsc.CoinC > 0)
			{
				// Bronze is counted at 1 point each, only after both gold and silver are
				// exhausted.
				int minusCoin = (int)(Math.Pow(Math.Ceiling(calcCoinCount / 10.0f), 2));

				if(gsc.CoinC < minusCoin)
					minusCoin = gsc.CoinC;

				gsc.CoinC =  gsc.CoinC - minusCoin;
				UserData.Score += minusCoin * 1;
				result_score_label.text = "" + UserData.Score;
				resultWaitFrame = resultCalcCoinWaitFrame;

				if(gsc.CoinC > 0)
					calcCoinCount++;
				else
					calcCoinCount = 1;
			}
			else
			{
				// gsc.Coin is cleared once all three colours have been tallied.
				gsc.Coin = 0;
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.CLEAR_DISP_SCORE_COIN;
			}
			break;
			
		case GameSystemController.State.CLEAR_DISP_SCORE_COIN:
			// クリアスコア表示(コイン)
			if(effectSkipFlg == true)
				resultWaitFrame = 0.0f;

			if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else
			{
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.CLEAR_DISP_RANKING;
			}
			break;

		case GameSystemController.State.CLEAR_DISP_RANKING:
			// 順位表示
			if(effectSkipFlg == true)
				resultWaitFrame = 0.0f;

			// With no rank the wait is forced to 0, so the branch below hides the container and
			// moves straight to RESULT.
			if(UserData.Rank == 0)
				resultWaitFrame = 0.0f;

			if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else if(UserData.Rank == 0)
			{
				result_ranking_container.SetActive(false);
				resultWaitFrame = resultDispWaitFrame;
				gsc.state = GameSystemController.State.RESULT;
			}
			else
			{
				// 順位表示
				result_ranking_label.text = "" + UserData.Rank;
				// The label starts at scale 10 from Start and shrinks by 9 / rankStampWaitFrame
				// per frame, which is 0.15 at 60, reaching about 1 after 60 frames before it snaps
				// to exactly 1. effectSkipFlg does not shorten this shrink.
				result_ranking_container.SetActive(true);
				
				// 元のサイズに戻していく
				if(result_ranking_label.gameObject.transform.localScale.x > 1.0f)
				{
					Vector3 mag = new Vector3(result_ranking_label.gameObject.transform.localScale.x - (9.0f / rankStampWaitFrame),
						                     result_ranking_label.gameObject.transform.localScale.y - (9.0f / rankStampWaitFrame),
						                     result_ranking_label.gameObject.transform.localScale.z - (9.0f / rankStampWaitFrame));
					
					result_ranking_label.gameObject.transform.localScale = mag;
				} else {
					// 普通のサイズになっていたらリザルト出現に移行する
					result_ranking_label.gameObject.transform.localScale = Vector3.one;
					resultWaitFrame = resultDispWaitFrame;					                     
					gsc.state = GameSystemController.State.RESULT;
				}
			}
			break;

            // 結果発表(クリアスコア完了.リトライ・戻るボタン出現)
		case GameSystemController.State.RESULT:
			
			if(effectSkipFlg == true)
				resultWaitFrame = 0.0f;
			
			if(resultWaitFrame > 0.0f)
				resultWaitFrame--;
			else {
				// Once the final wait has run out, this branch re-activates the share, retry and
				// menu buttons on every frame spent in RESULT.
				social_button_container.SetActive(true);
				result_retry_button.gameObject.SetActive(true);
				result_menu_button.gameObject.SetActive(true);
			}
			break;
			
		// These states are set by OnClickRetry and OnClickMenu; HideResultDialog shrinks the
		// dialog first and then moves on.
		case GameSystemController.State.RESULT_RETRY:
		case GameSystemController.State.RESULT_MENU:		
			// リザルト(クリア)非表示
			HideResultDialog();
			break;
			
		case GameSystemController.State.ERROR_NETWORK:
			ShowErrorNetworkDialog();
			break;
			
		case GameSystemController.State.ERROR_NETWORK_RETRY:
		case GameSystemController.State.ERROR_NETWORK_MENU:
			HideErrorNetworkDialog();
			break;
			
		case GameSystemController.State.ERROR_ACCESS:
			ShowErrorAccessDialog();
			break;
		
		case GameSystemController.State.ERROR_ACCESS_RETRY:
		case GameSystemController.State.ERROR_ACCESS_MENU:
			HideErrorAccessDialog();
			break;
			
		case GameSystemController.State.ERROR_CHEAT:
			ShowErrorCheatDialog();
			break;
			
		case GameSystemController.State.ERROR_CHEAT_MENU:
			HideErrorCheatDialog();
			break;

		case GameSystemController.State.MAINTENANCE:
			ShowMaintenanceDialog();
			break;

		case GameSystemController.State.MAINTENANCE_MENU:
			HideMaintenanceDialog();
			break;
			
		case GameSystemController.State.GAMEOVER:
			// GameOver
			
			// 背景
			bg_dialog.gameObject.SetActive(true);
			
			// Phase 0 waits gameoverWaitFrame frames, then shows all eight labels. On the first
			// entry in a scene that field still holds its default of 0, so the labels appear at
			// once.
			if(httpConnectPhase == 0)
			{
				if(effectSkipFlg == true)
					gameoverWaitFrame = 0.0f;
				
				if(gameoverWaitFrame > 0)
					gameoverWaitFrame--;
				else {
					gameover_label[0].gameObject.SetActive(true);
					gameover_label[4].gameObject.SetActive(true);
					gameover_label[1].gameObject.SetActive(true);
					gameover_label[5].gameObject.SetActive(true);
					gameover_label[2].gameObject.SetActive(true);
					gameover_label[6].gameObject.SetActive(true);
					gameover_label[3].gameObject.SetActive(true);
					gameover_label[7].gameObject.SetActive(true);
					gameoverWaitFrame = gameoverDialogDispWaitFrame;
					// Phase 4 is reused here as a second wait of gameoverDialogDispWaitFrame
					// frames before GAMEOVER_WAIT; it does not involve the network.
					httpConnectPhase = 4;
				}
			}
			else if(httpConnectPhase == 4)
			{
				if(effectSkipFlg == true)
					gameoverWaitFrame = 0.0f;
				
				if(gameoverWaitFrame > 0)
					gameoverWaitFrame--;
				else {
					gsc.state = GameSystemController.State.GAMEOVER_WAIT;
					httpConnectPhase = 0;
				}
			}
			break;
			
		case GameSystemController.State.GAMEOVER_WAIT:			
			// fadeOut is called on every frame of this state, and phase 3 waits for fadealpha to
			// reach 1.
			fadeCtrl.fadeOut();
			
			if(httpConnectPhase == 0)
			{
				// Reports the game over to the server for this user.
				serv.setUp(5.0f);
				coroutine = serv.setGameOver(UserData.Id);
				StartCoroutine(coroutine);
				httpConnectPhase = 1;
			}
			else if(httpConnectPhase == 1)
			{
				if(serv.state == HttpConnector.State.CONNECTING)
				{
					// 通信中は待機
				}
				else if(serv.state == HttpConnector.State.OK)
				{
					// The report's outcome barely matters. OK, NG, timeout and unreachable all
					// continue to the stamina check; only maintenance and ban lead elsewhere.
					httpConnectPhase = 2;
				}
				else if(serv.state == HttpConnector.State.NG)
				{
					httpConnectPhase = 2;
				} 
				else if(serv.state == HttpConnector.State.TIMEOUT)
				{
					StopCoroutine(coroutine);
					httpConnectPhase = 2;
				}
				else if(serv.state == HttpConnector.State.NOTREACHABLE)
				{
					httpConnectPhase = 2;
				}
				else if(serv.state == HttpConnector.State.MAINTENANCE)
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.BAN)
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}

				// The stamina request starts in the same frame that the phase becomes 2.
				if(httpConnectPhase == 2)
				{
					serv.setUp(30.0f);
					coroutine = serv.getUserStamina(UserData.Id);
			        StartCoroutine(coroutine);
				}
			}
			else if(httpConnectPhase == 2)
			{
				if(serv.state == HttpConnector.State.CONNECTING)
				{
					// 通信中は待機
				}
				else if(serv.state == HttpConnector.State.OK)
				{
					string stamina = serv.getJsonParam(serv.getResponse(), "befor_stamina");
					int setStamina = 0;
					
					if(Int32.TryParse(stamina, out setStamina) == true)
					{
						UserData.Stamina = setStamina;
						
						// Stamina above 0 enables the retry button on the game-over dialog, while
						// 0 leads to the stamina-zero screen.
						if(UserData.Stamina > 0) 	// リトライ
						{
							setEnabledButton(ref gameover_retry_button, true);
							httpConnectPhase = 3;
						}
						else						// スタミナゼロで遷移
						{
							gsc.state = GameSystemController.State.STAMINA_ZERO;
							httpConnectPhase = 0;
						}
					} else 	{
						// Unlike on the clear screen, a stamina failure here ends in an error
						// dialog.
						gsc.state = GameSystemController.State.ERROR_ACCESS;
						httpConnectPhase = 0;
					}
				}
				else if(serv.state == HttpConnector.State.NG)
				{
					gsc.state = GameSystemController.State.ERROR_CHEAT;

					if(!Debug.isDebugBuild)
						error_cheat_label.text = "不正なデータが送信されました";
					else
						error_cheat_label.text = "不正なデータが送信されました:" + serv.getResponse();
					httpConnectPhase = 0;
				} 
				else if(serv.state == HttpConnector.State.TIMEOUT)
				{
					StopCoroutine(coroutine);
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.NOTREACHABLE)
				{
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.MAINTENANCE)
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.BAN)
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}

				if(httpConnectPhase == 3)
				{
					gameoverWaitFrame = gameoverTextDispWaitFrame;
				}
			}
			else if(httpConnectPhase == 3)
			{
				// Phase 3 waits for the fade to become fully opaque, then grows the dialog. Phase
				// 4 has no branch in this state, so it idles until a button is clicked.
				if(fadeCtrl.fadealpha >= 1.0f)
				{						                                      
					ShowGameOverDialog();
					
					// ダイアログが表示完了していたら次の演出
					if(gameover_dialog.gameObject.transform.localScale.x >= 1.0f)
					    httpConnectPhase = 4;
				}
			}
			break;
			
		case GameSystemController.State.GAMEOVER_RETRY:
		case GameSystemController.State.GAMEOVER_MENU:		
			HideGameOverDialog();
			break;

		case GameSystemController.State.STAMINA_ZERO:
			fadeCtrl.fadeOut();
			
			// The stamina-zero dialog likewise waits for the fade to become fully opaque.
			if(fadeCtrl.fadealpha >= 1.0f)
			{
				ShowStaminaZeroDialog();
			}
			break;

		case GameSystemController.State.STAMINA_ZERO_MENU:
			HideStaminaZeroDialog();
			break;

		case GameSystemController.State.RETURN_RETRY:
			
			if(httpConnectPhase == 0)
			{
				// Phase 0 sends the stamina request for this stage type before the stage is
				// reloaded.
				serv.setUp(30.0f);
				coroutine = serv.setUserStamina(UserData.Id, UserData.StgType);
				StartCoroutine(coroutine);
				httpConnectPhase = 1;
			}
			else if(httpConnectPhase == 1)
			{
				if(serv.state == HttpConnector.State.CONNECTING)
				{
					// 通信中は待機
				}
				else if(serv.state == HttpConnector.State.OK)
				{
					int staminaRet = 1;
					
					// The reply is parsed as an integer. 1 leads to the cheat error, any other
					// integer goes on to reload, and non-numeric text gives an access error.
					if(Int32.TryParse(serv.getResponse(), out staminaRet) == true)
					{
						if(staminaRet == 1)
						{
							gsc.state = GameSystemController.State.ERROR_CHEAT;

							if(!Debug.isDebugBuild)
								error_cheat_label.text = "不正なデータが送信されました";
							else
								error_cheat_label.text = "不正なデータが送信されました:" + serv.getResponse();
							httpConnectPhase = 0;
						} else 	{
							httpConnectPhase = 2;
						}
					} else 	{
						gsc.state = GameSystemController.State.ERROR_ACCESS;
						httpConnectPhase = 0;
					}
				}
				else if(serv.state == HttpConnector.State.NG)
				{
					gsc.state = GameSystemController.State.ERROR_CHEAT;

					if(!Debug.isDebugBuild)
						error_cheat_label.text = "不正なデータが送信されました";
					else
						error_cheat_label.text = "不正なデータが送信されました:" + serv.getResponse();
					httpConnectPhase = 0;
				} 
				else if(serv.state == HttpConnector.State.TIMEOUT)
				{
					StopCoroutine(coroutine);
					gsc.state = GameSystemController.State.ERROR_ACCESS;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.NOTREACHABLE)
				{
					preState = gsc.state;
					gsc.state = GameSystemController.State.ERROR_NETWORK;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.MAINTENANCE)
				{
					gsc.state = GameSystemController.State.MAINTENANCE;
					httpConnectPhase = 0;
				}
				else if(serv.state == HttpConnector.State.BAN)
				{
					gsc.state = GameSystemController.State.RETURN_MENU;
					PlayerPrefs.SetInt("ban_user", 1);
					httpConnectPhase = 0;
				}
			}
			else if(httpConnectPhase >= 2)
			{
				// gsc.UIReset makes the activity indicator and fade start only once across frames;
				// the next scene loads once the fade is opaque.
				if(!gsc.UIReset)
				{
					Handheld.StartActivityIndicator();		// ロード画像表示
					fadeCtrl.fadeOut();
					gsc.UIReset = true;
				}
				
				if(fadeCtrl.fadealpha >= 1.0f)
					NextLoadLevel();
			}
			break;
		case GameSystemController.State.RETURN_MENU:
			// Same fade-and-load sequence as retry, but without any server request.
			if(!gsc.UIReset)
			{
				Handheld.StartActivityIndicator();		// ロード画像表示
				fadeCtrl.fadeOut();
				gsc.UIReset = true;
			}
			
			if(fadeCtrl.fadealpha >= 1.0f)
				NextLoadLevel();
			break;
			
		default:				
			// デフォルト			
			break;
		}
		
		// Applicationを閉じた時、戻ってきた時のポーズフラグ
		devicePauseChkFlg = true;
	}
	
	/// <summary>
	/// Leaves the timer and coin HUD unchanged during maintenance and the game-over states.
	/// Otherwise it pads each time part to two digits and each coin count to four; for example, 7
	/// gold shows as 0007.
	/// </summary>
	private void SetUILabel()					// UILabelセット
	{	
		if( gsc.state != GameSystemController.State.MAINTENANCE &&
		    gsc.state != GameSystemController.State.GAMEOVER &&
		    gsc.state != GameSystemController.State.GAMEOVER_WAIT &&
		    gsc.state != GameSystemController.State.GAMEOVER_RETRY &&
		    gsc.state != GameSystemController.State.GAMEOVER_MENU)
		{
			// getDivideTime yields three parts. postResult treats index 0 and index 1 as minutes
			// and seconds when it computes fp.
			int[] time = serv.getDivideTime(gsc.playTimer);

			minute_label.text = string.Format("{0:00}", time[0]);
			second_label.text = string.Format("{0:00}", time[1]);
			mirisecond_label.text = string.Format("{0:00}", time[2]);
			
			coin_gold_label.text = gsc.CoinG.ToString("0000");
			coin_silver_label.text = gsc.CoinS.ToString("0000");
			coin_bronze_label.text = gsc.CoinC.ToString("0000");
		}
	}
	
	/// <summary>
	/// Hides Life[2] down to Life[num]. num 1 hides indices 2 and 1, num 3 hides none, and num 0
	/// hides all three; it never re-shows an icon.
	/// </summary>
	private void LifeToggleOff(int num)						// ライフON/OFF制御(Off用)
	{
		for(int i = 2; num <= i; i--)
			Life[i].gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows Life[0] through Life[num - 1], the opposite direction to LifeToggleOff.
	/// </summary>
	private void LifeToggleOn(int num)						// ライフON/OFF制御(On用)
	{
		for(int i = 0; i < num; i++)
			Life[i].gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Mirrors gsc.DashFlg and gsc.JumpFlg onto the two button sprites every frame.
	/// </summary>
	private void DashJumpBtnToggle()						// ボタン制御
	{
		dash_button.gameObject.SetActive(gsc.DashFlg);
		jump_button.gameObject.SetActive(gsc.JumpFlg);
	}
		
	/// <summary>
	/// In RETURN_RETRY, a StgType of 1 to 4 reloads sc1 to sc4 and any other value falls back to
	/// TopMenu. Every other state loads TopMenu.
	/// </summary>
	private void NextLoadLevel()							// 次のシーンへ遷移
	{
		MyDebug.Log(" UserData.StgType = " + UserData.StgType);
		
		if(gsc.state == GameSystemController.State.RETURN_RETRY)
		{						// リトライの場合
			if(UserData.StgType == 1)
				Application.LoadLevel("sc1");
			else if(UserData.StgType == 2)
				Application.LoadLevel("sc2");
			else if(UserData.StgType == 3)
				Application.LoadLevel("sc3");
            else if (UserData.StgType == 4)
                Application.LoadLevel("sc4");
			else						// 通常はメニューへ戻る
				Application.LoadLevel("TopMenu");
		}
		else if(gsc.state == GameSystemController.State.RETURN_MENU)
		{						// モドルボタンでメニューへ戻る
			Application.LoadLevel("TopMenu");
		}
		else						// 通常はメニューへ戻る
		{
			Application.LoadLevel("TopMenu");
		}
	}
	
	/// <summary>
	/// Forwards to OnClickPause with the device flag, so a pause happens only while the state is
	/// PLAYING or PREFAB_COIN_CALC.
	/// </summary>
	private void OnApplicationPause()
	{
		if(devicePauseChkFlg)
		{
			MyDebug.Log("OnApplicationPause");
			OnClickPause(true);
		}
	}
	
	/// <summary>
	/// Pauses by setting Time.timeScale to 0. Any other state ignores the call, so the game cannot
	/// pause over a result or error dialog.
	/// </summary>
	public void OnClickPause(bool deviceCallFlg = false)						// ポーズボタン
	{
		if(gsc.state == GameSystemController.State.PLAYING ||
		   gsc.state == GameSystemController.State.PREFAB_COIN_CALC)
		{
			Time.timeScale = 0.0f;
			// The device-triggered text differs only by a trailing period, which tells the two
			// causes apart on screen.
			if(deviceCallFlg)
				pause_label.text = "ギブアップしますか？.";
			else
				pause_label.text = "ギブアップしますか？";				
			gsc.state = GameSystemController.State.PAUSE;
			// GiveUpFlg stays true for as long as the pause lasts and is cleared only by the
			// cancel path in HidePauseDialog.
			gsc.GiveUpFlg = true;
			MyDebug.Log("GiveUpFlg = " + gsc.GiveUpFlg);
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	public void OnClickGiveUp()							// ギブアップボタン
	{
		// Clicks are ignored until the pause dialog is fully open, and the state check stops
		// repeated clicks from replaying the sound.
		if(pause_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.PAUSE_GIVEUP)
		{
			gsc.state = GameSystemController.State.PAUSE_GIVEUP;
			// Time scale is restored as soon as give up is chosen, before the dialog shrinks and
			// the menu fade begins.
			Time.timeScale = 1.0f;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	public void OnClickGiveUpCancel()					// ギブアップキャンセルボタン
	{
		if(pause_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.PAUSE_CANCEL)
		{
			gsc.state = GameSystemController.State.PAUSE_CANCEL;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	private void ShowPauseDialog()						// ポーズ画面表示
	{
		bg_dialog.gameObject.SetActive(true);
		if(pause_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref pause_dialog, 1);
		}
	}
	
	/// <summary>
	/// Shrinks the dialog first; only once the scale reaches 0 does it act on the chosen state.
	/// </summary>
	private void HidePauseDialog()						// ポーズ画面非表示
	{
		if(pause_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref pause_dialog, -1);
		} else if(gsc.state == GameSystemController.State.PAUSE_GIVEUP) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		} else if(gsc.state == GameSystemController.State.PAUSE_CANCEL) {
			
			// Cancelling returns to PLAYING even when the pause began in PREFAB_COIN_CALC.
			gsc.GiveUpFlg = false;
			MyDebug.Log("GiveUpFlg = " + gsc.GiveUpFlg);
			
			bg_dialog.gameObject.SetActive(false);
			gsc.state = GameSystemController.State.PLAYING;
			Time.timeScale = 1.0f;
		}
	}
	
	/// <summary>
	/// Same guard as the other buttons: nothing happens until the result dialog is fully open, and
	/// a second click is ignored.
	/// </summary>
	public void OnClickRetry()							// リトライボタン
	{
		if(result_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.RESULT_RETRY)
		{
			gsc.state = GameSystemController.State.RESULT_RETRY;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	public void OnClickMenu()							// 戻るボタン
	{
		if(result_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.RESULT_MENU)
		{
			gsc.state = GameSystemController.State.RESULT_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	/// <summary>
	/// Called every frame in phase 4 or later, so the clear-time labels and widget depths are
	/// rewritten continually rather than once.
	/// </summary>
	private void ShowResultDialog()						// リザルト(クリア)表示
	{
		bg_dialog.gameObject.SetActive(true);
		
		int[] time = serv.getDivideTime(gsc.playTimer);
		result_minute_label.text = string.Format("{0:00}", time[0]);
		result_second_label.text = string.Format("{0:00}", time[1]);
		result_mirisecond_label.text = string.Format("{0:00}", time[2]);
		
		// Raises the NGUI depth of the life sprites and of every label under the coin and timer
		// parents to 20, so they draw in front of lower-depth widgets.
		for(int i = 0; i < Life.Length; i++)
		{
			Life[i].GetComponent<UISprite>().depth = 20;
		}
		
		// GetComponentsInChildren includes the parent itself, which is why each entry is checked
		// for a UILabel before its depth is set.
		GameObject labelparent = coin_gold_label.parent.gameObject;
		Transform[] trans = labelparent.transform.GetComponentsInChildren<Transform>();
		foreach(var obj in trans)
		{
			if(obj.GetComponent<UILabel>() != null)
			{
				obj.GetComponent<UILabel>().depth = 20;
			}
		}

		labelparent = minute_label.parent.gameObject;
		trans = labelparent.transform.GetComponentsInChildren<Transform>();
		foreach(var obj in trans)
		{
			if(obj.GetComponent<UILabel>() != null)
			{
				obj.GetComponent<UILabel>().depth = 20;
			}
		}

		if(result_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref result_dialog, 1);
		}
	}
	
	/// <summary>
	/// Retry resets httpConnectPhase so RETURN_RETRY starts its stamina request at phase 0; menu
	/// goes straight to RETURN_MENU.
	/// </summary>
	private void HideResultDialog()						// リザルト(クリア)非表示
	{
		if(result_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref result_dialog, -1);
		} else if(gsc.state == GameSystemController.State.RESULT_RETRY) {
			if(gsc.state != GameSystemController.State.RETURN_RETRY)
			{
				httpConnectPhase = 0;
				gsc.state = GameSystemController.State.RETURN_RETRY;				
			}
		} else if(gsc.state == GameSystemController.State.RESULT_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;				
			}
		}
	}
	
	private void ShowErrorNetworkDialog()				// ネットワークエラー表示
	{
		bg_dialog.gameObject.SetActive(true);
		if(error_network_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref error_network_dialog, 1);
		}
	}
	
	private void HideErrorNetworkDialog()				// ネットワークエラー非表示
	{
		if(error_network_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref error_network_dialog, -1);
		} else if(gsc.state == GameSystemController.State.ERROR_NETWORK_RETRY) {
			
			MyDebug.Log("HideErrorNetworkDialog-RePost Result:" + preState);
			// Returning to preState at phase 0 restarts that state's entire sequence. For example,
			// a failure during the clear screen's stamina request asks for the server time and
			// posts the result again.
			httpConnectPhase = 0;
			gsc.state = preState;
		} else if(gsc.state == GameSystemController.State.ERROR_NETWORK_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;				
			}
		}
	}
	
	public void OnClickErrorNetworkRetry()				// ネットワークエラーダイアログ - リトライボタン
	{
		if(error_network_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.ERROR_NETWORK_RETRY)
		{
			gsc.state = GameSystemController.State.ERROR_NETWORK_RETRY;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	public void OnClickErrorNetworkMenu()				// ネットワークエラーダイアログ - 戻るボタン
	{
		if(error_network_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.ERROR_NETWORK_MENU)
		{
			gsc.state = GameSystemController.State.ERROR_NETWORK_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	private void ShowErrorAccessDialog()				// アクセスエラー表示
	{
		bg_dialog.gameObject.SetActive(true);
		if(error_access_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref error_access_dialog, 1);
		}
	}
	
	private void HideErrorAccessDialog()				// アクセスエラー非表示
	{
		if(error_access_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref error_access_dialog, -1);
		} else if(gsc.state == GameSystemController.State.ERROR_ACCESS_RETRY) {
			
			MyDebug.Log("HideErrorAccessDialog-RePost Result");
			httpConnectPhase = 0;
			// Retry always returns to CLEAR, whichever state raised the access error.
			gsc.state = GameSystemController.State.CLEAR;					// 送信失敗時はスコア送信からやり直す
		} else if(gsc.state == GameSystemController.State.ERROR_ACCESS_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;				
			}
		}
	}
	
	public void OnClickErrorAccessRetry()				// アクセスエラーダイアログ - リトライボタン
	{
		if(error_access_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.ERROR_ACCESS_RETRY)
		{
			gsc.state = GameSystemController.State.ERROR_ACCESS_RETRY;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	public void OnClickErrorAccessMenu()				// アクセスエラーダイアログ - 戻るボタン
	{
		if(error_access_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.ERROR_ACCESS_MENU)
		{
			gsc.state = GameSystemController.State.ERROR_ACCESS_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	private void ShowErrorCheatDialog()				// 不正なデータエラー表示
	{
		bg_dialog.gameObject.SetActive(true);
		if(error_cheat_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref error_cheat_dialog, 1);
		}
	}
	
	/// <summary>
	/// The cheat-error dialog has only one exit: once it has shrunk, the state goes to RETURN_MENU.
	/// </summary>
	private void HideErrorCheatDialog()				// 不正なデータエラー非表示
	{
		if(error_cheat_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref error_cheat_dialog, -1);
		} else if(gsc.state == GameSystemController.State.ERROR_CHEAT_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;							
			}
		}
	}
	
	public void OnClickErrorCheatMenu()				// 不正なデータエラーダイアログ - 戻るボタン
	{
		if(error_cheat_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.ERROR_CHEAT_MENU)
		{
			gsc.state = GameSystemController.State.ERROR_CHEAT_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}

	private void ShowMaintenanceDialog()				// メンテナス画面表示
	{
		bg_dialog.gameObject.SetActive(true);
		if(maintenance_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref maintenance_dialog, 1);
		}
	}
	
	private void HideMaintenanceDialog()				// メンテナス画面非表示
	{
		if(maintenance_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref maintenance_dialog, -1);
		} else if(gsc.state == GameSystemController.State.MAINTENANCE_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}
	
	public void OnClickMaintenanceMenu()				// メンテナンスダイアログ - 戻るボタン
	{
		if(maintenance_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.MAINTENANCE_MENU)
		{
			gsc.state = GameSystemController.State.MAINTENANCE_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}

	private void ShowStaminaZeroDialog()				// スタミナゼロ画面
	{
		bg_dialog.gameObject.SetActive(true);
		if(stamina_zero_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref stamina_zero_dialog, 1);
		}
	}
	
	/// <summary>
	/// The stamina-zero dialog likewise offers only the return to the menu.
	/// </summary>
	private void HideStaminaZeroDialog()				// スタミナゼロ非表示
	{
		if(stamina_zero_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref stamina_zero_dialog, -1);
		} else if(gsc.state == GameSystemController.State.STAMINA_ZERO_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;
			}
		}
	}
	
	public void OnClickStaminaZeroMenu()				// スタミナゼロ - 戻るボタン
	{
		if(stamina_zero_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.STAMINA_ZERO_MENU)
		{
			gsc.state = GameSystemController.State.STAMINA_ZERO_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}

	private void ShowGameOverDialog()					// GameOverダイアログ表示
	{
		bg_dialog.gameObject.SetActive(true);
		if(gameover_dialog.gameObject.transform.localScale.x < 1.0f)
		{
			PopCalc(ref gameover_dialog, 1);
		}
	}
	
	private void HideGameOverDialog()					// GameOverダイアログ非表示
	{
		if(gameover_dialog.gameObject.transform.localScale.x > 0.0f)
		{
			PopCalc(ref gameover_dialog, -1);
		} else if(gsc.state == GameSystemController.State.GAMEOVER_RETRY) {
			// リトライ
			if(gsc.state != GameSystemController.State.RETURN_RETRY)
			{
				// Resetting the phase lets RETURN_RETRY send its stamina request from phase 0.
				httpConnectPhase = 0;
				gsc.state = GameSystemController.State.RETURN_RETRY;				
			}
		} else if(gsc.state == GameSystemController.State.GAMEOVER_MENU) {
			if(gsc.state != GameSystemController.State.RETURN_MENU)
			{
				gsc.state = GameSystemController.State.RETURN_MENU;				
			}
		}
	}
	
	public void OnClickGameOverRetry()					// GameOverダイアログ - リトライボタン
	{
		if(gameover_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.GAMEOVER_RETRY)
		{
			gsc.state = GameSystemController.State.GAMEOVER_RETRY;
			
			//SE再生
			ssc.ButtonSE();
		}
	}
	
	public void OnClickGameOverMenu()					// GameOverダイアログ - 戻るボタン
	{
		if(gameover_dialog.gameObject.transform.localScale.x < 1.0f)
			return;
		
		if(gsc.state != GameSystemController.State.GAMEOVER_MENU)
		{
			gsc.state = GameSystemController.State.GAMEOVER_MENU;
			
			//SE再生
			ssc.ButtonSE();
		}
	}

	/// <summary>
	/// Passes the current UserData.Score to the share coroutine and plays the button sound.
	/// </summary>
	public void OnClickSocialShare()						// ソーシャルボタン
	{
		StartCoroutine(serv.SocialShare(UserData.Score));
		ssc.ButtonSE();
	}

	/// <summary>
	/// popDir +1 grows the dialog and -1 shrinks it, with each axis clamped to the range 0 to 1.
	/// The Show and Hide methods stop calling it at 1 and at 0.
	/// </summary>
	private void PopCalc(ref UISprite dialog, int popDir)
	{
		// For example, with dialogPopFrame 0.5 and popDir -1 the step is -2.0, so a full dialog
		// clamps to 0 in one frame.
		float magnification = popDir * (1.0f / dialogPopFrame);
		Vector3 mag = new Vector3(Mathf.Clamp01(dialog.gameObject.transform.localScale.x + magnification),
			                      Mathf.Clamp01(dialog.gameObject.transform.localScale.y + magnification),
			                      Mathf.Clamp01(dialog.gameObject.transform.localScale.z + magnification));
		dialog.gameObject.transform.localScale = mag;
	}

	/// <summary>
	/// Only accepted during the tally and ranking states; after that, effectSkipFlg stays set for
	/// the rest of the scene.
	/// </summary>
	public void OnClickSkipScoreCalc()					// スコア計算スキップ
	{
		if(	gsc.state == GameSystemController.State.CLEAR_CALC_SCORE_TIME ||
		   	gsc.state == GameSystemController.State.CLEAR_DISP_SCORE_TIME ||
		   	gsc.state == GameSystemController.State.CLEAR_CALC_SCORE_LIFE ||
		   	gsc.state == GameSystemController.State.CLEAR_DISP_SCORE_LIFE ||
		   	gsc.state == GameSystemController.State.CLEAR_CALC_SCORE_COIN ||
		   	gsc.state == GameSystemController.State.CLEAR_DISP_SCORE_COIN ||
		   	gsc.state == GameSystemController.State.CLEAR_DISP_RANKING)	// クリアの演出中はスキップOK
		{										 
			effectSkipFlg = true;
		}
	}

	/// <summary>
	/// Jumps straight to GAMEOVER_WAIT at phase 0, skipping the label display and both waits.
	/// </summary>
	public void OnClickSkipGameOver()					// GameOver演出スキップ
	{
		if(gsc.state == GameSystemController.State.GAMEOVER)
		{
			httpConnectPhase = 0;					
			gsc.state = GameSystemController.State.GAMEOVER_WAIT;
		}
	}

	/// <summary>
	/// Switches the UIButton component on or off and paints the sprite in that button's
	/// defaultColor or disabledColor.
	/// </summary>
	private void setEnabledButton(ref UISprite btn, bool enabledFlg)
	{
		if(enabledFlg)
		{
			btn.gameObject.GetComponent<UIButton>().enabled = true;
			btn.GetComponent<UISprite>().color = btn.gameObject.GetComponent<UIButton>().defaultColor;
		} else 	{
			btn.gameObject.GetComponent<UIButton>().enabled = false;
			btn.GetComponent<UISprite>().color = btn.gameObject.GetComponent<UIButton>().disabledColor;
		}
	}

	/// <summary>
	/// Must run after serverTime has been set and before the tally states zero gsc.Life and the
	/// coin counts, because it reads those values.
	/// </summary>
	private void postResult()
	{
		bool chk = gsc.checkPointGet();
		// If checkPointGet fails or there is no user id, it shows the cheat-error dialog with its
		// own message and sends nothing.
		if(!chk || UserData.Id == null)
		{
			MyDebug.Log("ERROR_CHEAT1");
			gsc.state = GameSystemController.State.ERROR_CHEAT;
			error_cheat_label.text = "不正なエラーが発生しました";
			httpConnectPhase = 0;
			return;
		}
		
		// Segment times are the first checkpoint's own time, then the differences between
		// consecutive checkpoints, so ChkPt needs at least four entries.
		int[] pt1 = serv.getDivideTime(gsc.ChkPt[0].CheckTime);
		int[] pt2 = serv.getDivideTime(gsc.ChkPt[1].CheckTime - gsc.ChkPt[0].CheckTime);
		int[] pt3 = serv.getDivideTime(gsc.ChkPt[2].CheckTime - gsc.ChkPt[1].CheckTime);
		int[] pt4 = serv.getDivideTime(gsc.ChkPt[3].CheckTime - gsc.ChkPt[2].CheckTime);
		int[] time = serv.getDivideTime(gsc.playTimer);
		// Per-segment coin points use weights of 5, 3 and 1. For example, 3 gold, 2 silver and 10
		// bronze at the first checkpoint give 31.
		int pt1cpt = (gsc.ChkPt[0].CoinG * 5) + (gsc.ChkPt[0].CoinS * 3) + (gsc.ChkPt[0].CoinC * 1);
		int pt2cpt = ((gsc.ChkPt[1].CoinG - gsc.ChkPt[0].CoinG) * 5) + ((gsc.ChkPt[1].CoinS - gsc.ChkPt[0].CoinS) * 3) + ((gsc.ChkPt[1].CoinC - gsc.ChkPt[0].CoinC) * 1);
		int pt3cpt = ((gsc.ChkPt[2].CoinG - gsc.ChkPt[1].CoinG) * 5) + ((gsc.ChkPt[2].CoinS - gsc.ChkPt[1].CoinS) * 3) + ((gsc.ChkPt[2].CoinC - gsc.ChkPt[1].CoinC) * 1);
		int pt4cpt = ((gsc.ChkPt[3].CoinG - gsc.ChkPt[2].CoinG) * 5) + ((gsc.ChkPt[3].CoinS - gsc.ChkPt[2].CoinS) * 3) + ((gsc.ChkPt[3].CoinC - gsc.ChkPt[2].CoinC) * 1);
		int ctp = (gsc.CoinG * 5) + (gsc.CoinS * 3) + (gsc.CoinC * 1);
		// fp and tp rebuild the animated total. For a 1:23 run, fp is 91700; with 10 gold, 5
		// silver and 20 bronze ctp is 85, and with 2 lives tp is 91985.
		int fp = 100000 - ((time[0] * 60) + time[1]) * 100;
		int tp = fp + ctp + (gsc.Life * 100);
		
		// The salt is the server time fetched in CLEAR phase 1.
		string Salt = serverTime;
		string XorKey = string.Empty;
		
		Dictionary<string, string> postSet = new Dictionary<string, string>();
		
		// Each of the 26 encrypted fields takes two strings from q, one before and one after the
		// ciphertext, so q must hold at least 52 entries.
		Queue<string> q = serv.strRand(5, 60);
		postSet.Add("uid", UserData.Id);
		// Every value is turned into a string and passed to EncryptRJ128 with the same Salt and
		// XorKey.
		postSet.Add("stg_type", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + UserData.StgType) + q.Dequeue());
		postSet.Add("pt1d", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + string.Format("{0:00}", pt1[0]) + ":" + string.Format("{0:00}", pt1[1]) + ":" + string.Format("{0:00}", pt1[2])) + q.Dequeue());
		postSet.Add("pt2d", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + string.Format("{0:00}", pt2[0]) + ":" + string.Format("{0:00}", pt2[1]) + ":" + string.Format("{0:00}", pt2[2])) + q.Dequeue());
		postSet.Add("pt3d", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + string.Format("{0:00}", pt3[0]) + ":" + string.Format("{0:00}", pt3[1]) + ":" + string.Format("{0:00}", pt3[2])) + q.Dequeue());
		postSet.Add("pt4d", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + string.Format("{0:00}", pt4[0]) + ":" + string.Format("{0:00}", pt4[1]) + ":" + string.Format("{0:00}", pt4[2])) + q.Dequeue());
		postSet.Add("ctt", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + string.Format("{0:00}", time[0]) + ":" + string.Format("{0:00}", time[1])  + ":" + string.Format("{0:00}", time[2])) + q.Dequeue());
		postSet.Add("pt1gc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + gsc.ChkPt[0].CoinG) + q.Dequeue());
		postSet.Add("pt1sc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + gsc.ChkPt[0].CoinS) + q.Dequeue());
		postSet.Add("pt1bc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + gsc.ChkPt[0].CoinC) + q.Dequeue());
		postSet.Add("pt1cpt", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + pt1cpt) + q.Dequeue());
		postSet.Add("pt2gc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[1].CoinG - gsc.ChkPt[0].CoinG)) + q.Dequeue());
		postSet.Add("pt2sc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[1].CoinS - gsc.ChkPt[0].CoinS)) + q.Dequeue());
		postSet.Add("pt2bc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[1].CoinC - gsc.ChkPt[0].CoinC)) + q.Dequeue());
		postSet.Add("pt2cpt", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + pt2cpt) + q.Dequeue());
		postSet.Add("pt3gc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[2].CoinG - gsc.ChkPt[1].CoinG)) + q.Dequeue());
		postSet.Add("pt3sc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[2].CoinS - gsc.ChkPt[1].CoinS)) + q.Dequeue());
		postSet.Add("pt3bc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[2].CoinC - gsc.ChkPt[1].CoinC)) + q.Dequeue());
		postSet.Add("pt3cpt", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + pt3cpt) + q.Dequeue());
		postSet.Add("pt4gc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[3].CoinG - gsc.ChkPt[2].CoinG)) + q.Dequeue());
		postSet.Add("pt4sc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[3].CoinS - gsc.ChkPt[2].CoinS)) + q.Dequeue());
		postSet.Add("pt4bc", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + (gsc.ChkPt[3].CoinC - gsc.ChkPt[2].CoinC)) + q.Dequeue());
		postSet.Add("pt4cpt", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + pt4cpt) + q.Dequeue());
		postSet.Add("ctp", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + ctp) + q.Dequeue());
		postSet.Add("rhp", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + gsc.Life) + q.Dequeue());
		postSet.Add("fp", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + fp) + q.Dequeue());
		postSet.Add("tp", q.Dequeue() + serv.EncryptRJ128(Salt, XorKey, "" + tp) + q.Dequeue());
		
		// Sends the post, and CLEAR phase 2 then polls serv.state for its reply.
		serv.setUp(30.0f);
		coroutine = serv.setResult(postSet);
        StartCoroutine(coroutine);
	}
}
