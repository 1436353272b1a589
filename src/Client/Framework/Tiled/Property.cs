/*
 * A string-to-string dictionary of Tiled properties, with typed getters that return a default for
 * a missing key and parse the stored text otherwise.
 */
using System;
using System.Collections.Generic;

namespace Client.Framework.Tiled
{
	public class Property : Dictionary<string, string>
	{
		public Property ()
		{
		}

		public string GetString(string key, string defaultValue = null)
		{
			if (!this.ContainsKey(key)) return defaultValue;

			return this[key];
		}


		public int GetInt(string key, int defaultValue = 0)
		{
			if (!this.ContainsKey(key)) return defaultValue;

			// A present value that is not an integer makes int.Parse throw; the default applies
			// only to a missing key.
			return int.Parse(this[key]);
		}

		public float GetFloat(string key, int defaultValue = 0)
		{
			if (!this.ContainsKey(key)) return defaultValue;

			return float.Parse(this[key]);


		}

		public bool GetBool(string key, bool defaultValue = false)
		{
			if (!this.ContainsKey(key)) return defaultValue;

			// Only the exact text "1" counts as true, so a stored "true" reads as false.
			return "1".Equals(this[key]);
		}

		public override string ToString()
		{
			// The output looks like "[Property: count=2, a=1, b=x]", with entries in dictionary
			// order.
			string txt = string.Format("[Property: count={0}", this.Count);
			foreach (string key in this.Keys){
				txt += string.Format(", {0}={1}", key, this[key]);
			}
			txt += "]";
			return txt;
		}
	}
}
