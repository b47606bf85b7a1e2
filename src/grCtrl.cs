/*
 * Records whether an object named miku_p touched this collider. The flags are cleared on every
 * Update, so collChk sees only collision callbacks since this object's last Update.
 */
using UnityEngine;

public class grCtrl : MonoBehaviour {
	public bool colen;
	public bool colst;
	public bool colex;

	// Use this for initialization
	void Start () {
		coll_set (false);
	}
	
	// Update is called once per frame
	void Update () {
		coll_set (false);
	}

	private void coll_set(bool flg){
		colen = flg;
		colst = flg;
		colex = flg;
	}

	/// <summary>
	/// Returns true for entry or stay contact; the exit flag is not checked here.
	/// </summary>
	public bool collChk(){
		bool chk = false;
		if (colen) {		//地面にさわったって判定から始まると仮定
			chk = true;
		}
		if (colst) {
			chk = true;
		}
		return chk;
	}

	void OnCollisionEnter2D(Collision2D coll){
		if (coll.gameObject.name == "miku_p") {
			colen = true;
		} else {
			colen = false;
		}
	}

	void OnCollisionStay2D(Collision2D coll){
		if (coll.gameObject.name == "miku_p") {
			colst = true;
		} else {
			colst = false;
		}
	}

	void OnCollisionExit2D(Collision2D coll){
		if (coll.gameObject.name == "miku_p") {
			colex = true;
		} else {
			colex = false;
		}
	}

}
