// Stand-in for the SocialConnector plugin: instead of opening the phone's share sheet, prints what would be shared.
using UnityEngine;

public static class SocialConnector
{
	public static void Share(string text, string url)
	{
		Engine.Emit("share: " + text + " " + url);
	}
}
