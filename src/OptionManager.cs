/*
 * Keeps the player's settings in fields mirrored to PlayerPrefs and applies them to sound, push
 * notifications, localization, networking and rendering. LoadData runs from Awake and also from
 * any getter that finds isValueLoaded false, so a component reading settings before this Awake
 * still gets saved values. Every setter ignores an unchanged value and otherwise calls its Save
 * method, which updates the field, writes the key and applies any side effect. Enum settings are
 * stored either as ints or as member names.
 */
using System;
using System.Text;
using Sirenix.OdinInspector;
using TapjoyUnity;
using UnityEngine;

public class OptionManager : MonoBehaviour
{
	static OptionManager instance;
	public static OptionManager Instance {
		get {
			if( instance == null )
				instance = GameObject.FindObjectOfType<OptionManager>();
			return instance;
		}
	}

	/// <summary>
	/// Build details read from the UnityCloudBuildManifest.json resource during LoadData; left as
	/// they are when that load returns null, which only logs a message.
	/// </summary>
	[ReadOnlyAttribute]
	[ SerializeField ]
	UnityCloudBuildManifestData manifestData;

	public UnityCloudBuildManifestData ManifestData {
		get {
			if( !isValueLoaded )
				LoadData();

			return manifestData;
		}
	}

	[ReadOnlyAttribute]
	[ SerializeField ]
	LoginModeType loginMode = LoginModeType.UNSET;

	/// <summary>
	/// Stored as its int value under option_login_mode, so these numbers must stay fixed; an
	/// unknown stored int is cast unchecked into an unnamed value.
	/// </summary>
	public enum LoginModeType
	{
		UNSET = 0,
		SOCIAL = 1,
		FACEBOOK = 2,
		UDID = 3
	}

	/// <summary>
	/// Like every property below, the getter loads saved values on first use and the setter writes
	/// only on a real change, avoiding a PlayerPrefs write and log for repeated assignments.
	/// </summary>
	public LoginModeType LoginMode {
		get {
			if( !isValueLoaded )
				LoadData();
			
			return loginMode;
		}

		set{
			if( value != loginMode )
				SaveLoginMode( value );
		}

	}

	/// <summary>
	/// Stored as 1 for off and 0 for on; on load any value other than 1 counts as on.
	/// </summary>
	[ReadOnlyAttribute]
	[SerializeField ]
	bool isPushOff = false;

	public bool IsPushOff {
		get {
			if( !isValueLoaded )
				LoadData();

			return isPushOff;
		}

		set {
			if( value != isPushOff )
				SavePush( value );
		}
	}

	[ReadOnlyAttribute]
	[SerializeField]
	float bgmVolume = 0.75f;

	public float BGMVolume {
		get
		{
			if( !isValueLoaded )
				LoadData();

			return bgmVolume;
		}

		set{
			if( value != bgmVolume )
				SaveBGM( value );
		}
	}

	[ReadOnlyAttribute]
	[SerializeField]
	float soundVolume = 1.0f;

	public float SoundVolume {
		get {
			if( !isValueLoaded )
				LoadData();

			return soundVolume;
		}

		set {
			if( value != soundVolume )
				SaveSound( value );
		}
	}

	[ReadOnlyAttribute]
	[SerializeField]
	bool isVibrationOn = true;

	public bool IsVibrationOn {
		get {
			if( !isValueLoaded )
				LoadData();

			return isVibrationOn;
		}

		set {
			if( value != isVibrationOn )
				SaveVibration( value );
		}
	}

	[SerializeField]
	[ReadOnlyAttribute]
	LanguageModeType language = LanguageModeType.en;

	/// <summary>
	/// Saved by member name and read back with Enum.Parse, so renaming or removing a member makes
	/// LoadData throw for players who saved that name.
	/// </summary>
	public enum LanguageModeType
	{
		en,
		ko,
		zh_cht,
		zh_chs,
		fr,
		de,
		id,
		it,
		ja,
		ms,
		pt,
		ru,
		es,
		th,
		tr,
		vi,
	}

	public LanguageModeType Language {
		get {
			if( !isValueLoaded )
				LoadData();

			return language;
		}

		set {
			if( value != language )
			{
				// SaveLanguage runs first so Instance.Language below already returns the new
				// value; the local string shadows the field of the same name.
				SaveLanguage( value );
				string language = Instance.Language.ToString();
				// The two underscore names map to hyphenated codes, e.g. zh_cht becomes zh-CHT;
				// any other name such as ko is passed unchanged.
				if( language == "zh_cht" )
					SmartLocalization.LanguageManager.Instance.ChangeLanguage( "zh-CHT" );
				else if( language == "zh_chs" )
					SmartLocalization.LanguageManager.Instance.ChangeLanguage( "zh-CHS" );
				else
					SmartLocalization.LanguageManager.Instance.ChangeLanguage( language );

				FontSetter.didSetMinimumFontSize = false;
				FontSetter.didSetMinimumFontSizeForSecondary = false;
			}
		}
	}

	/// <summary>
	/// Reads PlayerPrefs directly without LoadData; true once any language has been saved, even the
	/// default en.
	/// </summary>
	public bool IsLanguageSelected
	{
		get {
			return PlayerPrefs.HasKey( "option_language_type" );
		}
	}

	[SerializeField]
	[ReadOnlyAttribute]
	ServerModeType server = ServerModeType.AUTO;

	/// <summary>
	/// Stored as its int value under option_region_mode, so these numbers must stay fixed.
	/// </summary>
	public enum ServerModeType
	{
		AUTO = 0,
		US_EAST = 1,
		SOUTH_AMERICA = 2,
		ASIA = 3,
		EU = 4,
	}

	public ServerModeType Server {
		get {
			if( !isValueLoaded )
				LoadData();

			return server;
		}

		set {
			if( value != server )
				SaveServer( value );
		}
	}

	[SerializeField]
	[ReadOnlyAttribute]
	bool isPerformanceMonitorOn = false;

	public bool IsPerformanceMonitorOn {
		get {
			if( !isValueLoaded )
				LoadData();

			return isPerformanceMonitorOn;
		}

		set {
			if( value != isPerformanceMonitorOn )
				SavePerformanceMonitor( value );
		}
	}

	/// <summary>
	/// No initializer, so it is UNSET (0) until a name saved under option_post_effect_mode is
	/// parsed in LoadData.
	/// </summary>
	[ReadOnlyAttribute]
	[SerializeField]
	PostEffectQualityType postEffectQualityMode;

	public enum PostEffectQualityType
	{
		UNSET = 0,
		HIGH = 1,
		LOW = 2,
	}

	public PostEffectQualityType PostEffectQualityMode {
		get {
			if( !isValueLoaded )
				LoadData();

			return postEffectQualityMode;
		}

		set {
			if( value != postEffectQualityMode )
				SaveEffectQuality( value );
		}
	}

	/// <summary>
	/// 240 only until LoadData runs, which replaces it with the saved value or a tier picked from
	/// Screen.dpi.
	/// </summary>
	[SerializeField]
	[ReadOnlyAttribute]
	float targetDPI = 240f;

	public float TargetDPI {
		get {
			if( !isValueLoaded )
				LoadData();

			return targetDPI;
		}

		set {
			if( value != targetDPI )
				SaveResolution( value );
		}
	}

	/// <summary>
	/// -1 means no fixed rate, so PerformanceManager uses its measured 60 or 30 cap instead;
	/// LoadData also sets -1 when no key is saved.
	/// </summary>
	[ReadOnlyAttribute]
	[SerializeField]
	int targetFrameRate = -1;

	public int TargetFrameRate {
		get {
			if( !isValueLoaded )
				LoadData();

			return targetFrameRate;
		}

		set {
			if( value != targetFrameRate )
				SaveTargetFrameRate( value );
		}
	}

	[ReadOnlyAttribute]
	[SerializeField]
	float horizontalAimSpeed = 0.5f;

	public float HorizontalAimSpeed {
		get {
			if( !isValueLoaded )
				LoadData();

			return horizontalAimSpeed;
		}

		set {
			if( value != horizontalAimSpeed )
				SaveHorizontalAimSpeed( value );
		}
	}

	[ReadOnlyAttribute]
	[SerializeField]
	float verticalAimSpeed = 0.5f;

	public float VerticalAimSpeed {
		get {
			if( !isValueLoaded )
				LoadData();

			return verticalAimSpeed;
		}

		set {
			if( value != verticalAimSpeed )
				SaveVerticalAimSpeed( value );
		}
	}

	[ReadOnlyAttribute]
	[SerializeField]
	bool isJoystickLocked = false;

	public bool IsJoystickLocked {
		get {
			if( !isValueLoaded )
				LoadData();

			return isJoystickLocked;
		}

		set {
			if( value != isJoystickLocked )
				SaveJoystickLocked( value );
		}
	}

	/// <summary>
	/// Set at the very start of LoadData so getters called while loading, such as TargetDPI read by
	/// PerformanceManager.ApplySettings, do not start LoadData again.
	/// </summary>
	[ReadOnlyAttribute]
	[SerializeField]
	bool isValueLoaded = false;

	public class UnityCloudBuildManifestData
	{
		public string scmCommitId;
		public string scmBranch;
		public string buildNumber;
		public string buildStartTime;
		public string projectId;
		public string bundleId;
		public string unityVersion;
		public string xcodeVersion;
		public string cloudBuildTargetName;
	}

	/// <summary>
	/// Runs unconditionally, so if a getter already loaded earlier, PlayerPrefs are read again and
	/// the load side effects repeat.
	/// </summary>
	void Awake()
	{
		LoadData();
	}

	void LoadData()
	{
		isValueLoaded = true;

		// A missing key leaves the field as it is; only BGM volume, target DPI and frame rate get
		// explicit defaults below.
		if( PlayerPrefs.HasKey( "option_login_mode" ) )
		{
			int mode =  PlayerPrefs.GetInt( "option_login_mode" );
			loginMode = (LoginModeType)mode;
		}

		if( PlayerPrefs.HasKey( "option_is_push_off" ) )
		{
			int isPushOffInt = PlayerPrefs.GetInt( "option_is_push_off" );
			if( isPushOffInt == 1 )
				isPushOff = true;
			else
				isPushOff = false;
			Tapjoy.SetPushNotificationDisabled(isPushOff);
		}

		if( PlayerPrefs.HasKey( "option_sound_voulume" ) )
		{
			float volume = PlayerPrefs.GetFloat( "option_sound_voulume" );
			soundVolume = volume;
			SoundManager.Instance.SetEffectVolumeDelayed( soundVolume );
		}

		if( PlayerPrefs.HasKey( "option_bgm_volume" ) )
		{
			float volume = PlayerPrefs.GetFloat( "option_bgm_volume" );
			bgmVolume = volume;
			SoundManager.Instance.SetBGMVolumeDelayed( bgmVolume );
		}
		else
		{
			bgmVolume = 0.75f;
		}

		if( PlayerPrefs.HasKey( "option_is_vibration_on" ) )
		{
			int isVibOn = PlayerPrefs.GetInt( "option_is_vibration_on" );
			if( isVibOn == 1 )
				isVibrationOn = true;
			else
				isVibrationOn = false;
		}

		if( PlayerPrefs.HasKey( "option_language_type" ) )
		{
			string translationTarget = PlayerPrefs.GetString( "option_language_type" );
			// Enum.Parse throws ArgumentException if the stored text is not a member name,
			// stopping the rest of LoadData.
			language = (LanguageModeType)Enum.Parse( typeof( LanguageModeType ), translationTarget );
			SmartLocalization.LanguageManager.Instance.ChangeLanguage( translationTarget.Replace( "zh_cht", "zh-CHT" ).Replace( "zh_chs", "zh-CHS" ) );
		}

		if( PlayerPrefs.HasKey( "option_region_mode" ) )
		{
			int mode =  PlayerPrefs.GetInt( "option_region_mode" );
			server = (ServerModeType)mode;
		}

		TextAsset text = (TextAsset)Resources.Load( "UnityCloudBuildManifest.json" );
		if( text != null )
			manifestData = JsonUtility.FromJson<UnityCloudBuildManifestData>( text.text );
		else
			Debug.Log( "OptionManager.LoadData: No cloud manifest");
		
		if( PlayerPrefs.HasKey( "option_is_performance_monitor_on" ) )
		{
			int isPerformanceMonitorOnInt = PlayerPrefs.GetInt( "option_is_performance_monitor_on" );
			if( isPerformanceMonitorOnInt == 1 )
				isPerformanceMonitorOn = true;
			else
				isPerformanceMonitorOn = false;
		}

		if( PlayerPrefs.HasKey( "option_post_effect_mode" ) )
		{
			string translationTarget = PlayerPrefs.GetString( "option_post_effect_mode" );
			postEffectQualityMode = (PostEffectQualityType)Enum.Parse( typeof( PostEffectQualityType ), translationTarget );
		}

		if( PlayerPrefs.HasKey( "option_target_resolution" ) )
			targetDPI = PlayerPrefs.GetFloat( "option_target_resolution" );
		else
		{
			// Fallback tiers by density: 320 dpi gives 240, 220 gives 200, 160 gives 160; Unity
			// reports 0 for unknown density, which also lands on 160.
			if( Screen.dpi <= 200 )
				targetDPI = 160;
			else if( Screen.dpi <= 240 )
				targetDPI = 200;
			else
				targetDPI = 240;
		}

		if( PlayerPrefs.HasKey( "option_target_framerate" ) )
			targetFrameRate = PlayerPrefs.GetInt( "option_target_framerate" );
		else
			targetFrameRate = -1;

		// Must follow the targetDPI step because ApplySettings reads TargetDPI; it only computes
		// the scaled size, which AdjustDPIAndFramerate later applies.
		PerformanceManager.Instance.ApplySettings();

		if( PlayerPrefs.HasKey( "option_horizontal_aim_speed" ) )
			horizontalAimSpeed = PlayerPrefs.GetFloat( "option_horizontal_aim_speed" );

		if( PlayerPrefs.HasKey( "option_vertical_aim_speed" ) )
			verticalAimSpeed = PlayerPrefs.GetFloat( "option_vertical_aim_speed" );

		if( PlayerPrefs.HasKey( "option_is_joystick_locked" ) )
		{
			int isLockedInt = PlayerPrefs.GetInt( "option_is_joystick_locked" );
			if( isLockedInt == 1 )
				isJoystickLocked = true;
			else
				isJoystickLocked = false;
		}
	}

	void SaveLoginMode( LoginModeType mode )
	{
		loginMode = mode;

		Debug.Log( "OptionManager.SaveLoginMode: " + (int)mode );

		PlayerPrefs.SetInt( "option_login_mode", (int)mode );
	}

	void SavePush( bool isOff)
	{
		isPushOff = isOff;

		Debug.Log( "OptionManager.SavePushOff: " + isOff );

		if( isOff )
			PlayerPrefs.SetInt( "option_is_push_off", 1 );
		else
			PlayerPrefs.SetInt( "option_is_push_off", 0 );

		Tapjoy.SetPushNotificationDisabled(isPushOff);
	}

	void SaveBGM(float value)
	{
		bgmVolume = value;

		Debug.Log( "OptionManager.SaveBGM.Volume: " + bgmVolume );

		PlayerPrefs.SetFloat( "option_bgm_volume", bgmVolume );

		SoundManager.Instance.SetBGMVolume( bgmVolume );
	}

	void SaveSound(float value)
	{
		soundVolume = value;

		Debug.Log( "OptionManager.SaveSound.Voulume: " + soundVolume );

		PlayerPrefs.SetFloat( "option_sound_voulume", soundVolume );

		SoundManager.Instance.SetEffectVolume( soundVolume );
	}

	void SaveVibration(bool isOn)
	{
		isVibrationOn = isOn;

		Debug.Log( "OptionManager.SaveVibration: " + isOn );

		if( isOn )
			PlayerPrefs.SetInt( "option_is_vibration_on", 1 );
		else
			PlayerPrefs.SetInt( "option_is_vibration_on", 0);
	}

	void SaveLanguage( LanguageModeType mode )
	{
		language = mode;

		Debug.Log( "OptionManager.SaveLanguage: " + mode );

		// Saved by name for Enum.Parse in LoadData; the localization switch itself is done by the
		// Language setter, not here.
		PlayerPrefs.SetString( "option_language_type", mode.ToString() );
	}

	void SaveServer( ServerModeType mode )
	{
		server = mode;

		Debug.Log( "OptionManager.SaveServer: " + (int)mode );

		PlayerPrefs.SetInt( "option_region_mode", (int)mode );

		// Called with CloudRegionCode.none on every change; the chosen region is only stored here,
		// not passed to PhotonNetwork.
		PhotonNetwork.OverrideBestCloudServer( CloudRegionCode.none );
	}

	void SavePerformanceMonitor(bool isOn)
	{
		isPerformanceMonitorOn = isOn;

		Debug.Log( "OptionManager.SavePerformanceMonitor: " + isOn );

		if( isOn )
			PlayerPrefs.SetInt( "option_is_performance_monitor_on", 1 );
		else
			PlayerPrefs.SetInt( "option_is_performance_monitor_on", 0);
	}

	void SaveEffectQuality( PostEffectQualityType mode )
	{
		postEffectQualityMode = mode;

		Debug.Log( "OptionManager.SaveEffectQuality: " + mode );

		PlayerPrefs.SetString( "option_post_effect_mode", mode.ToString() );

		// Removing frame_rate_cap makes the next PerformanceManager.Awake start from 60; the cap
		// already held in memory is unchanged.
		PlayerPrefs.DeleteKey( "frame_rate_cap" );
	}

	void SaveResolution( float factor )
	{
		// Repeats the setter's equality check so a direct call with the current value skips the
		// write and the recalculation.
		if( targetDPI == factor )
			return;
		
		targetDPI = factor;

		Debug.Log( "OptionManager.SaveResolution: " + factor );

		PlayerPrefs.SetFloat( "option_target_resolution", factor );

		// Recalculates the scaled size from the new DPI; the screen changes only when
		// AdjustDPIAndFramerate is next called.
		PerformanceManager.Instance.ApplySettings();

		PlayerPrefs.DeleteKey( "frame_rate_cap" );
	}

	void SaveTargetFrameRate( int frame )
	{
		if( targetFrameRate == frame )
			return;
		
		targetFrameRate = frame;

		Debug.Log( "OptionManager.SaveTargetFrameRate: " + frame );

		PlayerPrefs.SetInt( "option_target_framerate", frame );

		PerformanceManager.Instance.ApplySettings();

		PlayerPrefs.DeleteKey( "frame_rate_cap" );
	}

	void SaveHorizontalAimSpeed( float speed )
	{
		if( horizontalAimSpeed == speed )
			return;

		horizontalAimSpeed = speed;

		Debug.Log( "OptionManager.SaveHorizontalAimSpeed: " + speed );

		PlayerPrefs.SetFloat( "option_horizontal_aim_speed", speed );
	}

	void SaveVerticalAimSpeed( float speed )
	{
		if( verticalAimSpeed == speed )
			return;

		verticalAimSpeed = speed;

		Debug.Log( "OptionManager.SaveVerticalAimSpeed: " + speed );

		PlayerPrefs.SetFloat( "option_vertical_aim_speed", speed );
	}

	void SaveJoystickLocked( bool isLocked )
	{
		if( isJoystickLocked == isLocked )
			return;
		
		isJoystickLocked = isLocked;

		Debug.Log( "OptionManager.SaveJoystickLocked: " + isLocked );

		if( isLocked )
			PlayerPrefs.SetInt( "option_is_joystick_locked", 1 );
		else
			PlayerPrefs.SetInt( "option_is_joystick_locked", 0);
	}
}
