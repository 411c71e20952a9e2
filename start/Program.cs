// The start: composes the game's scene, then reads one command a line and prints the screen.
//   wait SECONDS | tap | swipe up|down|left|right | click NAME | key NAME [NAME...] | quit
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		using (var server = new GameServer())
		{
			GameScene.serverUrl = server.url;
			GameScene.ProjectSettings();
			Debug.echo = false;
			GameScene.Load();
			// Plays a tenth of a second of frames before the first print, so the freshly loaded
			// scene has run its first frames.
			Commands.Wait(0.1f);
			Console.WriteLine(Commands.Screen_());
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// Splits only at the first space: "key Jump Fire2" gives the command "key" and the
				// argument "Jump Fire2", which Key then splits again.
				var parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0) continue;
				string arg = parts.Length > 1 ? parts[1].Trim() : "";
				switch (parts[0])
				{
					case "quit": Host.Quit(); return 0;
					case "wait":
						float s;
						// Invariant culture, so "0.5" parses the same whatever the machine's
						// decimal separator.
						if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out s)) Commands.Wait(s);
						else Console.WriteLine("wait needs seconds");
						break;
					case "tap": Commands.Tap(); break;
					case "swipe": Commands.Swipe(arg); break;
					case "click": if (!Commands.Click(arg)) Console.WriteLine("no active button " + arg); break;
					case "key": Commands.Key(arg); break;
					default: Console.WriteLine("commands: wait SECONDS, tap, swipe up|down|left|right, click NAME, key NAME [NAME...], quit"); break;
				}
				// Printed after every non-blank line, unknown commands and failed waits included.
				Console.WriteLine(Commands.Screen_());
			}
			// End of input shuts the host down as quit does.
			Host.Quit();
		}
		return 0;
	}
}
