using UnityEngine;

namespace FrigateFramework {
	public class Range {
		public readonly float Min;
		public readonly float Max;

		public Range(float min, float max) {
			Min = min;
			Max = max;
		}

		/// <summary>
		///   Min to Max, both included
		/// </summary>
		public float RandomFloat() {
			return Random.Range(Min, Max);
		}

		/// <summary>
		///   Whole numbers from Min to Max (rounded), both included: (10, 100) gives 10 to 100
		/// </summary>
		public int RandomInt() {
			return Random.Range(Mathf.RoundToInt(Min), Mathf.RoundToInt(Max) + 1);
		}
	}
}
