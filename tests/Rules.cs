// The rules the jobs rest on: server replies to states, the encrypted result, time and angle
// arithmetic, the checkpoint check, the score count-up, stamina timing, sound and the dash gauge.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Xunit;
using S = GameSystemController.State;
using H = HttpConnector.State;

public class Rules : GameTest
{
	public Rules(Servers servers) : base(servers) { }

	/// <summary>
	/// Each call makes a new GameObject with its own HttpConnector, so no state carries over
	/// between requests of different tests.
	/// </summary>
	static HttpConnector Connector() { return new GameObject("HttpConnector").AddComponent<HttpConnector>(); }

	/// <summary>
	/// setUp must run before the coroutine starts, because it takes the timeout that the request
	/// then uses. The wait allows 20 real seconds, longer than the default 10-second connector
	/// timeout, so the connector's own TIMEOUT state appears before the test's wait gives up.
	/// </summary>
	static void Wait(HttpConnector c, System.Collections.IEnumerator request, float timeout = 10)
	{
		c.setUp(timeout);
		c.StartCoroutine(request);
		Until(() => c.state != H.CONNECTING, "a reply", 20);
	}

	[Theory]
	[InlineData("[{\"befor_stamina\":3,\"last_ecovery_time\":\"2026-01-01 00:00:00\"}]", H.OK)]
	[InlineData("NG", H.NG)]
	[InlineData("MAINTENANCE", H.MAINTENANCE)]
	[InlineData("BAN", H.BAN)]
	[InlineData("refused", H.NOTREACHABLE)]
	[InlineData(null, H.TIMEOUT)]
	public void ConnectorMapsRepliesToStatesAndTimesOutInRealSeconds(string reply, H expected)
	{
		// For "refused", FakeProxy gets null and is not used. For a null reply, the FakeProxy
		// accepts the connection and never answers, which makes the 1-second connector timeout
		// fire.
		using (FakeProxy proxy = new FakeProxy(reply == "refused" ? null : reply))
		{
			// A port from FreePort has nothing listening once its listener stops, so the
			// connection is refused and the connector reports NOTREACHABLE.
			WWW.Proxy = reply == "refused" ? "http://127.0.0.1:" + Server.FreePort() : proxy.Url;
			HttpConnector c = Connector();
			Stopwatch sw = Stopwatch.StartNew();
			Wait(c, c.getUserStamina(Uid), reply == null ? 1 : 10);
			Assert.Equal(expected, c.state);
			// The timeout runs on real seconds, not on frames. A 1-second timeout must end after
			// 0.95 to 5 seconds of wall-clock time, while Until steps frames.
			if (reply == null) Assert.InRange(sw.Elapsed.TotalSeconds, 0.95, 5);
			if (expected == H.OK) Assert.Equal(reply, c.getResponse());
			// getJsonParam reads the key as the reply spells it, so "befor_stamina" gives the
			// string "3".
			if (reply != null && reply.StartsWith("[")) Assert.Equal("3", c.getJsonParam(c.getResponse(), "befor_stamina"));
		}
	}

	[Fact]
	public void EncryptedResultIsReadBackByTheServerAndRanked()
	{
		HttpConnector c = Connector();
		// The server time that comes back is used as the salt for every encrypted field below.
		Wait(c, c.getServerTime());
		string salt = c.getResponse();
		// Each field is the encrypted value with the first string from c.strRand(5, 2) in front of
		// it and the second string after it.
		Func<string, string, string> field = (s, v) => { Queue<string> q = c.strRand(5, 2); return q.Dequeue() + c.EncryptRJ128(s, "", v) + q.Dequeue(); };
		Func<string, int, string> post = (s, tp) =>
		{
			Wait(c, c.setResult(new Dictionary<string, string> { { "uid", Uid }, { "stg_type", field(s, "77") }, { "tp", field(s, tp.ToString()) } }));
			return c.getResponse();
		};
		// The reply is the rank. 900 beats the earlier 500 and also ranks 1, while 100 falls below
		// both and ranks 3, so a higher tp ranks higher within stg_type 77.
		Assert.Equal("1", post(salt, 500));
		Assert.Equal("1", post(salt, 900));
		Assert.Equal("3", post(salt, 100));
		Assert.Equal(H.OK, c.state);
		Assert.Equal("NG", post("1999-01-01 00:00:00", 100)); // a salt the server never handed out
		Assert.Equal(H.NG, c.state);
	}

	[Theory]
	[InlineData(83.75f, 1, 23, 75)]
	[InlineData(3600.5f, 60, 0, 50)]
	public void DivideTimeGivesMinutesSecondsAndHundredths(float seconds, int m, int s, int h)
	{
		// Minutes do not wrap into hours: 3600.5 s gives 60 min, 0 s, 50 hundredths, and 83.75 s
		// gives 1, 23 and 75.
		Assert.Equal(new[] { m, s, h }, Connector().getDivideTime(seconds));
	}

	[Fact]
	public void CheckpointCheckHoldsOnlyOnceAllFourAreRecorded()
	{
		// Each round uses a fresh controller and leaves out a different checkpoint, so every one
		// of the four is shown to be required.
		for (int last = 0; last < 4; last++)
		{
			GameSystemController g = new GameObject("GameSystemController").AddComponent<GameSystemController>();
			for (int n = 0; n < 4; n++)
				if (n != last) g.checkPointSet(n);
			Assert.False(g.checkPointGet(), "checkpoint " + last + " missing");
			// The timer and coins are set just before the last checkpoint, so the assertion shows
			// that checkPointSet stores their values at that moment.
			g.playTimer = 12.5f;
			(g.CoinG, g.CoinS, g.CoinC) = (2, 3, 4);
			g.checkPointSet(last);
			Assert.True(g.checkPointGet());
			Assert.Equal((12.5f, 2, 3, 4), (g.ChkPt[last].CheckTime, g.ChkPt[last].CoinG, g.ChkPt[last].CoinS, g.ChkPt[last].CoinC));
		}
	}

	[Theory]
	[InlineData(0, -1, -90)]
	[InlineData(0, 1, 90)]
	[InlineData(-1, 0, 180)]
	[InlineData(-1, -1, -135)]
	public void CheckAngleIsSignedFromTheTargetToTheObject(float dx, float dy, float degrees)
	{
		GameObject go = new GameObject("p");
		go.transform.position = new Vector3(5 + dx, 2 + dy, 0);
		// The result is atan2 of the offset from the target (5, 2) to the object, in degrees. For
		// example, an offset of (-1, -1) gives -135. It is compared to 3 decimal places.
		Assert.Equal(degrees, go.CheckAngle(new Vector3(5, 2, 0)), 3);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ScoreCountUpTakesCoinsInGrowingBatchesOrAllAtOnceOnSkip(bool skip)
	{
		Stage();
		(Gsc.CoinG, Gsc.CoinS, Gsc.CoinC) = (25, 2, 12);
		List<int>[] seen = { new List<int>(), new List<int>(), new List<int>() };
		int frames = 0;
		Checkpoints();
		Run("trigger miku_p p_goal");
		float t = Gsc.playTimer;
		Until(() => Gsc.state >= S.CLEAR_CALC_SCORE_TIME, "the clear chain's replies");
		if (skip) Run("click UIController OnClickSkipScoreCalc");
		Until(() =>
		{
			frames++;
			int[] coins = { Gsc.CoinG, Gsc.CoinS, Gsc.CoinC };
			for (int i = 0; i < 3; i++)
				if (Gsc.state == S.CLEAR_CALC_SCORE_COIN && (seen[i].Count == 0 || seen[i][seen[i].Count - 1] != coins[i])) seen[i].Add(coins[i]);
			return Shown("BtnResultMenu");
		}, "the result buttons");
		// Score is 100000 minus 100 per whole second, plus 300, plus 5 per gold, 3 per silver and
		// 1 per bronze. For example, t = 12.3 gives 100000 - 1200 + 300 + 125 + 6 + 12 = 99243.
		// The 300 matches J17's 3 * 100, after which Life reads 0.
		Assert.Equal((100000 - (int)Math.Floor(t) * 100 + 300 + 25 * 5 + 2 * 3 + 12).ToString(), Text("ResultScore"));
		if (skip)
		{
			Assert.InRange(frames, 1, 80); // only the rank stamp still takes its time
			return;
		}
		// Gold falls by 1 for ten steps, from 25 to 15, then by 4 (11, 7, 3), and the last step
		// stops at 0 instead of going below it. Bronze shows the same stop: after ten steps of 1
		// it reaches 2, then drops to 0.
		Assert.Equal(new[] { 25, 24, 23, 22, 21, 20, 19, 18, 17, 16, 15, 11, 7, 3, 0 }, seen[0]);
		Assert.Equal(new[] { 2, 1, 0 }, seen[1]);
		Assert.Equal(new[] { 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 0 }, seen[2]);
	}

	[Fact]
	public void StaminaCountdownRunsAndTheCountIsRefetchedWhenItEnds()
	{
		Servers.Main.Post("c_user_stamina/stamina_use", "uid", Uid, "stg_type", "1");
		Title();
		// One stamina_use makes the server start a recovery time, and the title counts down toward
		// it.
		Until(() => Text("stamina_time_minute") == "4", "the countdown from the server's recovery time");
		Stopwatch settle = Stopwatch.StartNew();
		Until(() => settle.Elapsed.TotalSeconds > 1.5, "the replies to settle"); // the count and time requests
		Func<int> left = () => int.Parse(Text("stamina_time_minute")) * 60 + int.Parse(Text("stamina_time_second"));
		int before = left();
		// 300 frames of 1/60 s are 5 game seconds; the window of 4 to 6 allows for rounding at the
		// display's second boundaries.
		Frames(300);
		Assert.InRange(left(), before - 6, before - 4);
		Servers.Main.SetStamina(Uid, 4);
		// This steps until about 10 seconds remain. The title must still show 9, the count after
		// the one spend, because the server-side change to 4 is read only by the refetch at the
		// countdown's end.
		Frames((left() - 10) * 60);
		Assert.Equal("9", Text("stamina_min"));
		Until(() => Text("stamina_min") == "4", "the refetch once the countdown ends", 20);
	}

	[Fact]
	public void SoundManagerDropsSameFrameRepeatsAndPlaysOnIdleSources()
	{
		Engine.Load("maintest");
		Frames(1);
		SoundManager sm = SoundManager.Instance;
		Forget();
		Func<int> played = () => Count("sound: SE_");
		sm.PlaySE(SOUNDNUMBER.JUMP);
		sm.PlaySE(SOUNDNUMBER.JUMP);
		// Two JUMPs in one frame give one output line.
		Assert.Equal(1, played());
		sm.PlaySE(SOUNDNUMBER.COIN);
		sm.PlaySE(SOUNDNUMBER.JUMP);
		// With a COIN between them, JUMP plays again in the same frame, so only an immediate
		// repeat of the sound just played is dropped.
		Assert.Equal(3, played());
		for (int i = 0; i < 14; i++) sm.PlaySE(i % 2 == 0 ? SOUNDNUMBER.COIN : SOUNDNUMBER.JUMP);
		Assert.Equal(16, played()); // the seventeenth finds no idle source
		Frames(1);
		sm.PlaySE(SOUNDNUMBER.DASH);
		// One frame later every source is still busy, so DASH is not played either.
		Assert.Equal(16, played());
		Frames(30); // the clips have ended
		// Once the clips have ended, a source is free again, and the DASH line carries the volume
		// it plays at.
		sm.PlaySE(SOUNDNUMBER.DASH);
		Heard("sound: SE_DASH volume 0.4");
	}

	[Fact]
	public void DashGaugeTiresOnTheGroundAtTheMarkAndRecoversWhenDrained()
	{
		Stage();
		Animator anim = Player.GetComponent<Animator>();
		UISlider bar = Get<UISlider>("DashBar");
		// The player must be on the ground. The gauge fills while dashing and tires the player
		// there once it reaches about 0.98.
		Run("hit miku_p Ground");
		Run("key z down");
		Until(() =>
		{
			if (anim.GetBool("TIRED")) return true;
			// This check runs on every frame before tiredness starts, so tiredness cannot begin
			// below the mark.
			Assert.True(bar.sliderValue < 0.98f, "not tired at " + bar.sliderValue);
			return false;
		}, "tiredness", 30);
		Assert.InRange(bar.sliderValue, 0.98f, 0.995f);
		Assert.Equal(0f, Player.rigidbody2D.velocity.x);
		// While tired, the player neither runs nor jumps: no SE_JUMP is output and the x speed
		// stays at 0.
		Run("key x down");
		Frames(5);
		Assert.Equal(0, Count("sound: SE_JUMP"));
		Assert.Equal(0f, Player.rigidbody2D.velocity.x);
		Until(() => !anim.GetBool("TIRED"), "the recovery", 30);
		// Recovery waits until the gauge has drained to 0.01 or less.
		Assert.True(bar.sliderValue <= 0.01f);

		Run("leave miku_p Ground"); // in the air a full gauge tires only on landing
		// After the ground contact ends, the gauge can fill to 0.99 without tiring; tiredness
		// arrives one frame after landing.
		Until(() => bar.sliderValue >= 0.99f, "a full gauge", 30);
		Assert.False(anim.GetBool("TIRED"));
		Run("hit miku_p Ground");
		Frames(1);
		Assert.True(anim.GetBool("TIRED"));
	}
}
