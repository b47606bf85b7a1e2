/*
 * Asks the server once at start about maintenance and, when a successful reply contains
 * MAINTENANCE, sets maintenance and shows that panel; OpenBanPanel shows the ban panel, and
 * instance holds the latest one awakened.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// タイトル画面でサーバのメンテナンス状態を確認し、メンテナンス・BANのパネルを出す
/// </summary>
public class ServerNotificationController : MonoBehaviour {

	public static ServerNotificationController instance;

	public GameObject maintenance_panel;
	public GameObject ban_panel;

	public bool maintenance;

	void Awake () {
		instance = this;
	}

	IEnumerator Start () {
		WWW result = new WWW("http://api.example/runner/c_maintenance");
		yield return result;

		if (result.error == null && result.text.IndexOf("MAINTENANCE") >= 0) {
			maintenance = true;
			maintenance_panel.SetActive(true);
		}
	}

	public void OpenBanPanel () {
		ban_panel.SetActive(true);
	}
}
