/*
 * Drives the player for one stage run: Start finds the UI bars, the fade and the
 * GameSystemController, and builds the dash curve and gauge colours. After that, Update steps a
 * game-state machine once per frame. While playing, buttonChk turns touch or key input into an
 * animator SPEED value, a dash gauge and a jump request, and FixedUpdate's jump_chk moves the body
 * through the jump phases. Collision and trigger handlers choose a light or heavy hit from SPEED
 * and call WaitSet, which hands control back to Update to wait, fade, respawn and spend a life.
 * gsCtrl is read everywhere, so Start must find it before the first Update.
 */
using UnityEngine;

// ▼このクラスはゲーム開始中はずっと動いています！
public class PlayerCtrl : MonoBehaviour
{
    /// <summary>
    /// Dash phases for buttonChk: Init moves to Loop on the first frame, Loop takes dash input, and
    /// Wait is the tired cooldown; End has no case.
    /// </summary>
    private enum dashSW : int
    {
        Init=0,
        Loop,
        Wait,
        End
    };

    private enum ButLR : int
    {
        LEFT=0,
        RIGHT,
        END
    };
	
    /// <summary>
    /// The shown code assigns only ONCE and NONE.
    /// </summary>
    private enum keyPushState : int
    {
        ONCE=0,
        ALWAY,
        NONE,    
        END
    };
    /// <summary>
    /// Per-finger record kept between frames; num holds the last fingerId seen in that slot, so a
    /// new finger is noticed even without a Began phase.
    /// </summary>
    private struct touchChk {
        public int num;
        public ButLR lr;
        public keyPushState state;
        public Vector2 xy;
    };
    public Animator planm;
    public Animator bdash;
    public Animator bjump;

    public AnimationCurve PowAC;
    private AnimatorStateInfo anminfo; //!< アニメステート情報

	/// <summary>
	/// Jump phase read by jump_chk: 0 idle, 1 start, 2 rising, 3 cooldown before another jump may
	/// start.
	/// </summary>
	public int jump_flg;
	public float DashPow=1.0f;
	public float jump_time;
	/// <summary>
	/// Dash charge in 0..1, raised 0.25 per second while dash is held, so it takes 4 seconds from
	/// empty to full.
	/// </summary>
	public float addSpeed;
	/// <summary>
	/// Base run speed in 0..1, growing 0.5 per second and reaching 1 after 2 seconds; a spent life
	/// resets it to 0.
	/// </summary>
	public float workSpeed;
	public float DashTimer;

	/// <summary>
	/// With 6 and 10, upward speed reaches zero after 0.6 seconds, a rise of about 6*0.6 -
	/// 10*0.36/2 = 1.8 units if the button stays held.
	/// </summary>
	public float jumpSpeed=6;
	public float gravity=10;

    private Vector2 moveDir;
    private Vector3 workDir;


    public	bool	isGround;
    public	bool	isBlock;
    public	bool	isGoal;
	
	public FadeCtrl		fadeCtrl;

	public UISlider		PowSliderCtrl;
	public UISprite		PowSprCtrl;
	public UISlider		DashSliderCtrl;
	public UISprite		DashSprCtrl;

    private GradientColorKey[] DashColorKeys;
    private GradientAlphaKey[] DashAlphaKeys;
	private Gradient DashGradient;

    // ▼Vector3は、3次元の座標を表すことができます。ベクトルと考えても良し、ただ3つの値を持つクラスと考えても良し、です。
    // これで、Playerの出発位置を指定しておくことにしましょう
    public Vector3 StartPos;

	// ゲームシステム
	enum	gameSW : int {
		Init=0,
		Loop,
		GoalInit,
		GoalWait,
		Goal,
		ReSet,
		ReSetWait,
		Wait,
        GameOver,
		End
	};
	/// <summary>
	/// Goal has no case in Update, so the machine stays there once the joy animation is set.
	/// </summary>
	gameSW gsw = gameSW.Init;
	private float waitTime;
	public GameSystemController gsCtrl;
	private dashSW	dasw = dashSW.Init;

	// ミニマップ追加240411
	public UISlider		MapSliderCtrl;
	/// <summary>
	/// Denominator of the minimap progress in MapPut.
	/// </summary>
	float				GoalPosX;
	GameObject			MapObj;

	// マルチタッチ用
	touchChk	tc1,tc2;


    void Awake () {
		SoundManager.Instance.PlayBGM(0);

		// Cleared so MapPut does nothing unless MiniMapSet finds both the goal object and the bar.
		MapObj=null;
		MapSliderCtrl=null;
    }

    void Start () {

		jump_flg=0;
        jump_time = 0.0f;
		isGround=false;
		isBlock=false;
		isGoal=false;


        // Overwrites any inspector value; ReStartSet puts the player back here.
        StartPos.Set(0.0f, 0.1f, 0.0f);   // x,y,zの値を指定して座標を決めることができます
		// ダッシュゲージパス名：ShootController/Dashbar/DashOverlay
		DashSliderCtrl = GameObject.Find("DashBar").GetComponent<UISlider>();
		DashSprCtrl = GameObject.Find("DashOverlay").GetComponent<UISprite>();
		fadeCtrl=null;
		gsCtrl=null;

		// The curve runs through (0,0) and (1,1) with rising values between, mapping dash charge
		// onto gauge fill; tangents are set below because Keyframe(time, value) leaves them flat.
		Keyframe[] keyframes=new Keyframe[6];
		keyframes [0] = new Keyframe (0, 0); 
		keyframes [1] = new Keyframe (0.22f, 0.348f); 
		keyframes [2] = new Keyframe (0.613f, 0.528f); 
		keyframes [3] = new Keyframe (0.837f, 0.732f); 
		keyframes [4] = new Keyframe (0.913f, 0.894f); 
		keyframes [5] = new Keyframe (1, 1); 
		
		keyframes [0].inTangent = 3.657f; 		keyframes[0].outTangent = 3.657f;
		keyframes [1].inTangent = 0.614f; 		keyframes[1].outTangent = 0.614f;
		keyframes [2].inTangent = 0.666f; 		keyframes[2].outTangent = 0.666f;
		keyframes [3].inTangent = 1.644f; 		keyframes[3].outTangent = 1.644f;
		keyframes [4].inTangent = 3.260f; 		keyframes[4].outTangent = 3.260f;
		keyframes [5].inTangent = 0.000f; 		keyframes[5].outTangent = 0.000f;
		
		PowAC = new AnimationCurve (keyframes);
		
		DashPow=0;
        DashSliderCtrl.sliderValue = DashPow;

		// The gauge colour runs from green at empty to red at full, and both alpha keys are
		// opaque.
		DashColorKeys = new GradientColorKey[2];	
		DashColorKeys [0].color = new Color(0.066666666666666663f,1f,0.26666666666666666f); 		DashColorKeys [0].time = 0.0f;
		DashColorKeys [1].color = Color.red; 		DashColorKeys [1].time = 1.0f;
		
		DashAlphaKeys = new GradientAlphaKey[2];
		DashAlphaKeys[0].alpha = 1.0f;		DashAlphaKeys[0].time = 0.0f;
		DashAlphaKeys[1].alpha = 1.0f;		DashAlphaKeys[1].time = 1.0f;

        DashGradient = new Gradient();
        DashGradient.SetKeys(DashColorKeys, DashAlphaKeys);


		// Both lookups must succeed, since Update reads gsCtrl.GiveUpFlg before anything else.
		fadeCtrl = GameObject.Find("Fade").GetComponent<FadeCtrl>();
		gsCtrl = GameObject.Find("GameSystemController").GetComponent<GameSystemController>();
		gsCtrl.isMagnet=false;

		MiniMapSet();

		gsw = gameSW.Init;
    }
	// ミニマップ追加240411
	void	MiniMapSet()
	{
		// The minimap works only when both this object and MapBar exist.
		MapObj = GameObject.Find("GoalObject/p_goal");
		// パス名に変更を加えた場合は、ここもご修正を！！
		if(MapObj != null){
			GameObject mapBar = GameObject.Find("MapBar");
			MapSliderCtrl = mapBar != null ? mapBar.GetComponent<UISlider>() : null;
			if(MapSliderCtrl != null){
				GoalPosX = MapObj.transform.position.x;
				Debug.Log("goal pos = "+MapObj.transform.position);
			}
		}	
	}
	void	ReSetup()
	{
		// Starts the one-second pause before respawn.
		gsw = gameSW.ReSet;
		waitTime=0;
	}
    /// <summary>
    /// Shared damage entry: stops music, fades out, raises PlayerReset and parks the machine in
    /// Wait; num is only logged.
    /// </summary>
    void  WaitSet(int num)
	{
		Debug.Log("WaitSet"+num);
		SoundManager.Instance.StopBGM();
		fadeCtrl.fadeOut();
		gsCtrl.PlayerReset=true;
		gsw = gameSW.Wait;
		waitTime=0;
	}
	/// <summary>
	/// Life is checked before ReSetWait decrements it: at Life 2 the damage flags clear and play
	/// resumes at 1, while at Life 1 they stay set because the run ends at 0.
	/// </summary>
	void	ReStartSet()
	{
		// 自分の姿勢と座標をセットする
		transform.position=StartPos;
		if(gsCtrl.Life > 1){
			planm.SetBool("DAMAGE", false);
			planm.SetBool("SDAMAGE", false);
		}
		DashPow=1.0f;
	}
	
    void Update () {
		
		// Give-up freezes everything, the minimap included.
		if(gsCtrl.GiveUpFlg){
			return;
		}

		switch(gsw){
			case gameSW.Init:
				gsCtrl.state = GameSystemController.State.PLAYING;
				gsw = gameSW.Loop;
				break;
			case gameSW.Loop:
				// playTimer counts only while in Loop.
				gsCtrl.playTimer += Time.deltaTime;
				buttonChk();		// ゴールするといらない
				break;
			case gameSW.GoalInit:
                SoundManager.Instance.PlaySE(SOUNDNUMBER.STAGECLEAR);
				waitTime=0.0f;
				gsw = gameSW.GoalWait;
				break;
			case gameSW.GoalWait:
				waitTime += Time.deltaTime;
				// Waits 0.2 seconds after the clear sound before the joy animation.
				if(waitTime > 0.2f){
					// よろこびをセットする
					planm.SetBool("YOROKOBI",true);
					gsw = gameSW.Goal;
				}
				break;
			case gameSW.Wait:
				// Leaves Wait once the animator has entered one of the damage states.
				if(AnimeWaitCheck()){
					ReSetup();
				}
				break;
			case gameSW.GameOver:
				break;
			case gameSW.ReSet:
				waitTime += Time.deltaTime;
				// After one second the player respawns and the fade-in starts.
				if(waitTime > 1.0f){
					waitTime=0;
					ReStartSet();
					fadeCtrl.fadeIn();
					gsw = gameSW.ReSetWait;
				}
				break;
			case gameSW.ReSetWait:
                // ReSetWait lasts a single frame, so each death spends exactly one life: Life 3
                // becomes 2, music restarts and play returns to Loop.
                SoundManager.Instance.StopSE();
				if(gsCtrl.Life>0){
					workSpeed=0;
					addSpeed=0;
					gsCtrl.Life--;
				}
				if(gsCtrl.Life <= 0){
                    gsCtrl.Life = 0;
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.GAMEOVER);
                    gsCtrl.state = GameSystemController.State.GAMEOVER;
                    gsCtrl.PlayerReset = true;
					gsw = gameSW.GameOver;
				}else{
					SoundManager.Instance.PlayBGM(0);
					gsCtrl.PlayerReset=false;
					gsw = gameSW.Loop;
				}
				break;
		}
		// ミニマップ追加240411
		MapPut();
	}
	void	MapPut()
	{
		if(MapObj != null && MapSliderCtrl != null){
			float	nowPos = transform.position.x;
			// Progress is current x over goal x: with the goal at 100, standing at x 25 gives
			// 0.25.
			float val = nowPos / GoalPosX;
			MapSliderCtrl.sliderValue = val;
		}
	}
    /// <summary>
    /// Returns true when a touch that began on the left half (Z, dash) or the right half (X, jump)
    /// is active. A touch's state stays ONCE until the touch count falls below its slot, so holding
    /// a finger keeps returning true. When an earlier finger lifts, the next one moves into its slot
    /// and that slot's side is read again. Dash is refused while a jump is in progress.
    /// </summary>
    bool MultiButtonChk(KeyCode kc){
		int ts;

		if(kc == KeyCode.Z){
			if(jump_flg!=0){
				return false;
			}
		}
		
		ts = Input.touchCount;
		if(ts >= 1){
			if(Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(0).fingerId != tc1.num){
				tc1.num=Input.GetTouch(0).fingerId;
				tc1.xy=Input.GetTouch(0).position;
				int px = (int)(tc1.xy.x);
				// Integer half width splits the sides: on a 1280-wide screen x 639 is LEFT and 640
				// is RIGHT.
				if(px < Screen.width/2){
					tc1.lr=ButLR.LEFT;
				}else{
					tc1.lr=ButLR.RIGHT;
				}
				tc1.state=keyPushState.ONCE;
			}
		}else{
			tc1.state=keyPushState.NONE;
		}
		if(ts >= 2){
			if(Input.GetTouch(1).phase == TouchPhase.Began || Input.GetTouch(1).fingerId != tc2.num){
				tc2.num=Input.GetTouch(1).fingerId;
				tc2.xy=Input.GetTouch(1).position;
				int px = (int)(tc2.xy.x);
				if(px < Screen.width/2){
					tc2.lr=ButLR.LEFT;
				}else{
					tc2.lr=ButLR.RIGHT;
				}
				tc2.state=keyPushState.ONCE;
			}
		}else{
			tc2.state=keyPushState.NONE;
		}
		if(kc==KeyCode.Z){  // DashCheck
			if((tc1.lr == ButLR.LEFT)&&(tc1.state==keyPushState.ONCE)){
				return true;
			}
			if((tc2.lr == ButLR.LEFT)&&(tc2.state==keyPushState.ONCE)){
				return true;
			}
		}
		if(kc==KeyCode.X){   // JumpCheck
			if((tc1.lr == ButLR.RIGHT)&&(tc1.state==keyPushState.ONCE)){
				return true;
			}
			if((tc2.lr == ButLR.RIGHT)&&(tc2.state==keyPushState.ONCE)){
				return true;
			}
		}

        return false;
    }

    /// <summary>
    /// Keyboard-only check: true while Z is held and no jump is running.
    /// </summary>
    bool runButtonCheck(){

        if(jump_flg!=0){
            return false;
        }
		if(Input.GetKey (KeyCode.Z)){
            return true;
        }
        return false;
    }

    void buttonChk(){
 		float DashMul=0;
        
		workSpeed+=0.5f*Time.deltaTime;
		if(workSpeed>1.0f){
			workSpeed=1.0f;
		}
        
		// The slider shows PowAC(addSpeed), and the colour passes that value through PowAC a
		// second time before the gradient.
		DashSliderCtrl.sliderValue=PowAC.Evaluate(addSpeed);
		DashSprCtrl.color=DashGradient.Evaluate(PowAC.Evaluate(DashSliderCtrl.sliderValue));


		switch(dasw){
			case dashSW.Init:	// ダッシュ受付
				dasw = dashSW.Loop;
				break;
			case dashSW.Loop:	// ダッシュ受付
				if(MultiButtonChk(KeyCode.Z)){
					addSpeed+=(0.25f*Time.deltaTime);
					if(addSpeed>1.0f){
						addSpeed=1.0f;
					}
					// With workSpeed 1 and addSpeed 1: (1+1.25)/2*1.25 ≈ 1.41, clamped to 1. With
					// workSpeed 0.5 and addSpeed 0: 0.25*1.25 = 0.3125.
					DashMul = (workSpeed+PowAC.Evaluate(addSpeed)*1.25f)/2;
					DashMul=DashMul*1.25f;
					if(DashMul>1.0f){
						DashMul=1.0f;
					}
					planm.SetFloat("SPEED", DashMul);
					gsCtrl.DashFlg = true;
				}else{
					addSpeed-=(0.25f*Time.deltaTime);
					if(addSpeed<0){
						addSpeed=0;
					}
					// Without dash, SPEED is a plain average: workSpeed 1 and addSpeed 0 give 0.5,
					// which is not above the 0.5 the damage handlers need for a heavy hit.
					planm.SetFloat("SPEED", (workSpeed+addSpeed)/2);
					gsCtrl.DashFlg = false;
				}
				// Overheat is counted only on the ground: a gauge at 0.98 or more forces the tired
				// phase.
				if(isGround){
					if(DashSliderCtrl.sliderValue>=0.98f){
						dasw = dashSW.Wait;
						planm.SetBool("TIRED", true);
						
					}
				}
				break;
			case dashSW.Wait:	// ダッシュ受付
				// Drains four times faster than normal, so a full charge empties in about a
				// second; Loop resumes at 0.01 or below.
				addSpeed-=(1.0f*Time.deltaTime);
				if(addSpeed<0){
					addSpeed=0;
				}
				planm.SetFloat("SPEED", (workSpeed+addSpeed)/2);
				if(DashSliderCtrl.sliderValue<=0.01f){
					dasw = dashSW.Loop;
					planm.SetBool("TIRED", false);
				}
				break;
		}
		
		// While tired, jump input is not read and gsCtrl.JumpFlg keeps its last value.
		if(dasw == dashSW.Wait){
			return;
		}
		
        // A jump starts only from phase 0; jump_chk on the fixed step takes it from phase 1
        // onward.
        if(MultiButtonChk(KeyCode.X)){
            if(jump_flg == 0){
                SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
                jump_flg=1;
                planm.SetTrigger("JUMP");
            }
        }
		if(jump_flg==0){
			gsCtrl.JumpFlg = false;
		}else{
			gsCtrl.JumpFlg = true;
		}

		if (Input.GetKeyDown(KeyCode.C))
        {
            planm.SetTrigger("ZENCYU");
        }
    }

    void FixedUpdate()
    {
        //０：停止中　１：ジャンプ開始中　２：ジャンプ中　３：ジャンプ回数加算

        jump_chk();

	}
    /// <summary>
    /// jump_time is not reset between phases 2 and 3, so phase 3 ends 1 second after the jump
    /// began.
    /// </summary>
    void jump_chk()
    {
        switch(jump_flg)
        {
            case 0:
                break;
            case 1:
                jump_flg++;
                jump_time = 0.0f;
                moveDir.y = jumpSpeed;
                break;
            case 2:
                jump_time += Time.deltaTime;
                moveDir.y -= gravity * Time.deltaTime;
                workDir.Set(moveDir.x, moveDir.y * Time.deltaTime, 0.0f);
                // Position moves directly only while rising; the fall is left to the Rigidbody2D.
                if (workDir.y > 0.0f)
                {
                    transform.position += workDir;
                }
                // Releasing the button ends the rise early; if it is held, the rise ends only
                // after 0.3 seconds with ground or block contact.
                if (!MultiButtonChk(KeyCode.X))
                {
                    jump_flg++;
					gsCtrl.JumpFlg = true;
                    break;
                }
                else if (jump_time > 0.3f)
                {
                    if (isGround || isBlock)
                    {
                        jump_flg++;
                        break;
                    }
                }
                break;
            case 3:
                jump_time += Time.deltaTime;
                if (jump_time > 1.0f)
                {
                    jump_flg = 0;
                    jump_time = 0.0f;
                }
                break;
        }
    }
    /// <summary>
    /// Reads layer 0 only.
    /// </summary>
    private	bool	AnimeWaitCheck()
	{
		bool	iswait=false;

		anminfo = planm.GetCurrentAnimatorStateInfo(0); 
		if(anminfo.IsName("sirimochi")){
			iswait=true;
		}
		if(anminfo.IsName("damage")){
			iswait=true;
		}
		return iswait;
	}
	
    /// コリジョンが衝突したときに呼ばれる
    void OnCollisionEnter2D(Collision2D coll)
    {
        Debug.Log("STATE = "+gsCtrl.state);
		if(gsCtrl.GiveUpFlg){
			return;
		}
		// After the goal, Enter is ignored, while Stay and Exit still update the contact flags.
		if(isGoal){
			return;
		}
		if (coll.gameObject.CompareTag ("Groundt")) {
			isGround=true;
		}
		if (coll.gameObject.CompareTag ("Blockt")) {
			isBlock=true;
		}
		if(coll.gameObject.CompareTag ("DarumaTop")){
			float cAng = gameObject.CheckAngle(coll.gameObject.transform.position);
			// Hits with CheckAngle between 45 and 160 bounce the player forward with impulse (8,
			// 1); all others damage it.
			if(cAng > 45.0f && cAng < 160.0f){
                SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
                this.rigidbody2D.AddForce(new Vector2(0.8f,0.1f)*10.0f,ForceMode2D.Impulse);
				planm.SetTrigger("ZENCYU");
			}else{
                // SPEED above 0.5 gives the heavy hit with a smaller upward push (1.2); otherwise
                // the light hit gets 2.2.
                if(planm.GetFloat ("SPEED") > 0.5f){
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
                    this.rigidbody2D.AddForce(Vector2.up*1.2f,ForceMode2D.Impulse);
					planm.SetBool ("DAMAGE", true);
					WaitSet(0);
				}else{
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
					this.rigidbody2D.AddForce(Vector2.up*2.2f,ForceMode2D.Impulse);
					planm.SetBool ("SDAMAGE", true);
					WaitSet(1);
				}
			}
		}else if(coll.gameObject.CompareTag ("SnowBall")){
			float cAng = gameObject.CheckAngle(coll.gameObject.transform.position);
			// A negative angle damages; any other angle boosts the player by (5, 5).
			if(cAng < 0){
				if(planm.GetFloat ("SPEED") > 0.5f){
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
					rigidbody2D.AddForce(Vector2.up*1.2f,ForceMode2D.Impulse);
					planm.SetBool ("DAMAGE", true);
					WaitSet(0);
				}else{
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
					rigidbody2D.AddForce(Vector2.up*2.2f,ForceMode2D.Impulse);
					planm.SetBool ("SDAMAGE", true);
					WaitSet(1);
				}
			}else{
                SoundManager.Instance.PlaySE(SOUNDNUMBER.JUMP);
				rigidbody2D.AddForce(new Vector2(1,1)*5.0f,ForceMode2D.Impulse);
				planm.SetTrigger("ZENCYU");
			}
		}
        else
        {
            // Untagged-as-special objects hurt only when tagged Damage, with the same speed split.
            if (planm.GetFloat("SPEED") > 0.5f)
            {
                if (coll.gameObject.CompareTag("Damage"))
                {
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
                    rigidbody2D.AddForce(Vector2.up * 1.2f, ForceMode2D.Impulse);
                    planm.SetBool("DAMAGE", true);
                    WaitSet(0);
                }
            }
            else
            {
                if (coll.gameObject.CompareTag("Damage"))
                {
                    SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
                    rigidbody2D.AddForce(Vector2.up * 2.2f, ForceMode2D.Impulse);
                    planm.SetBool("SDAMAGE", true);
                    WaitSet(1);
                }
            }
        }
    }

    void OnCollisionStay2D(Collision2D coll)
    {
		// Unlike Enter, Stay refreshes contact even after give-up or goal.
		if (coll.gameObject.CompareTag ("Groundt")) {
			isGround=true;
		}
		if (coll.gameObject.CompareTag ("Blockt")) {
			isBlock=true;
		}
	}
	
    void OnCollisionExit2D(Collision2D coll)
    {
		if (coll.gameObject.CompareTag ("Groundt")) {
			isGround=false;
		}
		if (coll.gameObject.CompareTag ("Blockt")) {
			isBlock=false;
		}
	}


	void	GoalSet()
	{
		// isGoal blocks further collisions and triggers, and the machine plays the clear sound on
		// the next Update.
		isGoal=true;
		if(gsCtrl.state != GameSystemController.State.CLEAR){
			gsCtrl.state = GameSystemController.State.CLEAR;
		}
		gsw = gameSW.GoalInit;
	}
    /// トリガーが衝突したときに呼ばれる
    void OnTriggerEnter2D(Collider2D coll)
    {
		// Trigger damage applies no impulse and passes 2 or 3 to WaitSet.
		bool	isdam=false;
		
		if(gsCtrl.GiveUpFlg){
			return;
		}
		if(isGoal){
			return;
		}
		// A pending UI reset also ignores triggers, the goal included.
		if(gsCtrl.UIReset){
			return;
		}

		if (coll.gameObject.CompareTag ("Goal")) {
			if(isGoal==false){
				Debug.Log ("Goal Enter");
				GoalSet();
			}
			return;
		}
		if (coll.gameObject.CompareTag ("Damage")) {
			isdam=true;
		}
		if (coll.gameObject.CompareTag ("Blockt")) {
			isdam=true;
		}
		if (coll.gameObject.CompareTag ("DeadZone")) {
			isdam=true;
		}
		if(isdam){
            if (planm.GetFloat("SPEED") > 0.5f)
            {
                SoundManager.Instance.PlaySE(SOUNDNUMBER.HITBIG);
                planm.SetBool("DAMAGE", true);
                WaitSet(2);
            }
            else
            {
                SoundManager.Instance.PlaySE(SOUNDNUMBER.HIT);
                planm.SetBool("SDAMAGE", true);
                WaitSet(3);
            }
        }
  	}
}
