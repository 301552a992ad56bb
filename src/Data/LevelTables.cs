/*
 * One package's page titles and its levels, from the level data.
 */
namespace Data {
	public class LevelTables {
		public class Page {
			public int num;
			public string title;
			public string comment;
		}

		public Page[] pages;
		public Level[] levels;
	}
}
