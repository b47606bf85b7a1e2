/*
 * Drives a stage carousel: a scroll view whose grid children are stages numbered from 1, with next
 * and previous arrows and a centering component that reports drags. nowStage is the shared cursor;
 * the arrows and the drag callback change it, then refresh which arrows and glows show. Confirming
 * a stage checks stamina, stores the stage in PlayerPrefs and SoundManager, fades out and blocks
 * taps.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelectController : MonoBehaviour {

	public static StageSelectController instance;

	public GameObject tap_guard;
	public GameObject stage_select_panel;

	public GameObject stage_ui;

	public UIScrollView scroll_view;
	public UIGrid		scroll_grid;
	private List<Transform> scroll_list;

	private UISprite next;
	private UISprite	prev;
	private UISprite	glow_n;
	private UISprite	glow_p;

	private UILabel		error_message;
	private UICenterOnChild center;

	private int nowStage;
	private int stageNum;

	public FadeCtrl fadeCtrl;

	void Awake() {
		instance = this;
		fadeCtrl = GameObject.Find("Fade").GetComponent<FadeCtrl>();
	}

	// Use this for initialization
	void Start () {
		nowStage = 1;

		fadeCtrl = GameObject.Find("Fade").GetComponent<FadeCtrl>();

		error_message 	= GameObject.Find("errorMessage").GetComponent<UILabel>();
	 	center			= scroll_view.transform.gameObject.GetComponentInChildren<UICenterOnChild>();
		next 	= GameObject.Find ("Next").GetComponent<UISprite>();
		prev 	= GameObject.Find ("Prev").GetComponent<UISprite>();
		glow_n	= GameObject.Find ("Glow_n").GetComponent<UISprite>();
		glow_p	= GameObject.Find ("Glow_p").GetComponent<UISprite>();

		StartCoroutine("SetStageView");

		CloseStagePanel();
		OffTapGuard();
		center.onCenter = DragStage;
	}

	public void SetStageView(){
		GameObject obj = GameObject.Find("stage_select4");
		if(obj != null){
			obj.SetActive(true);
		}
		// The cached grid children are indexed with nowStage - 1, so stage 1 is element 0.
		scroll_list = scroll_grid.GetChildList();
	}
//=======================================≠
// 次のステージへ
//=======================================≠
	public void SetNextPrevButton(){
		// Before the list is read, three stages are assumed.
		int lastStage;
		int	firstStage;
		if(scroll_list != null){
			lastStage	= scroll_list.Count;
			firstStage	= 1;
		}else{
			lastStage	= 3;
			firstStage	= 1;
		}
		// With four stages, stage 1 hides the previous arrow, stage 4 hides the next arrow, and
		// stages 2 and 3 show both.
		if(nowStage == firstStage){
			next.enabled 	= true;
			prev.enabled 	= false;
			glow_p.enabled	= false;
		}else if(nowStage == lastStage){
			next.enabled 	= false;
			glow_n.enabled 	= false;
			prev.enabled 	= true;
		}else {
			next.enabled 	= true;
			prev.enabled 	= true;
			glow_n.enabled 	= true;
			glow_p.enabled	= true;
		}
	}

	public void OnClickNext(){
		nowStage ++;

		// nowStage - 1 stays inside the list only while SetNextPrevButton hides the arrow at each
		// end.
		center.CenterOn(scroll_list[nowStage - 1]);

		SetNextPrevButton();
	}
	public void OnClickPrev(){
		nowStage --;
		
		center.CenterOn(scroll_list[nowStage - 1]);
		
		SetNextPrevButton();
	}
	public void DragStage(GameObject obj){
		// A centered child named "stage_select3" gives stage 3; a name with no trailing number
		// makes int.Parse throw.
		int  num = int.Parse(obj.name.Replace("stage_select", string.Empty));
		nowStage = num;
		SetNextPrevButton();
	} 

//=======================================≠
// ステージ選択画面制御
//=======================================≠
	public void OpenStagePanel(){

		// Stamina below 1 shows the panel instead of loading.
		if(UserStaminaController.instance.GetUserStaminaMin() < 1){
			stage_select_panel.SetActive(true);
		}else{
			PlayerPrefs.SetString("stg_type", nowStage.ToString());
			string stage_number = PlayerPrefs.GetString("stg_type", string.Empty);
			
			DoFadeOut();
			LoadGame(stage_number);
		}
	}

	public void CloseStagePanel(){

		stage_select_panel.SetActive(false);
	}

//=======================================≠
// ロード
//=======================================≠
	public void LoadGame(string stg_type){

		if(UserStaminaController.instance.GetUserStaminaMin() < 1){
			return;
		}

		// The tap guard is left on, so later taps are blocked.
		OnTapGuard();

		if(SoundManager.Instance != null){
			SoundManager.Instance.StopBGM();
			SoundManager.Instance.StageSelSet(int.Parse(stg_type));
		}

		UserStaminaController.instance.SetStaminaMin();

		return;
	}

	public void OnTapGuard(){
		tap_guard.SetActive(true);
	}
	public void OffTapGuard(){
		tap_guard.SetActive(false);
	}

	public void DoFadeOut(){
		fadeCtrl.fadeOut();
		// This starts the device spinner; TopMenuController.Start stops it.
		Handheld.StartActivityIndicator();
		stage_ui.SetActive(false);
	}
	
	public void DoFadeIn(){
		fadeCtrl.fadeIn();
		Handheld.StopActivityIndicator();
		stage_ui.SetActive(true);
	}
}
