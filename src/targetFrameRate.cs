using UnityEngine;

public class targetFrameRate : MonoBehaviour {

	// Use this for initialization
	void Awake(){
	}
}
