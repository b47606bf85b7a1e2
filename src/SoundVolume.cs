/*
 * Serializable volume and mute settings; Init restores full volume, unmuted.
 */
using UnityEngine;

[System.Serializable]  // Unityに表示する
public class SoundVolume {

	public bool Mute = false;
	public float BGM=1f;
	public float Voice=1f;
	public float SE=1f;

	public void Init(){
		this.BGM=1f;
		this.Voice=1f;
		this.SE=1f;
		Mute=false;
	}
}
