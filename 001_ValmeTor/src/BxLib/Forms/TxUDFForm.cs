using System.Collections.Generic;
using System.Data;
using BxLibCore;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace BxLib
{
    /// <summary>
    /// The user-defined fields side form of a framework form with UseTxUDFForm: a field for each
    /// user-defined field (CUFD) of the table of the owner's TxUDFFormPrimaryKeyColumn that the
    /// data set does not know. It opens and closes with the host's View > User-Defined Fields menu
    /// (6913) while the owner is active; the owner reads and writes its values (ReadDataFromForm,
    /// LoadDataToForm) and fills it for a record (LoadFromDataBase).
    /// </summary>
    public class TxUDFForm : BxFormUI
    {
        public const string FORM_TYPE_CODE = "TXUDF";
        private BxFormUI myOwner;
        private readonly List<KeyValuePair<string, string>> myFields = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, BxLabeledItem> myItems = new Dictionary<string, BxLabeledItem>();

        public TxUDFForm(BxApplication app, BxFormUI owner)
            : base(app, BxFormBorderStyle.fbs_Sizable, FORM_TYPE_CODE, owner.SBOForm.Title, 300, 400, 1, null, owner)
        {
        }

        public BxFormUI Owner { get { return myOwner; } }

        private System.Data.DataColumn KeyColumn { get { return myOwner.TxUDFFormPrimaryKeyColumn; } }

        protected override void PreInitialize(object instanceParam)
        {
            myOwner = (BxFormUI)instanceParam;
            HashSet<string> known = new HashSet<string>();
            foreach (System.Data.DataColumn c in KeyColumn.Table.Columns)
                known.Add(BxCoreUtility.DBColumnName(c));
            using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(App.DBConnectionParams, true))
            {
                DataTable fields = tx.Query("SELECT \"AliasID\", \"Descr\" FROM \"CUFD\" WHERE \"TableID\" = @t ORDER BY \"FieldID\"", "@t", BxCoreUtility.DBTableName(KeyColumn.Table));
                foreach (DataRow f in fields.Rows)
                    if (!known.Contains("U_" + f["AliasID"]))
                        myFields.Add(new KeyValuePair<string, string>("U_" + f["AliasID"], f.IsNull("Descr") ? "U_" + f["AliasID"] : (string)f["Descr"]));
                tx.Commit();
            }
            base.PreInitialize(instanceParam);
        }

        public override void InitializeComponent()
        {
            BxItemBox box = new BxItemBox(App, this, new BxLayoutConditions(1, true, myFields.Count, true));
            for (int i = 0; i < myFields.Count; i++)
            {
                string uid = "UDF" + i.ToString(System.Globalization.CultureInfo.InvariantCulture);
                myItems[myFields[i].Key] = box.AddLabeledEditText(myFields[i].Value, uid, 0u, BxLinkedObject.None, uid, null, BxDataType.Text, 254);
            }
            base.InitializeComponent();
        }

        /// <summary>The values of the fields (field name -> value); onlyFilled: only the fields that have a value.</summary>
        public BxDictionary<string, string> ReadDataFromForm(bool onlyFilled)
        {
            BxDictionary<string, string> values = new BxDictionary<string, string>();
            foreach (KeyValuePair<string, BxLabeledItem> f in myItems)
                if (!onlyFilled || !IsEmpty(f.Value.ValueAsString))
                    values[f.Key] = f.Value.ValueAsString;
            return values;
        }

        public void LoadDataToForm(BxDictionary<string, string> values)
        {
            foreach (KeyValuePair<string, string> v in values)
            {
                BxLabeledItem item;
                if (myItems.TryGetValue(v.Key, out item))
                    item.ValueAsString = v.Value;
            }
        }

        /// <summary>Shows the user-defined field values of the owner's record with the key (empty fields when there is none).</summary>
        public void LoadFromDataBase(string key)
        {
            BxDictionary<string, string> values = new BxDictionary<string, string>();
            foreach (string field in myItems.Keys)
                values[field] = "";
            if (myItems.Count > 0 && !IsEmpty(key))
                using (BxDALforADONET.BxADONETTransaction tx = new BxDALforADONET.BxADONETTransaction(App.DBConnectionParams, true))
                {
                    List<string> names = new List<string>();
                    foreach (string field in myItems.Keys)
                        names.Add("\"" + field + "\"");
                    DataTable found = tx.Query("SELECT " + string.Join(", ", names.ToArray()) + " FROM " + BxCoreUtility.QDBTableName(KeyColumn.Table)
                        + " WHERE " + BxCoreUtility.QDBColumnName(KeyColumn) + " = @k", "@k", key);
                    if (found.Rows.Count > 0)
                        foreach (string field in myItems.Keys)
                            values[field] = found.Rows[0].IsNull(field) ? "" : System.Convert.ToString(found.Rows[0][field], System.Globalization.CultureInfo.InvariantCulture);
                    tx.Commit();
                }
            LoadDataToForm(values);
        }

        public override void FormEvent_FormClose(BxItemEvent eventData, BxBubbleEvent bubbleEvent)
        {
            base.FormEvent_FormClose(eventData, bubbleEvent);
            if (!eventData.BeforeAction)
                myOwner.TxUDFFormClosed(this);
        }
    }
}
