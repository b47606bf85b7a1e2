using UnityEngine;

/// <summary>
/// Shows and hides the share panel; Start hides it, so the scene always opens with the panel
/// closed.
/// </summary>
public class SocialController : MonoBehaviour {
	
	public GameObject sns_panel;

	public string message;
	public string url;
	
	// Use this for initialization
	void Start () {
		ClosePanel();	
	}
	
	/// <summary>
	/// Shares a fixed text and link through SocialConnector; the message and url fields are not
	/// read here.
	/// </summary>
	public void DoShare(){
		SocialConnector.Share("test","http://google.com");
	}
	public void OnTwitter () {
	}
	
	public void OnFacebook(){
	}

	public void OnLine () {
	}
	
	public void OpenPanel (){

		sns_panel.SetActive(true);
	}
	
	public void ClosePanel(){

		sns_panel.SetActive(false);
	}

}
