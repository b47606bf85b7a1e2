/*
 * Runs a 2D runner character in Unity. Update steps a game-phase machine: countdown, play loop,
 * goal, a damage wait, a respawn and game over. FixedUpdate advances the jump stage held in
 * jump_flg, which buttonChk sets during play. UI callbacks set press flags that Update reads
 * through buttonChk, and the one-frame "down" flags are cleared at the end of every Update.
 * Holding dash raises Mspeed and addSpeed, which drive horizontal velocity, the animator SPEED
 * value and the dash bar. Collisions and triggers set ground flags, bounce the player, or call
 * WaitSet, which leads through Wait, ReSet and ReSetWait, where a life in the shared
 * GameSystemController is spent.
 */
using UnityEngine;

public class PlayerCtrlNew : MonoBehaviour
{
    #region keyCtrl
    enum keyPushState{
        ONCE,
        ALWAY,
        NONE,
        END
    }

    enum ButLR{
        LEFT,
        RIGHT,
        END
    }

    struct touchChk{
        public int num;
        public ButLR lr;
        public keyPushState state;
        public Vector2 xy;
    }

    private touchChk tc1;
    private touchChk tc2;
    #endregion

	public Animator planm;
	public AnimationCurve PowAC;
	private AnimatorStateInfo anminfo;

	/// <summary>
	/// Jump stage: 0 means idle, 1 means a first jump is requested, 2 means airborne after it, 3
	/// means a second jump is requested, and 99 means airborne with no jumps left. buttonChk
	/// advances the stage from 0 and 2, and jump_chk advances it from 1, 2, 3 and 99.
	/// </summary>
	public int jump_flg;
	public float jump_time;

	public float addSpeed;
	public float workSpeed;
	public float DashTimer;
	public float DashPow = 1.0f;

	public float jumpSpeed = 6.0f;
	public float gravity = 10.0f;
    /// <summary>
    /// Horizontal speed is FirstRunSpeed + Mspeed * SecondRunSpeed, so with these values it ranges
    /// from 5 at Mspeed 0 to 10 at Mspeed 1.
    /// </summary>
    private float FirstRunSpeed  = 5.0f;
    private float SecondRunSpeed = 5.0f;
    /// <summary>
    /// Per-second rates at which Mspeed decays: the run rate when dash is released on the ground,
    /// the jump rate when jumpSw is nonzero.
    /// </summary>
    private float DecRunSpeed    = 0.75f;
    private float DecJumpSpeed   = 0.25f;
    /// <summary>
    /// JumpValueSet uses FirstJumpHeight for both the first and the second jump.
    /// </summary>
    private float  FirstJumpHeight = 9.0f;
    private float  SecondJumpHeight = 6.0f;

    private Vector2 moveDir;
    private Vector3 workDir;

	public bool isGround;
	public bool isBlock;

	public bool isGoal;

	public	FadeCtrl fadeCtrl;

    	public UISlider PowSliderCtrl;
    	public UISprite PowSprCtrl;
	public UISlider DashSliderCtrl;
	public UISprite DashSprCtrl;

    private GradientColorKey[] DashColorKeys;
    private GradientAlphaKey[] DashAlphaKeys;
    private Gradient DashGradient;


	#region StartPos

	public Vector3 StartPos;
    public Vector3 CountPos;
	#endregion

	private int timeStopCnt;
	private bool timeStopFlg;
	private bool timeStopOneFlg;
	public	float ptime;

	#region PlayerSW
	enum gameSW{
		Init,
        Count3,
        Count2,
        Count1,
        CountGo,

		Loop,

        GoalInit,
        GoalWait,
        Goal,

        ReSet,
        ReSetWait,
		
		Wait,
		GameOver,
		
		End
	}

    /// <summary>
    /// waitTime is shared by the GoalWait and ReSet phases, and each resets it before use.
    /// </summary>
    gameSW gsw;
    float waitTime;
    public	GameSystemController gsCtrl;
    #endregion

	#region DashSW

    enum dashSW{
        Init,
        Loop,
        Wait,
        End
    }

    dashSW dasw;
    #endregion

    #region MiniMap

    public	UISlider MapSliderCtrl;
    float	GoalPosX;
    GameObject	MapObj;
    #endregion

    public UILabel CountNum;
    private float CountTime;

    #region TouchManagement

    /// <summary>
    /// The Down flags last one frame: the press callbacks set them and DashJumpBtnUpdate clears
    /// them after each Update. The Press flags stay set until the matching release callback.
    /// </summary>
    public bool JumpBtnDown;
    public bool JumpBtnPress;
    public bool DashBtnDown;
    public bool DashBtnPress;
    /// <summary>
    /// Time of the last accepted jump press, used for the 0.1 s debounce in Jump_OnPress.
    /// </summary>
    private float butOldTime;
    #endregion

    #region dsp

    /// <summary>
    /// SpeedCtrl takes its jump-deceleration branch only when jumpSw is nonzero; SpeedValueInit
    /// sets it back to 0.
    /// </summary>
    public int jumpSw;
    public float Mspeed;
    public Vector2 kakudo;
    #endregion

    /// <summary>
    /// ダッシュジャンプボタン初期化
    /// </summary>
    private void DashJumpBtnInit()
    {
        DashBtnDown = false;
        JumpBtnDown = false;
        DashBtnPress = false;
        JumpBtnPress = false;
    }

    /// <summary>
    /// ダッシュジャンプボタン状態更新
    /// </summary>
    private void DashJumpBtnUpdate()
    {
        // Runs at the end of every Update, so a press seen as "down" triggers at most one jump.
        DashBtnDown = false;
        JumpBtnDown = false;
    }


    /// <summary>
    /// ダッシュボタンダウン
    /// </summary>
    public void Dash_OnPress()
    {
        DashBtnPress = true;
        DashBtnDown = true;
    }

    /// <summary>
    /// ダッシュボタンリリース
    /// </summary>
    public void Dash_OnRelease()
    {
        DashBtnDown = false;
        DashBtnPress = false;
    }


    /// <summary>
    /// ジャンプボタンダウン
    /// </summary>
    public void Jump_OnPress()
    {
        // Debounce: a press within 0.1 s of the last accepted one is ignored. If the last press
        // was accepted at 2.00 s, a press at 2.05 s is dropped and one at 2.11 s is accepted.
        if (Time.time < butOldTime + 0.1f) {
            return;
        }
        JumpBtnDown = true;
        JumpBtnPress = true;
        butOldTime = Time.time;
    }

    /// <summary>
    /// ジャンプボタンリリース
    /// </summary>
    public void Jump_OnRelease()
    {
        JumpBtnDown = false;
        JumpBtnPress = false;
    }

    void Awake(){
        MapObj = null;
        MapSliderCtrl = null;
        int KeyCode = 92200;
        MyDebug.Log(KeyCode);

        // The stored user id is read only to log it; it stays empty when none is saved.
        string userid = string.Empty;
        if(PlayerPrefs.GetString("user_id", string.Empty)!=string.Empty){
                userid = PlayerPrefs.GetString("user_id", string.Empty);
        }
        MyDebug.Log("user_id = "+userid);

    }

	void Start () {
        Handheld.StopActivityIndicator();

		SoundManager.Instance.PlayBGM(0);
		jump_flg = 0;
		jump_time = 0.0f;

		isGround = false;
		isBlock = false;
		isGoal = false;

		// StartPos is the respawn point used by ReStartSet. CountPos, 16 units behind it, is where
		// Init places the player, and RollingStart pushes the player forward from there during the
		// countdown.
		StartPos.Set(0f,0.1f,-1f);
        CountPos.Set(-16.0f,0.1f,-1f);

		DashSliderCtrl = GameObject.Find("DashBar").GetComponent<UISlider>();
		DashSprCtrl = GameObject.Find("DashOverlay").GetComponent<UISprite>();

		fadeCtrl = null;
        gsCtrl = null;

		// PowAC maps 0..1 onto 0..1, steep near both ends and flatter in the middle. For example,
		// an input of 0.613 gives 0.528. It shapes the dash bar fill and the animation speed.
		Keyframe[] keys;
		keys = new Keyframe[6];

		keys[0] = new Keyframe(0, 0);
		keys[1] = new Keyframe(0.22f, 0.348f);
		keys[2] = new Keyframe(0.613f, 0.528f);
		keys[3] = new Keyframe(0.837f, 0.732f);
		keys[4] = new Keyframe(0.913f, 0.894f);
		keys[5] = new Keyframe(1, 1);

		keys[0].inTangent = 3.657f;
		keys[0].outTangent = 3.657f;

		keys[1].inTangent = 0.614f;
		keys[1].outTangent = 0.614f;

		keys[2].inTangent = 0.666f;
		keys[2].outTangent = 0.666f;

		keys[3].inTangent = 1.644f;
		keys[3].outTangent = 1.644f;

		keys[4].inTangent = 3.26f;
		keys[4].outTangent = 3.26f;

		keys[5].inTangent = 0f;
		keys[5].outTangent = 0f;

		PowAC = new AnimationCurve(keys);
		DashPow = 0.0f;
		DashSliderCtrl.sliderValue = DashPow;

        // The gradient runs from green at 0 to red at 1 and is fully opaque; buttonChk uses it to
        // tint the dash overlay by bar fill.
        DashColorKeys = new GradientColorKey[2];
        DashColorKeys[0].color = new Color(0.06666667f, 1.0f, 0.26666668f);
        DashColorKeys[0].time  = 0.0f;
        DashColorKeys[1].color = Color.red;
        DashColorKeys[1].time  = 1.0f;

        DashAlphaKeys = new GradientAlphaKey[2];
        DashAlphaKeys[0].alpha = 1.0f;
        DashAlphaKeys[0].time = 0.0f;
        DashAlphaKeys[1].alpha = 1.0f;
        DashAlphaKeys[1].time = 1.0f;

        DashGradient = new Gradient();
        DashGradient.SetKeys(DashColorKeys, DashAlphaKeys);

       	// gsCtrl must be found here before its power-up flags are cleared and before Update runs,
       	// because Update reads gsCtrl on its first line.
       	fadeCtrl = GameObject.Find("Fade").GetComponent<FadeCtrl>();
       	gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
       	gsCtrl.isMagnet = false;
       	gsCtrl.isMagic = false;

		MiniMapSet();
		DashJumpBtnInit();
		fadeCtrl.fadeIn();
		gsw = gameSW.Init;
	}

	/// <summary>
	/// GoalPosX is set only when both the goal object and the map bar exist, and MapPut checks the
	/// same two references before dividing by it.
	/// </summary>
	private void MiniMapSet(){
	    	MapObj = GameObject.Find("GoalObject/p_goal");
	    	if (MapObj != null) {
	      		GameObject mapBar = GameObject.Find("MapBar");
	      		MapSliderCtrl = mapBar != null ? mapBar.GetComponent<UISlider>() : null;
	      		if (MapSliderCtrl != null) {
	        		GoalPosX = MapObj.transform.position.x;
			}
 	   	}
	}
		

	/// <summary>
	/// Enters the ReSet phase and clears power-ups. FindWithTag returns a single object, so only
	/// one effect per tag is destroyed.
	/// </summary>
	private void ReSetup(){
		gsw = gameSW.ReSet;
		waitTime = 0f;
		gsCtrl.isMagnet = false;
		gsCtrl.isMagic = false;

	    	GameObject EffMagic = GameObject.FindWithTag("EffMagic"); 
		if( EffMagic != null ){
			Destroy(EffMagic);
		}


	    	GameObject EffMagnet = GameObject.FindWithTag("EffMagnet"); 
		if( EffMagnet != null ){
			Destroy(EffMagnet);
		}
	}

	/// <summary>
	/// Pending jump and bounce triggers are reset so they cannot fire after the respawn. Update
	/// then stays in Wait until the animator reaches a damage state.
	/// </summary>
	private void WaitSet(int num){
		planm.ResetTrigger ("JUMP");
		planm.ResetTrigger ("JUMP2");
        	planm.ResetTrigger ("ZENCYU");
        	SoundManager.Instance.StopBGM();

		fadeCtrl.fadeOut();
		gsCtrl.PlayerReset = true;
		gsw = gameSW.Wait;
		waitTime = 0f;
	}
	/// <summary>
	/// Damage poses are cleared only when Life &gt; 1, because ReSetWait takes a life right after.
	/// With Life 1, the count drops to 0, the game ends and the damage pose stays.
	/// </summary>
	private void ReStartSet(){
		this.transform.position = StartPos;
		SpeedValueInit();
		if(gsCtrl.Life > 1){
			planm.SetBool ("DAMAGE",false);
			planm.SetBool ("SDAMAGE",false);
		}
		DashPow = 1.0f;
	}

	void Update() {
		// While GiveUpFlg is set, the whole frame is skipped, including MapPut and the clearing of
		// the button flags.
		if (gsCtrl.GiveUpFlg == true )
			return;

		switch(gsw){
			// Starts the countdown: marks the game as playing, moves the player to CountPos and
			// shows "3".
			case gameSW.Init:
				gsCtrl.state = GameSystemController.State.PLAYING;
                		this.transform.position = CountPos;
				gsw = gameSW.Count3;	
                		CountNum.text = "3";
                		CountTime = 0.0f;
				break;
				
            		// Each count step lasts one second of CountTime, which RStartCheck advances
            		// while fading the label and pushing the player forward.
            		case gameSW.Count3:
                		if(RStartCheck(3)){
					gsw = gameSW.Count2;	
                    			CountNum.text = "2";
                    			CountTime = 0.0f;
                		}
				break;
				
            		case gameSW.Count2:
                		if(RStartCheck(2)){
					gsw = gameSW.Count1;	
                    			CountNum.text = "1";
                    			CountTime = 0.0f;
                		}
				break;
				
            		case gameSW.Count1:
                		if(RStartCheck(1)){
					gsw = gameSW.Loop;	
                    			CountNum.text = "GO!";
                    			CountTime = 0.0f;
                		}
				break;
				
			// RStartCheck keeps fading "GO!" during the first second of play. Once CountTime
			// reaches 1, it returns immediately, and it does the same when Loop is re-entered
			// after a respawn.
			case gameSW.Loop:
                		RStartCheck(0);
                		gsCtrl.playTimer += Time.deltaTime;
               		 	buttonChk();
				break;
				
            		case gameSW.GoalInit:
               		 	SoundManager.Instance.PlaySE(SOUNDNUMBER.STAGECLEAR);
                		waitTime = 0f;
				gsw = gameSW.GoalWait;
				break;
				
            		// After a 0.2 s pause the joy animation starts. The Goal phase has no case of
            		// its own, so it falls to default and does nothing.
            		case gameSW.GoalWait:
				waitTime += Time.deltaTime;
				if(waitTime > 0.2f){
					planm.SetBool ("YOROKOBI",true);
				gsw = gameSW.Goal;
				}
				break;
				
			case gameSW.Wait:
				if(AnimeWaitCheck()){
					ReSetup();
				}
				break;
				
			case gameSW.GameOver:
				break;
				
			// Waits one second of fade-out, then respawns the player and fades back in.
			case gameSW.ReSet:
				waitTime += Time.deltaTime;
				if(waitTime > 1.0f){
					waitTime = 0f;
					ReStartSet();
					fadeCtrl.fadeIn();
					gsw = gameSW.ReSetWait;
				}
				break;
				
			// Runs for a single frame, taking one life. With Life 3, the count drops to 2 and play
			// resumes. With Life 1, it drops to 0 and the game ends. If Life is already 0, it
			// stays 0 and the game ends.
			case gameSW.ReSetWait:
                		SoundManager.Instance.StopSE();
				if(gsCtrl.Life > 0) {
					workSpeed = 0.0f;
					addSpeed = 0.0f;
					gsCtrl.Life--;
				}
				if(gsCtrl.Life <= 0){
					gsCtrl.Life = 0;
					SoundManager.Instance.PlaySE(SOUNDNUMBER.GAMEOVER);
					gsCtrl.state = GameSystemController.State.GAMEOVER;
					gsCtrl.PlayerReset = true;
					gsw = gameSW.GameOver;
				}
				else{
                    			SoundManager.Instance.PlayBGM(0);
					gsCtrl.PlayerReset = false;
					gsw = gameSW.Loop;
				}
				break;
			default:
				break;
		}
        	// These two calls run every frame in every phase.
        	MapPut();
        	DashJumpBtnUpdate();
	}

	private void SpeedValueInit(){
		jumpSw = 0;
		Mspeed = 0.0f;
	}

	/// <summary>
	/// While dash is held on the ground, Mspeed rises by 1 per second up to the cap of 1. Only the
	/// x velocity is replaced, so gravity and jumps keep their y. For example, Mspeed 0.4 gives x =
	/// 5 + 0.4 * 5 = 7.
	/// </summary>
	private void SpeedCtrl(){
		kakudo = rigidbody2D.velocity;
		if(jumpSw == 0){
			if(runButtonCheck()){
				Mspeed = Mspeed + 1.0f * Time.deltaTime;
			}
			else{
				Mspeed =	Mspeed - DecRunSpeed * Time.deltaTime;
				if(Mspeed < 0.0f){
					Mspeed = 0.0f;
				}
			}
		}
		else{
			Mspeed =	Mspeed - DecJumpSpeed * Time.deltaTime;
			if(Mspeed < 0.0f){
				Mspeed = 0.0f;
			}
		}
		if(Mspeed > 1.0f){
			Mspeed = 1.0f;
		}

		workDir = rigidbody2D.velocity;
        workDir.x = FirstRunSpeed + Mspeed * SecondRunSpeed;
        rigidbody2D.velocity = workDir;

        // buttonChk writes SPEED again later in the same frame, and that value is what the
        // animator keeps.
        planm.SetFloat("SPEED",Mspeed);
	}

    /// <summary>
    /// Shows progress as a fraction of the goal's x. For example, x 30 with the goal at 120 gives
    /// 0.25. The value is not clamped, so during the countdown at CountPos it is negative.
    /// </summary>
    private void MapPut(){
        if (MapObj != null && MapSliderCtrl != null) {
            float posX = this.transform.position.x;
            float workPosX = posX / GoalPosX;
            MapSliderCtrl.sliderValue = workPosX;
        }
    }

    /// <summary>
    /// Z stands for the UI dash button and X for the UI jump button; any other key gives false.
    /// </summary>
    private bool MultiButtonChk(KeyCode kc){
        if (kc == KeyCode.Z ){
            if (DashBtnPress) {
                return true;
            }else{
		return false;
            }
        }else if (kc == KeyCode.X ){
            if (JumpBtnPress) {
                return true;
            }else{
		return false;
            }
        }
        return false;
    }

    private bool MultiButtonDownChk(KeyCode kc){
        if (kc == KeyCode.Z ){
            if (DashBtnDown) {
                return true;
            }else{
		return false;
            }
        }else if (kc == KeyCode.X ){
            if (JumpBtnDown) {
                return true;
            }else{
		return false;
            }
        }
        return false;
    }

    private bool runButtonCheck(){
        if (MultiButtonChk(KeyCode.Z)) {
            return true;
        }
        if (Input.GetKey("z")){
		return true;
	}else{
		return false;
        }
    }

    /// <summary>
    /// Reacts only to the edge of a press, the UI down flag or GetKeyDown, so holding jump does not
    /// repeat it.
    /// </summary>
    private bool JumpButtonCheck(){
		
        if (MultiButtonDownChk(KeyCode.X)) {
            return true;
        }
        if (Input.GetKeyDown("x")){
		return true;
	}else{
		return false;
        }
    }

    /// <summary>
    /// During the countdown, horizontal speed is the base speed only, whatever Mspeed holds.
    /// </summary>
    private void RollingStart(){
        workDir = rigidbody2D.velocity;
        workDir.x = FirstRunSpeed;
        rigidbody2D.velocity = workDir;
        planm.SetFloat("SPEED",Mspeed);
    }

    /// <summary>
    /// Returns true once CountTime reaches 1 s. The label's alpha is 1 - CountTime, so 0.25 s in it
    /// is 0.75.
    /// </summary>
    private bool RStartCheck(int num){
        if (CountTime >= 1.0f) {
            return true;
        }
        RollingStart();
        CountTime += Time.deltaTime;
        CountNum.alpha = 1.0f - CountTime;
        if (CountTime >= 1.0f) {
            return true;
        }
        return false;
    }

	/// <summary>
	/// workSpeed ramps up at 0.5 per second to 1, reaching it after 2 s. The bar shows
	/// PowAC(addSpeed), and the sprite color passes that bar value through PowAC a second time
	/// before the gradient.
	/// </summary>
	private void buttonChk () {
		float newDashPow = 0.0f;

		workSpeed += 0.5f * Time.deltaTime;
		if(workSpeed > 1.0f){
			workSpeed = 1.0f;
		}
		
		DashSliderCtrl.sliderValue = PowAC.Evaluate(addSpeed); 

		DashSprCtrl.color = DashGradient.Evaluate(PowAC.Evaluate(DashSliderCtrl.sliderValue));

		switch (dasw){
			case dashSW.Init:
				dasw = dashSW.Loop;
				break;
				
			// While dash is held, addSpeed climbs 0.25 per second, full after 4 s. With workSpeed
			// 1 and addSpeed 1, (1 + 1.25) / 2 * 1.25 ≈ 1.41, which clamps to 1. With addSpeed 0,
			// it gives 0.625.
			case dashSW.Loop:
				SpeedCtrl();
				
				if(runButtonCheck()){
					addSpeed += 0.25f * Time.deltaTime;
					if(addSpeed > 1.0f){
						addSpeed = 1.0f;
					}
					newDashPow = (workSpeed + PowAC.Evaluate(addSpeed)*1.25f)/2.0f;
					newDashPow *= 1.25f;
					if (newDashPow > 1.0f){
						newDashPow = 1.0f;
					}
					planm.SetFloat("SPEED",newDashPow);
					gsCtrl.DashFlg = true;

				}else{
					addSpeed -= 0.25f * Time.deltaTime;
					if(addSpeed < 0.0f){
						addSpeed = 0.0f;
					}
					planm.SetFloat("SPEED",(workSpeed + addSpeed)/2.0f);
					gsCtrl.DashFlg = false;

				}

				// When the bar is nearly full while touching ground or a block, the player stops
				// and becomes tired. In Wait, SpeedCtrl is not called, and addSpeed drains at 0.5
				// per second until the bar is at most 0.01.
				if( isGround || isBlock) {
					if(DashSliderCtrl.sliderValue >= 0.98f){
						Mspeed = 0;
						rigidbody2D.velocity = Vector2.zero;
						dasw = dashSW.Wait;
						planm.SetBool ("TIRED",true);
					}
				}
				break;
					
			case dashSW.Wait:
				addSpeed -= 0.5f * Time.deltaTime;
				if(addSpeed < 0.0f){
					addSpeed = 0.0f;
				}
				planm.SetFloat("SPEED",(workSpeed + addSpeed)/2.0f);
				if(DashSliderCtrl.sliderValue  <= 0.01f){
					dasw = dashSW.Loop;
					planm.SetBool ("TIRED",false);
				}
				break;
		}
        // No jump can start while tired.
        if (dasw == dashSW.Wait) {
            return;
        }
        // A jump starts only from stage 0, the first jump, or stage 2, the second in midair.
        // Stages 1 and 3 wait for FixedUpdate to apply the velocity, and stage 99 waits for
        // landing.
        if (JumpButtonCheck()) {
		if(jump_flg == 0){
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
			if(jump_flg == 0){
				planm.SetTrigger ("JUMP");
			}
			jump_flg++;
		}
		else if(jump_flg == 2){
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
			if(jump_flg == 2){
				planm.SetTrigger ("JUMP2");
			}
			jump_flg++;
		}
	}

	// Tells the shared controller whether any jump stage is active.
	if(jump_flg == 0){
		gsCtrl.JumpFlg= false;
	}
	else{
		gsCtrl.JumpFlg= true;
	}



	}

	void FixedUpdate () {
		// Runs whatever the phase and GiveUpFlg, so a requested jump is applied even during the
		// countdown.
		jump_chk();
	}

	/// <summary>
	/// v = sqrt(2gh) reaches height h under gravity g. For example, g 9.81 and h 9 give about 13.3.
	/// The whole velocity is replaced, so x is 0 until SpeedCtrl next runs.
	/// </summary>
	private void JumpValueSet(){

		float jumpTo = FirstJumpHeight;
		float gravity2 = Mathf.Abs( Physics.gravity.y );
		float jumpv = Mathf.Sqrt( 2.0f * gravity2 * jumpTo );

        rigidbody2D.velocity = Vector2.up * jumpv;

		  // Clearing the ground flags and jump_time starts the 0.5 s lockout in jump_chk.
		  // OnCollisionStay2D sets the flags again while contact remains.
		  isGround = false;
		  isBlock = false;
		  jump_time = 0f;
	}


	/// <summary>
	/// A stage ends on landing only after 0.5 s airborne, so the contact at takeoff does not count.
	/// jump_time is not reset between stages 2 and 99, so a landing at stage 2 moves on to 0 within
	/// two physics steps.
	/// </summary>
	private void jump_chk(){
	  switch(jump_flg){
	    case 0:
		  break;
    	    case 1:
		  JumpValueSet();
		  jump_flg++;
		  break;
    	    case 2:
		  jump_time += Time.deltaTime;
		  if(jump_time > 0.5f){
		   if(isGround || isBlock){
		     jump_flg = 99;
		   }
		  }
		  break;
    	    case 3:
		JumpValueSet();
		jump_flg = 99;
		  break;
    	    case 99:
		  jump_time += Time.deltaTime;
		  if(jump_time > 0.5f){
		   if(isGround || isBlock){
		     jump_flg = 0;
		   }
		  }
		  break;
		}
	 }

	/// <summary>
	/// True when animator layer 0 is in the sirimochi or damage state, which WaitSet's damage bools
	/// lead to.
	/// </summary>
	private bool AnimeWaitCheck(){
		bool waitFlg = false;
		
        anminfo = planm.GetCurrentAnimatorStateInfo(0);
		if (anminfo.IsName("sirimochi")) {
			waitFlg = true;
		}

		if (anminfo.IsName("damage")) {
			waitFlg = true;
		}
		return waitFlg;

	}

	/// <summary>
	/// Contacts are ignored unless play is in the Loop phase, before the goal, and not given up.
	/// </summary>
	void OnCollisionEnter2D( Collision2D coll ){
        	if (gsCtrl.GiveUpFlg == true)
            		return;
        	if (isGoal)
		  	return;
		if (gsw != gameSW.Loop)
		   return;

		if (coll.gameObject.CompareTag("Groundt")){
		  	isGround = true;
		}

		if (coll.gameObject.CompareTag("Blockt")){
		  	isBlock = true;
		}

		// A CheckAngle result between 45 and 160 counts as landing on top: the player bounces with
		// a full jump. Any other angle counts as a hit. Above SPEED 0.5 the big hit applies a
		// smaller upward impulse than the light hit.
		if (coll.gameObject.CompareTag("DarumaTop")){
                	float chkNum =this.gameObject.CheckAngle(coll.gameObject.transform.position);
		  	if(chkNum > 45.0f && chkNum < 160.0f){
                    		SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
				JumpValueSet();
				planm.SetTrigger ("ZENCYU");
				return;
			}
                	if(planm.GetFloat("SPEED") > 0.5f){
                    		SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
                    		rigidbody2D.AddForce(Vector2.up*1.2f,ForceMode2D.Impulse);
				planm.SetBool ("DAMAGE",true);
				WaitSet(0);
			}
			else{
                    		SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
                    		rigidbody2D.AddForce(Vector2.up*2.2f,ForceMode2D.Impulse);
				planm.SetBool ("SDAMAGE",true);
				WaitSet(1);
			}
			return;
		}else if (coll.gameObject.CompareTag("SnowBall")){

	                // A negative angle counts as a hit. Any other angle gives a diagonal impulse
	                // of (5, 5) and a bounce animation.
	                float chkNum =this.gameObject.CheckAngle(coll.gameObject.transform.position);
			if(chkNum<0.0f){
                		if(planm.GetFloat("SPEED") > 0.5f){
                    			SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
                   			rigidbody2D.AddForce(Vector2.up*1.2f,ForceMode2D.Impulse);
					planm.SetBool ("DAMAGE",true);
					WaitSet(0);
				}
				else{
                    			SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
                    			rigidbody2D.AddForce(Vector2.up*2.2f,ForceMode2D.Impulse);
					planm.SetBool ("SDAMAGE",true);
					WaitSet(1);
				}
			}else{
                    		SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
		                	rigidbody2D.AddForce(new Vector2(1,1) * 5, ForceMode2D.Impulse);
				planm.SetTrigger ("ZENCYU");
				return;
			}
			return;

		}else{
               		// Only objects tagged Damage hurt here. Ground and block contacts were already
               		// flagged above and fall through.
               		if(planm.GetFloat("SPEED") > 0.5f){
			  		if (coll.gameObject.CompareTag("Damage")){
                    				SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
                    				rigidbody2D.AddForce(Vector2.up*1.2f,ForceMode2D.Impulse);
					   		planm.SetBool ("DAMAGE",true);
					   		WaitSet(0);
					}
			}
			else{	
			  		if (coll.gameObject.CompareTag("Damage")){
                    				SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
                    				rigidbody2D.AddForce(Vector2.up*2.2f,ForceMode2D.Impulse);
					   		planm.SetBool ("SDAMAGE",true);
					   		WaitSet(1);
					}
			}
		}
		BlocktCheck(coll);
    }

	private void BlocktCheck(Collision2D coll){
        float chkNum =this.gameObject.CheckAngle(coll.gameObject.transform.position);
	}

	/// <summary>
	/// Sets the flags again on every contact step, even outside Loop, so they stay true while
	/// touching.
	/// </summary>
	void OnCollisionStay2D( Collision2D coll ){
        	if (coll.gameObject.CompareTag("Groundt")){
		  	isGround = true;
		}
        	if (coll.gameObject.CompareTag("Blockt")){
		  	isBlock = true;
		}
	}

	void OnCollisionExit2D( Collision2D coll ){
        	if (coll.gameObject.CompareTag("Groundt")){
		  	isGround = false;
		}
        	if (coll.gameObject.CompareTag("Blockt")){
		  	isBlock = false;
		}
    	}

    	/// <summary>
    	/// Setting isGoal first blocks every later collision and trigger handler.
    	/// </summary>
    	private void GoalSet(){
       	 	isGoal = true;
        	if (gsCtrl.state != GameSystemController.State.CLEAR) {
                	gsCtrl.state = GameSystemController.State.CLEAR;
		}
		gsw = gameSW.GoalInit;
	}

	/// <summary>
	/// Goal triggers end the run. Damage, Blockt and DeadZone triggers hurt the player like
	/// collisions do but apply no impulse.
	/// </summary>
	void OnTriggerEnter2D( Collider2D coll ){
        	bool dmj = false;
        	if (gsCtrl.GiveUpFlg == true || isGoal || gsCtrl.UIReset == true)
		    return;
		if (gsw != gameSW.Loop)
		    return;

		if (coll.gameObject.CompareTag("Goal")){
		    if (!isGoal) {
		        GoalSet();
		    }
		    return;
		}
		if (coll.gameObject.CompareTag("Damage")){
			dmj = true;
		}

		if (coll.gameObject.CompareTag("Blockt")){
			dmj = true;
		}

		if (coll.gameObject.CompareTag("DeadZone")){
			dmj = true;
		}
		
		if ( dmj == true ){
			if(planm.GetFloat("SPEED") > 0.5f){
                    		SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
				planm.SetBool ("DAMAGE",true);
				WaitSet(2);
			}
			else{
                    		SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
				planm.SetBool ("SDAMAGE",true);
				WaitSet(3);
			}
		}
  	  }
}
