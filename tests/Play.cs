// Test helper: a fresh player process running the example host, driven by the host's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play {
	static Dictionary<FieldInfo, object> firstValues;
	static void Restore(FieldInfo field, object value) { field.SetValue(null, value is Array ? ((Array)value).Clone() : value); }
	public readonly StringWriter output = new StringWriter();
	public readonly Host host;

	public Play(string title = null, System.Action beforeStart = null) {
		// A new process: the game's statics back to their first values, the stand-ins emptied.
		if (firstValues == null)
			firstValues = typeof(Game).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral && !f.IsInitOnly)
				.ToDictionary(f => f, f => f.GetValue(null));
		foreach (var first in firstValues) Restore(first.Key, first.Value);
		Engine.Reset();
		PhotonServer.Reset();
		Debug.Quiet = true;
		Debug.Lines.Clear();
		if (beforeStart != null) beforeStart();
		host = new Host(output);
		host.Start(title);
	}

	public Play Do(params string[] commands) { foreach (string c in commands) host.Do(c); return this; }

	/// <summary>What the screen command prints now.</summary>
	public string Screen() { output.GetStringBuilder().Clear(); host.Screen(); return output.ToString(); }

	/// <summary>An object of the scene with those components, woken once it has them all.</summary>
	public static GameObject Thing(string name, Vector3 at, params Type[] components) {
		GameObject go = null;
		Engine.Build(() => {
			go = new GameObject(name);
			go.transform.position = at;
			foreach (Type t in components) go.AddComponent(t);
		});
		return go;
	}

	public static T Find<T>(string name) where T : Component { GameObject go = GameObject.Find(name); return go ? go.GetComponent<T>() : null; }
	public static Game Game { get { return (Game)UnityEngine.Object.FindObjectOfType(typeof(Game)); } }

	/// <summary>Logged in as a guest at the lobby.</summary>
	public static Play Lobby(System.Action beforeStart = null) { return new Play(null, beforeStart).Do("click Play as Guest", "wait 0.5"); }

	/// <summary>The guest's own new room on Forest with the chosen car: in battle.</summary>
	public static Play Battle(System.Action beforeStart = null) { return Lobby(beforeStart).Do("click NEW", "wait 2.5", "click btn_garage_Go", "wait 2.5"); }

	public void NoErrors() { Assert.Empty(Engine.Errors.Select(e => e.GetType().Name + ": " + e.Message + e.StackTrace)); }
}
