using System.Globalization;

namespace FrigateFramework {
	public static class Converter {
		/// <summary>
		///   Throws on text that is not a whole number
		/// </summary>
		public static int StringToInt(string s) {
			return int.Parse(s, CultureInfo.InvariantCulture);
		}
	}
}
