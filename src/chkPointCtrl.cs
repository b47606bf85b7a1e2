using UnityEngine;

public class chkPointCtrl : MonoBehaviour {

	private GameSystemController gsCtrl;	//ゲーム全体の制御クラス
	private bool isCHKPT;					//通過したかどうか

	public int chknum;

	// Use this for initialization
	void Start () {
		gsCtrl = GameObject.Find ("GameSystemController").GetComponent<GameSystemController>();
		isCHKPT = false;
		//番号がおかしかったら応急処置
		if (0 > chknum || 4 <= chknum) {
			chknum = 0;
		}
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//トリガー判定
	void OnTriggerEnter2D(Collider2D coll){
		//プレイヤーだったら
		if (coll.gameObject.CompareTag ("Player")) {
			//まだ来てなかったら復活位置を更新
			if (!isCHKPT) {
				gsCtrl.checkPointSet( chknum );
				isCHKPT = true;
			}
		}
	}

}
