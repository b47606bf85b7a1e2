/*
 * Gives the angle of the target-to-object vector; object (0,1) from the origin gives 90.
 */
using UnityEngine;

public static class CheckAngleExtension {

	// target から自分の位置へのベクトルの、+x からの角度(度, -180～180)
	public static float CheckAngle (this GameObject obj, Vector3 target) {
		Vector3 pos = obj.transform.position;
		return Mathf.Atan2(pos.y - target.y, pos.x - target.x) * Mathf.Rad2Deg;
	}
}
