/*
 * Holds shared game settings as public static fields: default field size, in-app purchase product
 * identifiers, an indexed palette of flow colors, and a default Level that the static constructor
 * builds once, before any member is first used.
 */
using UnityEngine;

namespace Data {
	public static class Const {

		/// <summary>
		/// Default size of the playing field
		/// </summary>
		public static int levelWidth = 5;
		public static int levelHeight = 6;
		public static int levelPageCount = 5;
	
		//product
		public static string iapAllPackages = "all_packages";
		public static string iapAdFree = "AdFree";
		
		/// <summary>
		/// Components run from 0 to 1, so 0–255 values are divided by 255, e.g. 128f/255f is about
		/// 0.502, and the three-argument constructor sets alpha to 1.
		/// </summary>
		public static Color[] FlowColors = new Color[] { new Color(0.0f, 1.0f, 0.0f),		//green 0
														new Color(245f/255f, 10f/255f, 10f/255f),	//red 1
														new Color(1.0f, 1.0f, 0.0f),	//yellow 2
														new Color(0.0f, 0.0f, 1.0f),	//blue 3
														new Color(1.0f, 128f/255f, 0.0f),	//orange 4
														new Color(0.0f, 1.0f, 1.0f),	//cyan 5
														new Color(1.0f, 0.0f, 1.0f),	//pink 6 
														new Color(128f/255f, 0.0f, 0.0f),	//marron 7
														new Color(128f/255f, 0.0f, 128f/255f),	//purple 8
														new Color(1.0f, 1.0f, 1.0f),	//white 9
														new Color(128f/255f, 128f/255f, 128f/255f),	//gray 10
														new Color(0.0f, 128f/255f, 0.0f),	//dark green 11
														new Color(128f/255f, 128f/255f, 0.0f),	//oliv 12
														new Color(0.0f, 0.0f, 128f/255f),	//navy blue 13
														new Color(0.0f, 128f/255f, 128f/255f),	//	dark cyan 14
														new Color(1.0f, 0.0f, 128f/255f),	//crimson	15
														new Color(128f/255f, 1.0f, 0.0f),	//	chartreuse 16
														new Color(128f/255f, 0.0f, 1.0f),	//medium purple 17
														new Color(0.0f, 1.0f, 128f/255f),	//spring green 18
														new Color(0.0f, 128f/255f, 1.0f),	//	dodger blue 19
														new Color(1.0f, 1.0f, 128f/255f)		// canary 20
														};

		public static Level defaultLevelTable;

		static Const() {
			defaultLevelTable = new Level();
			Level lvl = defaultLevelTable;
			lvl.num = 0;
			// This level is 5 by 5, unlike the 5 by 6 default of levelWidth and levelHeight.
			lvl.width = 5;	
			lvl.height = 5;
			lvl.fillRate = 100.0f;
			// Jagged array, so each inner array keeps its own length, here 7, 5, 3 and 3 entries.
			lvl.flows = new byte[][]{new byte[]{15, 20, 24, 14, 13, 8, 7},
									 new byte[]{0, 10, 11, 16, 18},
									 new byte[]{1, 11, 12},
									 new byte[]{9, 4, 2}};
			lvl.bend = new byte[]{11};
		}
	}
}
