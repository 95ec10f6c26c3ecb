using System;

namespace FrigateFramework {
	public class LoadingStatus {
		/// <summary>
		///   Current progress
		/// </summary>
		public readonly int Current;
		/// <summary>
		///   Maximum possible progress
		/// </summary>
		public readonly int Max;
		/// <summary>
		///   Optional string of what is loading
		/// </summary>
		public readonly string String;

		/// <summary>
		/// No check ties current to max; callers decide the range.
		/// </summary>
		public LoadingStatus(int current, int max, string s) {
			Current = current;
			Max = max;
			String = s;
		}
	}

	public enum Command {
		Add,
		Modify,
		Remove,
	}
}
