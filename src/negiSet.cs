/*
 * Charm pickup: a Player-tagged trigger contact plays its sound, attaches an effect to the player,
 * sets the game controller's isMagic flag and destroys the pickup.
 */
using UnityEngine;

public class negiSet : MonoBehaviour {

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
	/// Places the effect at the player's origin at unit scale with no rotation.
	/// </summary>
	void effInstant(Transform parent) {
		GameObject eff_obj = Instantiate (eff) as GameObject;
		if (parent != null) {
			eff_obj.transform.parent = parent;	//親を指定
			
		}
		eff_obj.transform.localPosition = Vector3.zero;
		eff_obj.transform.localRotation = Quaternion.identity;
		eff_obj.transform.localScale = Vector3.one;
	}
	void OnTriggerEnter2D(Collider2D other) {
		
		if(other.gameObject.tag == "Player"){
			SoundManager.Instance.PlaySE( SOUNDNUMBER.MITEM );

			effInstant(other.gameObject.transform);

			gsCtrl.isMagic = true;
			Destroy(gameObject);
		}
	}
}
