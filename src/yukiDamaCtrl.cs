/*
 * Snowball held in place until the player comes within distance horizontally, then released to
 * physics; once released, or if the player is gone, the check stops.
 */
using UnityEngine;

public class yukiDamaCtrl : MonoBehaviour {

	//目的値（プレイヤーとの距離）
	private GameObject player;
	private Rigidbody2D	r2d;

	public float distance = 5f;

	// Use this for initialization
	void Start () {
		player = GameObject.FindWithTag ("Player");
		r2d = gameObject.rigidbody2D;
		r2d.isKinematic = true;	//すべて上方向の力を無視して、Y軸の影響を受けない
	}
	
	// Update is called once per frame
	void Update () {
		StartYukidama ();
	}

	public void StartYukidama(){
		//消えてたら処理終了
		if (!player) {
			return;
		}

		//発射してたら終了
		if (!r2d.isKinematic) {
			return;
		}

		Vector2 playerPos = player.transform.position;
		Vector2 yukiDamaPos = transform.position;
		// Using the player's y means only the x gap counts; a 4-unit gap with distance 5 releases
		// it.
		Vector2 yukiDamaPos_y = new Vector2(yukiDamaPos.x, playerPos.y);

		if (Vector2.Distance(playerPos, yukiDamaPos_y) < distance){
			r2d.isKinematic = false;
		}
	}
}
