using System;
using BxLib;
using BxPPSDataSets;

namespace ValmeTor.BusinessServiceFramework.MRP {
    /// <summary>
    /// Each individual entry describing a user-facing error generated during an MRP run.
    /// </summary>
    public class MRPErrorEntry {
        /// <summary>Field holding the exception type</summary>
        protected MRPErrorEntryType myType;
        /// <summary>Field holding the exception message</summary>
        protected string myMessage;
        /// <summary>Field holding the exception stack trace</summary>
        protected string myDetailedMessage;

        /// <summary>Get the exception type of this entry</summary>
        public MRPErrorEntryType Type { get { return myType; } }
        /// <summary>Get the exception message of this entry</summary>
        public string Message { get { return myMessage; } }
        /// <summary>Get the detailed exception message of this entry</summary>
        public string DetailedMessage { get { return myDetailedMessage; } }

        /// <summary>Constructs a new MRP error entry</summary>
        /// <param name="type">Exception type</param>
        /// <param name="message">Exception message</param>
        /// <param name="detailedMessage">Exception stack trace</param>
        public MRPErrorEntry(MRPErrorEntryType type, string message, string detailedMessage) {
            // Values are stored once and exposed read-only, so an entry does not change after it
            // is created.
            myType=type;
            myMessage=message;
            myDetailedMessage=detailedMessage;
        }
    }

    /// <summary>
    /// Represents an auditlog entry during MRP runs
    /// </summary>
    public class BxPPSMRPLogItem {
        /// <summary>
        /// Public mutable field, set by callers after construction; no constructor assigns it, so
        /// it starts as false.
        /// </summary>
        public bool DisplayItem;
        private string myIcon;
        private DateTime myTime;
        private BxPPSMRPStage myStage;
        private string myLog;
        /// <summary>
        /// Kept from construction although no member of this class reads it after the timestamp is
        /// taken.
        /// </summary>
        private BxIDIApplication myApplication;
        private BxPPSDataSet.VVMRPErrorEntryTypeEnum myType;
        private int myAllocationLogLevel;
        private int myAllocationProdOrderLine;
        private int myAllocationProdOrderNumber;

        /// <summary>
        /// Constructs a new BxPPSMRPLog item
        /// </summary>
        /// <param name="app"><see cref="BxLib.BxIDIApplication"/> object. Used to get the current database time</param>
        /// <param name="stage">Stage of the main MRP routine this item was created</param>
        /// <param name="log">Log message</param>
        public BxPPSMRPLogItem(BxIDIApplication app, BxPPSMRPStage stage, string log) {
            myLog=log;
            // The timestamp comes from the application's database clock, taken once when the item
            // is built, so log times follow the server and not the local machine.
            myTime=app.GetDateTimeNow();
            myStage=stage;
            myApplication=app;
        }

        /// <summary>
        /// Constructs a new BxPPSMRPLog item
        /// </summary>
        /// <param name="app"><see cref="BxLib.BxIDIApplication"/> object. Used to get the current database time</param>
        /// <param name="stage">Stage of the main MRP routine this item was created</param>
        /// <param name="log">Log message</param>
        /// <param name="logLevel">Loglevel from e.g. an allocation</param>
        /// <param name="prodOrderNumber">Prodorder number from e.g. an allocation</param>
        /// <param name="prodOrderLine">Prodorder line from e.g. an allocation</param>
        /// <param name="icon">Icon path</param>
        public BxPPSMRPLogItem(BxIDIApplication app, BxPPSMRPStage stage, string log, int logLevel, int prodOrderNumber, int prodOrderLine, string icon) : this(app, stage, log) {
            // These values are stored as given; the shorter constructor leaves them at 0 and the
            // icon at null, so 0 here can mean either "no allocation" or a real zero.
            myAllocationLogLevel=logLevel;
            myAllocationProdOrderNumber=prodOrderNumber;
            myAllocationProdOrderLine=prodOrderLine;
            myIcon=icon;
        }

        /// <summary>
        /// Chains through both other constructors, so log, time, stage and allocation details are
        /// set before the error type is assigned.
        /// </summary>
        public BxPPSMRPLogItem(BxIDIApplication app, BxPPSMRPStage stage, string log, int logLevel, int prodOrderNumber, int prodOrderLine, string icon, BxPPSDataSet.VVMRPErrorEntryTypeEnum etype)
            : this(app, stage, log, logLevel, prodOrderNumber, prodOrderLine, icon) {
            // Only items built through this constructor carry an error type; the others keep the
            // enum's default value.
            myType=etype;
        }

        public BxPPSDataSet.VVMRPErrorEntryTypeEnum Type { get { return myType; } }

        /// <summary>
        /// Return the loglevel from the associated allocation
        /// </summary>
        public int AllocationLogLevel {
            get { return myAllocationLogLevel; }
        }

        /// <summary>
        /// Return the prodorder line from the associated allocation
        /// </summary>
        public int AllocationProdOrderLine {
            get { return myAllocationProdOrderLine; }
        }

        /// <summary>
        /// Return the prodorder number from the associated allocation
        /// </summary>
        public int AllocationProdOrderNumber {
            get { return myAllocationProdOrderNumber; }
        }

        /// <summary>
        /// Return the icon path for this item
        /// </summary>
        public string Icon {
            get { return myIcon; }
        }

        /// <summary>
        /// Return the log message
        /// </summary>
        public string Log {
            get { return myLog; }
        }

        /// <summary>
        /// Return the stage number of this item, or * if no stage is set
        /// </summary>
        public string Stage {
            // Stage is returned as text so rows without a stage show "*"; any other stage shows
            // its numeric enum value, e.g. a stage with value 3 shows "3", not its name.
            get { if(myStage==BxPPSMRPStage.None) return "*"; else return ((int)myStage).ToString(); }
        }

        /// <summary>
        /// Return the time this auditlog entry occured
        /// </summary>
        public DateTime LogDate {
            get { return myTime; }
        }
    }
}
