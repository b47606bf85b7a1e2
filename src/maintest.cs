using UnityEngine;

public class maintest : MonoBehaviour {
	// Use this for initialization
	void Start () {
	SoundManager.Instance.PlayBGM( 1 );
	}
	
	// Update is called once per frame
	void Update () {
		// Any click or tap plays the button sound and loads "sc1".
		if(Input.GetMouseButtonDown(0)){
			SoundManager.Instance.PlaySE (SOUNDNUMBER.BUTTON);
			Application.LoadLevel("sc1");
		}
	}
}
