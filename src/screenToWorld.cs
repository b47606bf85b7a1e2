/*
 * On each left click, spawns par at the mouse position turned 180 degrees about Y, at a depth
 * equal to this object's distance from the point (0,0,1).
 */
using UnityEngine;

public class screenToWorld : MonoBehaviour {
	private Vector3 target;
	public GameObject par;

	// Update is called once per frame
	void Update () {
		// マウスがクリックされたら
		if (Input.GetMouseButtonDown (0)) {
			Vector3 a = transform.position - Vector3.forward;
			// 座標を作成
			Vector3 v = Vector3.forward * Vector3.Distance(transform.position, transform.position - a);
			
			//　変換した座標をtargetへ格納
			target = camera.ScreenToWorldPoint(Input.mousePosition + v);
			Quaternion q = Quaternion.Euler(0, 180, 0);
			Instantiate(par,target,q);
		}
	}
}
