// Jobs 1-10: the title screen, its server checks, stage select and the sound manager.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleJobs : GameTest
{
	public TitleJobs(Servers servers) : base(servers) { }

	/// <summary>
	/// Checks the enabled flag of the named UISprite component. The checkmark and stage-arrow
	/// checks use this in place of Shown.
	/// </summary>
	static bool On(string sprite) { return Get<UISprite>(sprite).enabled; }

	[Fact]
	public void J01_TitleOpensWithBgmSavedTogglesAndBannerNoticeOrMaintenance()
	{
		// The BGM switch is saved as off before the title loads, so the volume and toggle must be
		// read back from PlayerPrefs at startup. The SE switch is left unset and is expected to
		// read as on.
		PlayerPrefs.SetInt("bgm", 0);
		Title();
		Until(() => Shown("Banner"), "the launch banner");
		Frames(1);
		Heard("sound: BGM0 volume 0");
		// The label text carries a colour tag, and the tag differs between the off state here and
		// the on state two lines below.
		Assert.Equal("[464646]オフ", Text("bgm_toggle_label"));
		Assert.False(On("BGMCheckmark"));
		Assert.Equal("[231D4A]オン", Text("se_toggle_label"));
		Assert.True(On("SECheckmark"));
		Assert.False(Shown("DebugPanel"));
		Assert.False(Shown("Info"));
		Assert.False(Shown("MaintenancePanel"));

		// With a debug build and the odd server, the reloaded title replaces the banner with the
		// server's notice and shows the debug panel.
		Engine.DebugBuild = true;
		WWW.Proxy = Servers.Odd.Url;
		Engine.Load("TopMenu");
		Until(() => Shown("InfoLabel") && Text("InfoLabel") == Servers.Notice, "the server notice");
		Assert.False(Shown("Banner"));
		Assert.True(Shown("DebugPanel"));

		// Pointing at the maintenance server and reloading shows the maintenance panel instead of
		// the title content.
		WWW.Proxy = Servers.Maintenance.Url;
		Engine.Load("TopMenu");
		Until(() => Shown("MaintenancePanel"), "the maintenance panel");
	}

	[Fact]
	public void J02_BgmAndSeSwitchesChangeVolumesAndOutlastARestart()
	{
		// Engine.Reset and PlayerPrefs.Reload stand for a fresh launch. Only values already saved
		// to PlayerPrefs survive into the next Title.
		Action restart = () =>
		{
			Engine.Reset();
			PlayerPrefs.Reload();
			Forget();
			Title();
			Frames(6); // taps within 0.1 s of the start are ignored
		};
		restart();
		Run("click TopMenuController ToggleBGM");
		Run("click TopMenuController ToggleBGM"); // a double tap flips it once
		Frames(1);
		Heard("sound: BGM0 volume 0");
		Assert.Equal("[464646]オフ", Text("bgm_toggle_label"));
		// BGM still starts at volume 0 after the restart, which shows the single flip was saved.
		restart();
		Heard("sound: BGM0 volume 0");
		Assert.Equal("[464646]オフ", Text("bgm_toggle_label"));
		Assert.False(On("BGMCheckmark"));
		Assert.True(On("SECheckmark"));

		Run("click TopMenuController ToggleSE");
		// Turning SE off silences the voice channel too. Turning SE back on restores both channels
		// to 0.4 and 0.1.
		Assert.Equal((0f, 0f), (SoundManager.Instance.volume.SE, SoundManager.Instance.volume.Voice));
		restart();
		Assert.Equal("[464646]オフ", Text("se_toggle_label"));
		Assert.False(On("SECheckmark"));
		Assert.Equal(0f, SoundManager.Instance.volume.SE);
		Run("click TopMenuController ToggleSE");
		Assert.Equal((0.4f, 0.1f), (SoundManager.Instance.volume.SE, SoundManager.Instance.volume.Voice));
		Assert.Equal("[231D4A]オン", Text("se_toggle_label"));
	}

	[Fact]
	public void J03_TitlePanelsOpenCloseAndToggle()
	{
		Title();
		// The wait ends only once the version panel has gone, so the version reply has already
		// arrived before the panel clicks begin.
		Until(() => Shown("Banner") && !Shown("VersionPanel"), "the banner and the version reply");
		string[] panels = { "TopPanel", "SnowPanel", "RankingListPanel", "MapPanel" };
		Run("click TopMenuController ClosePanel");
		// ClosePanel hides all four panels at once, and ShowPanel brings all four back.
		Assert.DoesNotContain(panels, Shown);
		Run("click TopMenuController ShowPanel");
		Assert.All(panels, p => Assert.True(Shown(p), p));
		// Each Toggle method flips only its own panel, so clicking twice returns it to shown.
		foreach (string p in panels)
		{
			Run("click TopMenuController Toggle" + p);
			Assert.False(Shown(p), p);
			Run("click TopMenuController Toggle" + p);
			Assert.True(Shown(p), p);
		}
		foreach (string p in new[] { "Banner", "Config", "Info", "Debug" })
		{
			// Debug is the one name in this list whose Show and Close methods act on an object
			// with a Panel suffix.
			string shown = p == "Debug" ? "DebugPanel" : p;
			Run("click TopMenuController Show" + p);
			Assert.True(Shown(shown), p);
			Run("click TopMenuController Close" + p);
			Assert.False(Shown(shown), p);
		}
	}

	[Fact]
	public void J04_VersionCheckShowsTheUpdatePanelWhenTheServerVersionDiffers()
	{
		Title();
		Until(() => !Shown("VersionPanel"), "the version reply");
		Assert.True(Shown("TopPanel"));

		// The odd server reports a version that differs, so the title hides its top panel. In its
		// place it shows the update panel with the OK button and no indicator, and GoStore opens
		// the store address.
		WWW.Proxy = Servers.Odd.Url;
		Engine.Load("TopMenu");
		Until(() => Shown("VersionTitle") && Text("VersionTitle") == "アップデート", "the update panel");
		Assert.False(Shown("TopPanel"));
		Assert.True(Shown("VersionOKButton"));
		Assert.False(Shown("VersionIndicator"));
		Run("click VersionCheckController GoStore");
		Heard("open url: market://details?id=com.example.game");
	}

	[Fact]
	public void J05_StaminaComesFromTheServerIsRefetchedOnResumeAndABanShowsThePanel()
	{
		Title();
		// Right after Title the count reads 10, and after one frame no countdown is shown.
		Assert.Equal("10", Text("stamina_min"));
		Frames(1);
		Assert.False(Shown("stamina_time_obj"));

		// Stamina is spent directly on the server. Only the resume makes the title fetch again,
		// after which it shows 9 with a countdown.
		Servers.Main.Post("c_user_stamina/stamina_use", "uid", Uid, "stg_type", "1");
		Run("resume");
		Until(() => Text("stamina_min") == "9" && Shown("stamina_time_obj") && Text("stamina_time_minute") == "4", "the count and countdown after resuming");

		WWW.Proxy = Servers.Odd.Url;
		// Against the odd server this user id gets the ban reply. The ban panel appears, ban_user
		// is saved as 1, and the TopMenu scene is loaded again.
		PlayerPrefs.SetString("user_id", "BANNED0123456789");
		Engine.Load("TopMenu");
		Forget();
		Until(() => Shown("BanPanel"), "the ban panel");
		Heard("scene: TopMenu");
		Assert.Equal(1, PlayerPrefs.GetInt("ban_user"));

		// Still flagged, so the title sets up no labels; its own fetch then finds the ban lifted.
		WWW.Proxy = Servers.Main.Url;
		PlayerPrefs.SetString("user_id", Uid + "0123456789");
		Engine.Load("TopMenu");
		// The stamina still reads 9 because the point spent earlier in this test is still gone.
		Until(() => PlayerPrefs.GetInt("ban_user") == 0 && Shown("stamina_min") && Text("stamina_min") == "9", "the title after the ban is lifted");
	}

	[Fact]
	public void J06_StageSelectMovesWithNextPrevAndSwipeAndTheButtonsFollow()
	{
		Title();
		// Each Next click moves the scroll view 300 to the left. After three clicks it sits at
		// -900, where Next and its glow turn off.
		Func<float> view = () => Find("StageScrollView").transform.localPosition.x;
		Run("click StageSelectController OnClickNext");
		Assert.Equal(-300f, view());
		Assert.True(On("Next") && On("Prev") && On("Glow_n") && On("Glow_p"));
		Run("click StageSelectController OnClickNext");
		Run("click StageSelectController OnClickNext");
		Assert.Equal(-900f, view());
		Assert.False(On("Next") || On("Glow_n"));
		Assert.True(On("Prev"));
		Run("click StageSelectController OnClickPrev");
		Assert.Equal(-600f, view());
		Assert.True(On("Next") && On("Prev"));
		// Centering on the first stage returns the view to 0. There, Prev and its glow are off and
		// only Next stays on.
		Run("click StageGrid CenterOn stage_select1");
		Assert.Equal(0f, view());
		Assert.False(On("Prev") || On("Glow_p"));
		Assert.True(On("Next"));
	}

	[Fact]
	public void J07_StageStartSpendsStaminaOpensTheStaminaPanelOrFadesBackIn()
	{
		Title();
		Run("click StageSelectController OnClickNext");
		// A successful start shows the activity indicator, hides the stage UI, loads sc2 and
		// leaves the server's count at 9.
		Run("click StageSelectController OpenStagePanel");
		Heard("activity indicator: on");
		Assert.False(Shown("StageUI"));
		Loaded("sc2");
		Assert.Equal(9, Servers.Main.Stamina(Uid));

		Title();
		WWW.Proxy = "http://127.0.0.1:" + Server.FreePort(); // nothing listens: a request error
		Forget();
		// After the request error, the stage UI returns, the indicator and tap guard are off, and
		// the fade goes back to 0. The server count stays at 9.
		Run("click StageSelectController OpenStagePanel");
		Until(() => Shown("StageUI"), "the stage select back after the error");
		Heard("activity indicator: off");
		Assert.False(Shown("TapGuard"));
		Until(() => Get<FadeCtrl>("Fade").fadealpha == 0, "the fade-in");
		Assert.Equal(9, Servers.Main.Stamina(Uid));

		WWW.Proxy = Servers.Main.Url;
		// With 0 stamina the stamina panel opens. Sixty frames later the scene is still TopMenu.
		Servers.Main.SetStamina(Uid, 0);
		Title();
		Assert.Equal("0", Text("stamina_min"));
		Run("click StageSelectController OpenStagePanel");
		Assert.True(Shown("StaminaPanel"));
		Frames(60);
		Assert.Equal("TopMenu", Engine.LoadedLevel);

		// The title loads with a count of 1, but the server drops it to 0 first. The NG reply
		// sends the player back to stage select without leaving the scene.
		Servers.Main.SetStamina(Uid, 1);
		Title();
		Servers.Main.SetStamina(Uid, 0); // spent elsewhere: the server answers NG
		Run("click StageSelectController OpenStagePanel");
		Until(() => Shown("StageUI"), "the stage select back after the NG reply");
		Assert.False(Shown("TapGuard"));
		Assert.Equal("TopMenu", Engine.LoadedLevel);
	}

	[Fact]
	public void J08_DebugBuildsSetTheStaminaFromTheDebugInput()
	{
		Title();
		Run("click UserStaminaController SetUserStaminaDebug"); // a release build: nothing is sent
		Engine.DebugBuild = true;
		Title();
		// The input carries colour markup, yet the server must end at 3, so only the number inside
		// the markup counts.
		Run("type Input [ff0000]3[-]");
		Run("click UserStaminaController SetUserStaminaDebug");
		Until(() => Servers.Main.Stamina(Uid) == 3, "the server's count set to 3");
	}

	[Fact]
	public void J09_SharePanelOpensClosesAndItsButtonsShare()
	{
		Title();
		// DoShare passes the message and address unescaped. Each site button escapes them with
		// Uri.EscapeDataString, and the last button joins them with a space before escaping.
		string message = "雪道を走り抜けよう！", url = "market://details?id=com.example.game";
		Assert.False(Shown("SnsPanel"));
		Run("click SocialController OpenPanel");
		Assert.True(Shown("SnsPanel"));
		Run("click SocialController DoShare");
		Heard("share: " + message + " " + url);
		Run("click SocialController OnTwitter");
		Heard("open url: https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(message) + "&url=" + Uri.EscapeDataString(url));
		Run("click SocialController OnFacebook");
		Heard("open url: https://www.facebook.com/sharer/sharer.php?u=" + Uri.EscapeDataString(url) + "&quote=" + Uri.EscapeDataString(message));
		Run("click SocialController OnLine");
		Heard("open url: https://line.me/R/msg/text/?" + Uri.EscapeDataString(message + " " + url));
		Run("click SocialController ClosePanel");
		Assert.False(Shown("SnsPanel"));
	}

	[Fact]
	public void J10_OneSoundManagerIsKeptAcrossScenesAndPlaysBgmSeAndVoice()
	{
		Title();
		// The manager created by the title scene must be the only tagged object after each scene
		// load. Because its BGM line is logged just once, the track is not restarted.
		GameObject kept = GameObject.FindWithTag("SoundManager");
		Heard("sound: BGM0 volume 1 (loop)");
		Run("load sc1");
		Frames(2);
		Assert.Same(kept, Assert.Single(GameObject.FindGameObjectsWithTag("SoundManager")));
		Assert.Equal(1, Count("sound: BGM0 volume 1 (loop)")); // the same track is not restarted
		// The pause button plays its SE at 0.4 and the voice plays at 0.1, which match the volumes
		// restored in J02.
		Run("click UIController OnClickPause");
		Heard("sound: SE_BUTTON volume 0.4");
		SoundManager.Instance.PlayVoice(0);
		Heard("sound: VOICE0 volume 0.1");
		Run("load TopMenu");
		Frames(2);
		Assert.Same(kept, Assert.Single(GameObject.FindGameObjectsWithTag("SoundManager")));
	}
}
