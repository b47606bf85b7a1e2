/*
 * Holds one stage's shared state: the State value, life, score, coin counts, play time and flags
 * that other scripts read and set, plus a snapshot of time and coins at each of four checkpoints.
 */
using UnityEngine;

/// <summary>
/// ゲーム全体の状態とスコア、チェックポイントの記録を持つ
/// </summary>
public class GameSystemController : MonoBehaviour {

	public enum State {
		PLAYING,
		PREFAB_COIN_CALC,
		PAUSE,
		PAUSE_GIVEUP,
		PAUSE_CANCEL,
		CLEAR,
		CLEAR_CALC_SCORE_TIME,
		CLEAR_DISP_SCORE_TIME,
		CLEAR_CALC_SCORE_LIFE,
		CLEAR_DISP_SCORE_LIFE,
		CLEAR_CALC_SCORE_COIN,
		CLEAR_DISP_SCORE_COIN,
		CLEAR_DISP_RANKING,
		RESULT,
		RESULT_RETRY,
		RESULT_MENU,
		GAMEOVER,
		GAMEOVER_WAIT,
		GAMEOVER_RETRY,
		GAMEOVER_MENU,
		STAMINA_ZERO,
		STAMINA_ZERO_MENU,
		ERROR_NETWORK,
		ERROR_NETWORK_RETRY,
		ERROR_NETWORK_MENU,
		ERROR_ACCESS,
		ERROR_ACCESS_RETRY,
		ERROR_ACCESS_MENU,
		ERROR_CHEAT,
		ERROR_CHEAT_MENU,
		MAINTENANCE,
		MAINTENANCE_MENU,
		RETURN_RETRY,
		RETURN_MENU
	}

	// チェックポイント通過時の記録
	public struct CheckPoint {
		public float CheckTime;
		public int CoinG;
		public int CoinS;
		public int CoinC;
	}

	public State state;

	public int Life;
	public int Score;
	public int Coin;
	public int CoinC;
	public int CoinS;
	public int CoinG;

	public float playTimer;

	public bool isMagnet;
	public bool isMagic;
	public bool PlayerReset;
	public bool UIReset;
	public bool GiveUpFlg;
	public bool DashFlg;
	public bool JumpFlg;

	/// <summary>
	/// ChkPt holds the snapshots for reading; chkPass marks which slots have a recorded pass.
	/// </summary>
	public CheckPoint[] ChkPt = new CheckPoint[4];
	private bool[] chkPass = new bool[4];

	// チェックポイント n の時間とコイン数を記録
	public void checkPointSet(int n) {
		// n must be 0 to 3; passing the same checkpoint again overwrites its snapshot with the
		// current time and coins.
		ChkPt[n].CheckTime = playTimer;
		ChkPt[n].CoinG = CoinG;
		ChkPt[n].CoinS = CoinS;
		ChkPt[n].CoinC = CoinC;
		chkPass[n] = true;
	}

	// 4つ全て通過していれば true
	public bool checkPointGet() {
		// True only once every index 0 to 3 has been set, in any order.
		for (int i = 0; i < chkPass.Length; i++) {
			if (!chkPass[i])
				return false;
		}
		return true;
	}
}
