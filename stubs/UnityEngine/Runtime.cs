// Stand-in for the UnityScript and Boo runtimes (Boo.Lang.Runtime, UnityScript.Lang) that
// UnityScript compiled to C# calls: dynamic truth, the dynamic Array and parseInt.
using System;
using System.Collections;
using System.Globalization;

namespace Boo.Lang.Runtime {
	public static class RuntimeServices {
		/// <summary>UnityScript's truth: null, false, 0, "" and a destroyed object are false.</summary>
		public static bool ToBool(object o) {
			if (o == null) return false;
			if (o is bool) return (bool)o;
			if (o is string) return ((string)o).Length > 0;
			if (o is UnityEngine.Object) return (UnityEngine.Object)o;
			if (o is IConvertible && !(o is char)) { try { return Convert.ToDouble(o, CultureInfo.InvariantCulture) != 0; } catch (FormatException) { return true; } }
			return true;
		}
	}
}

namespace UnityScript.Lang {
	/// <summary>UnityScript's dynamic Array.</summary>
	public class Array : IEnumerable {
		readonly ArrayList items = new ArrayList();
		public Array() {}
		public Array(params object[] values) { items.AddRange(values); }
		public Array(IEnumerable values) { foreach (object v in values) items.Add(v); }
		public int length { get { return items.Count; } set { while (items.Count > value) items.RemoveAt(items.Count - 1); while (items.Count < value) items.Add(null); } }
		public object this[int i] { get { return items[i]; } set { items[i] = value; } }
		public int push(object v) { items.Add(v); return items.Count; }
		public int Push(object v) { return push(v); }
		public System.Array ToBuiltin(Type type) { return items.ToArray(type); }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override string ToString() { return string.Join(",", items.ToArray()); }
	}

	public static class UnityBuiltins {
		public static int parseInt(float f) { return (int)Math.Floor(f); }
		public static int parseInt(double f) { return (int)Math.Floor(f); }
		public static int parseInt(int i) { return i; }
		public static int parseInt(string s) { int v; return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0; }
	}
}
