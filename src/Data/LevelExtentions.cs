/*
 * Extension methods over a Level, whose flows are byte arrays of cell indices (index = y * width +
 * x). Record helpers compare a record with a fresh default and clear its PlayerPrefs key. Path
 * helpers turn flows into grid points, expand corner lists into unit steps (DeCompress) and reduce
 * step lists back to corners (Compress). GetFillCount adds the board size to counts from the
 * level's other arrays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Data
{
	public static class LevelExtentions 
	{
        /// <summary>
        /// Fresh record used only as the comparison target in ResetRecord.
        /// </summary>
        private static Level.Record defaultRecord = new Level.Record();
		
        /// <summary>
        /// Called as LevelExtentions.Equals(a, b) because a.Equals(b) binds to the instance
        /// object.Equals, which hides an extension of the same name. Records match only if name,
        /// best, locked and solution all match.
        /// </summary>
        public static bool Equals(this Level.Record _this, Level.Record obj)
        {
            if (_this.name != obj.name)
                return false;

            if (_this.best != obj.best)
                return false;

            if (_this.locked != obj.locked)
                return false;

            if (_this.solution != obj.solution)
                return false;

            return true;
        }

        //-------------------------------------------------------------------------

        public static void ResetRecord(this Level _this)
        {
            // An already default record is left alone, so no PlayerPrefs key is deleted and no new
            // record is made.
            if(LevelExtentions.Equals(_this.record, defaultRecord))
                return;

            UnityEngine.PlayerPrefs.DeleteKey(_this.key);
            _this.record = new Level.Record();
        }

           
        //-------------------------------------------------------------------------

        public static bool IsPerfect(this Level _this)
        {  
            // A best of zero means no result is stored. With 4 flows, a best of 4 passes and a
            // best of 5 fails.
            if(_this.record.best == 0)
                return false;

            if(_this.record.best > _this.flows.Length)
                return false;
                   
            return true;                 
        }

		//-------------------------------------------------------------------------

		public static byte[] GetFlow(this Level _this, Point point1, Point point2)
		{		
			// Endpoints are compared in both orders, so reversed points still find the flow. The
			// first match wins, and null means no flow joins the two points.
			for(int i = 0; i < _this.flows.Length; i++)
			{			
                Point __start;
                Point __end;
                GetPairPoints(_this, _this.flows[i], out __start, out __end);
				if(__start == point1 && __end == point2 || __start == point2 && __end == point1)
				{
					return _this.flows[i];
				}
			}

			return null;
		}

        //-------------------------------------------------------------------------

        public static List<Point> ToListPoint(this Level _this, byte[] flow)
        {
            List<Point> list = new List<Point>();
			
			if(flow != null)
			{          
                // flow point
                for(int i = 0; i < flow.Length; i++)
                {
                    // Example with width 5: byte 12 gives x = 2, y = 2. A null flow yields an
                    // empty list.
                    int x = flow[i] % _this.width;
                    int y = flow[i] / _this.width;
                    list.Add(new Point(x,y));
                }
			}
			
            return list;
        }

        //-------------------------------------------------------------------------

        public static List<Point> DeCompress(this Level _this, byte[] flow)
        {
            List<Point> list = _this.ToListPoint(flow);
            return _this.DeCompress(list);
        }

        public static List<Point> DeCompress(this Level _this, List<Point> list)
        {
            List<Point> decompressList = new List<Point>();

            // decompress            
            if(list.Count > 0)
            {
                Point __firstPoint = list[0];    
				Point __next = __firstPoint;
					
                // Steps one cell at a time toward each next point, closing the X gap before the Y
                // gap. Every cell except the target is added, and the target then starts the next
                // leg. Example: (0,0),(2,0),(2,1) expands to (0,0),(1,0),(2,0),(2,1).
                for(int i = 1; i < list.Count; i++)
                {   
                    __next = list[i]; 

                    while(__firstPoint != __next)
                    {
                        decompressList.Add(__firstPoint);

                        if(__firstPoint.X < __next.X) ++__firstPoint.X;
                        else if(__firstPoint.X > __next.X) --__firstPoint.X;
                        else if(__firstPoint.Y < __next.Y) ++__firstPoint.Y;
                        else if(__firstPoint.Y > __next.Y) --__firstPoint.Y;
                    }
                    
                }
                // The final target is added once here; a single-point list yields just that point.
                decompressList.Add(__next);
            }

            return decompressList;
        }     

        //-------------------------------------------------------------------------

        public static List<Point> Compress(this Level _this, List<Point> list)
        {
            List<Point> compresslist = new List<Point>();
            compresslist.AddRange(list);

            int i = 0;
            // Drops the middle of three points whose outer two share a column or row, and advances
            // only when it keeps a point, so a straight run collapses fully. Example:
            // (0,0),(1,0),(2,0),(2,1) becomes (0,0),(2,0),(2,1).
            while(i < compresslist.Count - 2)
            {
                if(compresslist[i].X == compresslist[i+2].X)
                {
                    compresslist.RemoveAt(i+1);
                }
                else if(compresslist[i].Y == compresslist[i+2].Y)
                {
                    compresslist.RemoveAt(i+1);
                }						
                else
                {
                    ++i;
                }
            }
            return compresslist;
        }

		//-------------------------------------------------------------------------

        public static bool GetPairPoints(this Level _this, byte[] flow, out Point start, out Point end)
        {
            start = Point.Empty;
            end = Point.Empty;

            // An empty flow returns false with both points left as Point.Empty.
            if(flow.Length <= 0)
            	return false;

            start.X = flow[0] % _this.width;
            start.Y = flow[0] / _this.width;

            end.X = flow[flow.Length - 1] % _this.width;
            end.Y = flow[flow.Length - 1] / _this.width;

            return true;
        }

		//-------------------------------------------------------------------------

		public static int GetFillCount(this Level _this)
		{
			int duplicate = 0;
			int total = 0;
			List<int> fillIndex = new List<int>();
			for(int i = 0; i < _this.flows.Length; i++)
			{
				byte[] flow = _this.flows[i];
				if(flow.Length <= 0)
					continue;
										
				int startIndex = flow[0];
				int endIndex = flow[flow.Length - 1];

				// Each endpoint index already listed by an earlier flow adds one. Both checks run
				// before this flow's own endpoints are added, so a flow that starts and ends on
				// one cell is not counted against itself.
				if(fillIndex.IndexOf(startIndex) >= 0)
					++duplicate;
				if(fillIndex.IndexOf(endIndex) >= 0)
					++duplicate;
				
				fillIndex.Add(startIndex);
				fillIndex.Add(endIndex);
			}

			int countBridge = _this.bridge == null ? 0 : _this.bridge.Length;
			int countBend = _this.bend == null ? 0 : _this.bend.Length;
			int countCross = _this.cross == null ? 0 : _this.cross.Length;
			int countBlock = _this.block == null ? 0 : _this.block.Length;
			// Null arrays count as zero. Example: 5x5 board, one shared endpoint, two bridges, one
			// block gives 25 + 1 + 2 - 1 = 27.
			total = (_this.width * _this.height) + duplicate + countBridge + countBend + countCross - countBlock;
			return total;
		}
	}
}
