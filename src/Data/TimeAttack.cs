/*
 * A timed challenge of a package with its count record, loaded and saved under key like the other
 * data records.
 */
namespace Data {
	public class TimeAttack {
		[System.Serializable]
		public class Record {
			// negative : no record yet
			public int count = -1;
		}

		public string name;
		public string title;
		public int time;	// seconds
		public string key;
		public Record record = new Record();

		public void LoadContext() {
			record = TableRecord.LoadRecord<Record>(key, false, false, true);
		}

		public void SaveContext() {
			TableRecord.SaveRecord(key, record, false, false, true);
		}
	}
}
