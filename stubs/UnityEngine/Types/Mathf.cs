// Stand-in for Unity's Mathf and Random (the engine is not available here).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Abs(float v) => Math.Abs(v);
		public static int Abs(int v) => Math.Abs(v);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Sin(float f) => (float)Math.Sin(f);
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// Unity's Random.seed can also be read; here it can only be set, which restarts the
		/// System.Random from that seed.
		/// </summary>
		public static int seed { set { rng = new System.Random(value); } }
		public static float value => (float)rng.NextDouble();
		// float range includes max, int range excludes it
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	}
}
