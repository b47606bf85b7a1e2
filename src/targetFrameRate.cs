using UnityEngine;

public class targetFrameRate : MonoBehaviour {

	// Use this for initialization
	void Awake(){
		Application.targetFrameRate = 60;
	}
}
