/*
 * Talks to the game server: the caller calls setUp with a timeout, runs one request coroutine with
 * StartCoroutine, then reads state and getResponse once state leaves CONNECTING. setUp has to come
 * first each time, because it resets state and response and sets the timeout that connect reads
 * when the request starts. The remaining methods are helpers for callers: JSON lookup, time
 * splitting, random strings, encryption and sharing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// サーバ通信。setUp で準備してから各コルーチンを呼び出し側の StartCoroutine で動かし、state を見る
/// </summary>
public class HttpConnector : MonoBehaviour {

	public enum State {
		CONNECTING,
		OK,
		NG,
		TIMEOUT,
		NOTREACHABLE,
		MAINTENANCE,
		BAN
	}

	public State state;

	private const string API_URL = "http://api.example/runner/";
	private const string STORE_URL = "market://details?id=com.example.game";
	private const string RAND_CHARS = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

	private static System.Random rand = new System.Random();

	private string response = string.Empty;
	private float timeout;

	// 通信開始の準備
	public void setUp (float seconds) {
		state = State.CONNECTING;
		response = string.Empty;
		timeout = seconds;
	}

	public string getResponse () {
		return response;
	}

	public IEnumerator getServerTime () {
		return connect(API_URL + "c_server_time", null);
	}

	public IEnumerator setResult (Dictionary<string, string> fields) {
		WWWForm form = new WWWForm();
		foreach (KeyValuePair<string, string> f in fields)
			form.AddField(f.Key, f.Value);
		return connect(API_URL + "c_result", form);
	}

	public IEnumerator getUserStamina (string uid) {
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		return connect(API_URL + "c_user_stamina", form);
	}

	public IEnumerator setGameOver (string uid) {
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		return connect(API_URL + "c_game_over", form);
	}

	public IEnumerator setUserStamina (string uid, int stgType) {
		WWWForm form = new WWWForm();
		form.AddField("uid", uid);
		form.AddField("stg_type", stgType.ToString());
		return connect(API_URL + "c_user_stamina/stamina_use", form);
	}

	// 1回のリクエストを送り、結果を state に入れる
	private IEnumerator connect (string url, WWWForm form) {
		WWW www = (form == null) ? new WWW(url) : new WWW(url, form);
		// realtimeSinceStartup ignores Time.timeScale, so the limit holds even at time scale 0;
		// setUp(5) gives up 5 s after the request starts.
		float limit = Time.realtimeSinceStartup + timeout;

		while (!www.isDone) {
			if (Time.realtimeSinceStartup > limit) {
				state = State.TIMEOUT;
				yield break;
			}
			yield return null;
		}

		// A failed request sets NOTREACHABLE and leaves response empty.
		if (www.error != null) {
			state = State.NOTREACHABLE;
			yield break;
		}

		response = www.text;
		// Checked in this order, so a body holding MAINTENANCE wins over BAN and NG; a body with
		// none of them, such as "0", is OK.
		if (response.IndexOf("MAINTENANCE") >= 0)
			state = State.MAINTENANCE;
		else if (response.IndexOf("BAN") >= 0)
			state = State.BAN;
		else if (response.IndexOf("NG") >= 0)
			state = State.NG;
		else
			state = State.OK;
	}

	// key の値を文字列で返す(配列なら最初の要素から)。無ければ null
	public string getJsonParam (string json, string key) {
		JSONObject obj = new JSONObject(json, false);
		JSONObject field = obj.GetField(key);
		// When the key is not at the top level the first element is tried, so [{"rank":3}] also
		// works; numbers come back through n.ToString(), 3 giving "3".
		if (field == null && obj.Count > 0)
			field = obj[0].GetField(key);
		if (field == null)
			return null;
		return field.str != null ? field.str : field.n.ToString();
	}

	// 秒を {分, 秒, 1/100秒} に分ける
	public int[] getDivideTime (float seconds) {
		// Truncates to hundredths: 125.678 s gives total 12567 and {2, 5, 67}.
		int total = (int)(seconds * 100.0f);
		return new int[] { total / 6000, total / 100 % 60, total % 100 };
	}

	// 英数字 length 文字のランダム文字列を count 個
	public Queue<string> strRand (int length, int count) {
		Queue<string> q = new Queue<string>();
		for (int i = 0; i < count; i++) {
			StringBuilder sb = new StringBuilder();
			for (int j = 0; j < length; j++)
				sb.Append(RAND_CHARS[rand.Next(RAND_CHARS.Length)]);
			q.Enqueue(sb.ToString());
		}
		return q;
	}

	// Rijndael(128bit ブロック = AES) CBC/PKCS7、鍵と IV は PBKDF2 で key と salt から作る
	public string EncryptRJ128 (string salt, string key, string text) {
		// The 48 derived bytes are split into a 32-byte key, so AES-256, and a 16-byte IV; the
		// same key and salt always give the same pair.
		byte[] d = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA1, 48);
		byte[] k = new byte[32];
		byte[] iv = new byte[16];
		System.Array.Copy(d, 0, k, 0, 32);
		System.Array.Copy(d, 32, iv, 0, 16);
		using (Aes aes = Aes.Create()) {
			aes.Key = k;
			return System.Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv, PaddingMode.PKCS7));
		}
	}

	// スコアとストアページをシェアする
	public IEnumerator SocialShare (int score) {
		SocialConnector.Share("スコア " + score + " 点を獲得しました！", STORE_URL);
		yield break;
	}
}
