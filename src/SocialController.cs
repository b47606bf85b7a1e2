/*
 * Shares a preset message and link, either through SocialConnector or by opening a social site's
 * share page in the browser, and shows or hides the panel that holds these choices; Start hides
 * it.
 */
using UnityEngine;

public class SocialController : MonoBehaviour {
	
	public GameObject sns_panel;

	public string message;
	public string url;
	
	// Use this for initialization
	void Start () {
		ClosePanel();	
	}
	
	/// <summary>
	/// Shares the message and url fields through SocialConnector.
	/// </summary>
	public void DoShare(){
		SocialConnector.Share(message, url);
	}
	public void OnTwitter () {
		// Each part is percent-encoded, so spaces, ampersands or question marks in the text can't
		// break the query string.
		Application.OpenURL("https://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(message) + "&url=" + System.Uri.EscapeDataString(url));
	}
	
	public void OnFacebook(){
		Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + System.Uri.EscapeDataString(url) + "&quote=" + System.Uri.EscapeDataString(message));
	}

	public void OnLine () {
		// Message and link are joined with a space and encoded as one text value.
		Application.OpenURL("https://line.me/R/msg/text/?" + System.Uri.EscapeDataString(message + " " + url));
	}
	
	public void OpenPanel (){

		sns_panel.SetActive(true);
	}
	
	public void ClosePanel(){

		sns_panel.SetActive(false);
	}

}
