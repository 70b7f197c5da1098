// Importers of bills of materials, manufacturing operations and production orders from delimited
// text files (one record a line, fields split by the delimiter, lines starting with the comment
// token and empty lines skipped):
//   bills of materials:       ProductCode, ProductQuantity, ComponentCode, ComponentQuantity[, Warehouse]
//                             (the lines of one product form its bill; an existing bill is only replaced
//                             when overriding is asked for; the bill then gets the add-on's data as the BoM repair gives it)
//   manufacturing operations: OperationCode, Description, TimeUnit, SetupTime, JobTime, TeardownTime
//   production orders:        ItemCode, PlannedQuantity, DueDate (yyyy-MM-dd)[, Warehouse]
// Each line ends in one of three lists: successes, format errors (the line cannot be read) and
// content errors (it names what does not exist, or the client refused it). With "only validation"
// nothing is written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using BxDALInterfaces;
using BxLibCore;
using BxPPSBLLModules;
using BxPPSDataSets;

namespace ValmeTor
{
    /// <summary>The file and options of an import run, and its results line by line.</summary>
    public class ImporterParameters
    {
        /// <summary>
        /// Used both to get the DI API company and to open the read-only transactions in which the
        /// importers check codes before writing.
        /// </summary>
        public BxDBConnectionParams dbConnectionParams;
        /// <summary>
        /// May be null, and every call is guarded. It receives BeginOperation with the record
        /// count, then OperationStep with 1 for each product or record, then EndOperation with null
        /// and 0.
        /// </summary>
        public BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDisplay;
        public string fileName;
        public string delimiter;
        public string commentToken;
        /// <summary>
        /// Without it, an existing bill of materials or manufacturing operation becomes a content
        /// error. The production order importer does not read it.
        /// </summary>
        public bool isOverrideExisting;
        /// <summary>
        /// The same checks still run and their errors are still listed, but no business object is
        /// written and each success carries the message "valid".
        /// </summary>
        public bool isOnlyValidation;
        /// <summary>
        /// The three lists start empty and the importers only append to them, so reusing one
        /// instance for several runs mixes their results.
        /// </summary>
        public List<ImportResultItem> successList = new List<ImportResultItem>();
        public List<ImportResultItem> formatErrorList = new List<ImportResultItem>();
        public List<ImportResultItem> contentErrorList = new List<ImportResultItem>();

        /// <summary>
        /// The result lists are not constructor arguments; they are created with the instance.
        /// </summary>
        public ImporterParameters(BxDBConnectionParams dbConnectionParams, BxPPSBLLModule.BxPPSStatusDisplayDelegate statusDisplay, string fileName, string delimiter,
            string commentToken, bool isOverrideExisting, bool isOnlyValidation)
        {
            this.dbConnectionParams = dbConnectionParams;
            this.statusDisplay = statusDisplay;
            this.fileName = fileName;
            this.delimiter = delimiter;
            this.commentToken = commentToken;
            this.isOverrideExisting = isOverrideExisting;
            this.isOnlyValidation = isOnlyValidation;
        }
    }

    /// <summary>The result of one imported record: what it was (item or document), the line of the file and the message.</summary>
    public class ImportResultItem
    {
        public string ItemId;
        /// <summary>
        /// DocEntry and DocNumber are set only by the production order importer, after the new
        /// order is read back; otherwise they stay null and 0.
        /// </summary>
        public string DocEntry;
        public int DocNumber;
        /// <summary>
        /// A 1-based line number as text. For a bill of materials it joins all of the product's
        /// valid lines, for example "3,4,7".
        /// </summary>
        public string LineRef;
        public string ResultMsg;

        public ImportResultItem(string itemId, string lineRef, string resultMsg)
        {
            ItemId = itemId;
            LineRef = lineRef;
            ResultMsg = resultMsg;
        }
    }
}

namespace BxPPSBLLModules
{
    public partial class BxPPSBLLModule
    {
        /// <summary>The records of the file with their line numbers (comment and empty lines left out).</summary>
        private static List<KeyValuePair<int, string[]>> ImportRecords(global::ValmeTor.ImporterParameters p)
        {
            // Each record is keyed by its 1-based line number in the file, so results can point
            // back to the source line.
            List<KeyValuePair<int, string[]>> records = new List<KeyValuePair<int, string[]>>();
            // The whole file is read at once. A missing or unreadable file throws out of the
            // importer before any result is added.
            string[] lines = File.ReadAllLines(p.fileName);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                // Trimming first means indented comment lines and whitespace-only lines are
                // skipped too. A null or empty comment token turns comment skipping off.
                if (line.Length == 0 || (!string.IsNullOrEmpty(p.commentToken) && line.StartsWith(p.commentToken, StringComparison.Ordinal)))
                    continue;
                // StringSplitOptions.None keeps empty fields, so "P1;;C1;2" gives four fields with
                // an empty second one instead of shifting the rest left. Each field is trimmed, so
                // "P1; 2 ;C1;4" yields "2" as the quantity.
                records.Add(new KeyValuePair<int, string[]>(i + 1, line.Split(new[] { p.delimiter }, StringSplitOptions.None).Select(f => f.Trim()).ToArray()));
            }
            // The count announced includes records that will later fail the format check.
            if (p.statusDisplay != null)
                p.statusDisplay(BxPPSStatusDisplayMessageType.BeginOperation, p.fileName, records.Count);
            return records;
        }

        /// <summary>
        /// Parses with NumberStyles.Number in the invariant culture, so the decimal point is '.', a
        /// comma is read as a thousands separator, and a leading sign is accepted; the callers
        /// reject non-positive values themselves.
        /// </summary>
        private static bool ImportDecimal(string text, out decimal value)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value);
        }

        private static void ImportProgress(global::ValmeTor.ImporterParameters p, string text)
        {
            if (p.statusDisplay != null)
                p.statusDisplay(BxPPSStatusDisplayMessageType.OperationStep, text, 1);
        }

        private static void ImportDone(global::ValmeTor.ImporterParameters p)
        {
            if (p.statusDisplay != null)
                p.statusDisplay(BxPPSStatusDisplayMessageType.EndOperation, null, 0);
        }

        /// <summary>
        /// Joins the DI API's last error code and text as "code - text", which becomes the content
        /// error message.
        /// </summary>
        private static string DIError(SAPbobsCOM.Company company)
        {
            int code;
            string text;
            company.GetLastError(out code, out text);
            return code + " - " + text;
        }

        private static bool ItemExists(BxIADONETTransaction tx, string itemCode)
        {
            return Convert.ToInt32(Scalar(tx, "SELECT COUNT(*) FROM \"OITM\" WHERE \"ItemCode\" = @0", itemCode)) > 0;
        }

        /// <summary>Imports bills of materials (see the file's head for the format) through the DI API.</summary>
        public void BoMImporter(global::ValmeTor.ImporterParameters p)
        {
            // The order list keeps products in the order of their first appearance in the file;
            // the dictionary alone would not promise that order.
            List<KeyValuePair<int, string[]>> records = ImportRecords(p);
            Dictionary<string, List<KeyValuePair<int, string[]>>> byProduct = new Dictionary<string, List<KeyValuePair<int, string[]>>>();
            List<string> order = new List<string>();
            foreach (KeyValuePair<int, string[]> record in records)
            {
                decimal quantity, componentQuantity;
                string[] f = record.Value;
                // Needs at least four fields, non-empty product and component codes, and both
                // quantities as positive decimals. A fifth field is the optional warehouse, and
                // any further fields are ignored.
                if (f.Length < 4 || f[0].Length == 0 || f[2].Length == 0 || !ImportDecimal(f[1], out quantity) || !ImportDecimal(f[3], out componentQuantity) || quantity <= 0 || componentQuantity <= 0)
                {
                    // Format errors are reported line by line. A bad line only drops out of its
                    // product's bill, and the product's other valid lines are still imported
                    // without it.
                    p.formatErrorList.Add(new global::ValmeTor.ImportResultItem(f.Length > 0 ? f[0] : "", record.Key.ToString(), "ProductCode, ProductQuantity, ComponentCode, ComponentQuantity[, Warehouse] expected"));
                    continue;
                }
                // Keys use the default ordinal, case-sensitive comparison, so "p1" and "P1" form
                // two separate bills.
                if (!byProduct.ContainsKey(f[0]))
                {
                    byProduct[f[0]] = new List<KeyValuePair<int, string[]>>();
                    order.Add(f[0]);
                }
                byProduct[f[0]].Add(record);
            }
            // The company is fetched even for a validation-only run, in which no business object
            // is written.
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(p.dbConnectionParams);
            foreach (string product in order)
            {
                List<KeyValuePair<int, string[]>> lines = byProduct[product];
                string lineRef = string.Join(",", lines.Select(l => l.Key));
                ImportProgress(p, product);
                string error = null;
                bool exists;
                using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, p.dbConnectionParams))
                {
                    // Whether the bill exists is read before the product check. It also decides
                    // Update or Add and the "replaced" or "added" message.
                    exists = Convert.ToInt32(Scalar(tx, "SELECT COUNT(*) FROM \"OITT\" WHERE \"Code\" = @0", product)) > 0;
                    // Only the first failing check is reported, in this order: unknown product,
                    // existing bill without override, then the first unknown component in line
                    // order.
                    if (!ItemExists(tx, product))
                        error = "Unknown product " + product;
                    else if (exists && !p.isOverrideExisting)
                        error = "The bill of materials of " + product + " exists";
                    else
                        error = lines.Select(l => l.Value[2]).Where(c => !ItemExists(tx, c)).Select(c => "Unknown component " + c).FirstOrDefault();
                    tx.Commit();
                }
                if (error == null && !p.isOnlyValidation)
                {
                    SAPbobsCOM.ProductTrees tree = (SAPbobsCOM.ProductTrees)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductTrees);
                    try
                    {
                        // When the existing bill is loaded, its lines are rewritten in place.
                        // Otherwise a fresh tree gets the product as its code.
                        if (!(exists && tree.GetByKey(product)))
                            tree.TreeCode = product;
                        // The product quantity comes from the first line of the group; the other
                        // lines' product quantities are ignored. The parse cannot fail, because
                        // the format check already passed.
                        tree.Quantity = (double)decimal.Parse(lines[0].Value[1], CultureInfo.InvariantCulture);
                        for (int i = 0; i < Math.Max(lines.Count, tree.Items.Count); i++)
                        {
                            if (i < tree.Items.Count)
                            {
                                tree.Items.SetCurrentLine(i);
                                // The line is written anew: the replaced line's add-on data (row type, BxID, row image...) goes, the repair below gives it its own.
                                for (int u = 0; u < tree.Items.UserFields.Fields.Count; u++)
                                    if (tree.Items.UserFields.Fields.Item(u).Name.StartsWith("U_BXP", StringComparison.Ordinal))
                                        tree.Items.UserFields.Fields.Item(u).Value = null;
                            }
                            else
                                tree.Items.Add();
                            string[] f = i < lines.Count ? lines[i].Value : null;
                            // The item code is set before the continue, so the surplus old lines
                            // are blanked.
                            tree.Items.ItemCode = f == null ? "" : f[2];
                            if (f == null)
                                continue;
                            tree.Items.Quantity = (double)decimal.Parse(f[3], CultureInfo.InvariantCulture);
                            // Only a non-empty fifth field sets the warehouse; a reused line
                            // otherwise keeps the warehouse it had.
                            if (f.Length > 4 && f[4].Length > 0)
                                tree.Items.Warehouse = f[4];
                        }
                        // A non-zero return from the DI API makes the product a content error
                        // carrying the DI message, and the repair is skipped.
                        if ((exists ? tree.Update() : tree.Add()) != 0)
                            error = DIError(company);
                        else
                        {
                            // The imported bill gets the add-on's data as the BoM repair (J79) gives it: BxIDs, row types, the operations of operation lines.
                            bool repaired = false;
                            // Runs only after a successful write, on the bill just stored, so the
                            // add-on data is rebuilt from the new lines.
                            ProductTreeRepairIfBroken(p.dbConnectionParams, product, null, ref repaired);
                        }
                    }
                    finally
                    {
                        // Releasing in finally frees each product's COM object even when a
                        // property setter throws. Such an exception still leaves the importer,
                        // which ends the run.
                        if (Marshal.IsComObject(tree))
                            Marshal.FinalReleaseComObject(tree);
                    }
                }
                (error == null ? p.successList : p.contentErrorList).Add(new global::ValmeTor.ImportResultItem(product, lineRef, error ?? (p.isOnlyValidation ? "valid" : exists ? "replaced" : "added")));
            }
            ImportDone(p);
        }

        /// <summary>Imports manufacturing operations (see the file's head for the format) with their operation items.</summary>
        public void ManOpImporter(global::ValmeTor.ImporterParameters p)
        {
            // The unit module both validates the file's time unit and converts the three times
            // into base time.
            BxUnitConversionModule units = Manager.GetUnitConversionModule();
            foreach (KeyValuePair<int, string[]> record in ImportRecords(p))
            {
                string[] f = record.Value;
                decimal setup = 0, job = 0, teardown = 0;
                // Only the job time must be positive; setup and teardown may be zero or below. An
                // empty description or time unit passes here and is judged later.
                if (f.Length < 6 || f[0].Length == 0 || !ImportDecimal(f[3], out setup) || !ImportDecimal(f[4], out job) || !ImportDecimal(f[5], out teardown) || job <= 0)
                {
                    p.formatErrorList.Add(new global::ValmeTor.ImportResultItem(f.Length > 0 ? f[0] : "", record.Key.ToString(), "OperationCode, Description, TimeUnit, SetupTime, JobTime (> 0), TeardownTime expected"));
                    continue;
                }
                ImportProgress(p, f[0]);
                // The existing operation is looked up by the operation code outside any
                // transaction. It decides the override check, the copied values and the final
                // message.
                BxPPSDataSet.ManufacturingOperationRow existing = ManufacturingOperationGetByItemCode(p.dbConnectionParams, f[0]);
                string error = null;
                // The override check comes first, so an existing operation without override is
                // reported even when its time unit is also unknown.
                if (existing != null && !p.isOverrideExisting)
                    error = "The operation " + f[0] + " exists";
                else if (!units.TimeUnits.Any(u => string.Equals(u.Code, f[2], StringComparison.OrdinalIgnoreCase) && BxTimeUnits.SecondsOf(u) > 0m))
                    error = "Unknown time unit " + f[2];
                if (error == null && !p.isOnlyValidation)
                {
                    // A fresh table for each record means each save handles exactly one operation.
                    BxPPSDataSet.ManufacturingOperationDataTable table = new BxPPSDataSet.ManufacturingOperationDataTable();
                    BxPPSDataSet.ManufacturingOperationRow row = table.NewManufacturingOperationRow();
                    if (existing != null)
                        row.ItemArray = existing.ItemArray;
                    else
                    {
                        // a new operation is named by its code and gets the defaults the operations form gives one (SetDefaultValues, ClearValues)
                        row.Code = TEMP_CODE;
                        // These defaults apply only to a new operation; an existing one keeps its
                        // stored break type, time base and parallel flag.
                        row.OperationBreak = BxPPSDataSet.VVOperationBreakTypeEnum.BreakInterval;
                        row.TimeBase = 1;
                        row.IsParallelOperation = false;
                    }
                    row.OperationCode = row.Name = f[0];
                    // The description falls back to the code. That non-empty value becomes the
                    // operation item's name in ManufacturingOperationItemsCreateOrUpdate.
                    row.DescriptionTrans = f[1].Length > 0 ? f[1] : f[0];
                    row.OperationTimeUoM = f[2];
                    // The times are stored converted with the file's unit, and the unit itself is
                    // kept in OperationTimeUoM.
                    row.SetupTimeInSeconds = units.ConvertToBaseTime(setup, f[2]);
                    row.JobTimeInSeconds = units.ConvertToBaseTime(job, f[2]);
                    row.TeardownTimeInSeconds = units.ConvertToBaseTime(teardown, f[2]);
                    table.AddManufacturingOperationRow(row);
                    if (existing != null)
                    {
                        // AcceptChanges followed by SetModified turns the Added row into a
                        // Modified one, so the save updates the stored operation instead of
                        // inserting it.
                        row.AcceptChanges();
                        row.SetModified();
                    }
                    try
                    {
                        // No item to duplicate, cost amounts, warehouse or valuation method is
                        // passed, so only the item and the operation rows are written.
                        ManufacturingOperationItemsCreateOrUpdate(p.dbConnectionParams, table, null, null, null, null);
                    }
                    catch (Exception e)
                    {
                        // Any exception, including the DI error that
                        // ManufacturingOperationItemsCreateOrUpdate throws, becomes this line's
                        // content error, and the loop goes on with the next record.
                        error = e.Message;
                    }
                }
                (error == null ? p.successList : p.contentErrorList).Add(new global::ValmeTor.ImportResultItem(f[0], record.Key.ToString(), error ?? (p.isOnlyValidation ? "valid" : existing != null ? "replaced" : "added")));
            }
            ImportDone(p);
        }

        /// <summary>Imports production orders (see the file's head for the format) through the DI API; the results carry the new documents.</summary>
        public void ProdOrderImporter(global::ValmeTor.ImporterParameters p)
        {
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(p.dbConnectionParams);
            foreach (KeyValuePair<int, string[]> record in ImportRecords(p))
            {
                string[] f = record.Value;
                decimal quantity = 0;
                DateTime dueDate = DateTime.MinValue;
                // The date must match yyyy-MM-dd exactly, so a single-digit month or day without
                // its leading zero is a format error.
                if (f.Length < 3 || f[0].Length == 0 || !ImportDecimal(f[1], out quantity) || quantity <= 0
                    || !DateTime.TryParseExact(f[2], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dueDate))
                {
                    p.formatErrorList.Add(new global::ValmeTor.ImportResultItem(f.Length > 0 ? f[0] : "", record.Key.ToString(), "ItemCode, PlannedQuantity (> 0), DueDate (yyyy-MM-dd)[, Warehouse] expected"));
                    continue;
                }
                ImportProgress(p, f[0]);
                string error = null;
                // Only the item's existence is checked, and isOverrideExisting plays no part for
                // production orders.
                using (BxIADONETTransaction tx = StartADONETReadOnlyTransaction(null, p.dbConnectionParams))
                {
                    if (!ItemExists(tx, f[0]))
                        error = "Unknown item " + f[0];
                    tx.Commit();
                }
                // The result is created before writing so the new document's entry and number can
                // be filled in.
                global::ValmeTor.ImportResultItem result = new global::ValmeTor.ImportResultItem(f[0], record.Key.ToString(), null);
                if (error == null && !p.isOnlyValidation)
                {
                    SAPbobsCOM.ProductionOrders order = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
                    try
                    {
                        order.ItemNo = f[0];
                        order.PlannedQuantity = (double)quantity;
                        order.DueDate = dueDate;
                        if (f.Length > 3 && f[3].Length > 0)
                            order.Warehouse = f[3];
                        // Added as another program adds it; the importer's form then fixes it up (FixupProductionOrdersIfNeeded).
                        order.UserFields.Fields.Item("U_BXPState").Value = (int)BxPPSDataSet.VVProductionOrderCreateStateEnum.SBOCreated;
                        // After a successful Add, the new key from GetNewObjectKey is loaded to
                        // read AbsoluteEntry and DocumentNumber. If that load fails, the line
                        // still counts as added, with no document data.
                        if (order.Add() != 0)
                            error = DIError(company);
                        else if (order.GetByKey(Convert.ToInt32(company.GetNewObjectKey())))
                        {
                            result.DocEntry = order.AbsoluteEntry.ToString();
                            result.DocNumber = order.DocumentNumber;
                        }
                    }
                    finally
                    {
                        if (Marshal.IsComObject(order))
                            Marshal.FinalReleaseComObject(order);
                    }
                }
                // The message is set last because success depends on the write, for example
                // "added", or the DI error text.
                result.ResultMsg = error ?? (p.isOnlyValidation ? "valid" : "added");
                (error == null ? p.successList : p.contentErrorList).Add(result);
            }
            // Like the other importers, it signals EndOperation only when no exception escaped the
            // loop.
            ImportDone(p);
        }
    }
}
