namespace Data {
	public class Root {
		public Options options;
		public PackageTables packageTables;

		public Level currentLevel;
		public Level currentTimeAttackLevel;
		public Package currentPackage;
		public Package currentTimeAttackPackage;

		/// <summary>
		/// Loads every saved record (DataContainer calls this once the data is read).
		/// </summary>
		public void LoadContext() {
			options.LoadContext();
			packageTables.LoadContext();
			currentTimeAttackPackage = packageTables.trialPackages[packageTables.record.trialPackage];
		}

		/// <summary>
		/// Wipes the progress: levels, packages, time attacks and achievements. Options stay.
		/// </summary>
		public void ResetRecord() {
			foreach(Package package in packageTables.packages)
				package.ResetRecord();
			foreach(Package package in packageTables.trialPackages)
				package.ResetRecord();
			foreach(PackageAchievement achievement in packageTables.achievements) {
				achievement.record = new PackageAchievement.Record();
				achievement.SaveContext();
			}
		}
	}
}
