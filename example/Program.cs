/*
 * Drives the game from standard input: it starts at the boot scene, runs one second, then reads
 * one command per line, applies it through Engine, runs half a second and lists the controls. Bad
 * input prints the usage and skips that run, and end of input, quit or Engine.QuitRequested ends
 * the loop.
 */
using System;
using UnityEngine;

/// <summary>Starts the game at its boot scene and plays it from the commands typed on standard input.</summary>
public static class Program
{
	const string Usage = "commands: click X Y [SECONDS HELD], key NAME, type TEXT, wait SECONDS, screen, quit";

	public static void Main()
	{
		TitleScene.Start();
		Engine.Run(1f);
		Show();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Splitting into at most two parts keeps the argument whole: "type hello world" passes
			// "hello world".
			string[] w = line.Trim().Split(' ', 2);
			string arg = w.Length > 1 ? w[1] : "";
			Console.WriteLine("> " + line.Trim());
			try
			{
				switch (w[0])
				{
					case "click":
						string[] xy = arg.Split(' ');
						Engine.MouseDown(float.Parse(xy[0]), float.Parse(xy[1]));
						// With no held time the press lasts one frame: "click 10 20" runs
						// Engine.FrameTime, "click 10 20 2" holds for two seconds.
						Engine.Run(xy.Length > 2 ? float.Parse(xy[2]) : Engine.FrameTime);
						Engine.MouseUp(float.Parse(xy[0]), float.Parse(xy[1]));
						break;
					case "key": Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
					case "type": Engine.Type(arg); Engine.Frame(); break;
					case "wait": Engine.Run(float.Parse(arg)); break;
					case "screen": break;
					case "quit": Application.Quit(); return;
					default: Console.WriteLine(Usage); continue;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine(Usage);
				continue;
			}
			Engine.Run(0.5f);
			Show();
			if (Engine.QuitRequested)
				return;
		}
		Application.Quit();
	}

	static void Show()
	{
		foreach (Engine.Control c in Engine.Controls)
			Console.WriteLine("  " + c);
	}
}
