/*
 * Forwards to Debug.Log only when Debug.isDebugBuild is true.
 */
using UnityEngine;

// デバッグビルドの時だけログを出す
public static class MyDebug {

	public static void Log (object o) {
		if (Debug.isDebugBuild)
			Debug.Log(o);
	}
}
