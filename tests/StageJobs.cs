// Jobs 11-22: a stage run, its hazards and HUD, pause, clear, game over, errors, retry, share, maintest.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using S = GameSystemController.State;

public class StageJobs : GameTest
{
	public StageJobs(Servers servers) : base(servers) { }

	/// <summary>
	/// The player is looked up by name on each use, so after a reload this gives the new scene's
	/// Animator.
	/// </summary>
	static Animator Anim { get { return Player.GetComponent<Animator>(); } }

	[Fact]
	public void J11_StageRunCountsDownRunsDashesJumpsTwiceAndShowsTheMinimap()
	{
		Run("load sc1");
		Frames(1);
		List<string> counts = new List<string>();
		// The label is sampled once per frame, including the empty frames, so the sample count
		// measures the countdown's length.
		Until(() => { counts.Add(Text("CountNum")); return Text("CountNum") == "GO!"; }, "the countdown");
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, counts.Where(c => c != "").Distinct());
		// At Dt = 1/60, 180 frames are three seconds; the range allows a few frames of slack at
		// either end.
		Assert.InRange(counts.Count, 175, 185); // three seconds
		// The play timer starts only after GO!, not during the countdown.
		Assert.Equal(0f, Gsc.playTimer);
		Rigidbody2D rb = Player.rigidbody2D;
		// 30 frames are 0.5 s, so the timer must be past 0.4 s, and the plain run speed is 5.
		Frames(30);
		Assert.Equal(5f, rb.velocity.x, 3);
		Assert.True(Gsc.playTimer > 0.4f);

		Run("key z down");
		// After 70 frames of dash, the speed is 10 and the dash gauge has filled past 0.2.
		Frames(70);
		Assert.Equal(10f, rb.velocity.x, 3);
		Assert.True(Get<UISlider>("DashBar").sliderValue > 0.2f);
		Run("key z up");

		Run("key x down");
		Frames(3);
		Assert.Equal(1, Count("sound: SE_JUMP"));
		Assert.True(rb.velocity.y > 12);
		Frames(12);
		float falling = rb.velocity.y;
		// The second jump comes from the on-screen button while the player is falling. It must
		// raise the vertical speed by more than 1 and play a second SE_JUMP.
		Run("click miku_p Jump_OnPress");
		Frames(3);
		Assert.Equal(2, Count("sound: SE_JUMP"));
		Assert.True(rb.velocity.y > falling + 1);
		Run("click miku_p Jump_OnRelease");
		Frames(10);
		Run("click miku_p Jump_OnPress"); // no third jump in the air
		Frames(3);
		Assert.Equal(2, Count("sound: SE_JUMP"));
		// The map bar's value is the player's x divided by 100; for example, x = 37 gives 0.37.
		Assert.Equal(Player.transform.position.x / 100f, Get<UISlider>("MapBar").sliderValue, 4);

		Run("load sc1");
		Frames(1);
		Find("MapBar").SetActive(false); // a stage with a goal and no map bar runs without the minimap
		Countdown();
		// With the map bar inactive before the countdown, the controller keeps no minimap
		// reference.
		Assert.Null(Player.GetComponent<PlayerCtrlNew>().MapSliderCtrl);
	}

	[Fact]
	public void J12_OlderControllerDashesAndJumpsByScreenHalvesAndTheCKey()
	{
		Stage("sc1", "PlayerCtrl"); // the first scene built: its Awake starts the BGM
		Heard("sound: BGM0 volume 1 (loop)");
		Assert.Equal(S.PLAYING, Gsc.state);
		// x = 100 lies in the left half of the stub's 960-pixel-wide screen and dashes; x = 700 in
		// the right half jumps.
		Run("touch 100 300");
		Frames(60);
		Assert.True(Shown("BtnDashPush"));
		Assert.True(Get<UISlider>("DashBar").sliderValue > 0.2f);
		Run("untouch");
		Frames(2);
		Assert.False(Shown("BtnDashPush"));
		Run("touch 700 300");
		Frames(3);
		Heard("sound: SE_JUMP");
		Assert.True(Shown("BtnJumpPush"));
		Assert.False(Shown("BtnDashPush"));
		// The C key sets the animator's ZENCYU flag within one frame.
		Run("key c down");
		Frames(1);
		Assert.True(Anim.GetBool("ZENCYU"));

		// Dash held, then jump: lifting the dash finger first leaves the jump finger in slot 0.
		PlayerCtrl ctrl = Player.GetComponent<PlayerCtrl>();
		Run("untouch");
		Until(() => ctrl.jump_flg == 0, "the landing");
		Run("touch 100 300");
		Frames(2);
		Run("touch 700 300");
		Frames(3);
		// Removing slot 0 lifts the dash finger; RemoveTouch shifts the jump touch down into slot
		// 0, and the controller must still read it as the jump.
		Run("untouch 0");
		Frames(3);
		Assert.Equal(2, ctrl.jump_flg); // the jump is still held
		Frames(120);
		// The dash indicator goes off after the dash finger is lifted, even though its slot was
		// reused by the jump finger.
		Assert.False(Shown("BtnDashPush"));
	}

	// A hit, then the respawn: the life count after it.
	void Hit(int lifeAfter, params string[] commands)
	{
		// The output is cleared first, so Heard checks only the lines from this hit.
		Forget();
		foreach (string c in commands) Run(c);
		Heard("sound: SE_HIT");
		Heard("sound stopped: BGM0");
		// The wait ends on GAMEOVER as well, because the last hit never respawns. The Life
		// assertion prints all output when it fails.
		Until(() => !Gsc.PlayerReset || Gsc.state == S.GAMEOVER, "the respawn");
		Assert.True(lifeAfter == Gsc.Life, string.Join("\n", Out));
	}

	[Fact]
	public void J13_HitsCostALifePerRespawnAndTheThirdEndsTheGame()
	{
		Stage();
		// The player is placed at y = 2 above the enemy, so the hit counts as a stomp: a bounce
		// with SE_JUMP and no damage flag.
		Run("move miku_p 40 2");
		Run("hit miku_p Daruma"); // from above: a bounce
		Frames(1);
		Run("move SnowBall 10 0");
		Run("move miku_p 10 2");
		Run("hit miku_p SnowBall"); // from above: a bounce
		Assert.Equal(2, Count("sound: SE_JUMP"));
		Assert.False(Anim.GetBool("DAMAGE") || Anim.GetBool("SDAMAGE"));
		Assert.Equal(3, Gsc.Life);

		// At y = 0.5 the same Daruma hit is a damage: BGM0 stops, and after the respawn it
		// restarts at volume 0.4.
		Hit(2, "move miku_p 38 0.5", "hit miku_p Daruma");
		Heard("sound: BGM0 volume 0.4 (loop)");
		// The respawn returns the player to between x = 0 and x = 1.
		Assert.InRange(Player.transform.position.x, 0, 1);
		Hit(1, "move SnowBall 10 3", "move miku_p 10 0", "hit miku_p SnowBall");
		// The third damage takes Life to 0, and the game ends instead of respawning.
		Hit(0, "hit miku_p Damage");
		Assert.Equal(S.GAMEOVER, Gsc.state);
		Heard("sound: SE_GAMEOVER");
	}

	[Fact]
	public void J14_HazardsAndPickupsReactToThePlayer()
	{
		Stage();
		// The snowball is dynamic from the start; the icicle stays kinematic until the player
		// comes near it.
		Assert.False(Get<Rigidbody2D>("SnowBall").isKinematic);
		Assert.True(Get<Rigidbody2D>("Turara").isKinematic);
		// With the player at x = 23, the icicle plays SE_TURARA and falls more than 0.1 within 10
		// frames.
		Run("move miku_p 23 0");
		Frames(1);
		Heard("sound: SE_TURARA");
		float y = Find("Turara").transform.position.y;
		Frames(10);
		Assert.True(Find("Turara").transform.position.y < y - 0.1f);
		// When the icicle's contact with Ground ends, it is removed within two frames.
		Run("leave Turara Ground");
		Frames(2);
		Assert.False(Shown("Turara"));

		Assert.True(Get<Rigidbody2D>("YukiDama").isKinematic);
		// The snow clump turns dynamic once the player reaches x = 41.
		Run("move miku_p 41 0");
		Frames(1);
		Assert.False(Get<Rigidbody2D>("YukiDama").isKinematic);

		// Each pickup sets its flag and plays its own sound. Both pickups are gone a frame later,
		// and each effect is parented to the player.
		Run("trigger miku_p Magnet");
		Heard("sound: SE_MAGNET");
		Run("trigger miku_p Negi");
		Heard("sound: SE_MITEM");
		Assert.True(Gsc.isMagnet && Gsc.isMagic);
		Frames(1);
		Assert.False(Shown("Magnet") || Shown("Negi"));
		Assert.Same(Player.transform, Find("EffMagnet(Clone)").transform.parent);
		Assert.Same(Player.transform, Find("EffMagic(Clone)").transform.parent);
		Frames(2);
		Assert.True(Shown("ItemGroup")); // empty but off screen
		// Once it is reported visible, the empty group is removed.
		Run("visible ItemGroup");
		Frames(1);
		Assert.False(Shown("ItemGroup"));

		float t = Gsc.playTimer;
		Run("trigger miku_p CheckPoint1");
		Frames(5);
		Run("trigger miku_p CheckPoint1"); // passed once
		// The checkpoint keeps the time of its first pass.
		Assert.Equal(t, Gsc.ChkPt[1].CheckTime);

		// Ground contact is reported in the same frame, both by the ground's collChk and by the
		// player's isGround, and it clears one frame later.
		Run("hit miku_p Ground");
		Assert.True(Get<grCtrl>("Ground").collChk());
		Assert.True(Player.GetComponent<PlayerCtrlNew>().isGround);
		Frames(1);
		Assert.False(Get<grCtrl>("Ground").collChk());
	}

	[Fact]
	public void J15_HudShowsTimeCoinsLivesAndTheDashJumpIndicators()
	{
		Stage();
		// 61.5 s shows as 01:01. The hundredths read 50, or 51 if the frame adds 1/60 s, since
		// 61.5167 s gives 51.
		Gsc.playTimer = 61.5f;
		Gsc.CoinG = 12;
		Gsc.CoinS = 3;
		Gsc.CoinC = 456;
		Frames(1);
		Assert.Equal(("01", "01"), (Text("Minute"), Text("Second")));
		Assert.Contains(Text("MiriSecond"), new[] { "50", "51" });
		// Coin counts are zero-padded to four digits.
		Assert.Equal(("0012", "0003", "0456"), (Text("LabelCoinGold"), Text("LabelCoinSilver"), Text("LabelCoinBronze")));
		Assert.False(Shown("BtnDashPush") || Shown("BtnJumpPush"));
		Run("key x down");
		Frames(2);
		Assert.True(Shown("BtnJumpPush"));
		Assert.False(Shown("BtnDashPush"));
		Run("key z down");
		Frames(2);
		Assert.True(Shown("BtnDashPush"));
		Run("key z up");
		Frames(2);
		Assert.False(Shown("BtnDashPush"));
		// With 3 lives, icons Life0 to Life2 are shown; the respawn after one fall removes Life2.
		Assert.True(Shown("Life2"));
		Run("trigger miku_p DeadZone");
		Until(() => !Gsc.PlayerReset, "the respawn");
		Frames(1);
		Assert.False(Shown("Life2"));
		Assert.True(Shown("Life0") && Shown("Life1"));
	}

	[Fact]
	public void J16_PauseGiveUpCancelAndPauseFromTheDevice()
	{
		Stage();
		// The pause button stops time: timeScale becomes 0, and the play timer stays fixed for 30
		// frames.
		Run("click UIController OnClickPause");
		Frames(1);
		Heard("sound: SE_BUTTON");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("ギブアップしますか？", Text("LabelPause"));
		Assert.Equal(1f, Scale("PauseDialog"));
		float t = Gsc.playTimer;
		Frames(30);
		Assert.Equal(t, Gsc.playTimer);
		Run("click UIController OnClickGiveUpCancel");
		Frames(2);
		// Cancel returns to PLAYING, scales the dialog to 0 to hide it and restores timeScale 1,
		// so the timer runs again.
		Assert.Equal((S.PLAYING, 0f, 1f), (Gsc.state, Scale("PauseDialog"), Time.timeScale));
		Frames(10);
		Assert.True(Gsc.playTimer > t);

		Run("pause");
		Frames(1);
		Assert.Equal(S.PAUSE, Gsc.state);
		// A pause from the device shows the same question with a trailing period, which tells it
		// apart from the pause button.
		Assert.Equal("ギブアップしますか？.", Text("LabelPause"));
		Run("resume");
		// Giving up loads TopMenu and turns the activity indicator on during the load.
		Run("click UIController OnClickGiveUp");
		Loaded("TopMenu");
		Heard("activity indicator: on");
	}

	[Fact]
	public void J17_ClearPostsTheResultCountsUpTheScoreAndStampsTheRank()
	{
		Stage();
		// 70 frames let the timer pass one second, so the time term of the score is not zero.
		Frames(70);
		Gsc.CoinG = 1000; // more than any other run posts: rank 1
		ClearStage(false);
		Heard("sound: SE_STAGECLEAR");
		float t = Gsc.playTimer;
		// For example, t = 13.4 gives 100000 - 1300 + 300 + 5000 = 104000.
		Assert.Equal((100000 - (int)Math.Floor(t) * 100 + 3 * 100 + 1000 * 5).ToString(), Text("ResultScore"));
		// The clear time's seconds field shows whole seconds, padded to two digits.
		Assert.Equal(((int)t).ToString("00"), Text("ResultClearSecond"));
		Assert.Equal("1", Text("ResultRanking"));
		Assert.Equal(1f, Scale("ResultRanking"));
		// After the count-up, Life reads 0 and no life icon is left.
		Assert.Equal(0, Gsc.Life);
		Assert.False(Shown("Life0"));
		Assert.True(Get<UIButton>("BtnResultRetry").enabled);
		Assert.True(Shown("SocialButtonContainer"));
		Run("click UIController OnClickMenu");
		Loaded("TopMenu");
	}

	[Theory]
	[InlineData(10)]
	[InlineData(0)]
	public void J18_GameOverShowsItsLabelsChecksStaminaAndOffersADialog(int stamina)
	{
		// The server's stamina decides which dialog follows game over: 10 gives GameOverDialog and
		// 0 gives StaminaZeroDialog.
		Servers.Main.SetStamina(Uid, stamina);
		Stage();
		for (int i = 0; i < 3; i++)
		{
			Run("trigger miku_p DeadZone");
			Until(() => !Gsc.PlayerReset || Gsc.state == S.GAMEOVER, "the respawn");
		}
		Heard("sound: SE_GAMEOVER");
		Frames(1);
		Assert.All(Enumerable.Range(0, 8), i => Assert.True(Shown("LabelGameOver" + i)));
		// Three falls into DeadZone use all three lives. All eight game-over labels must show, and
		// the fade must be fully opaque once the dialog is up.
		string dialog = stamina > 0 ? "GameOverDialog" : "StaminaZeroDialog";
		Until(() => Scale(dialog) == 1, dialog);
		Assert.Equal(1f, Get<FadeCtrl>("Fade").fadealpha);
		if (stamina > 0)
		{
			Assert.True(Get<UIButton>("BtnGameOverRetry").enabled);
			Run("click UIController OnClickGameOverMenu");
		}
		else
		{
			// With no stamina, the plain game-over dialog stays hidden at scale 0.
			Assert.Equal(0f, Scale("GameOverDialog"));
			Run("click UIController OnClickStaminaZeroMenu");
		}
		Loaded("TopMenu");
	}

	[Fact]
	public void J18b_RetryingANetworkErrorInTheGameOverChecksRedoesThem()
	{
		Stage();
		for (int i = 0; i < 3; i++)
		{
			// Only the third fall runs with the proxy at a port where nothing listens, so the
			// checks made at game over fail and show the network error.
			if (i == 2) WWW.Proxy = "http://127.0.0.1:" + Server.FreePort();
			Run("trigger miku_p DeadZone");
			Until(() => !Gsc.PlayerReset || Gsc.state == S.GAMEOVER, "the respawn");
		}
		Until(() => Scale("ErrorNetworkDialog") == 1, "ErrorNetworkDialog");
		WWW.Proxy = Servers.Main.Url;
		// The retry must redo those checks against the restored server and reach the game-over
		// dialog.
		Run("click UIController OnClickErrorNetworkRetry");
		Until(() => Scale("GameOverDialog") == 1, "the game-over dialog after the retry");
	}

	[Theory]
	[InlineData("network", "ErrorNetworkDialog", "OnClickErrorNetworkRetry")]
	[InlineData("access", "ErrorAccessDialog", "OnClickErrorAccessRetry")]
	[InlineData("cheat", "ErrorCheatDialog", "OnClickErrorCheatMenu")]
	[InlineData("maintenance", "MaintenanceDialog", "OnClickMaintenanceMenu")]
	public void J19_ClearErrorsShowTheirDialogsWithRetryOrMenu(string kind, string dialog, string button)
	{
		Stage();
		using (FakeProxy garbled = new FakeProxy("2026-01-01 00:00:00")) // a time, then a rank that is no number
		{
			if (kind != "cheat") Checkpoints(); // all four or the result is invalid
			// "cheat" keeps the main server and skips the checkpoints; "access" gets a server time
			// and then an answer that is no rank number.
			WWW.Proxy = kind == "network" ? "http://127.0.0.1:" + Server.FreePort()
				: kind == "access" ? garbled.Url : kind == "maintenance" ? Servers.Maintenance.Url : WWW.Proxy;
			Run("trigger miku_p p_goal");
			Until(() => Scale(dialog) == 1, dialog);
		}
		if (kind == "cheat") Assert.Equal("不正なエラーが発生しました", Text("LabelErrorCheat"));
		// The proxy goes back to the main server before the button is pressed, so a retry can
		// succeed.
		WWW.Proxy = Servers.Main.Url;
		Run("click UIController " + button);
		// Buttons that end in Retry must lead on to the result; the Menu buttons return to
		// TopMenu.
		if (button.EndsWith("Retry")) Until(() => Shown("BtnResultMenu"), "the result after a retry");
		else Loaded("TopMenu");
	}

	[Fact]
	public void J20_RetrySpendsStaminaAndReloadsTheChosenStage()
	{
		Title();
		// Next, then opening the stage panel, chooses and loads stage 2.
		Run("click StageSelectController OnClickNext");
		Run("click StageSelectController OpenStagePanel");
		Loaded("sc2");
		Countdown();
		ClearStage(true);
		// The first clear has taken stamina from 10 to 9; the retry spends one more, to 8, and
		// loads sc2 a second time.
		Assert.Equal(9, Servers.Main.Stamina(Uid));
		Run("click UIController OnClickRetry");
		Until(() => Count("scene: sc2") == 2, "stage 2 again");
		Assert.Equal(8, Servers.Main.Stamina(Uid));
	}

	[Fact]
	public void J21_ResultShareSharesTheScore()
	{
		Stage();
		ClearStage(true);
		Run("click UIController OnClickSocialShare");
		// The share text embeds the score exactly as the result label shows it.
		Heard("share: スコア " + Text("ResultScore") + " 点を獲得しました！ market://details?id=com.example.game");
		Heard("sound: SE_BUTTON");
	}

	[Fact]
	public void J22_MaintestSpawnsTurnsMeasuresAndATapGoesToStage1()
	{
		Engine.Load("maintest");
		Frames(3);
		Heard("sound: BGM1");
		Assert.Equal(60, Application.targetFrameRate);
		// 100 clones are expected at x = 0, 5, and so on up to 495, each with y in [2, 5) and z =
		// 3.
		List<Vector3> row = Engine.ActiveObjects().Where(g => g.name == "insobj(Clone)").Select(g => g.transform.position).ToList();
		Assert.Equal(Enumerable.Range(0, 100).Select(i => i * 5f), row.Select(p => p.x));
		Assert.All(row, p => Assert.True(p.y >= 2 && p.y < 5 && p.z == 3, p.ToString()));
		Assert.Equal(126.87f, Get<checkang>("checkang").dispANG, 2);
		Assert.Equal(345f, Find("debugRot").transform.rotation.eulerAngles.z, 2);

		GameObject spawned = null;
		// The probe records the first par(Clone) it finds from inside the frame's updates, because
		// the same tap also loads sc1, which is the loaded level after the frame.
		new GameObject("probe").AddComponent<Probe>().Act = () => spawned = spawned ?? Find("par(Clone)");
		Run("mouse 576 480");
		Frames(1);
		// A tap at (576, 480) must spawn the object at (1.5, 2.5, 1), turned 180 degrees about y.
		Assert.True(spawned.transform.position == new Vector3(1.5f, 2.5f, 1), spawned.transform.position.ToString());
		Assert.Equal(180f, spawned.transform.rotation.eulerAngles.y, 2);
		Heard("sound: SE_BUTTON");
		Assert.Equal("sc1", Engine.LoadedLevel);
	}
}
