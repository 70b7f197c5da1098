/*
 * Parameter object for a choose-from-list form; it adds an integer series to the where, order-by
 * and data table values held by the base parameters.
 */
using BxPPSDALModules;
using BxLib;
using BxPPSDataSets;
using System.Data;


namespace ValmeTor.BxPPSForms
{
    public class CFL_SaOParams : BxCFLFormParamsBase
    {

        protected int mySeries;

        public int Series
        {
            get { return mySeries; }
        }

        public CFL_SaOParams(string where, string orderBy, DataTable dataTable, int series)
            : base(where, orderBy, dataTable)
        {
            mySeries = series;
        }
    }

}
