using UnityEngine;

public class debugRot : MonoBehaviour {
	public float addRot;		//足す量
	private float transformAngle;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {

		//角度
		transformAngle += addRot;
		// This keeps the angle between -360 and 360 so it does not keep growing.
		transformAngle %= 360;
		//回転
		transform.rotation = Quaternion.AngleAxis( transformAngle, -transform.forward );
	}
}
