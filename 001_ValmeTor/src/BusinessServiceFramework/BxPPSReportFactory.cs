using System.Collections.Generic;
using ValmeTor.BxPPSReports;
using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework
{
	// FABRICA PRA INSTANCIANDO REPORTS
	public class BxPPSReportFactory
	{
		/// <summary>
		/// Every report built here gets this same app instance as its first constructor argument.
		/// </summary>
		protected ValmeTor myApp;
		public virtual ValmeTor App { get { return myApp; } }

		/// <summary>
		/// The factory methods are virtual, so a subclass can return its own report types without
		/// changing any caller.
		/// </summary>
		public BxPPSReportFactory(ValmeTor app)
		{
			myApp = app;
		}

		public virtual Rpt_JobRequirements NewRpt_JobRequirements(BxPPSDataSet.QueryParameters parameters)
		{
			return new Rpt_JobRequirements(App, parameters);
		}

		public virtual Rpt_JobRequirements NewRpt_JobRequirements(string operationObjEntry)
		{
			return new Rpt_JobRequirements(App, operationObjEntry);
		}

		public virtual Rpt_MaterialRequirements NewRpt_MaterialRequirements(BxPPSDataSet.QueryParameters parameters)
		{
			return new Rpt_MaterialRequirements(App, parameters);
		}

		/// <summary>
		/// Gets a report which can be used to print an MRP summary for given statistics.
		/// </summary>
		/// <param name="mrpStats">MRP Run statistics from which to generate the report.</param>
		/// <returns>Generated report</returns>
		public virtual Rpt_MRPSummary NewRpt_MRPSummary(MRP.BxPPSMRPStatistics mrpStats)
		{
			return new Rpt_MRPSummary(App, mrpStats);
		}

		/// <summary>
		/// Gets a report which can be used to print a detailed MRP summary for given statistics.
		/// </summary>
		/// <param name="mrpStats">MRP Run statistics from which to generate the report.</param>
		/// <returns>Generated report</returns>
		public virtual Rpt_MRPSummaryDetailed NewRpt_MRPSummaryDetailed(MRP.BxPPSMRPStatistics mrpStats)
		{
			return new Rpt_MRPSummaryDetailed(App, mrpStats);
		}

		public virtual Rpt_PDCSheet NewRpt_PDCSheet(Rpt_PDCSheet.PDCReportParameters parameters)
		{
			return new Rpt_PDCSheet(App, parameters);
		}

		/// <summary>
		/// Shorter overload that passes 0 as the document number to the full overload below.
		/// </summary>
		public virtual Rpt_OutsourcingDeliveryNote NewRpt_OutsourcingDeliveryNote(List<KeyValuePair<int, bool>> docNumbersAndIsTransfer, string cardCode)
		{
			return NewRpt_OutsourcingDeliveryNote(docNumbersAndIsTransfer, cardCode, 0);
		}

		public virtual Rpt_OutsourcingDeliveryNote NewRpt_OutsourcingDeliveryNote(List<KeyValuePair<int, bool>> docNumbersAndIsTransfer, string cardCode, int puoDocNumber)
		{
			return new Rpt_OutsourcingDeliveryNote(App, docNumbersAndIsTransfer, cardCode, puoDocNumber);
		}

	}
}
