// The start: runs the game as the engine's player does, reading typed commands and printing the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using EasyMotion2D;

namespace Play
{
	public static class Program
	{
		/// <summary>
		/// Prints the whole screen once, then after each command prints only the changes: lines
		/// gone since the last screen with "- " and new ones with "+ ". Except compares the lines
		/// as sets, so a repeated line shows up once and a change in how often it repeats is not
		/// printed.
		/// </summary>
		public static int Main()
		{
			// Invariant culture keeps the default number formatting in printed lines the same on
			// every machine.
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
			Stage.Boot();
			List<string> before = Screen();
			Print(before);
			string line;
			// The loop stops at end of input, at "quit", or when the game asks to quit.
			while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				if (line == "quit") break;
				Console.WriteLine("> " + line);
				// "show" reprints everything and makes it the new baseline, without running a
				// frame.
				if (line == "show") { Print(before = Screen()); continue; }
				string error = Command(line);
				if (error != null) Console.WriteLine(error);
				List<string> after = Screen();
				foreach (string l in before.Except(after)) Console.WriteLine("- " + l);
				foreach (string l in after.Except(before)) Console.WriteLine("+ " + l);
				before = after;
			}
			if (Engine.QuitRequested) Console.WriteLine("application quit");
			PlayerPrefs.Save();
			return 0;
		}

		static void Print(List<string> lines) { foreach (string l in lines) Console.WriteLine(l); }

		// Runs one command; returns what went wrong, or null.
		public static string Command(string line)
		{
			// The line splits into at most three words, and the third keeps its spaces: "type
			// m_input hello there" submits "hello there". Every command except release, away and
			// back reads a second word.
			string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			switch (words[0])
			{
				case "wait":
					// "wait" advances the engine by the given seconds and returns before the
					// single-frame step below.
					Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
					return null;
				case "click":
					GameObject target = Find(words[1], go => go.GetComponent<UIEventListener>() != null);
					// A click counts only on an active object that has a click listener, whose
					// path matches, and whose Click reports true.
					if (target == null || !UIEventListener.Click(target)) return "nothing clickable matches " + words[1];
					break;
				case "type":
					GameObject field = Find(words[1], go => go.GetComponent<UIInput>() != null);
					if (field == null) return "no input field matches " + words[1];
					field.GetComponent<UIInput>().Submit(words.Length > 2 ? words[2] : "");
					break;
				case "touch":
					// "touch" holds a touch at the given x, halfway up the screen; "release" lifts
					// it.
					Input.SetTouch(float.Parse(words[1], CultureInfo.InvariantCulture), UnityEngine.Screen.height / 2f);
					break;
				case "release":
					Input.Release();
					break;
				case "key":
					// "q" presses Q; any other word presses Escape.
					Input.PressKey(words[1] == "q" ? KeyCode.Q : KeyCode.Escape);
					break;
				case "away":
				case "back":
					bool away = words[0] == "away";
					// "away" tells every active object the app paused and lost focus; "back" sends
					// the reverse pair.
					foreach (GameObject go in Engine.AllObjects.Where(g => g.activeInHierarchy))
					{
						go.SendMessage("OnApplicationPause", away, SendMessageOptions.DontRequireReceiver);
						go.SendMessage("OnApplicationFocus", !away, SendMessageOptions.DontRequireReceiver);
					}
					break;
				default:
					return "unknown command: " + words[0];
			}
			// Each command that reaches this point runs one engine frame, so its effects appear in
			// the screen diff.
			Engine.Step();
			return null;
		}

		public static string PathOf(GameObject go)
		{
			// "(Clone)" is stripped at every level: an instance named "UIPanelCash(Clone)" with a
			// child "m_btnCash[0]" gives "UIPanelCash/m_btnCash[0]".
			string name = go.name.Replace("(Clone)", "");
			return go.transform.parent == null ? name : PathOf(go.transform.parent.gameObject) + "/" + name;
		}

		// The active object whose path ends with the given path ("(Clone)" ignored) and that passes the test.
		public static GameObject Find(string path, Func<GameObject, bool> test)
		{
			// The leading slashes make the suffix match whole names: "btnOK" does not match
			// ".../m_btnOK", while "m_btnOK" and "UIPanelMessageBox/m_btnOK" both do. The first
			// match in the engine's object order wins.
			return Engine.AllObjects.FirstOrDefault(go => go.activeInHierarchy && test(go) && ("/" + PathOf(go)).EndsWith("/" + path));
		}

		// The screen: the scene, then every active object with a label, a slider, a sprite animation, a game unit, a click listener or a plain sprite.
		public static List<string> Screen()
		{
			List<string> lines = new List<string> { "scene " + Engine.SceneName };
			foreach (GameObject go in Engine.AllObjects.Where(g => g.activeInHierarchy))
			{
				List<string> parts = new List<string>();
				UILabel label = go.GetComponent<UILabel>();
				// Newlines are escaped so each object stays on one line; a null text prints as
				// empty quotes.
				if (label != null) parts.Add("label \"" + label.text?.Replace("\n", "\\n") + "\"");
				UISlider slider = go.GetComponent<UISlider>();
				// "0.##" drops trailing zeros: 0.5 prints as 0.5, 1 as 1, and 0.333 as 0.33.
				if (slider != null) parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
				SpriteAnimation anim = go.GetComponent<SpriteAnimation>();
				if (anim != null && anim.playingClipName != null) parts.Add("clip " + anim.playingClipName);
				GObject unit = go.GetComponent<GObject>();
				// x is rounded to a whole number, so small moves that keep the same rounded x show
				// no change.
				if (unit != null) parts.Add(unit.GetType().Name + " kind " + unit.m_kind + " hp " + unit.m_chp + "/" + unit.m_mhp + " x " + Mathf.RoundToInt(go.transform.position.x));
				UIEventListener listener = go.GetComponent<UIEventListener>();
				if (listener != null && listener.onClick != null) parts.Add("button");
				// "sprite" is a fallback, used only for objects nothing else described.
				if (parts.Count == 0 && go.GetComponent<UISprite>() != null) parts.Add("sprite");
				if (parts.Count > 0) lines.Add(PathOf(go) + ": " + string.Join(", ", parts));
			}
			return lines;
		}
	}
}
