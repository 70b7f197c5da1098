// Time units of the add-on (each with its length in seconds) and the conversion of times between
// them; the base time unit is the second.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BxDALInterfaces;
using BxLibCore;
using BxPPSDataSets;

namespace BxPPSBLLModules
{
    /// <summary>The time units of the company database with their length in seconds (a copy of the rows read).</summary>
    public class BxTimeUnits : BxPPSDataSet.TimeUnitsDataTable
    {
        public BxTimeUnits(BxPPSDataSet.TimeUnitsDataTable table)
        {
            foreach (BxPPSDataSet.TimeUnitsRow unit in table)
                ImportRow(unit);
            AcceptChanges();
        }

        /// <summary>The length of the unit in seconds.</summary>
        public static decimal SecondsOf(BxPPSDataSet.TimeUnitsRow unit)
        {
            return unit.IsNull("Seconds") ? 0m : Convert.ToDecimal(unit["Seconds"]);
        }

        /// <summary>The unit with the code; an unknown code throws.</summary>
        public BxPPSDataSet.TimeUnitsRow Get(string code)
        {
            BxPPSDataSet.TimeUnitsRow unit = this.FirstOrDefault(u => string.Equals(u.Code, code, StringComparison.OrdinalIgnoreCase));
            if (unit == null || SecondsOf(unit) <= 0m)
                throw new ArgumentException("Unknown time unit: " + code);
            return unit;
        }

        /// <summary>The unit of one second (the base time unit).</summary>
        public BxPPSDataSet.TimeUnitsRow GetSecondsUnit()
        {
            return UnitOf(1m);
        }

        /// <summary>The unit of one day.</summary>
        public BxPPSDataSet.TimeUnitsRow GetDaysUnit()
        {
            return UnitOf(86400m);
        }

        private BxPPSDataSet.TimeUnitsRow UnitOf(decimal seconds)
        {
            BxPPSDataSet.TimeUnitsRow unit = this.FirstOrDefault(u => SecondsOf(u) == seconds);
            if (unit == null)
                throw new InvalidOperationException("No time unit of " + seconds + " seconds");
            return unit;
        }
    }

    public partial class BxUnitConversionModule
    {
        private BxTimeUnits myTimeUnits;

        /// <summary>The time units, read once from the company database.</summary>
        public BxTimeUnits TimeUnits
        {
            get
            {
                if (myTimeUnits == null)
                    myTimeUnits = new BxTimeUnits(myModule.TimeUnitsQueryAll(myModule.DBConnectionParams));
                return myTimeUnits;
            }
        }

        /// <summary>Forgets the time units read, so that the next use reads them again.</summary>
        public void Refresh()
        {
            myTimeUnits = null;
        }

        /// <summary>A time in the unit as seconds.</summary>
        public decimal ConvertToBaseTime(decimal value, string timeUnit)
        {
            return value * BxTimeUnits.SecondsOf(TimeUnits.Get(timeUnit));
        }

        /// <summary>A time in seconds in the unit.</summary>
        public decimal ConvertFromBaseTime(decimal seconds, string timeUnit)
        {
            return seconds / BxTimeUnits.SecondsOf(TimeUnits.Get(timeUnit));
        }

        /// <summary>A time in one unit in another.</summary>
        public decimal ConvertFromTo(decimal value, string fromUnit, string toUnit)
        {
            return ConvertFromBaseTime(ConvertToBaseTime(value, fromUnit), toUnit);
        }
    }

    public partial class BxPPSBLLModule
    {
        public BxPPSDataSet.TimeUnitsDataTable TimeUnitsQueryAll(BxDBConnectionParams dbParams)
        {
            BxPPSDataSet.TimeUnitsDataTable table = new BxPPSDataSet.TimeUnitsDataTable();
            return Fill(dbParams, table, null, table.Columns.Contains("Seconds") ? Q(table.Columns["Seconds"]) : Q(table.CodeColumn));
        }

        public BxPPSDataSet.TimeUnitsRow TimeUnitsGetByKey(BxDBConnectionParams dbParams, string code)
        {
            return RowWhere<BxPPSDataSet.TimeUnitsRow>(dbParams, new BxPPSDataSet.TimeUnitsDataTable(), "Code", code);
        }

        /// <summary>Adds the time unit of the given length in seconds unless a unit with the code is there.</summary>
        public void TimeUnitsAddWithADO(BxDBConnectionParams dbParams, string code, string name, decimal seconds)
        {
            if (TimeUnitsGetByKey(dbParams, code) != null)
                return;
            BxPPSDataSet.TimeUnitsDataTable table = new BxPPSDataSet.TimeUnitsDataTable();
            BxPPSDataSet.TimeUnitsRow unit = table.NewTimeUnitsRow();
            unit.Code = code;
            unit.Name = name;
            unit["Seconds"] = seconds;
            table.AddTimeUnitsRow(unit);
            InTransaction(dbParams, tx => Save(tx, table));
            Manager.GetUnitConversionModule().Refresh();
        }
    }
}
