// The data set as the ObneTec forms name it: the same tables, rows and valid values as
// BxPPSDataSet (the business modules hand the same rows to both), under its own name.
namespace ObneTecDataSets
{
    public class ObneTecDataSet : BxPPSDataSets.BxPPSDataSet
    {
    }
}
