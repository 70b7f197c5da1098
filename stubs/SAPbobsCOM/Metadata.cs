// Stand-in for the SAP Business One DI API (SAPbobsCOM): user-defined fields and tables metadata
// (CUFD, OUTB) that also changes the company database's tables (U_ columns, @ tables).
using System;
using System.Data;
using System.Text.RegularExpressions;
using SAPbobsCOM.StandIn;

namespace SAPbobsCOM
{
    public class UserFieldsMD : DIObject
    {
        private readonly Company myCo;
        private bool myLoaded;
        internal UserFieldsMD(Company co) { myCo = co; }

        public string TableName { get; set; } = "";
        public int FieldID { get; private set; } = -1;
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
        public BoFieldTypes Type { get; set; } = BoFieldTypes.db_Alpha;
        public BoFldSubTypes SubType { get; set; } = BoFldSubTypes.st_None;
        public int EditSize { get; set; } = 10;
        public int Size { get { return EditSize; } set { EditSize = value; } }
        public string DefaultValue { get; set; } = "";
        public BoYesNoEnum Mandatory { get; set; } = BoYesNoEnum.tNO;

        internal static string CheckName(string name)
        {
            if (!Regex.IsMatch(name ?? "", "^@?[A-Za-z0-9_]{1,50}$")) throw new ArgumentException("Invalid name [" + name + "]");
            return name;
        }

        private static readonly string[] theTypes = { "A", "M", "N", "D", "B" };

        public bool GetByKey(string TableName, int FieldID)
        {
            DataTable t = myCo.Query("SELECT TableID, FieldID, AliasID, Descr, TypeID, EditSize, Dflt, NotNull FROM CUFD WHERE TableID = @t AND FieldID = @f", "@t", TableName, "@f", FieldID);
            if (t.Rows.Count == 0) { myCo.Fail(-2028, "No matching records found (ODBC -2028)"); return false; }
            DataRow r = t.Rows[0];
            this.TableName = (string)r["TableID"];
            this.FieldID = Convert.ToInt32(r["FieldID"]);
            Name = (string)r["AliasID"];
            Description = Convert.ToString(r["Descr"]);
            Type = (BoFieldTypes)Math.Max(0, Array.IndexOf(theTypes, Convert.ToString(r["TypeID"])));
            EditSize = Convert.ToInt32(r["EditSize"]);
            DefaultValue = Convert.ToString(r["Dflt"]);
            Mandatory = Convert.ToString(r["NotNull"]) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            myLoaded = true;
            return true;
        }

        private string ColumnType()
        {
            switch (Type)
            {
                case BoFieldTypes.db_Memo: return "TEXT";
                case BoFieldTypes.db_Numeric: return "INT";
                // The SubType is not used here, so a db_Date field with st_Time gets a DATETIME
                // column. The DI API stores such time fields as integers in HHMM form.
                case BoFieldTypes.db_Date: return "DATETIME";
                case BoFieldTypes.db_Float: return "DECIMAL(19,6)";
                default: return "VARCHAR(" + Math.Max(1, EditSize) + ")";
            }
        }

        /// <summary>Adds column U_Name to the table and records it in CUFD.</summary>
        public int Add()
        {
            try
            {
                CheckName(TableName); CheckName(Name);
                if (myCo.Query("SELECT FieldID FROM CUFD WHERE TableID = @t AND AliasID = @a", "@t", TableName, "@a", Name).Rows.Count > 0)
                    return myCo.Fail(-2035, "This entry already exists in the following tables [CUFD]");
                int id = Convert.ToInt32(myCo.Query("SELECT COALESCE(MAX(FieldID), -1) + 1 FROM CUFD WHERE TableID = @t", "@t", TableName).Rows[0][0]);
                myCo.Execute("ALTER TABLE [" + TableName + "] ADD [U_" + Name + "] " + ColumnType() + " NULL");
                // EditType is always written empty and GetByKey never reads it back, so the
                // SubType is lost. The DI API keeps the subtype of the field, for example st_Price
                // on a float field.
                myCo.Execute("INSERT INTO CUFD (TableID, FieldID, AliasID, Descr, TypeID, EditType, EditSize, Dflt, NotNull) VALUES (@t, @f, @a, @d, @ty, @e, @s, @df, @n)",
                    "@t", TableName, "@f", id, "@a", Name, "@d", Description, "@ty", theTypes[(int)Type], "@e", "", "@s", EditSize, "@df", DefaultValue, "@n", Mandatory == BoYesNoEnum.tYES ? "Y" : "N");
                myCo.ForgetSchema(TableName);
                FieldID = id;
                myCo.SetNewObject(TableName + "\t" + id, "152");
                return 0;
            }
            catch (Exception e) { return myCo.Fail(-1, e.Message); }
        }

        /// <summary>Drops the column and its CUFD entry (the field read by GetByKey).</summary>
        public int Remove()
        {
            try
            {
                if (!myLoaded) return myCo.Fail(-5002, "No user field read (GetByKey)");
                CheckName(TableName); CheckName(Name);
                myCo.Execute("ALTER TABLE [" + TableName + "] DROP COLUMN [U_" + Name + "]");
                myCo.Execute("DELETE FROM CUFD WHERE TableID = @t AND FieldID = @f", "@t", TableName, "@f", FieldID);
                myCo.ForgetSchema(TableName);
                myLoaded = false;
                return 0;
            }
            catch (Exception e) { return myCo.Fail(-1, e.Message); }
        }
    }

    public class UserTablesMD : DIObject
    {
        private readonly Company myCo;
        private bool myLoaded;
        internal UserTablesMD(Company co) { myCo = co; }
        public string TableName { get; set; } = "";
        public string TableDescription { get; set; } = "";
        public BoUTBTableType TableType { get; set; } = BoUTBTableType.bott_NoObject;

        public bool GetByKey(string TableName)
        {
            DataTable t = myCo.Query("SELECT TableName, Descr, ObjectType FROM OUTB WHERE TableName = @t", "@t", TableName);
            if (t.Rows.Count == 0) { myCo.Fail(-2028, "No matching records found (ODBC -2028)"); return false; }
            this.TableName = (string)t.Rows[0][0];
            TableDescription = Convert.ToString(t.Rows[0][1]);
            TableType = (BoUTBTableType)Convert.ToInt32(t.Rows[0][2]);
            myLoaded = true;
            return true;
        }

        /// <summary>Creates table [@Name] with Code and Name and records it in OUTB.</summary>
        public int Add()
        {
            try
            {
                UserFieldsMD.CheckName(TableName);
                if (myCo.Query("SELECT TableName FROM OUTB WHERE TableName = @t", "@t", TableName).Rows.Count > 0)
                    return myCo.Fail(-2035, "This entry already exists in the following tables [OUTB]");
                // Only Code and Name are created, whatever TableType says. The DI API builds
                // document and master-data user tables with further system columns, such as
                // DocEntry.
                myCo.Execute("CREATE TABLE [@" + TableName + "] (Code VARCHAR(50) NOT NULL PRIMARY KEY, Name VARCHAR(100) NULL)");
                myCo.Execute("INSERT INTO OUTB (TableName, Descr, ObjectType) VALUES (@t, @d, @o)", "@t", TableName, "@d", TableDescription, "@o", (int)TableType);
                return 0;
            }
            catch (Exception e) { return myCo.Fail(-1, e.Message); }
        }

        public int Remove()
        {
            try
            {
                if (!myLoaded) return myCo.Fail(-5002, "No user table read (GetByKey)");
                UserFieldsMD.CheckName(TableName);
                myCo.Execute("DROP TABLE [@" + TableName + "]");
                myCo.Execute("DELETE FROM OUTB WHERE TableName = @t", "@t", TableName);
                myCo.Execute("DELETE FROM CUFD WHERE TableID = @t", "@t", "@" + TableName);
                myLoaded = false;
                return 0;
            }
            catch (Exception e) { return myCo.Fail(-1, e.Message); }
        }
    }
}
