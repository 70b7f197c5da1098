/*
 * Defines pairs of form fields in which one edit box holds a document key and a second edit box
 * shows a readable summary. There are pairs for production, sales and purchase orders, for price
 * and cost schemas, and for a date and a time, plus a single labeled field and a base class for
 * forms. Each pair hands its layout, binding and length settings to BxFKFieldSet in its
 * constructor, and the three order pairs also attach a choose-from-list on DocNum. When the link
 * is pressed, an order pair stores the order number in the PostOffice and activates a menu item,
 * while a schema pair opens a schema form with the code. The SetValuesFor methods fill both boxes
 * from a data row or a date.
 */
using System;
using BxLib;
using ValmeTor.PrO;

using SBO = SAPbobsCOM;

using BxLibCore;

using BxPPSDataSets;
using BxPPSDataSets.DataObjects;

using TxBOImplementations.SBO;
using TxBOImplementations.SBO.Interfaces;

using TxLocalization;
using BxPPSLocalization;

namespace ValmeTor.UISupport
{
    /// <summary>
    /// Some Application specific BX-Items
    /// </summary>

    public class BxPPSProdOrderFKFieldSet: BxFKFieldSet
    {
        /// <summary>
        /// These flags are set only in the constructor and are read afterwards through the
        /// read-only properties below.
        /// </summary>
        protected bool myIsBoundToUDS;
        protected bool myIsOnlyReleased;
        protected bool myIsMandatory;

        public bool IsOnlyReleased 
        {
            get { return myIsOnlyReleased; }
        }
        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }
     
        /// <summary>
        /// The application is cast to ValmeTor. That cast fails if the set was built with any
        /// other application type.
        /// </summary>
        public new ValmeTor App
        {
            get { return ((ValmeTor)(base.App)); }
        }
        /// <summary>
        /// Short form that builds the right item's UID by putting "RI" in front of leftUid, so
        /// "edPO" gives "RIedPO"; that derived UID must not already be used on the form.
        /// </summary>
        public BxPPSProdOrderFKFieldSet(ValmeTor app, BxItemBox box, 
            string leftUid, string caption, bool bindToUDS, 
            bool isMandatory, bool withCFLButton, bool isOnlyReleased)
            : this(app, box, leftUid, "RI"+leftUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyReleased)
        {

        }
        /// <summary>
        /// The left box is the key and takes the length of the document number column. The right
        /// box takes the item number length plus the due date length plus 3, and the 3 covers the "
        /// * " that SetValuesForProdOrder puts between them. When bindToUDS is false both aliases
        /// are null, so OnLinkPressed throws unless a binding is set some other way. withCFLButton
        /// true passes 0 as flags and false passes 1024.
        /// </summary>
        public BxPPSProdOrderFKFieldSet(
            ValmeTor app, 
            BxItemBox box, 
            string leftUid, 
            string rightUid, 
            string caption, 
            bool bindToUDS, 
            bool isMandatory,
            bool withCFLButton,
            bool isOnlyReleased)
            :
            base(app, box, 0, caption, leftUid, rightUid,
                BxFormItemTypes.IT_EDIT, BxFormItemTypes.IT_EDIT,
                (uint)(withCFLButton?0:1024), 
                BxLinkedObject.lf_ProductionOrders,
                bindToUDS?leftUid:null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.ProductionOrders.DocumentNumberSBOColumn),
                bindToUDS?rightUid:null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.ProductionOrders.ItemNoSBOColumn)+
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.ProductionOrders.DueDateSBOColumn)+3,
                null,
                0.6,
                false,
                false,
                SBO.BoObjectTypes.oProductionOrders,
                true
                )
        {
            // The flags are stored first, and then the choose-from-list is registered on
            // ContainerForm, which the base constructor has already provided by this point.
            myIsOnlyReleased = isOnlyReleased;
            myIsBoundToUDS=bindToUDS;
            myIsMandatory = isMandatory;

            AddChooseFromList(
                 this.ContainerForm,
                 (int)SBO.BoObjectTypes.oProductionOrders,
                 "DocNum", //!!! the right column to display in CFL
                 null);
        }



    
        /// <summary>
        /// Finds the order number to show. If the binding has a table name, it parses the DB data
        /// source value with IntParse; if not, it reads the user data source as an int. An item
        /// with an empty alias throws an exception with the localized not-bound message, so nothing
        /// is posted.
        /// </summary>
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent) 
        {
            int prodOrderDocNum = 0;
            if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.Alias)) 
            {
                if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.TableName))
                    prodOrderDocNum = BxCoreUtility.IntParse(this.ContainerForm.GetDBDSValue(
                        this.DataEntryAsEditText.DataBind.TableName,
                        this.DataEntryAsEditText.DataBind.Alias));
                else
                    prodOrderDocNum = this.ContainerForm.GetUDSIntValue(this.DataEntryAsEditText.DataBind.Alias);

            }
            else
                throw new Exception(L.ItemIsNotBoundToDatasourceFormat(this.DataEntryItemUniqueID));

            // The number goes into the PostOffice before the menu item is activated, so it is
            // already in place when the activation runs.
            App.ServiceManager.PostOffice.PrO_ProductionOrderDocNumToDisplayWhenProdOrderFormOpened = prodOrderDocNum;
            App.ActivateMenuItem("4369");
            
            // Value is cleared before base runs, so the base handler gets an event that is already
            // marked not to bubble on.
            bubbleEvent.Value = false;
            base.OnLinkPressed(bubbleEvent);
        }
        /// <summary>
        /// The left box gets the document number as text. The right box gets the item number, " * "
        /// and the due date formatted by the value formatter, so document 1042 with item A100 gives
        /// "1042" and "A100 * " followed by the date. SeriesSBO is passed as the third argument.
        /// </summary>
        public virtual void SetValuesForProdOrder(BxPPSDataObjectSet.ProductionOrdersObjectRow po)
        {
            this.SetValues(po.DocumentNumberSBO.ToString(),
                  po.ItemNoSBO + " * " +
                  this.App.ServiceManager.OpenBxSBOValueFormater().DateToString(po.DueDateSBO),
                  po.SeriesSBO);
        }

    }
    /// <summary>
    /// Works like the production order pair, but for sales orders: the key is DocNum, the summary
    /// is card code plus due date, and the link uses the sales order slot in the PostOffice.
    /// </summary>
    public class BxPPSSalesOrderFKFieldSet : BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsOnlyOpen;
        protected bool myIsMandatory;

        public bool IsOnlyOpen
        {
            get { return myIsOnlyOpen; }
        }
        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }

        public new ValmeTor App
        {
            get { return ((ValmeTor)(base.App)); }
        }
        /// <summary>
        /// Builds the right UID as "RI" plus leftUid, the same way as the other short constructors.
        /// </summary>
        public BxPPSSalesOrderFKFieldSet(ValmeTor app, BxItemBox box,
            string leftUid, string caption, bool bindToUDS,
            bool isMandatory, bool withCFLButton, bool isOnlyOpen)
            : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen)
        {

        }
        /// <summary>
        /// The right box length is the card code length plus the due date length plus 3, to hold
        /// the " * " separator written by SetValuesForSalesOrder. With bindToUDS false, both boxes
        /// get null aliases.
        /// </summary>
        public BxPPSSalesOrderFKFieldSet(
            ValmeTor app,
            BxItemBox box,
            string leftUid,
            string rightUid,
            string caption,
            bool bindToUDS,
            bool isMandatory,
            bool withCFLButton,
            bool isOnlyOpen)
            :
            base(app, box, 0, caption, leftUid, rightUid,
                BxFormItemTypes.IT_EDIT, BxFormItemTypes.IT_EDIT,
                (uint)(withCFLButton ? 0 : 1024),
                BxLinkedObject.lf_SalesOrders,
                bindToUDS ? leftUid : null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.SalesOrders.DocNumSBOColumn),
                bindToUDS ? rightUid : null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.SalesOrders.CardCodeSBOColumn) +
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.SalesOrders.DocDueDateSBOColumn) + 3,
                null,
                0.6,
                false,
                false,
                SBO.BoObjectTypes.oOrders,
                true
                )
        {
            myIsOnlyOpen = isOnlyOpen;
            myIsBoundToUDS = bindToUDS;
            myIsMandatory = isMandatory;
            
            AddChooseFromList(
                 this.ContainerForm,
                 (int)SBO.BoObjectTypes.oOrders,
                 "DocNum", //!!! the right column to display in CFL
                 null);
        }

        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            // Same lookup as in the production order pair: a DB data source value parsed as int
            // when a table name is bound, the user data source int otherwise, and an exception
            // when the alias is empty.
            int soDocNum = 0;
            if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.Alias))
            {
                if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.TableName))
                    soDocNum = BxCoreUtility.IntParse(this.ContainerForm.GetDBDSValue(
                        this.DataEntryAsEditText.DataBind.TableName,
                        this.DataEntryAsEditText.DataBind.Alias));
                else
                    soDocNum = this.ContainerForm.GetUDSIntValue(this.DataEntryAsEditText.DataBind.Alias);

            }
            else
                throw new Exception(L.ItemIsNotBoundToDatasourceFormat(this.DataEntryItemUniqueID));

            // The sales order number is stored before the fixed menu ID is activated, and Value is
            // then cleared before base is called.
            App.ServiceManager.PostOffice.SaO_SalesOrderDocNumToDisplayWhenSalesOrderFormOpened = soDocNum;
            App.ActivateMenuItem("2050");

            bubbleEvent.Value = false;
            base.OnLinkPressed(bubbleEvent);
        }
        /// <summary>
        /// Fills the left box with DocNum as text and the right box with "cardcode * date", the
        /// date formatted by the value formatter; SeriesSBO is passed as the third argument.
        /// </summary>
        public virtual void SetValuesForSalesOrder(
            BxPPSDataSet.SalesOrdersRow so)
        {
            this.SetValues(so.DocNumSBO.ToString(),
                  so.CardCodeSBO + " * " +
                  this.App.ServiceManager.OpenBxSBOValueFormater().DateToString(so.DocDueDateSBO),
                  so.SeriesSBO);
        }

    }
    /// <summary>
    /// Purchase order pair following the same pattern: DocNum is the key, card code plus due date
    /// is the summary, and the link uses the purchase order PostOffice slot.
    /// </summary>
    public class BxPPSPurchaseOrderFKFieldSet : BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsOnlyOpen;
        protected bool myIsMandatory;

        public bool IsOnlyOpen
        {
            get { return myIsOnlyOpen; }
        }
        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }

        public new ValmeTor App
        {
            get { return ((ValmeTor)(base.App)); }
        }
        public BxPPSPurchaseOrderFKFieldSet(ValmeTor app, BxItemBox box,
            string leftUid, string caption, bool bindToUDS,
            bool isMandatory, bool withCFLButton, bool isOnlyOpen)
            : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton, isOnlyOpen)
        {

        }
        /// <summary>
        /// The lengths come from the PurchaseOrders columns, with the right box sized as card code
        /// plus due date plus 3 for the " * " separator; the choose-from-list and the object type
        /// use purchase orders.
        /// </summary>
        public BxPPSPurchaseOrderFKFieldSet(
            ValmeTor app,
            BxItemBox box,
            string leftUid,
            string rightUid,
            string caption,
            bool bindToUDS,
            bool isMandatory,
            bool withCFLButton,
            bool isOnlyOpen)
            :
            base(app, box, 0, caption, leftUid, rightUid,
                BxFormItemTypes.IT_EDIT, BxFormItemTypes.IT_EDIT,
                (uint)(withCFLButton ? 0 : 1024),
                BxLinkedObject.lf_SalesOrders,
                bindToUDS ? leftUid : null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.PurchaseOrders.DocNumSBOColumn),
                bindToUDS ? rightUid : null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.PurchaseOrders.CardCodeSBOColumn) +
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.PurchaseOrders.DocDueDateSBOColumn) + 3,
                null,
                0.6,
                false,
                false,
                SBO.BoObjectTypes.oPurchaseOrders,
                true
                )
        {
            myIsOnlyOpen = isOnlyOpen;
            myIsBoundToUDS = bindToUDS;
            myIsMandatory = isMandatory;

            AddChooseFromList(
                 this.ContainerForm,
                 (int)SBO.BoObjectTypes.oPurchaseOrders,
                 "DocNum", //!!! the right column to display in CFL
                 null);
        }



        /// <summary>
        /// Reads the order number from the DB data source when a table name is bound, and from the
        /// user data source otherwise; an unbound item throws before anything is posted.
        /// </summary>
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            int poDocNum = 0;
            if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.Alias))
            {
                if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.TableName))
                    poDocNum = BxCoreUtility.IntParse(this.ContainerForm.GetDBDSValue(
                        this.DataEntryAsEditText.DataBind.TableName,
                        this.DataEntryAsEditText.DataBind.Alias));
                else
                    poDocNum = this.ContainerForm.GetUDSIntValue(this.DataEntryAsEditText.DataBind.Alias);

            }
            else
                throw new Exception(L.ItemIsNotBoundToDatasourceFormat(this.DataEntryItemUniqueID));

            // The value is posted first and the menu is activated second, and Value is cleared
            // before base, as in the other order pairs.
            App.ServiceManager.PostOffice.PuO_PurchaseOrderDocNumToDisplayWhenPuOFormOpened = poDocNum;
            App.ActivateMenuItem("2305");

            bubbleEvent.Value = false;
            base.OnLinkPressed(bubbleEvent);
        }
        /// <summary>
        /// Writes "DocNum" to the left box and "cardcode * date" to the right box, with the series
        /// as the third argument.
        /// </summary>
        public virtual void SetValuesForPurchaseOrder(BxPPSDataSet.PurchaseOrdersRow po)
        {
            this.SetValues(po.DocNumSBO.ToString(),
                  po.CardCodeSBO + " * " +
                  this.App.ServiceManager.OpenBxSBOValueFormater().DateToString(po.DocDueDateSBO),
                  po.SeriesSBO);
        }

    }

    /// <summary>
    /// Pair for a price schema, holding a string code and a name. Unlike the order pairs, it adds
    /// no choose-from-list and passes no object type to the base.
    /// </summary>
    public class BxPPSMaCCPriceSchemaFKFieldSet: BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;

        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }


        public new ValmeTor App
        {
            get { return ((ValmeTor)(base.App)); }
        }
        /// <summary>
        /// Derives the right UID as "RI" plus leftUid.
        /// </summary>
        public BxPPSMaCCPriceSchemaFKFieldSet(ValmeTor app, BxItemBox box, 
            string leftUid, string caption, bool bindToUDS, bool isMandatory,
            bool withCFLButton)
            : this(app, box, leftUid, "RI"+leftUid, caption, bindToUDS, isMandatory, withCFLButton)
        {

        }
        /// <summary>
        /// Both box lengths are taken from the MaCCCostSchema code and name columns. With bindToUDS
        /// false, the aliases are null and OnLinkPressed will throw.
        /// </summary>
        public BxPPSMaCCPriceSchemaFKFieldSet(
            ValmeTor app, 
            BxItemBox box, 
            string leftUid, 
            string rightUid, 
            string caption, 
            bool bindToUDS, 
            bool isMandatory,
            bool withCFLButton)
            :
            base(app, box, 0, caption, leftUid, rightUid,
                BxFormItemTypes.IT_EDIT, BxFormItemTypes.IT_EDIT,
                (uint)(withCFLButton?0:1024), 
                BxLinkedObject.lf_MaCCPriceSchema,
                bindToUDS?leftUid:null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.MaCCCostSchema.CodeColumn),
                bindToUDS?rightUid:null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.MaCCCostSchema.NameColumn),
                null,
                0.6,
                false
                )
        {            
            myIsBoundToUDS=bindToUDS;
            myIsMandatory = isMandatory;
         }



        /// <summary>
        /// Reads the schema code as a string with no int parsing: from the DB data source when a
        /// table name is bound, from the user data source otherwise. An empty bound value is passed
        /// on to the form factory unchanged.
        /// </summary>
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent) {
                string schemaID = null;
            if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.Alias))
            {
                if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.TableName))
                    schemaID = this.ContainerForm.GetDBDSValue(
                        this.DataEntryAsEditText.DataBind.TableName,
                        this.DataEntryAsEditText.DataBind.Alias);
                else
                    schemaID = this.ContainerForm.GetUDSStringValue(this.DataEntryAsEditText.DataBind.Alias);

            }
            else
                throw new Exception(L.ItemIsNotBoundToDatasourceFormat(this.DataEntryItemUniqueID));

             // Instead of a PostOffice value and a menu item, the form is opened directly with the
             // code. bubbleEvent.Value is left as it arrived, unlike in the order pairs.
             App.ServiceManager.UIFactory.NewFrm_MaCCPriceSchema(schemaID);
            base.OnLinkPressed(bubbleEvent);
        }
        /// <summary>
        /// The left box gets the schema code and the right box gets its name, with no separator and
        /// no series argument.
        /// </summary>
        public virtual void SetValuesForPriceSchema(BxPPSDataObjectSet.MaCCPriceSchemaObjectRow priceSchemaCode)
        {
            this.SetValues(priceSchemaCode.Code, priceSchemaCode.Name);
        }

    }

    /// <summary>
    /// Pair for a cost schema that works like the price schema pair but opens the cost schema form.
    /// </summary>
    public class BxPPSMaCCCostSchemaFKFieldSet : BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;


        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }
    
        public new ValmeTor App
        {
            get { return ((ValmeTor)(base.App)); }
        }
        /// <summary>
        /// Derives the right UID as "RI" plus leftUid.
        /// </summary>
        public BxPPSMaCCCostSchemaFKFieldSet(ValmeTor app, BxItemBox box,
            string leftUid, string caption, bool bindToUDS, bool isMandatory,
            bool withCFLButton)
            : this(app, box, leftUid, "RI" + leftUid, caption, bindToUDS, isMandatory, withCFLButton)
        {

        }
        /// <summary>
        /// Lengths come from the MaCCCostSchema code and name columns, and no choose-from-list is
        /// attached.
        /// </summary>
        public BxPPSMaCCCostSchemaFKFieldSet(
            ValmeTor app,
            BxItemBox box,
            string leftUid,
            string rightUid,
            string caption,
            bool bindToUDS,
            bool isMandatory,
            bool withCFLButton)
            :
            base(app, box, 0, caption, leftUid, rightUid,
                BxFormItemTypes.IT_EDIT, BxFormItemTypes.IT_EDIT,
                (uint)(withCFLButton ? 0 : 1024),
                BxLinkedObject.lf_MaCCCostSchema,
                bindToUDS ? leftUid : null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.MaCCCostSchema.CodeColumn),
                bindToUDS ? rightUid : null, null, BxDataType.dt_SHORT_TEXT,
                BxCoreUtility.GetDataColumnMaxLength(BxPPSDataSet.Me.MaCCCostSchema.NameColumn),
                null,
                0.6,
                false
                )
        {
            myIsBoundToUDS = bindToUDS;
            myIsMandatory = isMandatory;
        }



        /// <summary>
        /// Takes the code from the DB data source when a table name is bound, and from the user
        /// data source otherwise; an empty alias throws.
        /// </summary>
        public override void OnLinkPressed(BxBubbleEvent bubbleEvent)
        {
            string schemaID = null;
            if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.Alias)) {
                if (!BxCoreUtility.IsEmpty(this.DataEntryAsEditText.DataBind.TableName))
                    schemaID = this.ContainerForm.GetDBDSValue(
                        this.DataEntryAsEditText.DataBind.TableName,
                        this.DataEntryAsEditText.DataBind.Alias);
                else
                    schemaID = this.ContainerForm.GetUDSStringValue(this.DataEntryAsEditText.DataBind.Alias);

            } else
                throw new Exception(L.ItemIsNotBoundToDatasourceFormat(this.DataEntryItemUniqueID));

            // The event is passed on to base without changing Value.
            App.ServiceManager.UIFactory.NewFrm_MaCCCostSchema(schemaID);
            base.OnLinkPressed(bubbleEvent);
        }
        /// <summary>
        /// Copies Code into the left box and Name into the right box.
        /// </summary>
        public virtual void SetValuesForCostSchema(BxPPSDataObjectSet.MaCCCostSchemaObjectRow costSchema)
        {
            this.SetValues(costSchema.Code, costSchema.Name);
        }

    }

    /// <summary>
    /// Pair whose left box is bound as a date of length 20 and whose right box is short text of
    /// length 5 holding the time. It does not override OnLinkPressed.
    /// </summary>
    public class BxPPSDateTimeFieldSet: BxFKFieldSet
    {
        protected bool myIsBoundToUDS;
        protected bool myIsMandatory;


        public bool IsBoundToUDS
        {
            get { return myIsBoundToUDS; }
        }
        public bool IsMandatory
        {
            get { return myIsMandatory; }
        }
            
        public new ValmeTor App
        {
            get { return ((ValmeTor)(base.App)); }
        }

        /// <summary>
        /// Derives the right UID as "RI" plus leftUid.
        /// </summary>
        public BxPPSDateTimeFieldSet(ValmeTor app, BxItemBox box, 
            string leftUid, string caption, bool bindToUDS, bool isMandatory,
            bool withCFLButton)
            : this(app, box, leftUid, "RI"+leftUid, caption, bindToUDS, isMandatory, withCFLButton)
        { 

        }
        /// <summary>
        /// Passes lf_UserDefinedObject as the link type and 0.4 where the other pairs pass 0.6.
        /// With bindToUDS false, both boxes stay unbound.
        /// </summary>
        public BxPPSDateTimeFieldSet(
            ValmeTor app, 
            BxItemBox box, 
            string leftUid, 
            string rightUid, 
            string caption, 
            bool bindToUDS, 
            bool isMandatory,
            bool withCFLButton)
            :
            base(app, box, 0, caption, leftUid, rightUid,  
                BxFormItemTypes.IT_EDIT, BxFormItemTypes.IT_EDIT, 
                (uint)(withCFLButton ? 0 : 1024), 
                BxLinkedObject.lf_UserDefinedObject, 
                bindToUDS ? leftUid : null, null, BxDataType.dt_DATE, 20,
                bindToUDS ? rightUid : null, null, BxDataType.dt_SHORT_TEXT, 5,
                null, 
                0.4, 
                true //1 line
                )
        {
            myIsBoundToUDS=bindToUDS;
            myIsMandatory = isMandatory;
        }
        /// <summary>
        /// Writes the date as yyyyMMdd text rather than through the value formatter, and the time
        /// in BxTime's SBO display format.
        /// </summary>
        public virtual void SetValuesForDateAndTime(DateTime date, BxTime time){
                this.SetValues(BxCoreUtility.DateToString(date, "yyyyMMdd"), time.SBODisplayFormat);
        }
        /// <summary>
        /// Splits one DateTime into its date and its time. The date keeps year, month and day, and
        /// the time keeps only hour and minute, so 14:37:59 becomes BxTime(14, 37) and the seconds
        /// are dropped.
        /// </summary>
        public virtual void SetValuesForDate(DateTime date)
        {
            DateTime dt = new DateTime(date.Year, date.Month, date.Day);
            BxTime bxt = new BxTime(date.Hour, date.Minute);
            // Unlike SetValuesForDateAndTime, the date text here comes from the application's
            // value formatter.
            this.SetValues(App.ServiceManager.OpenBxSBOValueFormater().DateToString(dt), bxt.SBODisplayFormat);
        }

    }
    /// <summary>
    /// Single labeled edit item whose user data source alias is the same as its UID, stored as
    /// short text of 20 characters. withCFL passes flag 1, and otherwise 0 is passed.
    /// </summary>
    public class BxPPSSBField: BxLabeledItem
    {
        public BxPPSSBField(ValmeTor app, BxItemBox box, string caption, string uid, bool withCFL, bool isBig)
            : 
            base(app, box, 0, caption, uid, 
                BxFormItemTypes.IT_EDIT,
                (uint)(withCFL ? 1 : 0),
                BxLinkedObject.lf_None,
                uid, null, BxDataType.dt_SHORT_TEXT, 20,
                null,
                true)
        {
        }
    }


    /// <summary>
    /// This is the base for the add-on's forms and exposes the application as ValmeTor together
    /// with a shared Common helper.
    /// </summary>
    public class BxPPSFormUI: BxFormUI 
    {
        /// <summary>
        /// Created in PreInitialize, so Common returns null until that method has run.
        /// </summary>
        protected BxPPSFormCommon myBxPPSFormCommon;

        /// <summary>
        /// The cast throws InvalidCastException if the form was built with a BxApplication that is
        /// not a ValmeTor, since every constructor accepts any BxApplication.
        /// </summary>
        public new ValmeTor App
        {
            get
            {
                return (ValmeTor)(base.App);
            }
        }

        /// <summary>
        /// The optional parameters default to one box stack, no UDO and no instance parameter.
        /// </summary>
        public BxPPSFormUI(BxApplication app, BxFormBorderStyle formStyle,  string typeID, string caption, int width, int height, int boxStacks = 1, string udo = null, object instanceParam = null)
            : base(app, formStyle, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {
        }
        /// <summary>
        /// Same as the constructor above, except that the border style is fixed to fbs_Fix and
        /// every parameter must be given.
        /// </summary>
        public BxPPSFormUI(BxApplication app, string typeID, string caption, int width, int height, int boxStacks, string udo, object instanceParam)
            : base(app, BxFormBorderStyle.fbs_Fix, typeID, caption, width, height, boxStacks, udo, instanceParam)
        {
        }

        /// <summary>
        /// Wraps an existing SAPbouiCOM form instead of creating a new one.
        /// </summary>
        public BxPPSFormUI(BxApplication app, SAPbouiCOM.Form frm, object instanceParam)
            : base(app, frm, instanceParam)
        {       }

        /// <summary>
        /// The helper is created before base.PreInitialize, so it already exists while the base
        /// initialization runs; it receives the cast App and this form.
        /// </summary>
        protected override void PreInitialize(object instanceParam) 
        {
            this.myBxPPSFormCommon = new BxPPSFormCommon(App, this);
            base.PreInitialize(instanceParam);
        }

        public BxPPSFormCommon Common {
            get { return this.myBxPPSFormCommon; }
        }

    }
}
