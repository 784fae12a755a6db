/*
 * Scales the render resolution toward the DPI chosen in OptionManager and picks a frame rate.
 * ApplySettings records the native size and DPI on its first call and computes a reduced size,
 * limited to 1080 pixels high. AdjustDPIAndFramerate applies that size with either the fixed frame
 * rate or a 30-second measurement that saves a 60 or 30 cap. ResetDPIAndFramerate restores the
 * native size at 30 fps and stops the measurement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerformanceManager : MonoBehaviour
{
	static PerformanceManager instance;
	public static PerformanceManager Instance {
		get {
			if( instance == null )
				instance = GameObject.FindObjectOfType<PerformanceManager>();
			return instance;
		}
	}

	float originalWidth = -1f;
	float originalHeight = -1f;
	float originalDPI = -1f;

	float currentDPI = -1f;
	float currentWidth = -1f;
	float currentHeight = -1f;

	int frameRateCap = 60;

	void Awake()
	{
		if( PlayerPrefs.HasKey( "frame_rate_cap" ) )
			frameRateCap = PlayerPrefs.GetInt( "frame_rate_cap" );
		else
			frameRateCap = 60;
	}

	public void ApplySettings()
	{
		// -1 means not yet captured, so later calls keep the first native values even after
		// SetResolution changes Screen.width.
		if( originalWidth == -1f ||  originalHeight == -1f || originalDPI == -1f )
		{
			originalWidth = Screen.width;
			originalHeight= Screen.height;
			originalDPI = Screen.dpi;
			currentDPI = Screen.dpi;
			currentWidth = originalWidth;
			currentHeight = originalHeight;

			Debug.Log( "PerformanceManager.ApplySettings: Original Resolution: " + Screen.width + "x" + Screen.height );
			Debug.Log( "PerformanceManager.ApplySettings: Original DPI: " + originalDPI );
		}

		float targetDPI = OptionManager.Instance.TargetDPI;
		// The target never exceeds native DPI, so resolution is only reduced; with a reported DPI
		// of 0 the sizes stay native.
		if( originalDPI < targetDPI )
			targetDPI = originalDPI;

		if( currentDPI != targetDPI && targetDPI <= originalDPI )
		{
			// Example: 1440x2960 at 560 dpi with target 240 gives about 617x1269, taller than
			// 1080, so it becomes about 525x1080 with the aspect kept.
			float afterWidth = originalWidth * targetDPI / originalDPI;
			float afterHeight = originalHeight * targetDPI / originalDPI;

			currentDPI = targetDPI;

			if( afterHeight > 1080 )
			{
				currentWidth = afterWidth * 1080f / afterHeight;
				currentHeight = 1080;
				Debug.Log( "PerformanceManager.ApplySettings: Adjusted Resolution: 1080p" );
			}
			else
			{
				currentWidth = afterWidth;
				currentHeight = afterHeight;
				Debug.Log( "PerformanceManager.ApplySettings: Adjusted Resolution: " + (int)afterWidth + "x" + (int)afterHeight );
				Debug.Log( "PerformanceManager.ApplySettings: Adjusted DPI: " + targetDPI );
			}
		}
	}

	public void AdjustDPIAndFramerate()
	{
		Screen.SetResolution( (int)currentWidth, (int)currentHeight, true );

		if( OptionManager.Instance.TargetFrameRate != -1 )
			Application.targetFrameRate = OptionManager.Instance.TargetFrameRate;
		else
		{
			Application.targetFrameRate = frameRateCap;
			StartCoroutine(CheckFrameCap());
		}
	}

	IEnumerator CheckFrameCap()
	{
		Application.targetFrameRate = 60;
		int currentFrameCount = Time.frameCount;
		yield return new WaitForSeconds( 30 );

		// 1350 frames in 30 seconds is a 45 fps average; reaching it keeps 60, otherwise 30 is
		// saved.
		if( Time.frameCount - currentFrameCount >= 1350 )
		{
			if( frameRateCap != 60 )
			{
				PlayerPrefs.SetInt( "frame_rate_cap", 60 );
				frameRateCap = 60;
			}
		}else
		{
			if( frameRateCap != 30 )
			{
				PlayerPrefs.SetInt( "frame_rate_cap", 30 );
				frameRateCap = 30;
			}
		}

		Application.targetFrameRate = frameRateCap;

	}

	public void ResetDPIAndFramerate()
	{
		Screen.SetResolution( (int)originalWidth, (int)originalHeight, true );

		Application.targetFrameRate = 30;
		StopAllCoroutines();
	}
}
