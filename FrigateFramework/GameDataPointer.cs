using System.Collections.Generic;

using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FrigateFramework {
	/// <summary>
	///   One record of a GameData type
	/// </summary>
	public class GameDataPointer {
		public readonly string ClassName;
		/// <summary>
		///   The type's "default" record, which gives the keys this record leaves out
		/// </summary>
		public GameDataPointer Default;

		private readonly JObject values;
		private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

		public GameDataPointer(JObject values) {
			this.values = values;
			ClassName = (string)values["ClassName"];
		}

		/// <summary>
		///   T is string, int, float, Sprite or AudioClip; Sprite and AudioClip values are paths under GameData/
		/// </summary>
		public T Get<T>(string key) {
			JToken token;
			if (!values.TryGetValue(key, out token)) {
				return Default != null ? Default.Get<T>(key) : default(T);
			}

			if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip)) {
				return token.ToObject<T>();
			}

			object asset;
			if (!loaded.TryGetValue(key, out asset)) {
				var path = IO.GameDataPath + (string)token;
				asset = typeof(T) == typeof(Sprite) ? (object)IO.LoadSprite(path) : IO.LoadSound(path);
				loaded[key] = asset;
			}

			return (T)asset;
		}
	}
}
