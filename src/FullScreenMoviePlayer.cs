/*
 * Plays one full-screen movie from the Video folder on a handheld device, marks itself done, and
 * can load a scene afterwards. Start runs as a coroutine. It removes any GUITexture and
 * AudioSource on the object, plays the movie through PlayMovie if a name is set, and waits for the
 * end of a frame before the optional scene load. isDone becomes true only after PlayMovie has run.
 */
using UnityEngine;
using System.Collections;

public class FullScreenMoviePlayer : MonoBehaviour
{
	public bool iOS_ForceAspectFit = false;
	
	public Color _backgroundColor = Color.black;
	
	public string _sceneToLoadWhenDone = string.Empty;
	
	public string _movieUrl = string.Empty;
	
	public float displaySeconds = 4.5f;
	
	public enum VideoScaleMode
	{
		FIT = 0,		// just scale it as big as possible without stretching it
		LETTERBOX = 1,  // scales to fit width and locks aspect ratio, so may be cut off at the top or bottom to preserve aspect ratio
		ANAMORPHIC = 2	// scales to fit both width and height (no aspect lock), image might appear squished
	}
	
	public VideoScaleMode _scaleMode = VideoScaleMode.ANAMORPHIC;
	
	public bool standalone_playOnStart = true;
	private bool _isDone = false;
	
	public bool isDone
	{
		get
		{
			return _isDone;
		}
	}
	
	public IEnumerator Start()
	{
		_isDone = false;
		
		GUITexture gt = GetComponent<GUITexture>();
		if(gt != null )
		{
			Destroy(gt);
		}
		
		AudioSource a = GetComponent<AudioSource>();
		if( a != null )
		{
			Destroy(a);
		}
		
		_movieUrl = _movieUrl.Trim();
		
		if( string.IsNullOrEmpty(_movieUrl) )
		{
			yield return null;
		}
		else
		{
			// The trimmed name becomes a path under Video/.
			_movieUrl = string.Format("Video/{0}", _movieUrl);
			yield return StartCoroutine("PlayMovie");
		}
		
		System.Threading.Thread.Sleep(0);
		yield return new WaitForEndOfFrame();
		
		if( !string.IsNullOrEmpty(_sceneToLoadWhenDone) )
		{		
			// The scene is loaded only when a name is set, and asynchronously.
			Application.LoadLevelAsync( _sceneToLoadWhenDone );
		}
	}
	
	private IEnumerator PlayMovie()
	{
		yield return new WaitForEndOfFrame();
		
		float currentTime = Time.timeSinceLevelLoad;
		// Records the gap between real time and level time before playback.
		float timeDifference = Time.realtimeSinceStartup - currentTime;
		
		// CancelOnInput lets a touch end the movie early.
		yield return Handheld.PlayFullScreenMovie( _movieUrl, _backgroundColor, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill );
	
		// Compares the current gap between real and level time with the one recorded before
		// playback. While they still differ by less than 0.3 seconds, it waits 0.1 seconds and
		// checks again, at most 100 times (about 10 seconds), before marking done.
		currentTime = Time.timeSinceLevelLoad + timeDifference;
		if( Mathf.Abs(currentTime-Time.realtimeSinceStartup) < 0.3f )
		{
			for( int i=0; i<100; i++ )
			{
				currentTime = Time.timeSinceLevelLoad + timeDifference;
				if( Mathf.Abs(currentTime-Time.realtimeSinceStartup) < 0.3f )
				{
					yield return new WaitForSeconds(0.1f);
				}
				else
				{
					break;
				}
			}
		}
		
		_isDone = true;
	}
}
