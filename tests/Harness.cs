using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Play;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test: its own persistent data folder, no network, an engine reset and the game's static state as at start.
public abstract class GameTest : IDisposable
{
	static readonly List<(FieldInfo field, object value)> Statics = typeof(define).Assembly.GetTypes()
		.Where(t => !t.ContainsGenericParameters)
		.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		.Where(f => !f.IsLiteral && !f.IsInitOnly)
		.Select(f => (f, Copy(f.GetValue(null)))).ToList();

	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
		foreach (string name in new[] { "GAME_SERVER", "UNITY_SYSTEM_LANGUAGE", "PLAY_GAMES_PLAYER_ID" })
			Environment.SetEnvironmentVariable(name, null);
		foreach (var (field, value) in Statics) field.SetValue(null, Copy(value));
		Engine.Reset();
		Stage.Install();
	}

	static object Copy(object value)
	{
		if (value is Array array) return array.Clone();
		if (value is IList list && value.GetType().IsGenericType) { IList copy = (IList)Activator.CreateInstance(value.GetType()); foreach (object o in list) copy.Add(o); return copy; }
		return value;
	}

	public virtual void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}

	// Loads scene 0 as the player does and runs until the named scene is up (at most the given seconds).
	protected void BootTo(string scene, float seconds = 30)
	{
		Application.LoadLevel(0);
		RunUntil(() => Engine.SceneName == scene, seconds);
	}

	protected void RunUntil(Func<bool> done, float seconds)
	{
		for (int i = 0; i < seconds * 40 && !done(); i++) Engine.Step();
		Assert.True(done(), "timed out in scene " + Engine.SceneName);
	}

	protected static void Run(string command) { Assert.Null(Program.Command(command)); }

	protected static T Find<T>(string path) where T : Component
	{
		GameObject go = Program.Find(path, g => g.GetComponent<T>() != null);
		Assert.True(go != null, "no active " + typeof(T).Name + " at " + path);
		return go.GetComponent<T>();
	}

	// The text of the active label at the path, or null.
	protected static string Text(string path) { return Program.Find(path, g => g.GetComponent<UILabel>() != null)?.GetComponent<UILabel>().text; }

	protected static bool Shown(string path) { return Program.Find(path, g => true) != null; }

	// A field of a game object, public or not.
	protected static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
}
