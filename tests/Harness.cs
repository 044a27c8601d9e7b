// Test helpers: run the example as a player does (a fresh process, typed commands, its own data folder),
// or set up the engine stand-in in this process for the rule tests.
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Runs the example with the commands on its stdin; returns what it printed.</summary>
	public static string Play(string data, string options, params string[] commands)
	{
		string dll = typeof(Host).Assembly.Location;
		var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" --data \"" + data + "\" " + options)
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			WorkingDirectory = data,
		};
		using (Process p = Process.Start(info))
		{
			var error = p.StandardError.ReadToEndAsync();
			foreach (string c in commands)
				p.StandardInput.WriteLine(c);
			p.StandardInput.WriteLine("quit");
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			Assert.True(p.WaitForExit(120000), "the example did not end");
			return output + error.Result;
		}
	}

	/// <summary>A fresh engine in this process with its data folder (a program start).</summary>
	public static string FreshEngine()
	{
		string data = NewDataFolder();
		Engine.Reset();
		Application.persistentDataPath = data;
		PreviewLabs.PlayerPrefs.Reload();
		return data;
	}

	/// <summary>Starts the host at the scene with atLoad run as the scene loads, before its objects wake (an inspector's change).</summary>
	public static void StartWith(Host host, string scene, Action atLoad)
	{
		Action<string> loaded = Engine.sceneLoaded;
		Engine.sceneLoaded = name => { loaded(name); atLoad(); };
		try
		{
			host.Start(scene);
		}
		finally
		{
			Engine.sceneLoaded = loaded;
		}
	}

	/// <summary>Asserts that the output holds the lines in this order.</summary>
	public static void InOrder(string output, params string[] lines)
	{
		int at = 0;
		foreach (string line in lines)
		{
			int found = output.IndexOf(line, at);
			Assert.True(found >= 0, "missing in order: " + line + "\n" + output);
			at = found + line.Length;
		}
	}

	/// <summary>The saved prefs as the file holds them.</summary>
	public static string PrefsFile(string data) { return File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")); }
}
