// Namespaces the forms and business code import beside the data set. The data set is built with
// xsd.exe, which makes no table adapters, and the add-on reads and writes its tables through its
// own data layer: nothing of these namespaces is used, so they are declared empty.
namespace BxPPSDataSets.BxPPSDataSetTableAdapters { }
namespace BxPPSDataSets.DSBxPPSDataSetTableAdapters { }
namespace BxPPSDataSets.DSTxDataSetTableAdapters { }
namespace BxPPSDataSets.BSConfigurationTableAdapters { }
namespace BxPPSDataSets.DataObjects.BxPPSDataObject { }
namespace BxPPSDataSets.DataObjectUtils { }
namespace BxPPSDataSets.PPSDataObjects { }
namespace BxPPSDataSets.TxDataObjects { }
namespace BxPPSDataSets.DataTables { }
namespace BxPPSDataSets.Sorters { }
namespace BxPPSDataSets.Compatibility { }
namespace BxPPSDataSets.Utils { }
namespace BxPPSDataSets.Properties { }
namespace BxPPSDataSets.UserDataForms { }
namespace BxPPSDataSets.BOForms { }
namespace BxPPSDataSets.BusinessLogicLayer { }
namespace BxPPSDataSets.SAPB1.VsaSys { }
namespace BxPPSDataSets.SAPB1.VsaPp { }
namespace BxPPSDataSets.SAPB1.Master { }
