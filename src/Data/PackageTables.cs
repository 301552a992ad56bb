/*
 * All packages, trial packages and achievements, with a record of the chosen trial package and
 * page; LoadContext loads this record and then each child's.
 */
namespace Data {
	public class PackageTables {
		[System.Serializable]
		public class PackageTablesRecordData {
			/// <summary>
			/// Index into trialPackages; Root.LoadContext uses it to pick the current time attack
			/// package.
			/// </summary>
			public int trialPackage;
			public int page;
		}

		public Package[] packages;
		public Package[] trialPackages;
		public PackageAchievement[] achievements;
		public string key;
		public PackageTablesRecordData record = new PackageTablesRecordData();

		public void LoadContext() {
			record = TableRecord.LoadRecord<PackageTablesRecordData>(key, false, false, true);
			foreach(Package package in packages)
				package.LoadContext();
			foreach(Package package in trialPackages)
				package.LoadContext();
			foreach(PackageAchievement achievement in achievements)
				achievement.LoadContext();
		}

		public void SaveContext() {
			TableRecord.SaveRecord(key, record, false, false, true);
		}
	}
}
