/*
 * Declares what a sequence diagram form exposes: the app, Gantt and Print objects, MRP statistics
 * and a document entry, plus a method that fills headers from a production order row.
 */
using EXPRINTLib;
using EXGANTTLib;
using ValmeTor.BusinessServiceFramework.MRP;
using BxPPSDataSets.DataObjects;


namespace ValmeTor.BxPPSForms
{
    public interface IFrm_SequenceDiagram
    {
        ValmeTor App { get; }
        Gantt Gantt { get; }
        Print Print { get; }
        BxPPSMRPStatistics MRPStats { get; }
        int DocEntry { get; }
        void InitializeHeaders(BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder);
    }
}
