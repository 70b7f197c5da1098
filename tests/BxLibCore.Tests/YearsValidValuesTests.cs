using System;
using System.Linq;
using ValmeTor.UISupport;
using Xunit;

public class YearsValidValuesTests
{
    // The year list of the shift plan: the five past years newest first, then this year and the next ten.
    [Fact]
    public void ListsPastYearsDescendingThenCurrentAndNextTen()
    {
        int year = DateTime.Now.Year;
        var expected = Enumerable.Range(year - 5, 5).Reverse().Concat(Enumerable.Range(year, 11)).Select(y => y.ToString());

        Assert.Equal(expected, BxYearsValidValues.Me.Keys);
        Assert.Equal((year + 10).ToString(), BxYearsValidValues.Me[(year + 10).ToString()]);
    }
}
