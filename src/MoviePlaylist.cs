/*
 * Runs a list of movie players in order, enabling each one after the previous reports isDone and
 * _timeBetween seconds have passed, then loads _levelToLoad. On screens under 360 pixels high, or
 * with an empty list, it goes straight to the level.
 */
using UnityEngine;

public class MoviePlaylist : MonoBehaviour
{
	public FullScreenMoviePlayer[] _moviePlayers;
	public string _levelToLoad;
	public float _timeBetween = 0.5f;
	private int _playerIndex;
	
	private float _timer = 0;
	
    void Awake()
    {
		if( Screen.height < 360 ){
	        for(int i=0; i < _moviePlayers.Length; i++)
	        {	
				// Destroy only takes effect at the end of the frame, so each player is also
				// disabled to keep its Start from running.
				_moviePlayers[i].enabled = false;
	            Destroy( _moviePlayers[i] );
	        }
			Finished();
		}else{
			if( _moviePlayers.Length > 0 )
			{
	            // Only the first player is enabled. A disabled player's Start coroutine does not
	            // run until it is enabled, so the others wait their turn.
	            _moviePlayers[0].enabled = true;

				if( _moviePlayers.Length > 1 )
					for( int i=1; i<_moviePlayers.Length; i++ )
						_moviePlayers[i].enabled = false;
			}
			else
			{
				Debug.LogWarning("MoviePlaylist empty !");
				Finished();
			}
		}
    }
	
	void Update()
	{
		if( _moviePlayers[_playerIndex].isDone )
		{
			// The gap between movies is timed with smoothDeltaTime.
			_timer += Time.smoothDeltaTime;
			if( _timer >= _timeBetween )
			{
				_timer = 0;
				_playerIndex++;
				
				if( _playerIndex >= _moviePlayers.Length )
					Finished();
				else
					_moviePlayers[_playerIndex].enabled = true;
			}
		}
	}
	
	private void Finished()
	{
		// Disabling stops Update from indexing past the end of the list after the last movie.
		enabled = false;
		Application.LoadLevel( _levelToLoad );
	}
}
