/*
 * Loads the action-to-KeyCode bindings from the user's Controls.json, with comments stripped, into
 * one static table. Each query looks the action up and asks Unity's Input about that key. Load
 * must run before any action is found, and each Load replaces all earlier bindings.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using UnityEngine;

namespace FrigateFramework {
	/// <summary>
	///   Key bindings from UserData/Controls.json: action name to KeyCode name
	/// </summary>
	public static class Controls {
		private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>();

		public static void Load() {
			var text = IO.RemoveComments(IO.LoadTextFile(IO.UserDataPath + "Controls.json"));

			keys.Clear();
			foreach (var binding in JsonConvert.DeserializeObject<Dictionary<string, string>>(text)) {
				// Enum.Parse is case-sensitive here. A name that is not a KeyCode member throws,
				// and only the bindings read before it remain.
				keys[binding.Key] = (KeyCode)Enum.Parse(typeof(KeyCode), binding.Value);
			}
		}

		/// <summary>
		///   False for an action without a binding
		/// </summary>
		public static bool CheckKey(string action) {
			KeyCode key;
			return keys.TryGetValue(action, out key) && Input.GetKey(key);
		}

		public static bool CheckKeyDown(string action) {
			KeyCode key;
			return keys.TryGetValue(action, out key) && Input.GetKeyDown(key);
		}

		public static bool CheckKeyUp(string action) {
			KeyCode key;
			return keys.TryGetValue(action, out key) && Input.GetKeyUp(key);
		}
	}
}
