using System;
using System.IO;
using System.Text.RegularExpressions;

using UnityEngine;

/// All functions are blocking, which is a feature
namespace FrigateFramework {
	public struct GameDataElement {
		/// <summary>
		///   File type ID, used to decide what should read the file
		/// </summary>
		public readonly string Type;
		/// <summary>
		///   Unprocessed value, e.g. string of unparsed JSON
		/// </summary>
		public readonly object Value;

		public GameDataElement(string type, object value) {
			Type = type;
			Value = value;
		}
	}
	
	public static class IO {
		/// <summary>
		/// Strips the last path segment from the data folder, so the result is its parent folder.
		/// </summary>
		public static string GameDirectory = Regex.Replace(Application.dataPath, @"/[^/]+$", "");
		public static string UserDataPath = GameDirectory + "/UserData/";
		public static string GameDataPath = GameDirectory + "/GameData/";

		/// <summary>
		///   File path prefix, basically means root of drive
		/// </summary>
		public const string FilePrefix = "file:///";

		public static string LoadTextFile(string destination) {
			var sr = new StreamReader(destination);
			var value = sr.ReadToEnd();
			sr.Close();

			return value;
		}

		// It's actually blocked when WWW isn't done
		public static Texture2D LoadTexture(string path, FilterMode filterMode = FilterMode.Trilinear) {
			// The 4x4 size is only a placeholder; LoadImageIntoTexture resizes the texture to the
			// loaded image.
			var t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			
			var dl = new WWW(FilePrefix + path);
			// Busy-waits on the calling thread until the read finishes, so calling this from the
			// main thread stalls the frame.
			while (!dl.isDone) {} // Doing it synchronously

			// A failed load is only logged; execution continues and still returns a texture.
			if (!string.IsNullOrEmpty(dl.error)) {
				UnityEngine.Debug.LogError(dl.error);
			}

			dl.LoadImageIntoTexture(t);
			dl.Dispose();
			t.filterMode = filterMode;
			
			return t;
		}

		public static Sprite LoadSprite(string path, int pixelsPerUnit = 100, float pivotX = 0.5f, float pivotY = 0.5f, FilterMode filterMode = UnityEngine.FilterMode.Point) {
			var t = LoadTexture(path, filterMode);
			
			return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(pivotX, pivotY), pixelsPerUnit);
		}

		public static AudioClip LoadSound(string path) {
			var dl = new WWW(FilePrefix + path);
			while (!dl.isDone) {} // Doing it synchronously

			if (!string.IsNullOrEmpty(dl.error)) {
				UnityEngine.Debug.LogError(dl.error);
			}

			AudioClip clip;
			// Matches the extension anywhere in the lowercased path, not just at the end, and the
			// first match in this order wins.
			if (path.ToLower().Contains(".ogg")) {
				clip = dl.GetAudioClip(false, false, AudioType.OGGVORBIS);
			} else if (path.ToLower().Contains(".wav")) {
				clip = dl.GetAudioClip(false, false, AudioType.WAV);
			} else if (path.ToLower().Contains(".xm")) {
				clip = dl.GetAudioClip(false, false, AudioType.XM);
			} else if (path.ToLower().Contains(".it")) {
				clip = dl.GetAudioClip(false, false, AudioType.IT);
			} else if (path.ToLower().Contains(".mod")) {
				clip = dl.GetAudioClip(false, false, AudioType.MOD);
			} else {
				// Any other extension leaves the audio type for Unity to infer.
				clip = dl.GetAudioClip(false, false);
			}
			dl.Dispose();

			return clip;
		}

		public static string RemoveComments(string file) {
			// Multiline makes $ match each line end, so everything from "//" to the end of that
			// line is dropped, even inside quoted strings.
			return Regex.Replace(file, @"\/{2}.*$", "", RegexOptions.Multiline);
		}
	}
}
