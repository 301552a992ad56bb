/*
 * A level's puzzle layout from the level data with its saved record; LoadContext replaces the
 * record with the one stored under key, and SaveContext writes it back.
 */
namespace Data {
	public class Level {
		[System.Serializable]
		public class Record {
			public string name;
			public int best;
			/// <summary>
			/// A fresh Record starts locked.
			/// </summary>
			public bool locked = true;
			public bool solution;
		}

		public int width;
		public int height;
		public byte[][] flows;
		public byte[] bridge;
		public byte[] block;
		public byte[] bend;
		public byte[] cross;
		public string key;

		// num is the position in its table, fillRate is set by PuzzleCtrl
		public int num;
		public float fillRate;
		public Record record = new Record();

		public void LoadContext() {
			record = TableRecord.LoadRecord<Record>(key, false, false, true);
		}

		public void SaveContext() {
			TableRecord.SaveRecord(key, record, false, false, true);
		}
	}
}
