/*
 * Icicle hazard that waits until the player is horizontally close. It then plays its sound and
 * swing animation and turns on physics so it falls, and destroys itself after leaving a
 * Groundt-tagged trigger.
 */
using UnityEngine;

public class turaraCtrl : MonoBehaviour {
	public Animator tuanm;			//トゥーラ用アニメーター

	public GameObject player;
	public float ON_DIST;
	private float dist;

	private turaraSW tsw;				//スイッチ管理
	private enum turaraSW{
		Init = 0,
		Loop,
		Move,
		Wait,
		End,
	}

	private bool ground_flg;
	
	// Use this for initialization
	void Start () {
		player = GameObject.FindWithTag ("Player");
		tsw = turaraSW.Init;
		ground_flg = false;
	}
	
	// Update is called once per frame
	void Update () {
		switch (tsw) {
		case turaraSW.Init:
			tsw = turaraSW.Loop;
			break;
		case turaraSW.Loop:
			if( PlayerPosChk() ){
				SoundManager.Instance.PlaySE( SOUNDNUMBER.TURARA );	//トゥーラ

				tuanm.SetBool("SWING",true);
				tsw = turaraSW.Move;
				rigidbody2D.isKinematic = false;
			}
			break;
		case turaraSW.Move:
			if(ground_flg){
				Destroy(gameObject);
			}
			break;
		case turaraSW.Wait:
			break;
		}
	}

	private bool PlayerPosChk(){
		// Because the player's y is used here, only the horizontal gap counts: icicle x 10, player
		// x 8 and ON_DIST 3 give a gap of 2, so it drops.
		Vector2 turPos = new Vector2 (transform.position.x, player.transform.position.y);
		Vector2 playerPos = new Vector2 (player.transform.position.x, player.transform.position.y);

		dist = Vector2.Distance (playerPos, turPos);
		if (dist < ON_DIST) {
			return true;
		}
		return false;
	}

	void OnTriggerExit2D(Collider2D coll){
		if(coll.gameObject.CompareTag("Groundt")){
			ground_flg = true;
		}
	}
}
