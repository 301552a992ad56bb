/*
 * Player options for sound effects and labels; LoadContext replaces the record from storage under
 * key, and SaveContext stores it.
 */
namespace Data {
	public class Options {
		[System.Serializable]
		public class Record {
			public bool sfx = true;
			public bool label = true;
		}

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
