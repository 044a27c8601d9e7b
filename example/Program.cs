// The start of the game: the example program that does the engine player's part. Settings:
//   --data DIR   the data folder (Application.persistentDataPath; default ./data)
//   --web DIR    the web folder that WWW reads as the network (default: none, no network)
//   --scene NAME the scene to start at (default: the first scene, the intro movies)
//   --level FLOOR:INDEX the level to play (a floor key and a level index, e.g. liteFloor1:0): it starts at the
//                menu, whose level select opens that floor and picks the level
// Then it reads typed commands on stdin (see README.md).
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = Path.Combine(Directory.GetCurrentDirectory(), "data"), web = null, scene = Host.FirstScene, level = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--data")
				data = args[i + 1];
			else if (args[i] == "--web")
				web = args[i + 1];
			else if (args[i] == "--scene")
				scene = args[i + 1];
			else if (args[i] == "--level")
				level = args[i + 1];
		}
		var host = new Host(Console.Out, data, web);
		if (level == null)
			host.Start(scene);
		else
		{
			try
			{
				host.StartAtLevel(level);
			}
			catch (ArgumentException e)
			{
				Console.WriteLine("error: " + e.Message);
				return 1;
			}
		}
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				if (!host.Execute(line))
					break;
			}
			catch (Exception e)
			{
				// As the engine logs an exception thrown by a script, and goes on.
				Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}
		return 0;
	}
}
