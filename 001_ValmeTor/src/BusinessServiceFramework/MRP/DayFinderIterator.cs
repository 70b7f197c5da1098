using BxLibCore;
using BxDALInterfaces;
using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework.MRP
{
    /// <summary>
    /// Finds the earliest feasible day: doubles the probe from the start day until a day passes,
    /// then bisects between the last failing and last passing day.
    /// </summary>
    public class DayFinderIterator
    {
        private int myImpossibleDay;
        private int myPossibleDay;
        private int myMaxLimitDays;

        private bool myPossibleDayConfirmed;
        private int myProbeDay;

        public DayFinderIterator(int startDay, int maxLimitDay)
        {
            myImpossibleDay = 0;
            myPossibleDay = startDay;
            myMaxLimitDays = maxLimitDay;
            myPossibleDayConfirmed = false;
        }

        public int GetNextTestDay()
        {
            // The search ends once the failing and a confirmed passing bound are adjacent; -1 signals no
            // further day to test.
            if (myPossibleDay - myImpossibleDay <= 1 && (myPossibleDayConfirmed || myPossibleDay <= myImpossibleDay))
                return -1;
            else
            {
                // Before any day has passed, the probe is the doubled candidate itself; afterwards
                // it is the midpoint, e.g. bounds 4 and 8 give 6.
                if (myPossibleDayConfirmed)
                    myProbeDay = myImpossibleDay + (myPossibleDay - myImpossibleDay) / 2;
                else
                    myProbeDay = myPossibleDay;

                // A probe past the limit ends the search and stores the probe as the passing
                // bound, so GetResultDay then returns -1.
                if (myProbeDay > myMaxLimitDays)
                {
                    myPossibleDay = myProbeDay; // <---- !!!!! pozor na inverziu a tuto rovnostz
                    return -1;
                }
                else
                    return myProbeDay;
            }
        }

        public void UpdateWithCheckResult(bool isPossibleAllocation)
        {
            if (isPossibleAllocation)
            {
                myPossibleDayConfirmed = true;
                myPossibleDay = myProbeDay;
            }
            else
            {
                if (myPossibleDayConfirmed)
                    myImpossibleDay = myProbeDay;
                else
                {
                    // Doubling the failed probe as the next candidate, capped at the limit, e.g. a failing day 5 makes
                    // 10 the next probe and 5 the failing bound.
                    myPossibleDay = (myProbeDay < myMaxLimitDays && myProbeDay * 2 > myMaxLimitDays) ? myMaxLimitDays : myProbeDay * 2;
                    myImpossibleDay = myProbeDay;
                }
            }
        }


        /// <summary>
        /// Returns -1 when the only candidate left lies beyond the limit.
        /// </summary>
        public int GetResultDay()
        {
            if (myPossibleDay > myMaxLimitDays)
                return -1;
            else
                return myPossibleDay;
        }
    }   
}
