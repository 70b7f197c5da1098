/*
 * Pairs an operation record with a start time and a resource code. Both constructors set and the
 * properties expose only these three values.
 */
namespace GalnoVik
{
    using System;

    public class GalnoVikRelocatedElement
    {
        protected string myCode;
        protected string myOperationCode;
        protected DateTime myDateTimeFrom;
        protected string myResourceCode;
        protected int myProdOrderDocNum;
        protected GalnoVikOperationRecord myOperationRecord;

        /// ///////////////////////////////////////////////////////////////////////
        public DateTime DateTimeFrom
        {
            get { return this.myDateTimeFrom; }
        }

        public string ResourceCode
        {
            get { return this.myResourceCode; }
        }

        public GalnoVikOperationRecord OperationRecord
        {
            get { return this.myOperationRecord; }
        }

        /// <summary>
        /// Inicializace
        /// </summary>
        public GalnoVikRelocatedElement(DateTime dateTimeFrom, string resourceCode, GalnoVikOperationRecord operationRecord)
        {
            this.myDateTimeFrom = dateTimeFrom;
            this.myResourceCode = resourceCode;
            // Stores the reference, not a copy. An element built from another by the copy
            // constructor therefore shares the same operation record instance, and changes to that
            // record's settable properties show through both. The copy constructor dereferences
            // its argument, so passing null throws.
            this.myOperationRecord = operationRecord;
        }

        /// <summary>
        /// Inicializace s parametrem
        /// </summary>
        public GalnoVikRelocatedElement(GalnoVikRelocatedElement item)
            :this(item.DateTimeFrom, item.ResourceCode, item.OperationRecord)
        {
        }
    }
}
