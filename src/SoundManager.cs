/*
 * Keeps one audio player alive across scene loads, with one looping music source and sixteen
 * sources each for effects and voices, all added to its own object. Callers reach it through
 * Instance, which searches the scene on first use. Volume and mute live in a shared SoundVolume
 * that Update copies onto every source each frame, so the on/off methods only change numbers,
 * which take effect on the next frame. Awake applies the stored "bgm" and "se" choices. It also
 * carries a chosen stage number and a version string between scenes.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	// インスタンスへのアクセス用プロパティ
	static protected SoundManager instance;
	
	public static SoundManager Instance {
		get{
			if( instance == null ) {
				instance = (SoundManager)FindObjectOfType(typeof(SoundManager));
				if( instance == null ) {
					Debug.LogError( "SoundManager Instance Error" );
				}
			}
			return instance;
		}
	}

	public SoundVolume	volume = new SoundVolume();

	private AudioSource BGMsource;
	private AudioSource[] SEsources = new AudioSource[16];
	private AudioSource[] VoiceSources = new AudioSource[16];

	public AudioClip[] BGM;
	public AudioClip[] SE;
	public AudioClip[] Voice;

	// 連続して呼ばれている同じSEをふるいにかける用の変数

	public int		backfcount;
	public int		backindex;

	public int		stageSelNum;

	public string	AppVersion;

	//---------------------------------------------------
	void Awake () {
		
		GameObject[] obj = GameObject.FindGameObjectsWithTag("SoundManager");
		
		// More than one object tagged SoundManager means this copy's object is destroyed;
		// otherwise it is kept across scene loads.
		if (obj.Length > 1) {
			Destroy(this.gameObject);
		} else {
			DontDestroyOnLoad(this.gameObject);
		}
		
		BGMsource=this.gameObject.AddComponent<AudioSource>();
		BGMsource.loop=true;
		
		for(int i=0;i<SEsources.Length;++i){
			SEsources[i]=this.gameObject.AddComponent<AudioSource>();
		}
		for(int i=0;i<VoiceSources.Length;++i){
			VoiceSources[i]=this.gameObject.AddComponent<AudioSource>();
		}
		
		// A stored 0 means off; a missing key defaults to 1, meaning on.
		int bgm = PlayerPrefs.GetInt("bgm",1);
		int se = PlayerPrefs.GetInt("se",1);
		
		if(bgm == 0){
			Instance.BGMOnOff(false);
		}else{
			Instance.BGMOnOff(true);
		}
		if(se == 0){
			Instance.SEOnOff(false);
		}else{
			Instance.SEOnOff(true);
		}
	}
	
	void Update () {
		BGMsource.mute 	= volume.Mute;
		
		foreach (AudioSource source in SEsources) {
			source.mute= volume.Mute;
		}
		foreach (AudioSource source in VoiceSources) {
			source.mute= volume.Mute;
		}
		
		BGMsource.volume	=volume.BGM;

		foreach (AudioSource source in SEsources) {
			source.volume= volume.SE;
		}
		foreach (AudioSource source in VoiceSources) {
			source.volume= volume.Voice;
		}
		// Clearing the repeat record here means the PlaySE filter only catches repeats that fall
		// in the same frame without this Update between them.
		backfcount = -1;
		backindex =-1;
	}
	
	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="index">Index.</param>
	public void PlayBGM (int index){
		// Out-of-range indexes are ignored, and asking for the clip already loaded leaves it
		// playing instead of restarting it.
		if(0 > index || BGM.Length <= index){
			return;
		}
		if(BGMsource.clip == BGM[index]){
			return;
		}
		
		BGMsource.Stop();
		BGMsource.clip = BGM[index];
		BGMsource.Play();
	}
	
	/// <summary>
	/// BGM停止
	/// </summary>
	public void StopBGM(){
		BGMsource.Stop();
		BGMsource.clip=null;
	}
	
	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="sindex">Index.</param>
	public void PlaySE (SOUNDNUMBER sindex){

		//・チャタ防止

		int index = (int)sindex;

		if(0 > index || SE.Length <= index){
			return;
		}
		// The same effect index requested again in the same frame is dropped, so one event firing
		// twice plays once.
		if (backindex == index && backfcount == Time.frameCount){
			return;
		}
		backindex =index;
		backfcount = Time.frameCount;		


		// The first idle source is used; if all sixteen are busy, the request is dropped and
		// nothing plays.
		foreach (AudioSource source in SEsources) {
			if(source.isPlaying == false){
				source.clip=SE[index];
				source.Play();
				return;
			}
		}
	}
	
	/// <summary>
	/// SE停止
	/// </summary>
	public void StopSE(){
		foreach (AudioSource source in SEsources) {
			source.Stop();
			source.clip=null;
		}
	}
	
	/// <summary>
	/// ボイス再生
	/// </summary>
	/// <param name="index">Index.</param>
	public void PlayVoice (int index){
		if(0 > index || Voice.Length <= index){
			return;
		}
		foreach (AudioSource source in VoiceSources) {
			if(source.isPlaying == false){
				source.clip=Voice[index];
				source.Play();
				return;
			}
		}		
	}
	
	/// <summary>
	/// ボイス停止
	/// </summary>
	public void StopVoice(){
		foreach (AudioSource source in VoiceSources) {
			source.Stop();
			source.clip=null;
		}
	}

	/// <summary>
	/// BGM On/Off
	/// </summary>
	/// <param name="onoff">On/Off.</param>
	public void BGMOnOff (bool onoff){
		if(onoff){
			volume.BGM = 0.4f;
		}else{
			volume.BGM = 0f;
		}
	}

	/// <summary>
	/// SE　On/Off
	/// </summary>
	/// <param name="onoff">On/Off.</param>
	public void SEOnOff (bool onoff){
		if(onoff){
			// Turning effects on also sets voice volume, to 0.1, a quarter of the effect level,
			// and turning them off silences both.
			volume.Voice = 0.1f;
			volume.SE = 0.4f;
		}else{
			volume.Voice = 0f;
			volume.SE = 0f;
		}
	}

	/// <summary>
	/// App Set
	/// </summary>
	/// <param name="vernum">vernum.</param>
	public void AppVersionSet (string vernum){
		this.AppVersion = vernum;
	}

	public string AppVersionGet (){
		return AppVersion;
	}

	public void StageSelSet(int num){
		this.stageSelNum = num;
	}

	public int StageSelGet(){
		// Only 1 to 4 pass; any other value, such as the default 0 or a 5, gives 1.
		if(1 <= stageSelNum && stageSelNum <= 4){
			return stageSelNum;
		}
		return 1; 
	}
}
