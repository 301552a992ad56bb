namespace Data {
	public class Package {
		[System.Serializable]
		public class PackageRecordData {
			public int countClear;
			public int countPerfect;
			public float scoreCurrent;
			public bool isClear;
			public bool isPerfect;
			public int page;
		}

		public int num;			// index of its achievement entry
		public string name;
		public string display;
		public string description;
		public byte[] color;	// RGBA
		public string clear;	// achievement ids
		public string perfect;
		public string iap;		// shop item id, null for a free package
		public int count;		// number of levels
		public LevelTables levelTables;
		public TimeAttack[] timeAttack;
		public string key;
		public PackageRecordData record = new PackageRecordData();

		public TimeAttack currentTimeAttack;

		/// <summary>
		/// Recounts the record from the level records; true when anything changed.
		/// </summary>
		public bool SyncStatistics() {
			PackageRecordData r = new PackageRecordData();
			r.countClear = levelTables.CountClear();
			r.countPerfect = levelTables.CountPerfect();
			r.scoreCurrent = levelTables.ScoreCurrent();
			// isClear and isPerfect say the achievement was reported; only its callback sets them
			r.isClear = record.isClear;
			r.isPerfect = record.isPerfect;
			r.page = record.page;
			bool changed = r.countClear != record.countClear || r.countPerfect != record.countPerfect
				|| r.scoreCurrent != record.scoreCurrent;
			record = r;
			return changed;
		}

		public void LoadContext() {
			record = TableRecord.LoadRecord<PackageRecordData>(key, false, false, true);
			// the all-packages entry has no levels
			if(levelTables.levels != null) {
				for(int i = 0; i < levelTables.levels.Length; i++) {
					levelTables.levels[i].num = i;
					levelTables.levels[i].LoadContext();
				}
			}
			if(timeAttack != null) {
				foreach(TimeAttack t in timeAttack)
					t.LoadContext();
			}
		}

		public void ResetRecord() {
			levelTables.ResetRecord();
			record = new PackageRecordData();
			SaveContext();
			if(timeAttack != null) {
				foreach(TimeAttack t in timeAttack) {
					t.record = new TimeAttack.Record();
					t.SaveContext();
				}
			}
		}

		public void SaveContext() {
			TableRecord.SaveRecord(key, record, false, false, true);
		}
	}
}
