using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Newtonsoft.Json.Linq;

namespace FrigateFramework {
	/// <summary>
	///   The records of GameData/*.json: one file a type, each an array of records with a "ClassName"
	/// </summary>
	public static class GameData {
		private static readonly Dictionary<string, GameDataPointer[]> types = new Dictionary<string, GameDataPointer[]>();

		public static bool LoadingDone { get; private set; }
		/// <summary>
		///   FNV-1a over the file names and texts in sorted file order, used as the network version
		/// </summary>
		public static int Hash { get; private set; }

		/// <summary>
		///   The records of a type, the "default" one first; none for an unknown type
		/// </summary>
		public static GameDataPointer[] GetType(string type) {
			GameDataPointer[] records;
			return types.TryGetValue(type, out records) ? records : new GameDataPointer[0];
		}

		/// <summary>
		///   Forgets what was loaded, then each MoveNext reads one file; the last step sets LoadingDone
		/// </summary>
		public static IEnumerator<LoadingStatus> GetLoader() {
			types.Clear();
			LoadingDone = false;
			Hash = 0;
			return Load();
		}

		private static IEnumerator<LoadingStatus> Load() {
			var files = Directory.GetFiles(IO.GameDataPath, "*.json").OrderBy(f => Path.GetFileName(f), System.StringComparer.Ordinal).ToArray();
			var hash = 2166136261u;

			for (var i = 0; i < files.Length; i++) {
				var text = IO.LoadTextFile(files[i]);
				var element = new GameDataElement(Path.GetFileNameWithoutExtension(files[i]), IO.RemoveComments(text));
				Parse(element);

				foreach (var b in Encoding.UTF8.GetBytes(element.Type + "\n" + text)) {
					hash = unchecked((hash ^ b) * 16777619u);
				}

				yield return new LoadingStatus(i + 1, files.Length, element.Type);
			}

			Hash = unchecked((int)hash);
			LoadingDone = true;
			yield return new LoadingStatus(files.Length, files.Length, "Done");
		}

		private static void Parse(GameDataElement element) {
			var records = JArray.Parse((string)element.Value).Select(r => new GameDataPointer((JObject)r)).ToList();
			var defaults = records.FirstOrDefault(r => r.ClassName == "default");

			if (defaults != null) {
				records.Remove(defaults);
				records.Insert(0, defaults);
				records.ForEach(r => r.Default = r == defaults ? null : defaults);
			}

			types[element.Type] = records.ToArray();
		}
	}
}
