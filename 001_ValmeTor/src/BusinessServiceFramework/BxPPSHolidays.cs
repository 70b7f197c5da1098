using System;
using System.Collections.Generic;

using BxDALInterfaces;
using BxPPS_BLL;
using BxLibCore;
using BxLib;
using BxPPSDataSets;
using BxPPSDataSets.BxPPSDataSetTableAdapters;

namespace ValmeTor.BusinessServiceFramework
{
	/// <summary>
	/// This is to keep all Holiday values in memory List of DateTimes that are considered holidays
	///	bunch of bools containing which days are weekends.
	/// This part for querying structures during work day calculation
	/// </summary>
	public class BxPPSHolidays
	{
		/// <summary>
		/// List of DateTimes
		/// To keep all Holidays days
		/// </summary>
		private BxSortedDictionary<DateTime, bool> myHolidays;

		/// <summary>
		/// Bunch of bools
		/// Array containing which days are weekends
		/// </summary>
		private bool[] myWeekends;

		/// <summary>
		/// To map SBO's calendar with proper index to check weekends
		/// </summary>
		protected const int DAYOFWEEKMAPPEDMAX = 7;

		/// <summary>
		/// To map Weekend (long) value to an int for easy date computation
		/// </summary>
		protected int MapDOWVVToInt(BxPPSDataSet.VVDayOfWeekEnum dow)
		{
			switch (dow)
			{
				case BxPPSDataSet.VVDayOfWeekEnum.Monday: { return (1); }
				case BxPPSDataSet.VVDayOfWeekEnum.Tuesday: { return (2); }
				case BxPPSDataSet.VVDayOfWeekEnum.Wednesday: { return (3); }
				case BxPPSDataSet.VVDayOfWeekEnum.Thursday: { return (4); }
				case BxPPSDataSet.VVDayOfWeekEnum.Friday: { return (5); }
				case BxPPSDataSet.VVDayOfWeekEnum.Saturday: { return (6); }
				case BxPPSDataSet.VVDayOfWeekEnum.Sunday: { return (7); }
				default: { throw new Exception("Shouldn't happen"); }
			}
		}
		
		/// <summary>
		/// To map the Int representation of Day Of Week as defined in SBO to an index used in System.DayOfWeek
		/// </summary>
		protected int MapIntDOWToDotNetWeekendIndex(int dowInt)
		{
			switch (dowInt)
			{
			            case 1: { return ((int)DayOfWeek.Monday); }
						case 2: { return ((int)DayOfWeek.Tuesday); }
						case 3: { return ((int)DayOfWeek.Wednesday); }
						case 4: { return ((int)DayOfWeek.Thursday); }
						case 5: { return ((int)DayOfWeek.Friday); }
						case 6: { return ((int)DayOfWeek.Saturday); }
						case 7: { return ((int)DayOfWeek.Sunday); }
						default: { throw new Exception("Shouldn't happen"); }
			}
		}
		
		/// <summary>
		/// Loads the holiday dates and the weekend days for the given holiday code.
		/// </summary>
		public BxPPSHolidays(BxPPS_BLLModulesManager BLLModulesManager, BxDBConnectionParams dbConnectionParams, string holidayCode)
		{
			BxPPSDataSet.HolidaysDataTable dt = BLLModulesManager.GetBLLModule().HolidayDatesQueryByHolidayCode(dbConnectionParams, holidayCode);
			
			BxPPSDataSet.HolidayYearsDataTable dtHldYr = BLLModulesManager.GetBLLModule().HolidayGetByHolidayCode(dbConnectionParams, holidayCode);
			
			// Only the first holiday record is read for the weekend settings. If there is none,
			// the calendar cannot be built at all.
			if (dtHldYr == null || dtHldYr.Count <= 0)
				throw new Exception("Cannot load holiday record from OHLD for HolidayCode=" + holidayCode);
			
			int weekendFromInt = MapDOWVVToInt((dtHldYr.Rows[0] as BxPPSDataSet.HolidayYearsRow).WeekendFromSBO);
			int weekendToInt = MapDOWVVToInt((dtHldYr.Rows[0] as BxPPSDataSet.HolidayYearsRow).WeekendToSBO);
			bool ignoreWeekend = (dtHldYr.Rows[0] as BxPPSDataSet.HolidayYearsRow).IgnoreWeekendSBO;
			
			// Indexed by the System.DayOfWeek value, 0 for Sunday to 6 for Saturday, so seven
			// slots cover every day.
			myWeekends = new bool[DAYOFWEEKMAPPEDMAX];
			myHolidays = new BxSortedDictionary<DateTime, bool>();
			
			//IF ignoreWeekend is true then don't set up any Wknd filter
			if(!ignoreWeekend)
			{
				// Walks forward from the first weekend day to the last, wrapping from Sunday (7)
				// back to Monday (1). With Saturday to Monday it marks 6, 7 and then 1, so a range
				// may cross the week boundary.
				while (weekendFromInt != weekendToInt)
				{
					myWeekends[MapIntDOWToDotNetWeekendIndex(weekendFromInt)] = true;
					weekendFromInt++;
					if (weekendFromInt == 8)
						weekendFromInt = 1;
				}
				// The loop stops before marking the last day, so it is marked here. When from and
				// to are equal, only that one day becomes a weekend day.
				myWeekends[MapIntDOWToDotNetWeekendIndex(weekendFromInt)] = true;
			}
			
			if(dt != null && dt.Count > 0)
			{
			    foreach (BxPPSDataSet.HolidaysRow dr in dt.Rows)
			    {
			        // Each holiday row is a date range with both ends included. Every day in it is
			        // stored at midnight so lookups by date ignore the time of day.
			        for(DateTime runIter = dr.StartDateSBO; runIter <= dr.EndDateSBO; runIter = runIter.AddDays(1))
			        {
			            // Overlapping holiday ranges would add the same date twice, and this check
			            // skips those repeats.
			            if (!myHolidays.ContainsKey(runIter.Date))
			                myHolidays.Add(runIter.Date, true);    
			        }
			    }
			}
		}

		/// <summary>
		/// This method returns a DateTime added by numberOfDays, already skipping weekdays and 'Holidays'
		/// So if you're looking for the next possible logical workdate for some process , then use this function
		/// </summary>
		public DateTime GetWorkdayFrom(DateTime fromDate, int days)
		{
			int sign = 1;
			if (days < 0)
				sign = -1;
			// Steps one calendar day at a time in the direction of the sign, and counts a step
			// only when the day is neither a weekend nor a holiday. If days is 0, fromDate comes
			// back unchanged with its time kept, even on a non-working day. If every weekday is a
			// weekend, this loop never ends.
			while (days != 0)
			{
				// The start date itself is never counted. Friday plus 1 with a Saturday to Sunday
				// weekend gives Monday.
				fromDate = fromDate.AddDays(sign);
				if (!myWeekends[(int)fromDate.DayOfWeek] && !myHolidays.ContainsKey(fromDate.Date))
					days += -sign;
			}
			
			return fromDate;
		}
		
		/// <summary>
		/// This method checks given date is weekend or not
		/// </summary>
		public bool IsWeekend(DateTime date)
		{
			// Only the weekday is checked here. Holidays are not taken into account.
			return myWeekends[(int)date.DayOfWeek];
		}
		
		/// <summary>
		/// This method checks given date is holiday or not
		/// </summary>
		public bool IsHoliday(DateTime date)
		{
			return myHolidays.ContainsKey(date.Date);
		}

		/// <summary>
		/// To Check whether a specific day of the week is a Weekend/Holiday(non-working day)
		/// </summary>
		public bool IsWeekNonWorkingDay(DayOfWeek weekDay)
		{
			return myWeekends[(int)weekDay];
		}
		
		/// <summary>
		/// Property that holds all the List of dates that are considered holidays (from SBO)
		/// </summary>
		public List<DateTime> HolidayDateList
		{ 
			get 
			{
				// Returns a new list on each call, so changes to it do not reach the stored
				// holidays.
				var lstHoliday = new List<DateTime>();
				foreach (var dt in myHolidays.Keys)
				{
					lstHoliday.Add(dt.Date);
				}
				
				return lstHoliday;
			}
		}
	}
}
