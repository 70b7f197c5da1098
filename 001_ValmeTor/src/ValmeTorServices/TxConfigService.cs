/*
 * Keeps an add-on's settings as code/value rows in the company's settings table, behind a
 * per-service cache. Each option is described by a TxConfigurationOptionDef. The constructor
 * builds the five framework options, and ConfigurationOptionDefs lazily gathers them plus whatever
 * a derived FillConfigurationOptionsList adds. The typed getters and setters convert between .NET
 * values and stored text, then go through ReadValue and WriteValue, which share myCache under a
 * lock. Reads fall back to the option's default text when no row exists; writes update or insert
 * the row, refresh the cache and raise the option's Changed handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using BxDALforADONET;
using BxLibCore;
using static TxDataSets.TxDataSet;

namespace BxLib
{
    /// <summary>The tabs of the settings form an option is shown on.</summary>
    public enum TxConfigurationGroupEnum
    {
        GlobalBxSettings,
        GeneralProductionSchedulingSettings,
        PDCSettings,
        /// <summary>
        /// The base settings form adds no folder for this group, so options in it are shown only
        /// where a derived form adds one.
        /// </summary>
        BxExtensions,
        Other
    }

    /// <summary>
    /// One setting: its code (the key it is stored under and the settings form's item UID), texts,
    /// value type and default. Encoded values are stored obfuscated; culture-dependent ones as
    /// entered, the others in invariant format.
    /// </summary>
    public class TxConfigurationOptionDef
    {
        /// <summary>
        /// Stores every argument as given, without checks. A null validValues makes the settings
        /// form use a checkbox or edit text, and a null changed means WriteValue raises nothing.
        /// </summary>
        public TxConfigurationOptionDef(TxConfigurationGroupEnum group, string code, string name, string description,
            VVConfigurationValueTypesEnum valueType, object defaultValue, bool encoded, bool isCultureDependent, bool readOnly,
            BxValidValues validValues, string filterString, EventHandler changed)
        {
            Group = group;
            Code = code;
            Name = name;
            Description = description;
            ValueType = valueType;
            DefaultValue = defaultValue;
            Encoded = encoded;
            IsCultureDependent = isCultureDependent;
            ReadOnly = readOnly;
            ValidValues = validValues;
            FilterString = filterString;
            Changed = changed;
        }

        public TxConfigurationGroupEnum Group { get; private set; }
        public string Code { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public VVConfigurationValueTypesEnum ValueType { get; private set; }
        public object DefaultValue { get; private set; }
        public bool Encoded { get; private set; }
        public bool IsCultureDependent { get; private set; }
        public bool ReadOnly { get; private set; }
        public BxValidValues ValidValues { get; private set; }
        public string FilterString { get; private set; }
        /// <summary>Raised after a new value has been stored.</summary>
        public EventHandler Changed { get; private set; }

        /// <summary>The default as stored text.</summary>
        public string DefaultText
        {
            // Invariant conversion keeps the stored default independent of the user's culture: a
            // default of 1.5m becomes "1.5", and a null default becomes an empty string.
            get { return DefaultValue == null ? "" : Convert.ToString(DefaultValue, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// The settings of an add-on, kept as code/value rows in the settings table of the company
    /// database (@BXPCONFIG) and cached until InvalidateCache. An add-on derives from it and adds
    /// its options in FillConfigurationOptionsList.
    /// </summary>
    public class TxConfigService : BxService
    {
        public const string cnstServiceName = "CONFIG";
        /// <summary>
        /// Concatenated literally into the SQL below and into the information_schema check.
        /// </summary>
        public const string CONFIGTABLE = "@BXPCONFIG";

        protected readonly BxIDIApplication myDIApplication;
        protected List<TxConfigurationOptionDef> myConfigurationOptionDefs;
        /// <summary>
        /// Keyed by code. The accessors below look up their option here by a literal code, so
        /// renaming a code in the constructor without changing the matching accessor makes that
        /// lookup throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<string, TxConfigurationOptionDef> myBaseOptions = new Dictionary<string, TxConfigurationOptionDef>();
        /// <summary>
        /// Maps a code to its decoded text. A null entry is cached too and means no row exists, so
        /// a missing setting is queried only once until InvalidateCache.
        /// </summary>
        private readonly Dictionary<string, string> myCache = new Dictionary<string, string>();

        public TxConfigService(BxIDIApplication diApplication)
        {
            myDIApplication = diApplication;
            // Dictionary.Add rejects a repeated key, so a second option with an existing code
            // throws here in the constructor.
            foreach (TxConfigurationOptionDef def in new[]
            {
                new TxConfigurationOptionDef(TxConfigurationGroupEnum.GlobalBxSettings, "DTUOM", "Default time unit", "Time unit operation times are shown in", VVConfigurationValueTypesEnum.AlphaNumeric, "", false, false, false, null, "", null),
                new TxConfigurationOptionDef(TxConfigurationGroupEnum.GlobalBxSettings, "ADVPB", "Advanced progress bar", "Show the add-on's own progress window", VVConfigurationValueTypesEnum.BooleanYN, "N", false, false, false, null, "", null),
                new TxConfigurationOptionDef(TxConfigurationGroupEnum.GlobalBxSettings, "BXLOGO", "Company logo", "Image file printed on the reports", VVConfigurationValueTypesEnum.AlphaNumeric, "", false, false, false, null, "", null),
                new TxConfigurationOptionDef(TxConfigurationGroupEnum.GlobalBxSettings, "SQLUSER", "Database user", "User of the direct database connection", VVConfigurationValueTypesEnum.AlphaNumeric, "", false, false, false, null, "", null),
                new TxConfigurationOptionDef(TxConfigurationGroupEnum.GlobalBxSettings, "SQLPWD", "Database password", "Password of the direct database connection", VVConfigurationValueTypesEnum.AlphaNumeric, "", true, false, false, null, "", null),
            })
                myBaseOptions.Add(def.Code, def);
        }

        /// <summary>Every option of the add-on, the framework's first.</summary>
        public List<TxConfigurationOptionDef> ConfigurationOptionDefs
        {
            get
            {
                // Built on first access. EmptyConfigurationOptionsList resets the field, so the
                // next access calls FillConfigurationOptionsList again.
                if (myConfigurationOptionDefs == null)
                {
                    // Created before the fill, so an override can add straight into it.
                    myConfigurationOptionDefs = new List<TxConfigurationOptionDef>();
                    FillConfigurationOptionsList();
                }
                return myConfigurationOptionDefs;
            }
        }

        public virtual void EmptyConfigurationOptionsList()
        {
            myConfigurationOptionDefs = null;
        }

        protected virtual void FillConfigurationOptionsList()
        {
            // An override that calls this first keeps the framework's options at the front of the
            // list, and the settings form follows that order when it adds fields.
            myConfigurationOptionDefs.AddRange(myBaseOptions.Values);
        }

        public string DisplayTimeUoMDefault
        {
            // Looks the option up by code rather than through ConfigurationOptionDefs, so these
            // accessors work even before the list is built.
            get { return GetSettingString(myBaseOptions["DTUOM"]); }
            set { SetSettingString(myBaseOptions["DTUOM"], value); }
        }

        public bool AdvancedProgressBar
        {
            get { return GetSettingBool(myBaseOptions["ADVPB"]); }
            set { SetSettingBool(myBaseOptions["ADVPB"], value); }
        }

        public string BxCompanyLogo
        {
            get { return GetSettingString(myBaseOptions["BXLOGO"]); }
            set { SetSettingString(myBaseOptions["BXLOGO"], value); }
        }

        public string SQLDatabaseUser
        {
            get { return GetSettingString(myBaseOptions["SQLUSER"]); }
            set { SetSettingString(myBaseOptions["SQLUSER"], value); }
        }

        public string SQLDatabasePassword
        {
            get { return GetSettingString(myBaseOptions["SQLPWD"]); }
            set { SetSettingString(myBaseOptions["SQLPWD"], value); }
        }

        /// <summary>Whether the company has the settings table yet (before the add-on's first setup it has not).</summary>
        public bool DoesConfigTableExist(SAPbobsCOM.Company company)
        {
            // Uses the passed company's recordset, not the connection parameters that ReadValue
            // and WriteValue use.
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = '" + CONFIGTABLE + "'");
            // Convert.ToInt32 accepts whatever numeric type the count comes back as.
            return Convert.ToInt32(rs.Fields.Item(0).Value) > 0;
        }

        /// <summary>Stores the default of every option that has no value yet.</summary>
        public void InitializeAllSettings()
        {
            // The cache is cleared first, so each ReadValue below queries the database instead of
            // returning an earlier cached null.
            InvalidateCache();
            foreach (TxConfigurationOptionDef def in ConfigurationOptionDefs)
                if (ReadValue(def) == null)
                    WriteValue(def, def.DefaultText);
        }

        public void InvalidateCache()
        {
            lock (myCache)
                myCache.Clear();
        }

        // ---- typed access -------------------------------------------------------------------

        public string GetSettingString(TxConfigurationOptionDef def) { return ReadValue(def) ?? def.DefaultText; }
        /// <summary>
        /// A null value is stored as empty text. GetSettingString then returns that empty text
        /// rather than the default, because only a missing row falls back to the default.
        /// </summary>
        public void SetSettingString(TxConfigurationOptionDef def, string value) { WriteValue(def, value ?? ""); }

        /// <summary>
        /// Anything other than exactly "Y" reads as false, including "y" and an empty value.
        /// </summary>
        public bool GetSettingBool(TxConfigurationOptionDef def) { return GetSettingString(def) == "Y"; }
        public void SetSettingBool(TxConfigurationOptionDef def, bool value) { WriteValue(def, value ? "Y" : "N"); }

        public int GetSettingInt(TxConfigurationOptionDef def) { return BxCoreUtility.IntParse(GetSettingString(def)); }
        public void SetSettingInt(TxConfigurationOptionDef def, int value) { WriteValue(def, value.ToString(CultureInfo.InvariantCulture)); }

        public decimal GetSettingDecimal(TxConfigurationOptionDef def)
        {
            decimal value;
            // Text that does not parse under the option's culture, including an empty value,
            // yields 0 instead of throwing.
            return decimal.TryParse(GetSettingString(def), NumberStyles.Number, Culture(def), out value) ? value : 0m;
        }
        public void SetSettingDecimal(TxConfigurationOptionDef def, decimal value) { WriteValue(def, value.ToString(Culture(def))); }

        public double GetSettingDouble(TxConfigurationOptionDef def)
        {
            double value;
            return double.TryParse(GetSettingString(def), NumberStyles.Float, Culture(def), out value) ? value : 0d;
        }
        /// <summary>
        /// The round-trip format "R" keeps enough digits that reading the value back gives the same
        /// double.
        /// </summary>
        public void SetSettingDouble(TxConfigurationOptionDef def, double value) { WriteValue(def, value.ToString("R", Culture(def))); }

        public DateTime GetSettingDate(TxConfigurationOptionDef def)
        {
            DateTime value;
            // Dates are always stored as invariant yyyyMMdd, whatever IsCultureDependent says. Any
            // other text, including empty, reads as DateTime.MinValue.
            return DateTime.TryParseExact(GetSettingString(def), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : DateTime.MinValue;
        }
        public void SetSettingDate(TxConfigurationOptionDef def, DateTime value) { WriteValue(def, value.ToString("yyyyMMdd", CultureInfo.InvariantCulture)); }

        private static CultureInfo Culture(TxConfigurationOptionDef def)
        {
            return def.IsCultureDependent ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
        }

        // ---- storage ------------------------------------------------------------------------

        /// <summary>The stored text of the option (decoded), or null when it was never stored.</summary>
        protected string ReadValue(TxConfigurationOptionDef def)
        {
            // The lookup and the query both run under the lock, so a second reader of an uncached
            // code waits instead of querying again. A slow query therefore also blocks every other
            // cache user.
            lock (myCache)
            {
                string value;
                if (!myCache.TryGetValue(def.Code, out value))
                {
                    // The code is bound as the parameter @c; only the table name is concatenated.
                    using (BxADONETTransaction tx = new BxADONETTransaction(myDIApplication.DBConnectionParams, true))
                        value = (string)tx.ExecuteScalar("SELECT [U_BXPValue] FROM [" + CONFIGTABLE + "] WHERE [Code] = @c", "@c", def.Code);
                    // Encoded options hold Base64 of the UTF-8 bytes. The decoded text is what
                    // gets cached and returned. Stored text that is not valid Base64 makes
                    // FromBase64String throw.
                    if (value != null && def.Encoded)
                        value = Encoding.UTF8.GetString(Convert.FromBase64String(value));
                    myCache[def.Code] = value;
                }
                return value;
            }
        }

        protected void WriteValue(TxConfigurationOptionDef def, string value)
        {
            // For encoded options, value must not be null, or GetBytes throws. The public setters
            // pass empty text in place of null, or pass formatted strings.
            string stored = def.Encoded ? Convert.ToBase64String(Encoding.UTF8.GetBytes(value)) : value;
            using (BxADONETTransaction tx = new BxADONETTransaction(myDIApplication.DBConnectionParams))
            {
                // Updates first and inserts only when no row was changed, so each code has a
                // single row. Name is filled with the code as well.
                if (tx.ExecuteSQL("UPDATE [" + CONFIGTABLE + "] SET [U_BXPValue] = @v WHERE [Code] = @c", "@v", stored, "@c", def.Code) == 0)
                    tx.ExecuteSQL("INSERT INTO [" + CONFIGTABLE + "] ([Code], [Name], [U_BXPValue]) VALUES (@c, @n, @v)", "@c", def.Code, "@n", def.Code, "@v", stored);
                tx.Commit();
            }
            // Reached only after the commit, so a write that throws leaves the cache unchanged.
            // The cache receives the plain text, not the encoded form.
            lock (myCache)
                myCache[def.Code] = value;
            // Runs after the value is stored and cached, so a handler that reads the setting sees
            // the new value.
            if (def.Changed != null)
                def.Changed(this, EventArgs.Empty);
        }
    }
}
