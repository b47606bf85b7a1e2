using UnityEngine;

public class checkang : MonoBehaviour {

	public GameObject darumaObj;
	public float dispANG;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		dispANG = chkAngle(darumaObj.transform.position, transform.position);
	}

	/// <summary>
	/// Returns the unsigned angle from +X to the XY vector from v1 to v2, from 0 to 180 degrees.
	/// Example: (0,0) to (0,1) gives 90, and (0,-1) also gives 90.
	/// </summary>
	private float chkAngle(Vector3 v1, Vector3 v2){
		Vector2 p1 = new Vector2(v1.x, v1.y);
		Vector2 tv2 = new Vector2(v2.x, v2.y);
		
		Vector2 p0 = new Vector2( 1.0f, 0.0f );
		Vector2 p2 = tv2 - p1;
		
		return Vector3.Angle( p0, p2 );	        //To get the angle between the vectors
	}
}
