using UnityEngine;

/// <summary>
/// SEにつける名前
/// </summary>
public enum SOUNDNUMBER
{
	/// <summary>
	/// Values go to PlaySE by their position, so inserting an entry shifts every later one.
	/// </summary>
	JUMP,			// ジャンプ
	SUZU,			// 鈴
	HIT,			// ダメージ　小
	HITBIG,			// ダメージ　大
	TURARA,			// トゥーラ
	COIN,			// コイン
	DASH,			// 加速3
	MAGNET,			// マグネット
	MITEM,			// お守り
	BUTTON,			// ボタン通常
	GAMEOVER,		// ゲームオーバー
	STAGECLEAR,		// ステージクリア

};
