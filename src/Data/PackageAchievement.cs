namespace Data {
	public class PackageAchievement {
		[System.Serializable]
		public class Record {
			public bool isClear;
			public bool isPerfect;
		}

		// count : clears (or perfects) over all packages needed for the achievement ids below
		public int count;
		public string clear;
		public string perfect;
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
