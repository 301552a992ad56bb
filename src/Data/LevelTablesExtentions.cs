/*
 * Aggregates level records across a LevelTables: it resets every record, counts cleared levels
 * (best above zero) and perfect ones, and compares those counts with the number of levels.
 */
namespace Data
{
	public static class LevelTablesExtentions 
	{
		public static void ResetRecord(this LevelTables _this)
		{
			// Only this method guards against a null levels array; the others read levels
			// directly.
			if(_this.levels != null)
			{
				foreach(Level level in _this.levels)
					level.ResetRecord();
			}				
		}  
		
		//-------------------------------------------------------------------------

		public static float ScoreTotal(this LevelTables _this)
		{
			return _this.levels.Length * 1f;
		}

		//-------------------------------------------------------------------------

		public static float ScoreCurrent(this LevelTables _this)
		{
			float current = 0f;
			// Levels with no stored best add nothing and every other level adds one point, so the
			// result runs from 0 to ScoreTotal.
			foreach(Level level in _this.levels)
			{
				if(level.record.best <= 0)
					continue;
				
				current += level.IsPerfect() ? 1f : 1f;
			}
			return current;
		}

        //-------------------------------------------------------------------------

        public static int CountClear(this LevelTables _this)
        { 
            int countClear = 0; 
			foreach(Level level in _this.levels)
			{
				if(level.record.best <= 0)
					continue;
				
				++countClear;
			}
            return countClear;
        }

        //-------------------------------------------------------------------------

        public static bool IsClear(this LevelTables _this)
        {
            // With an empty levels array both counts are zero, so this and IsPerfect return true.
            return _this.CountClear() == _this.levels.Length;
        }

        //-------------------------------------------------------------------------

        public static int CountPerfect(this LevelTables _this)
        {
            int countPerfect = 0;
			foreach(Level level in _this.levels)
			{
				if(level.record.best <= 0)
					continue;

                // IsPerfect already requires a nonzero best, so the check above only skips
                // unplayed levels earlier.
                if(!level.IsPerfect())
                    continue;
            
                ++countPerfect;
			}       
            
            return countPerfect;
        }

        //-------------------------------------------------------------------------

        public static bool IsPerfect(this LevelTables _this)
        {
            return _this.CountPerfect() == _this.levels.Length;
        }
	}
}
