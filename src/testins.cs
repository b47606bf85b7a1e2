using UnityEngine;


public class testins : MonoBehaviour {

	public GameObject insobj;

	// Use this for initialization
	void Start () {
		int i;
		// Spawns 100 copies 5 units apart on X, from 0 to 495, at a random height of 2 to 5, with
		// z = 3.
		for(i=0;i<100;i++){
			Instantiate(insobj, new Vector3(i*5,Random.Range(2f, 5f),3), Quaternion.identity);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
