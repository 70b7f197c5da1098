using BxLibCore;

namespace BxPPSDataSets
{
    // The user-table rows the operation grids handle by their Code and Name (BxIDataRow).
    public partial class BxPPSDataSet
    {
        public partial class ManufacturingOperationParametersRow : BxIDataRow { }
        public partial class ProductTreeOperationParametersRow : BxIDataRow { }
        public partial class ProductionOrderOperationParametersRow : BxIDataRow { }
        public partial class OperationResourceRequirementsRow : BxIDataRow { }
        public partial class ProductTreeOperationResourceRequirementsRow : BxIDataRow { }
        public partial class ProductionOrderOperationResourceRequirementsRow : BxIDataRow { }
    }
}
