// The first scene: the intro movies, then the title screen.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	static void Intro()
	{
		MainCamera();
		GameObject movies = Obj("Movies");
		var players = new[] { "Logo.mp4", "Intro.mp4" }.Select(url => Add<FullScreenMoviePlayer>(Obj(url, movies.transform), p => p._movieUrl = url)).ToArray();
		Add<MoviePlaylist>(movies, p =>
		{
			p._moviePlayers = players;
			p._levelToLoad = "titleScreen";
		});
	}
}
