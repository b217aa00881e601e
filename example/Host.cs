// The example host: plays the Unity player's part. It loads the scenes, runs frames and hands in
// the player's clicks, typing, keys and mouse, and prints what is on the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Example {
	/// <summary>
	/// Each command drives the player one step and then runs frames until its effect shows; Screen
	/// reports the state afterwards.
	/// </summary>
	public class Host {
		readonly TextWriter output;
		/// <summary>What a click on a scene object sends, in order.</summary>
		static readonly string[] mouseMessages = { "OnMouseEnter", "OnMouseDown", "OnMouseUp", "OnMouseExit" };

		public Host(TextWriter output) { this.output = output; }

		/// <summary>Starts the player at Splash with that title (null: the code's own).</summary>
		public void Start(string title) {
			// A null title keeps the one Game.title already holds.
			if (title != null) Game.title = title;
			Engine.SceneBuilder = Scenes.Build;
			// Resources must hold the car prefabs before any scene loads, because Scenes.Photon
			// loads car1 to car5 from them.
			Scenes.Assets();
			Application.levelNames = Scenes.Names();
			// Index 0 is the Loader, which Scenes.Build leaves empty; index 1 is Splash.
			Engine.LoadScene(0);
			Engine.LoadScene(1);
			// Game.Awake has named the title's maps: the build's scene list now holds them.
			Application.levelNames = Scenes.Names();
			Engine.Frame();
		}

		public void Run(TextReader commands) {
			string line;
			while ((line = commands.ReadLine()) != null) Do(line);
		}

		/// <summary>
		/// Reads words[at] as seconds in invariant culture, or returns otherwise when the word is
		/// missing: "wait 2.5" gives 2.5, a bare "wait" gives 1.
		/// </summary>
		static float Seconds(string[] words, int at, float otherwise) {
			return words.Length > at ? float.Parse(words[at], CultureInfo.InvariantCulture) : otherwise;
		}

		public void Do(string line) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return;
			string[] words = line.Split(' ');
			// rest is the line after the command word: "type 2 hello world" gives rest "2 hello
			// world", and the type case then cuts the field number off to pass "hello world".
			string rest = line.Substring(words[0].Length).Trim();
			switch (words[0]) {
			case "click": Click(rest); break;
			case "type": {
				int n = int.Parse(words[1]);
				GUI.Type(n, rest.Substring(words[1].Length).TrimStart());
				Engine.Frame();
				// If the typing is still pending after a frame, no text field with that number
				// took it, so it is cancelled rather than left for a later pass.
				if (GUI.TypePending) { output.WriteLine("no text field " + n); GUI.Type(0, null); }
				else Engine.Frame(); // the pass that shows the text taken
				break;
			}
			case "key": Hold(Input.Parse(words[1]), Seconds(words, 2, 0)); break;
			// Mouse buttons count up from Mouse0: "mouse 1" holds Mouse0 + 1.
			case "mouse": Hold(KeyCode.Mouse0 + int.Parse(words[1]), Seconds(words, 2, 0)); break;
			case "wait": Engine.RunSeconds(Seconds(words, 1, 1)); break;
			case "screen": Screen(); break;
			default: output.WriteLine("unknown command: " + line); break;
			}
		}

		/// <summary>
		/// The first frame counts toward the hold, so only the rest of the time is run before the
		/// release; the last frame lets scripts see the key go up.
		/// </summary>
		static void Hold(KeyCode key, float seconds) {
			Input.Press(key);
			Engine.Frame();
			Engine.RunSeconds(seconds - Engine.FrameStep);
			Input.Release(key);
			Engine.Frame();
		}

		void Click(string rest) {
			string[] words = rest.Split(' ');
			int n = 1;
			string text = rest;
			// A trailing number picks which match to click: "click Next 2" clicks text "Next" with
			// n 2. TryParse leaves n at 0 when it fails, so the else puts it back to 1.
			if (words.Length > 1 && int.TryParse(words[words.Length - 1], out n)) text = rest.Substring(0, rest.LastIndexOf(' '));
			else n = 1;
			// A GUI button with this label, seen in the last pass, wins over a scene object of the
			// same name; otherwise the object gets the four mouse messages in order, as a real
			// click would send.
			if (!GUI.LastPass.Contains("Button: " + text)) {
				GameObject target = GameObject.Find(text);
				if (target) {
					foreach (string message in mouseMessages)
						target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
					Engine.Frame();
					return;
				}
			}
			GUI.Click(text, n);
			// The GUI gets up to three frames to take the click before it is reported and
			// cancelled.
			for (int i = 0; i < 3 && GUI.ClickPending; i++) Engine.Frame();
			if (GUI.ClickPending) { output.WriteLine("no button or object: " + text); GUI.Click(null); }
			else Engine.Frame(); // the pass that shows the click's result
		}

		/// <summary>
		/// An object counts as clickable when it is active, drawn and has an enabled collider, and
		/// one of its scripts declares a method for one of the mouse messages.
		/// </summary>
		static bool Clickable(GameObject go) {
			return go.activeInHierarchy && go.renderer && go.renderer.enabled && go.collider && go.collider.enabled
				&& go.GetComponents(typeof(MonoBehaviour)).Any(b => mouseMessages.Any(m => b.GetType().GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null));
		}

		public void Screen() {
			output.WriteLine("== scene " + Application.loadedLevel + " " + Application.loadedLevelName);
			string[] clickable = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(Clickable).Select(g => g.name).ToArray();
			if (clickable.Length > 0) output.WriteLine("  Objects to click: " + string.Join(", ", clickable));
			Game game = (Game)UnityEngine.Object.FindObjectOfType(typeof(Game));
			// Speed is rounded to one decimal: a velocity of 12.34 m/s prints 12.3.
			if (game && game.car) output.WriteLine("  Car: at " + game.car.transform.position + ", speed " + game.car.rigidbody.velocity.magnitude.ToString("F1", CultureInfo.InvariantCulture) + " m/s");
			// Newlines are escaped so each item stays on one output line.
			foreach (string item in GUI.LastPass) output.WriteLine("  " + item.Replace("\n", "\\n"));
			foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh)).Cast<TextMesh>())
				if (t.renderer && t.renderer.enabled && t.text.Length > 0) output.WriteLine("  TextMesh " + t.name + ": " + t.text.Replace("\n", "\\n"));
			foreach (GUIText t in UnityEngine.Object.FindObjectsOfType(typeof(GUIText)).Cast<GUIText>())
				if (t.enabled && t.gameObject.activeInHierarchy && t.text.Length > 0) output.WriteLine("  GUIText " + t.name + ": " + t.text);
		}
	}
}
