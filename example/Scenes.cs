// Stand-in for the Unity scene files: builds TopMenu, sc1 to sc4 and maintest in code, with the
// objects that the scripts find by name or tag and the fields that the inspector would set.
using System;
using System.Linq;
using UnityEngine;

public static class Scenes
{
	// Set by "load SCENE PlayerCtrl": the stages get the older touch-driven controller.
	public static bool OldPlayer;

	/// <summary>
	/// TopMenu and maintest have their own builders; sc1 to sc4 all map to the one Stage builder,
	/// so the four stages are built the same.
	/// </summary>
	public static void Register()
	{
		Engine.Scenes["TopMenu"] = TopMenu;
		for (int i = 1; i <= 4; i++) Engine.Scenes["sc" + i] = Stage;
		Engine.Scenes["maintest"] = MainTest;
	}

	/// <summary>
	/// The parent is set with worldPositionStays false, so the object keeps its local transform;
	/// objects made with active false stay hidden until a script activates them.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged", bool active = true)
	{
		GameObject go = new GameObject(name) { tag = tag };
		if (parent != null) go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Each component gets its own new, untagged object.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
	{
		return Obj(name, parent, "Untagged", active).AddComponent<T>();
	}

	static UILabel Label(string name, GameObject parent, string text = "")
	{
		UILabel l = Add<UILabel>(name, parent);
		l.text = text;
		return l;
	}

	/// <summary>
	/// The position is set after parenting and is a world position, so a child still lands at x, y
	/// whatever its parent's position.
	/// </summary>
	static GameObject Placed(string name, float x, float y, string tag = "Untagged", GameObject parent = null)
	{
		GameObject go = Obj(name, parent, tag);
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	// Dialogs start at scale 0, as in the scene.
	static GameObject Dialog(string name, GameObject parent)
	{
		GameObject go = Add<UISprite>(name, parent).gameObject;
		go.transform.localScale = Vector3.zero;
		return go;
	}

	static void Sound()
	{
		// The object carries the SoundManager tag; SE gets one clip per SOUNDNUMBER name in
		// Enum.GetNames order, so SE index i holds the clip named after the i-th name.
		SoundManager sm = Obj("SoundManager", null, "SoundManager").AddComponent<SoundManager>();
		sm.BGM = new[] { new AudioClip("BGM0", 120), new AudioClip("BGM1", 120) };
		sm.SE = Enum.GetNames(typeof(SOUNDNUMBER)).Select(n => new AudioClip("SE_" + n, 0.5f)).ToArray();
		sm.Voice = new[] { new AudioClip("VOICE0", 1) };
		sm.AppVersion = "1.0";
	}

	static void Fade()
	{
		// The UISprite comes first because FadeCtrl.Awake reads the object's UIWidget and sets its
		// alpha.
		Add<UISprite>("Fade").gameObject.AddComponent<FadeCtrl>();
	}

	/// <summary>
	/// Menu scene: the top panel with toggles, stamina labels and the stage scroller, the other
	/// panels, and six menu controllers wired to them.
	/// </summary>
	static void TopMenu()
	{
		Sound();
		Fade();
		// Each panel a controller uses is made here under UI Root and handed to it by field, as
		// the inspector would.
		GameObject root = Obj("UI Root");
		GameObject top = Obj("TopPanel", root);
		Label("bgm_toggle_label", top);
		Add<UISprite>("BGMCheckmark", top);
		Label("se_toggle_label", top);
		Add<UISprite>("SECheckmark", top);
		GameObject stamina = Obj("Stamina", top);
		Label("stamina_min", stamina);
		// stamina_max starts at "10"; the other labels start empty.
		Label("stamina_max", stamina, "10");
		GameObject timer = Obj("stamina_time_obj", stamina);
		Label("stamina_time_minute", timer);
		Label("stamina_time_second", timer);

		GameObject stageUi = Obj("StageUI", top);
		UIScrollView scroll = Add<UIScrollView>("StageScrollView", stageUi);
		UIGrid grid = Add<UIGrid>("StageGrid", scroll.gameObject);
		grid.gameObject.AddComponent<UICenterOnChild>();
		// The four stage_select sprites sit 300 apart in local x: 0, 300, 600 and 900.
		for (int i = 1; i <= 4; i++) Add<UISprite>("stage_select" + i, grid.gameObject).transform.localPosition = new Vector3(300 * (i - 1), 0, 0);
		foreach (string n in new[] { "Next", "Prev", "Glow_n", "Glow_p" }) Add<UISprite>(n, stageUi);
		Label("errorMessage", stageUi);

		GameObject snow = Obj("SnowPanel", root), ranking = Obj("RankingListPanel", root), map = Obj("MapPanel", root);
		GameObject banner = Add<UISprite>("Banner", root).gameObject;
		// Config starts inactive, like the maintenance and ban panels below, which
		// ServerNotificationController activates.
		GameObject config = Obj("Config", root, "Untagged", false);
		GameObject info = Obj("Info", root);
		Label("InfoLabel", info);
		GameObject debug = Obj("DebugPanel", root);
		Add<UIInput>("Input", debug);

		GameObject version = Obj("VersionPanel", root);
		Add<UISprite>("VersionIndicator", version);
		Add<UISprite>("VersionOKButton", version);
		Label("VersionTitle", version, "通信中・・・");
		Label("VersionCheckText", version);

		GameObject tapGuard = Obj("TapGuard", root), staminaPanel = Obj("StaminaPanel", root), sns = Obj("SnsPanel", root);
		GameObject maintenance = Obj("MaintenancePanel", root, "Untagged", false), ban = Obj("BanPanel", root, "Untagged", false);

		TopMenuController tm = Obj("TopMenuController").AddComponent<TopMenuController>();
		tm.top_panel = top; tm.snow_panel = snow; tm.ranking_list_panel = ranking; tm.map_panel = map;
		tm.banner = banner; tm.config = config; tm.info_obj = info; tm.debug_obj = debug;

		VersionCheckController vc = Obj("VersionCheckController").AddComponent<VersionCheckController>();
		vc.top_panel = top; vc.version_panel = version;

		Obj("UserStaminaController").AddComponent<UserStaminaController>();

		StageSelectController ss = Obj("StageSelectController").AddComponent<StageSelectController>();
		ss.tap_guard = tapGuard; ss.stage_select_panel = staminaPanel; ss.stage_ui = stageUi;
		ss.scroll_view = scroll; ss.scroll_grid = grid;

		SocialController sc = Obj("SocialController").AddComponent<SocialController>();
		sc.sns_panel = sns;
		sc.message = "雪道を走り抜けよう！";
		sc.url = "market://details?id=com.example.game";

		ServerNotificationController sn = Obj("ServerNotificationController").AddComponent<ServerNotificationController>();
		sn.maintenance_panel = maintenance; sn.ban_panel = ban;
	}

	/// <summary>
	/// Sound and Fade come first, then the controllers, HUD, dialogs, player and course objects
	/// that the stage scripts look up.
	/// </summary>
	static void Stage()
	{
		Sound();
		Fade();
		Obj("GameSystemController").AddComponent<GameSystemController>();
		Obj("HttpConnector").AddComponent<HttpConnector>();

		GameObject hud = Obj("UI Root");
		GameObject time = Add<UISprite>("TimeContainer", hud).gameObject;
		Label("Minute", time); Label("Second", time); Label("MiriSecond", time);
		GameObject coins = Add<UISprite>("CoinContainer", hud).gameObject;
		Label("LabelCoinGold", coins); Label("LabelCoinSilver", coins); Label("LabelCoinBronze", coins);
		// Life0 to Life2 are kept in order and given to UIController.Life.
		GameObject[] life = Enumerable.Range(0, 3).Select(i => Add<UISprite>("Life" + i, hud).gameObject).ToArray();
		Add<UISprite>("BtnDashPush", hud); Add<UISprite>("BtnJumpPush", hud);
		Add<UISlider>("MapBar", hud);
		Add<UISlider>("DashBar", hud);
		Add<UISprite>("DashOverlay", hud);
		UILabel count = Label("CountNum", hud);
		Add<UITexture>("DialogBackground", hud);

		GameObject pause = Dialog("PauseDialog", hud);
		Label("LabelPause", pause);
		GameObject result = Dialog("ResultDialog", hud);
		GameObject clearTime = Obj("ResultClearTimeContainer", result);
		Label("ResultClearMinute", clearTime); Label("ResultClearSecond", clearTime); Label("ResultClearMiriSecond", clearTime);
		Label("ResultScore", Obj("ResultScoreContainer", result));
		Label("ResultRanking", Obj("ResultRankingContainer", result));
		Obj("SocialButtonContainer", result);
		// Only the two retry buttons get a UIButton.
		Add<UISprite>("BtnResultRetry", result).gameObject.AddComponent<UIButton>();
		Add<UISprite>("BtnResultMenu", result);
		Dialog("ErrorNetworkDialog", hud);
		Dialog("ErrorAccessDialog", hud);
		Label("LabelErrorCheat", Dialog("ErrorCheatDialog", hud));
		Dialog("MaintenanceDialog", hud);
		Dialog("StaminaZeroDialog", hud);
		GameObject gameOver = Dialog("GameOverDialog", hud);
		Add<UISprite>("BtnGameOverRetry", gameOver).gameObject.AddComponent<UIButton>();
		// Eight labels, LabelGameOver0 to LabelGameOver7, each hold one letter: 0 gets "G", 7 gets
		// "R".
		for (int i = 0; i < 8; i++) Label("LabelGameOver" + i, hud, "GAMEOVER"[i].ToString());

		UIController ui = Obj("UIController").AddComponent<UIController>();
		ui.gameObject.AddComponent<SeSet>();
		ui.Life = life;

		// The player is tagged Player and starts at x -16; its Animator gets two transitions,
		// DAMAGE to damage and SDAMAGE to sirimochi.
		GameObject player = Placed("miku_p", -16, 0.1f, "Player");
		player.AddComponent<Rigidbody2D>();
		Animator anim = player.AddComponent<Animator>();
		anim.AddTransition("DAMAGE", "damage");
		anim.AddTransition("SDAMAGE", "sirimochi");
		// OldPlayer picks PlayerCtrl or PlayerCtrlNew; only the new one is given the CountNum
		// label.
		if (OldPlayer)
			player.AddComponent<PlayerCtrl>().planm = anim;
		else
		{
			PlayerCtrlNew p = player.AddComponent<PlayerCtrlNew>();
			p.planm = anim;
			p.CountNum = count;
		}

		// p_goal is tagged Goal, sits under GoalObject and is at x 100.
		Placed("p_goal", 100, 0, "Goal", Obj("GoalObject"));
		// Checkpoints 0 to 3 stand at x 10, 30, 50 and 70, matching the four slots of
		// GameSystemController.ChkPt.
		for (int i = 0; i < 4; i++) Placed("CheckPoint" + i, 20 * i + 10, 0).AddComponent<chkPointCtrl>().chknum = i;
		Placed("Ground", 0, -0.5f, "Groundt").AddComponent<grCtrl>();
		Placed("Daruma", 40, 0.5f, "DarumaTop");
		Placed("Damage", 60, 0.5f, "Damage");
		Placed("DeadZone", 0, -10, "DeadZone");

		// SnowBall starts kinematic with distance 20, while YukiDama below shares the SnowBall tag
		// but has a non-kinematic body.
		GameObject snowBall = Placed("SnowBall", 4, 3, "SnowBall");
		snowBall.AddComponent<Rigidbody2D>().isKinematic = true;
		snowBall.AddComponent<SnowBall>().distance = 20;
		GameObject turara = Placed("Turara", 25, 4);
		turara.AddComponent<Rigidbody2D>().isKinematic = true;
		turaraCtrl t = turara.AddComponent<turaraCtrl>();
		t.tuanm = turara.AddComponent<Animator>();
		t.ON_DIST = 3;
		GameObject yukiDama = Placed("YukiDama", 45, 3, "SnowBall");
		yukiDama.AddComponent<Rigidbody2D>();
		yukiDama.AddComponent<yukiDamaCtrl>();

		GameObject items = Placed("ItemGroup", 30, 1);
		items.AddComponent<childChk>();
		// Each effect prefab is made by Engine.MakePrefab from an object built in this scene and
		// is handed to the item script as eff.
		Placed("Magnet", 30, 1, "Untagged", items).AddComponent<magSet>().eff = Engine.MakePrefab(Obj("EffMagnet", null, "EffMagnet"));
		Placed("Negi", 32, 1, "Untagged", items).AddComponent<negiSet>().eff = Engine.MakePrefab(Obj("EffMagic", null, "EffMagic"));
	}

	static void MainTest()
	{
		// Test scene: sound, the test scripts and a camera at z -10.
		Sound();
		Obj("maintest").AddComponent<maintest>();
		Obj("targetFrameRate").AddComponent<targetFrameRate>();
		GameObject cam = Placed("Main Camera", 0, 0);
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		cam.AddComponent<screenToWorld>().par = Engine.MakePrefab(Obj("par"));
		Obj("testins").AddComponent<testins>().insobj = Engine.MakePrefab(Obj("insobj"));
		Obj("debugRot").AddComponent<debugRot>().addRot = 5;
		GameObject daruma = Placed("Daruma", 3, 4);
		// checkang at the origin is given the Daruma placed at (3, 4).
		Placed("checkang", 0, 0).AddComponent<checkang>().darumaObj = daruma;
	}
}
