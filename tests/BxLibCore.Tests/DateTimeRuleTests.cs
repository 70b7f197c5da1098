/*
 * Checks the time and date helpers: times are kept as hhmm integers, arithmetic and differences
 * wrap at midnight, and CleanNumber tells grouping from decimal separators.
 */
using System;
using BxLibCore;
using Xunit;

namespace BxLibCore.Tests
{
    public class DateTimeRuleTests
    {
        [Fact]
        public void TimesParseFromClientFormatsAndRejectImpossibleTimes()
        {
            Assert.Equal(705, BxCoreUtility.TimeParse("7:05").SBOInternalFormatInteger);
            Assert.Equal("14:30", new BxTime(1430).SBODisplayFormat);
            Assert.True(BxCoreUtility.TimeParse("25:00").IsNull());
            Assert.True(BxCoreUtility.TimeParse("").IsNull());
        }

        [Fact]
        public void DifferenceRunsOverMidnightAndLaterTimeComparesAsExactlyOne()
        {
            // The span from 22:00 to 06:00 wraps past midnight: 2 + 6 hours = 8 hours = 28800
            // seconds.
            Assert.Equal(8 * 3600, BxTime.GetDifferenceInSeconds(new BxTime(22, 0), new BxTime(6, 0)));
            Assert.Equal(1, new BxTime(10, 0).CompareTo(new BxTime(9, 59)));
            Assert.Equal(new BxTime(0, 10), new BxTime(23, 50).AddMinutes(20));
        }

        [Fact]
        public void DatesJoinWithTimesAndUnreadableDatesGiveNullDate()
        {
            DateTime date;
            Assert.True(BxCoreUtility.DateTryParse("20240131", out date));
            // The date carries 03:00 after AddHours, yet the result shows 9:15, so the time part
            // is replaced, not added.
            Assert.Equal(new DateTime(2024, 1, 31, 9, 15, 0), BxCoreUtility.JoinDateTimeComposite(date.AddHours(3), new BxTime(915)));
            Assert.False(BxCoreUtility.DateTryParse("31/31/2024", out date));
            // A failed parse leaves the out value at the null date.
            Assert.True(BxCoreUtility.IsNullDate(date));
            Assert.Equal("20240131", new TxDate("2024-01-31").date);
        }

        [Fact]
        public void CleanNumberTellsGroupingFromDecimalSeparators()
        {
            // With true, the dot groups, the comma marks decimals, the unit text is dropped and
            // the result uses a dot. With false, the separators stay as typed.
            Assert.Equal("1234.50", BxCoreUtility.CleanNumber("1.234,50 EUR", true));
            Assert.Equal("1234", BxCoreUtility.CleanNumber("1,234", true));
            Assert.Equal("-2.5", BxCoreUtility.CleanNumber("- 2,5", true));
            Assert.Equal("1.234,50", BxCoreUtility.CleanNumber("1.234,50 EUR", false));
        }
    }
}
