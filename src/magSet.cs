/*
 * Magnet pickup: when a Player-tagged object touches it by collision or trigger, it plays the
 * magnet sound, attaches an effect to the player, sets the game controller's magnet flag and
 * destroys itself.
 */
using UnityEngine;

public class magSet : MonoBehaviour {

	private GameSystemController gsCtrl;	//ゲーム全体の制御クラス

	public GameObject eff;
	// Use this for initialization
	void Start () {
		gsCtrl = GameObject.Find ("GameSystemController").GetComponent<GameSystemController>();
	}
	
	// Update is called once per frame
	void Update () {

	}
	
	/// <summary>
	/// Places the effect at the parent's origin at unit scale, turned 270 degrees about X; without
	/// a parent these become world values.
	/// </summary>
	void effInstant(Transform parent) {
		GameObject eff_obj = Instantiate (eff) as GameObject;
		if (parent != null) {
			eff_obj.transform.parent = parent;	//親を指定
			
		}
		eff_obj.transform.localPosition = Vector3.zero;
		eff_obj.transform.localRotation = Quaternion.Euler (270f, 0, 0);
		eff_obj.transform.localScale = Vector3.one;
	}
	
	void OnCollisionEnter2D(Collision2D other) {
		
		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE( SOUNDNUMBER.MAGNET );

			effInstant(other.gameObject.transform);

			gsCtrl.isMagnet = true;	//マグネットを取った扱い
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter2D(Collider2D other) {

		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE( SOUNDNUMBER.MAGNET );

			effInstant(other.gameObject.transform);

			gsCtrl.isMagnet = true;	//マグネットを取った扱い
			Destroy(gameObject);
		}
	}

}
