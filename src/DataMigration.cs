/*
 * On first launch, when no "DataMigrationVersion" preference exists, this copies saved progress
 * from XML record files in persistentDataPath into the in-memory Data tables. Each updated entry
 * is persisted with SaveContext. Level records are migrated first, then package records, then
 * time-attack records. Achievements are reported last, so they are judged on the migrated values.
 * A marker string is stored at the end, so a finished migration does not run again.
 */
using UnityEngine;
using Data;

public class DataMigration : MonoBehaviour {
	void Start () {
		// The marker is written only after every step returns, so an exception partway through
		// leaves the key absent and the migration runs again on the next launch.
		if(PlayerPrefs.HasKey("DataMigrationVersion") == false)
		{
			Data.Package[] packages = DataContainer<Data.Root>.Data.packageTables.packages;

			MigrationSubLevel(packages);
			MigrationLevel(packages);

			MigrationTimeAttackRecord();
			MigrationAchievement();

			// Only the presence of this key is checked; its value (English app name plus bundle
			// version) is informational.
			var migrationVersion = string.Format("{0} v{1}",
			                                     AutoActivatorSingleton<PlatformInfo>.Instance.appName.EN, 
			                                     PriveLio.NativeInterface.GetBundleVersion());

			PlayerPrefs.SetString("DataMigrationVersion", migrationVersion);
			
		}
	}

	private void MigrationSubLevel(Data.Package[] packages)	// 하위 레벨의 기록을 마이그레이션한댜
	{
		for(int i=0;i<packages.Length;i++)
		{
			Data.LevelTables levelTables = packages[i].levelTables;
			
			string portableUrl = Application.persistentDataPath + "//" + packages[i].name + "_records.xml";
			
			// If the first load sets lastException, the file is loaded again with the final
			// argument false, and that second result is used as is.
			LevelRecords records = TableRecord.LoadRecord<LevelRecords>(portableUrl, true, true, true);
			if(TableRecord.lastException)
			{
				records = TableRecord.LoadRecord<LevelRecords>(portableUrl, true, true, false);
			}
			
			// Records are matched to levels by position, so record j goes to levels[j]. Entries
			// still locked are skipped and keep their current table values.
			for(int j=0; j < records.list.Count; j++)
			{
				if(records.list[j].locked == false)
				{
					levelTables.levels[j].record.best = records.list[j].best;
					levelTables.levels[j].record.locked = records.list[j].locked;
					levelTables.levels[j].SaveContext();
				}
			}
		}
	}

	private void MigrationLevel(Data.Package[] packages) // 상위 레벨의 기록을 마이그레이션한다.
	{
		string portableUrl = Application.persistentDataPath + "//package_records.xml";
		
		PackageRecords records = TableRecord.LoadRecord<PackageRecords>(portableUrl, true, true, true);
		if(TableRecord.lastException)
		{
			records = TableRecord.LoadRecord<PackageRecords>(portableUrl, true, true, false);
		}
		
		PackageRecord record = null;
		for(int i=0; i < records.list.Count; i++)
		{
			record = records.list[i];
			// The aggregate "all_packages" entry and packages with no clears are skipped, since
			// they carry nothing to copy.
			if(record.name == "all_packages" || record.countClear <= 0)
				continue; // 또는 전부 초기값일때

			for(int j=0;j<packages.Length;j++)
			{
				// Records are matched to packages by name rather than by index.
				if(record.name == packages[j].name)
				{
					packages[j].record.countClear = record.countClear;
					packages[j].record.countPerfect = record.countPerfect;
					packages[j].record.scoreCurrent = record.scoreCurrent;
					packages[j].record.countClear = record.countClear;
					packages[j].record.isClear = record.clear;
					packages[j].record.isPerfect = record.perfect;
					packages[j].SaveContext();
				}
			}
		}
	}

	private void MigrationTimeAttackRecord()
	{
		int packageCount = DataContainer<Data.Root>.Data.packageTables.trialPackages.Length;
		for(int i=0;i<packageCount;i++)
		{
			string portableUrl = Application.persistentDataPath + "//time_" + DataContainer<Data.Root>.Data.packageTables.trialPackages[i].name + "_records.xml";
			
			TimeAttackRecords trials = TableRecord.LoadRecord<TimeAttackRecords>(portableUrl, true, true, true);
			if(TableRecord.lastException)
			{
				trials = TableRecord.LoadRecord<TimeAttackRecords>(portableUrl, true, true, false);
			}
			
			// Trial entries also map by position to timeAttack[j], and only counts above zero are
			// copied.
			for(int j=0;j<trials.list.Count;j++)
			{
				if(trials.list[j].count > 0)
				{
					DataContainer<Data.Root>.Data.packageTables.trialPackages[i].timeAttack[j].record.count = trials.list[j].count;
					DataContainer<Data.Root>.Data.packageTables.trialPackages[i].timeAttack[j].SaveContext();
				}
			}
		}
	}
	
	private void MigrationAchievement()
	{
		// Without a signed-in user nothing is reported, and Start still writes the marker, so
		// these reports are not retried here.
		if(Social.localUser.authenticated == false)
			return;

		// Totals span all packages: clear counts of 3 and 5 give 8, which satisfies any global
		// achievement whose count is 8 or less.
		int countClear = 0;
		int countPerfect = 0;
		foreach(Data.Package package in DataContainer<Data.Root>.Data.packageTables.packages)
		{
			countClear += package.record.countClear;
			countPerfect += package.record.countPerfect;
		}

		// global achievement
		foreach(Data.PackageAchievement achievement in DataContainer<Data.Root>.Data.packageTables.achievements)
		{
			ReportProgressGlobal(achievement, countClear, countPerfect);
		}

		// package achievement
		foreach(Data.Package package in DataContainer<Data.Root>.Data.packageTables.packages)
		{
			ReportProgressPackage(package);
		}

	}

	private void ReportProgressGlobal(PackageAchievement achievement, int countClear, int countPerfect)
	{
		// A null or empty id skips the report. The clear and perfect reports are independent, so
		// one achievement can send both.
		if(achievement.clear != null && achievement.clear != string.Empty && achievement.count <= countClear)
		{
			string achievementId = achievement.clear;
			Debug.Log("ReportScore : " + achievementId);
			// ReportProgress completes asynchronously, and the record is flagged and saved only
			// inside the callback on success, so a failed report leaves isClear unchanged.
			Social.ReportProgress(achievementId, 100.0f, (success) => {
				
				Debug.Log("ReportScore : " + achievementId+ "  Result : " + success);
				
				if(success) {
					achievement.record.isClear = true;
					achievement.SaveContext();
				}
			});
		}
		
		if(achievement.perfect != null && achievement.perfect != string.Empty && achievement.count <= countPerfect)
		{
			string achievementId = achievement.perfect;
			Debug.Log("ReportScore : " + achievementId);
			Social.ReportProgress(achievementId, 100.0f, (success) => {
				
				Debug.Log("ReportScore : " + achievementId+ "  Result : " + success);
				
				if(success)
				{
					achievement.record.isPerfect = true;
					achievement.SaveContext();
				}
			});
		}
	}

	private void ReportProgressPackage(Data.Package package)
	{
		// 클리어 보고 
		if(package.clear != null && package.clear != string.Empty && package.levelTables.IsClear())
		{
			string achievementId = package.clear;
			
			Debug.Log("ReportScore : " + achievementId);
			
			Social.ReportProgress(achievementId, 100.0f, (success) => {
				
				Debug.Log("ReportScore : " + achievementId+ "  Result : " + success);
				
				if(success)
				{
					package.record.isClear = true;
					package.SaveContext();
				}
			});
		}
		
		// 퍼펙트 보고
		if(package.perfect != null && package.perfect != string.Empty && package.levelTables.IsPerfect() )
		{
			string achievementId = package.perfect;
			
			Debug.Log("ReportScore : " + achievementId);
			
			Social.ReportProgress(achievementId, 100.0f, (success) => {
				
				Debug.Log("ReportScore : " + achievementId+ "  Result : " + success);
				
				if(success) 
				{
					package.record.isPerfect = true;
					package.SaveContext();
				}
			});
		}
	}

}
