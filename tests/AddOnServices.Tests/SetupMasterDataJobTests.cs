/*
 * Tests the production setup master data: shift day types and plans, work centers and their
 * capacity, resource features and resources of each type, reason codes, and manufacturing
 * operations. Some tests call the BLL module (myModule) directly with typed BxPPSDataSet tables,
 * as the forms do when they save and remove. Others drive the forms on the shared client console
 * with set, click and menu commands, then read the result back through the module. Run inserts
 * rows straight into the tables that the module checks, and Count reads segment and allocation
 * totals. Each test instance's myKey is part of most codes it creates, so tests do not collide in
 * the shared database.
 */
using System.Text.RegularExpressions;
using System;
using System.Linq;
using BxDALforADONET;
using BxDALInterfaces;
using BxLibCore;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSLocalization;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Setup jobs (Administration ▸ Setup ▸ Production, Production ▸ manufacturing operations): what the forms call to save and remove, and the forms as the client sends them.</summary>
    [Collection(ClientConsole.Collection)]
    public class SetupMasterDataJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly BxPPSBLLModule myModule;
        private readonly ClientConsole myClient;
        /// <summary>
        /// Ten hex digits of a new Guid. xUnit creates a new instance per test, so codes such as
        /// 'W' + myKey are unique to one test.
        /// </summary>
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);
        /// <summary>
        /// Helper from the allocation tests. It supplies work centers with shifts, released orders
        /// with an operation, and its own Key, which is used in a feature code.
        /// </summary>
        private readonly AllocationJobTests myPlanning;

        public SetupMasterDataJobTests(CompanyDatabase db, ClientConsole client)
        {
            myParams = db.Params;
            // The BLL module is fetched for these connection parameters once per test instance and
            // shared by all module calls and helpers below.
            myModule = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            myClient = client;
            myPlanning = new AllocationJobTests(db);
        }

        /// <summary>A shift plan with an 8-hour day type on the given days from today on.</summary>
        private void AddShiftPlan(string plan, params int[] days)
        {
            BxPPSDataSet.ShiftDayTypeDataTable types = BxPPSDataSet.Me.NewShiftDayTypeDataTable();
            // The day type 'D' + myKey is created only on the first call. A second plan in the
            // same test reuses it, as the work center test does for plans P and Q.
            if (myModule.ShiftDayTypeGetByCode(myParams, "D" + myKey) == null)
            {
                BxPPSDataSet.ShiftDayTypeRow type = types.NewShiftDayTypeRow();
                type.Code = type.Name = "D" + myKey;
                types.Rows.Add(type);
                BxCoreUtility.SetRowStateAddedOrModified(type, false);
                BxPPSDataSet.ShiftDataTable shifts = BxPPSDataSet.Me.NewShiftDataTable();
                BxPPSDataSet.ShiftRow shift = shifts.NewShiftRow();
                // One productive shift from 6:00 to 14:00, so every day of a plan carries 8 hours.
                shift.Code = shift.Name = shift.ShiftDayType = "D" + myKey;
                shift.Shift = "Day";
                shift.FromTime = new BxTime(6, 0);
                shift.ToTime = new BxTime(14, 0);
                shift.IsProductive = true;
                shifts.Rows.Add(shift);
                myModule.ShiftDayTypeUpdate(myParams, types, shifts, null);
            }
            BxPPSDataSet.ShiftPlanDataTable plans = BxPPSDataSet.Me.NewShiftPlanDataTable();
            BxPPSDataSet.ShiftPlanRow planRow = plans.NewShiftPlanRow();
            planRow.Code = planRow.Name = plan;
            plans.Rows.Add(planRow);
            // The plan row is stored before its days, and each day names the plan by its code.
            myModule.ShiftPlanAddOrUpdate(myParams, plans, null);
            BxPPSDataSet.ShiftPlanDayDataTable dayRows = new BxPPSDataSet.ShiftPlanDayDataTable();
            foreach (int day in days)
            {
                BxPPSDataSet.ShiftPlanDayRow row = dayRows.NewShiftPlanDayRow();
                // Every day row gets the module's TempCode instead of a code set here.
                row.Code = myModule.TempCode;
                row.ShiftPlan = plan;
                row.ShiftDayType = "D" + myKey;
                // Days are offsets from today. For example, days 1, 2, 3, 4 give the four dates
                // that follow today.
                row.Date = DateTime.Today.AddDays(day);
                dayRows.AddShiftPlanDayRow(row);
            }
            myModule.ShiftPlanDayAdd(dayRows, myParams);
        }

        /// <summary>
        /// Counts a work center's capacity segment rows directly from the table. The work center
        /// test expects one segment per plan day, since each day has a single shift.
        /// </summary>
        private int Segments(string workCenter)
        {
            return Count("SELECT COUNT(*) FROM [@BXPRESOURCECAPACITYSEGMENT] WHERE [U_BXPWorkCenterCode] = @w", "@w", workCenter);
        }

        /// <summary>
        /// Job "work centers" (BXPPSWoCe) through its form: button 1 refuses a work center without shift plan, adds it with
        /// one, and one more after Data > Add, active; an update of the work center without capacity yet gives it the capacity of its plan's days, and a change
        /// of its shift plan keeps the capacity of the days the new plan has (after the shift change report is confirmed).
        /// </summary>
        [Fact]
        public void WorkCenterFormGivesCapacityOnUpdateAndFollowsAShiftPlanChange()
        {
            string code = "W" + myKey;
            // Plan P covers today+1 to today+4; plan Q covers only today+1 and today+3.
            AddShiftPlan("P" + myKey, 1, 2, 3, 4);
            AddShiftPlan("Q" + myKey, 1, 3);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenter());
            myClient.Send("set " + form + " Code " + code);
            myClient.Send("set " + form + " Name Saw" + myKey);
            // Button 1 without a shift plan must answer with the localized message. The Null check
            // below shows nothing was stored.
            Assert.Contains("[smt_Error]: " + L.ShiftPlanCodeIsMissing, myClient.Send("click " + form + " 1"));
            Assert.Null(myModule.WorkCenterGetByCode(myParams, code));
            myClient.Send("set " + form + " ShiftModel P" + myKey);
            myClient.Send("click " + form + " 1");
            // The second click, with plan P set, stores the work center with that plan.
            Assert.Equal("P" + myKey, myModule.WorkCenterGetByCode(myParams, code).ShiftModel);
            myClient.Send("menu 1282"); // the next work center, after Data > Add, is stored active as well
            foreach (string value in new[] { " Code V" + myKey, " Name Drill" + myKey, " ShiftModel P" + myKey })
                myClient.Send("set " + form + value);
            myClient.Send("click " + form + " 1");
            Assert.True(myModule.WorkCenterGetByCode(myParams, "V" + myKey).IsActive);
            myClient.Send("close " + form);

            // The form is reopened on the stored work center. Each change below is saved, and its
            // report is confirmed before the segments are counted.
            form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_WorkCenter(code));
            foreach (string change in new[] { " Name Cell" + myKey, " ShiftModel Q" + myKey })
            {
                myClient.Send("set " + form + change);
                // Saving opens the shift change report. Its id is taken from the answer so that
                // its two buttons can be clicked.
                string report = System.Text.RegularExpressions.Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (BXPSHCRP_\d+)").Groups[1].Value;
                myClient.Send("click " + report + " BXPCONF");
                myClient.Send("click " + report + " BXPRBUT");
                // After the name change, the work center has plan P's 4 days as segments. After
                // the switch to plan Q, only Q's 2 days remain.
                Assert.Equal(change.Contains("Name") ? 4 : 2, Segments(code));
            }
            // Plan Q's last day is today+3, so the capacity now ends on that date.
            Assert.Equal(DateTime.Today.AddDays(3), myModule.WorkCenterGetByCode(myParams, code).LastCapacityDate);
            myClient.Send("close " + form);
        }

        /// <summary>Job "shift day types" (BXPPSShtD): Frm_ShiftDayType adds a type with its shifts; removal is refused while a shift plan day uses it.</summary>
        [Fact]
        public void ShiftDayTypeIsSavedWithItsShiftsAndRemovableOnlyWhenUnreferenced()
        {
            string type = "T" + myKey;
            BxPPSDataSet.ShiftDayTypeDataTable types = BxPPSDataSet.Me.NewShiftDayTypeDataTable();
            BxPPSDataSet.ShiftDayTypeRow typeRow = types.NewShiftDayTypeRow();
            typeRow.Code = type;
            typeRow.Name = "Day " + type;
            // 8 hours in seconds (28800), matching the single shift from 6:00 to 14:00.
            typeRow.TotalTime = 8 * 3600;
            types.Rows.Add(typeRow);
            BxCoreUtility.SetRowStateAddedOrModified(typeRow, false);
            BxPPSDataSet.ShiftDataTable shifts = BxPPSDataSet.Me.NewShiftDataTable();
            BxPPSDataSet.ShiftRow shift = shifts.NewShiftRow();
            shift.Code = shift.Name = "H" + myKey;
            shift.ShiftDayType = type;
            shift.Shift = "Morning";
            shift.FromTime = new BxTime(6, 0);
            shift.ToTime = new BxTime(14, 0);
            shift.IsProductive = true;
            shifts.Rows.Add(shift);
            myModule.ShiftDayTypeUpdate(myParams, types, shifts, null);

            Assert.Equal("Day " + type, myModule.ShiftDayTypeGetByCode(myParams, type).Name);
            // The type must come back with its one shift, and that shift must end at 14:00.
            Assert.Equal(new BxTime(14, 0), myModule.ShiftQueryByShiftDayType(myParams, type).Single().ToTime);
            Assert.False(myModule.ShiftDayTypeIsReferenced(myParams, type));

            BxPPSDataSet.ShiftPlanDayDataTable days = new BxPPSDataSet.ShiftPlanDayDataTable();
            BxPPSDataSet.ShiftPlanDayRow day = days.NewShiftPlanDayRow();
            day.Code = myModule.TempCode;
            day.ShiftPlan = "P" + myKey;
            day.ShiftDayType = type;
            day.Date = new DateTime(2032, 5, 5);
            days.AddShiftPlanDayRow(day);
            // A plan day that uses the type makes it referenced, which the next assertion checks.
            myModule.ShiftPlanDayAdd(days, myParams);
            Assert.True(myModule.ShiftDayTypeIsReferenced(myParams, type));

            // The plan's days for that year are deleted first, so the type is no longer referenced
            // when it is removed. The year is the one in the day row's date.
            myModule.ShiftPlanDayDeleteByShiftPlanCodeAndYear(myParams, "P" + myKey, 2032);
            myModule.ShiftDayTypeRemove(myParams, type);
            Assert.Null(myModule.ShiftDayTypeGetByCode(myParams, type));
            // Removing the type also leaves no shifts under it.
            Assert.Empty(myModule.ShiftQueryByShiftDayType(myParams, type));
        }

        /// <summary>
        /// Jobs "resource features" (BXPPSRESFR) and "work centers" (BXPPSWoCe): a feature is saved, a work center is
        /// added with it (Frm_ResourceAndFeatureBase.AddResource) and read back; the feature form finds the work center
        /// that blocks the feature's removal, and removes the feature once it is free (rows to delete come from its query).
        /// </summary>
        [Fact]
        public void WorkCenterIsSavedWithItsFeatureAndTheFeatureIsRemovedOnceFree()
        {
            string feature = "F" + myKey, workCenter = "W" + myKey;
            BxPPSDataSet.ResourceFeatureDataTable features = BxPPSDataSet.Me.NewResourceFeatureDataTable();
            BxPPSDataSet.ResourceFeatureRow featureRow = features.NewResourceFeatureRow();
            featureRow.Code = feature;
            featureRow.Name = "Welding " + myKey;
            featureRow.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            features.Rows.Add(featureRow);
            // The second table lists features to delete. Passing an empty one makes this call a
            // save only.
            myModule.ResourceFeaturesUpdate(myParams, features, BxPPSDataSet.Me.NewResourceFeatureDataTable());

            BxPPSDataSet.WorkCenterDataTable centers = BxPPSDataSet.Me.NewWorkCenterDataTable();
            BxPPSDataSet.WorkCenterRow center = centers.NewWorkCenterRow();
            center.Code = workCenter;
            center.Name = "Welding cell " + myKey;
            center.IsActive = true;
            centers.AddWorkCenterRow(center);
            BxPPSDataSet.WorkCenterFeaturesDataTable links = BxPPSDataSet.Me.NewWorkCenterFeaturesDataTable();
            BxPPSDataSet.WorkCenterFeaturesRow link = links.NewWorkCenterFeaturesRow();
            link.Code = link.Name = "L" + myKey;
            link.WorkCenter = workCenter;
            link.Feature = feature;
            link.IsActive = true;
            links.AddWorkCenterFeaturesRow(link);
            // The work center and its feature link are passed as rows to add. The two null tables
            // leave removal out.
            myModule.ResourceUpdate(myParams, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, centers, links, null, null);

            Assert.Equal("Welding cell " + myKey, myModule.WorkCenterGetByCode(myParams, workCenter).Name);
            Assert.Equal(feature, myModule.WorkCenterFeaturesQuery(myParams, workCenter).Cast<BxPPSDataSet.WorkCenterFeaturesRow>().Single().Feature);
            Assert.Equal(workCenter, myModule.WorkCentersQueryForFeature(myParams, feature, false).Cast<BxPPSDataSet.WorkCenterRow>().Single().Code);

            // The stored links are read back and passed in the third position, the one for rows to
            // remove. This frees the feature so it can be deleted.
            BxPPSDataSet.WorkCenterFeaturesDataTable unlinks = myModule.WorkCenterFeaturesQuery(myParams, workCenter);
            myModule.ResourceUpdate(myParams, BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter, null, null, unlinks, null);
            Assert.Empty(myModule.WorkCentersQueryForFeature(myParams, feature, false));
            BxPPSDataSet.ResourceFeatureDataTable toDelete = BxPPSDataSet.Me.NewResourceFeatureDataTable();
            // ImportRow copies the stored row, with its row state, into a table that is then
            // passed as the delete list.
            toDelete.ImportRow(myModule.ResourceFeatureGetByCode(myParams, feature));
            myModule.ResourceFeaturesUpdate(myParams, BxPPSDataSet.Me.NewResourceFeatureDataTable(), toDelete);
            Assert.Null(myModule.ResourceFeatureGetByCode(myParams, feature));
        }

        /// <summary>Job "work centers": a work center switched to unlimited loses its allocations and capacity segments (other work centers keep theirs).</summary>
        [Fact]
        public void WorkCenterSwitchedToUnlimitedLosesItsAllocationsAndSegments()
        {
            // The enum's integer value is what the U_BXPResourceType column holds.
            int workCenter = (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            foreach (string resource in new[] { "U" + myKey, "K" + myKey })
            {
                // Each of the two work centers gets one allocation and one capacity segment, so
                // each starts with a total of 2.
                Run("INSERT INTO [@BXPRESOURCEALLOCATION] ([Code], [Name], [U_BXPWorkCenterCode], [U_BXPResourceType]) VALUES (@c, @c, @w, @t)", "@c", "A" + resource, "@w", resource, "@t", workCenter);
                Run("INSERT INTO [@BXPRESOURCECAPACITYSEGMENT] ([Code], [Name], [U_BXPWorkCenterCode], [U_BXPResourceType]) VALUES (@c, @c, @w, @t)", "@c", "S" + resource, "@w", resource, "@t", workCenter);
            }

            myModule.ResourceAllocationAndResourceCapacitySegmentsDeleteForUnlimitedWorkCenter(myParams, "U" + myKey);

            // The work center switched to unlimited must have 0 allocations plus 0 segments.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM [@BXPRESOURCEALLOCATION] WHERE [U_BXPWorkCenterCode] = @w", "@w", "U" + myKey)
                + Count("SELECT COUNT(*) FROM [@BXPRESOURCECAPACITYSEGMENT] WHERE [U_BXPWorkCenterCode] = @w", "@w", "U" + myKey));
            // The other work center keeps its 1 allocation and 1 segment.
            Assert.Equal(2, Count("SELECT COUNT(*) FROM [@BXPRESOURCEALLOCATION] WHERE [U_BXPWorkCenterCode] = @w", "@w", "K" + myKey)
                + Count("SELECT COUNT(*) FROM [@BXPRESOURCECAPACITYSEGMENT] WHERE [U_BXPWorkCenterCode] = @w", "@w", "K" + myKey));
        }

        /// <summary>Jobs "employee resources", "tools", "constraints" (BXPPSEmpR, BXPPSTool, BXPPSCons): the resource is added with its feature and read back as its form reads it.</summary>
        [Theory]
        [InlineData(BxPPSDataSet.VVOperationResourceTypeEnum.Employee)]
        [InlineData(BxPPSDataSet.VVOperationResourceTypeEnum.Tool)]
        [InlineData(BxPPSDataSet.VVOperationResourceTypeEnum.Constraint)]
        public void ResourceIsSavedWithItsFeature(BxPPSDataSet.VVOperationResourceTypeEnum type)
        {
            string code = "E" + myKey;
            // The filter '1 = 0' matches no row, so the result is an empty table with the columns
            // of this resource type.
            System.Data.DataTable resources = (System.Data.DataTable)myModule.ResourcesQuery(myParams, type, "1 = 0");
            System.Data.DataRow resource = resources.NewRow();
            resource["Code"] = code;
            resource["Name"] = "Resource " + myKey;
            resources.Rows.Add(resource);
            // The feature table for the resource type gives the link row its schema. Features
            // picks the query that matches the type.
            BxPPSDataSet.IResourceFeatureDataTable links = Features(type, "");
            BxPPSDataSet.IResourceFeatureRow link = (BxPPSDataSet.IResourceFeatureRow)((System.Data.DataTable)links).NewRow();
            link.Code = link.Name = "L" + myKey;
            link.Feature = "F" + myKey;
            link.Resource = code;
            link.IsActive = true;
            ((System.Data.DataTable)links).Rows.Add((System.Data.DataRow)link);
            // The untyped table is cast to the interface that the module takes for any resource
            // type.
            myModule.ResourceUpdate(myParams, type, (BxPPSDataSet.IResourceDataTable)resources, links, null, null);

            Assert.Equal("Resource " + myKey, myModule.ResourceGetByCode(myParams, code, type).Name);
            // Reading the links by the resource's code must find exactly the one link added.
            Assert.Equal("F" + myKey, ((System.Data.DataTable)Features(type, code)).Rows.Cast<BxPPSDataSet.IResourceFeatureRow>().Single().Feature);
        }

        /// <summary>Job "constraints" (BXPPSCons): Frm_Constraint refuses a negative capacity with its message and stores nothing.</summary>
        [Fact]
        public void ConstraintWithANegativeCapacityIsRefused()
        {
            string code = "C" + myKey;
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_Constraint());
            foreach (string value in new[] { " Code " + code, " Name Press" + myKey, " Quantity -2" })
                myClient.Send("set " + form + value);
            // A quantity of -2 must be refused with the localized message. The Null check shows
            // nothing was written.
            Assert.Contains("[smt_Error]: " + L.QuantityMustBeGreaterThanZero, myClient.Send("click " + form + " 1"));
            Assert.Null(myModule.ResourceGetByCode(myParams, code, BxPPSDataSet.VVOperationResourceTypeEnum.Constraint));
            myClient.Send("close " + form);
        }

        /// <summary>
        /// Chooses the feature query by resource type. Any type other than Employee or Tool reads
        /// constraint features.
        /// </summary>
        private BxPPSDataSet.IResourceFeatureDataTable Features(BxPPSDataSet.VVOperationResourceTypeEnum type, string resource)
        {
            return type == BxPPSDataSet.VVOperationResourceTypeEnum.Employee ? myModule.EmployeeFeaturesQuery(myParams, resource)
                : type == BxPPSDataSet.VVOperationResourceTypeEnum.Tool ? myModule.ToolFeaturesQuery(myParams, resource) : myModule.ConstraintFeaturesQuery(myParams, resource);
        }

        /// <summary>Job "reason codes" (BXPPSReasons): Frm_Reasons saves a code, refuses to delete it while an allocation uses it, then deletes it.</summary>
        [Fact]
        public void ReasonCodeInUseIsFoundAndAFreeOneIsDeleted()
        {
            string reason = "R" + myKey;
            BxPPSDataSet.ReasonCodesDataTable rows = BxPPSDataSet.Me.NewReasonCodesDataTable();
            BxPPSDataSet.ReasonCodesRow row = rows.NewReasonCodesRow();
            row.Code = reason;
            row.Name = "Maintenance " + myKey;
            rows.Rows.Add(row);
            BxCoreUtility.SetRowStateAddedOrModified(row, false);
            // The empty second table means nothing is deleted in this call.
            myModule.ReasonCodesUpdate(myParams, rows, BxPPSDataSet.Me.NewReasonCodesDataTable());
            Assert.Equal("Maintenance " + myKey, myModule.ReasonCodeGetByCode(myParams, reason).Name);

            // An allocation that uses the reason is inserted straight into the table, so the
            // foreign key check has a row to find.
            Run("INSERT INTO [@BXPRESOURCEALLOCATION] ([Code], [Name], [U_BXPReasonCode]) VALUES (@c, @c, @r)", "@c", "A" + myKey, "@r", reason);
            Assert.Single(myModule.ResourceAllocationQueryFKCheckDeleteReason(myParams, reason));
            Run("DELETE FROM [@BXPRESOURCEALLOCATION] WHERE [Code] = @c", "@c", "A" + myKey);
            Assert.Empty(myModule.ResourceAllocationQueryFKCheckDeleteReason(myParams, reason));

            BxPPSDataSet.ReasonCodesDataTable fromDB = myModule.ReasonCodesQuery(myParams);
            // Every other reason is removed from the table, so only this one is passed for
            // deletion. ToList copies the rows first, because removing rows while enumerating the
            // table would throw.
            foreach (BxPPSDataSet.ReasonCodesRow other in fromDB.Cast<BxPPSDataSet.ReasonCodesRow>().Where(r => r.Code != reason).ToList())
                fromDB.Rows.Remove(other);
            myModule.ReasonCodesUpdate(myParams, BxPPSDataSet.Me.NewReasonCodesDataTable(), fromDB);
            Assert.Null(myModule.ReasonCodeGetByCode(myParams, reason));
        }

        /// <summary>Job "manufacturing operations" (BXPPSMANOP): Frm_ManufacturingOperation creates the operation item and the operation, then deletes the operation.</summary>
        [Fact]
        public void ManufacturingOperationIsSavedWithItsItemAndDeleted()
        {
            string code = "OP" + myKey;
            BxPPSDataSet.ManufacturingOperationDataTable operations = BxPPSDataSet.Me.NewManufacturingOperationDataTable();
            BxPPSDataSet.ManufacturingOperationRow operation = operations.NewManufacturingOperationRow();
            operation.Code = myModule.TempCode;
            operation.Name = code;
            operation.OperationCode = code;
            operation.DescriptionTrans = "Drilling " + myKey;
            // A job time of 90 seconds, which is read back unchanged below.
            operation.JobTimeInSeconds = 90m;
            operations.AddManufacturingOperationRow(operation);
            // The operation's item is created as well. The description becomes the item's name, as
            // the next assertions show.
            myModule.ManufacturingOperationItemsCreateOrUpdate(myParams, operations, null, null, "01", "A");

            Assert.Equal(90m, myModule.ManufacturingOperationGetByItemCode(myParams, code).JobTimeInSeconds);
            Assert.Equal("Drilling " + myKey, myModule.ItemsGetByItemCode(myParams, code).ItemNameSBO);

            myModule.ManufacturingOperationDeleteByItemCode(myParams, code);
            Assert.Null(myModule.ManufacturingOperationGetByItemCode(myParams, code));
        }

        /// <summary>
        /// Job "manufacturing operations" (BXPPSMANOP) through its form: Add with "No break" and a work-center feature
        /// without work center is refused with the form's message; with a linked feature it stores the operation, its
        /// feature requirement and its item as an operation; Find shows the feature again, with the names of the feature and the preferred work center.
        /// </summary>
        [Fact]
        public void ManufacturingOperationFormStoresNoBreakAndTheFeatureAndFindsIt()
        {
            string code = "OP" + myKey, feature = "F" + myKey;
            AddWorkCenterWithFeature("W" + myKey, feature, "L" + myKey);
            // A second work center feature with no work center linked to it, used to trigger the
            // refusal.
            Run("INSERT INTO [@BXPRESOURCEFEATURE] ([Code], [Name], [U_BXPResourceType]) VALUES (@c, @c, @t)", "@c", "G" + myKey, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            // Menu 1282 puts the form into add mode before the fields are set.
            myClient.Send("menu 1282");
            foreach (string value in new[] { "Name " + code, "DescriptionTrans Drill" + myKey, "JobTimeConvertedTrans 60", "OperationBreak \"No break\"", "WorkCenterFeatureTrans G" + myKey })
                myClient.Send("set " + form + " " + value);
            // The refusal message names the unlinked feature G.
            Assert.Contains("[smt_Error]: " + L.ResourceFeatureDoesntHaveLinkedWorkCenterFormat("G" + myKey), myClient.Send("click " + form + " 1"));
            Assert.Null(myModule.ManufacturingOperationGetByItemCode(myParams, code));
            myClient.Send("set " + form + " WorkCenterFeatureTrans " + feature);
            myClient.Send("set " + form + " PreferredWorkCenterTrans W" + myKey);
            // With the linked feature and its work center set, the same button now stores the
            // operation.
            myClient.Send("click " + form + " 1");
            BxPPSDataSet.ManufacturingOperationRow operation = myModule.ManufacturingOperationGetByItemCode(myParams, code);
            Assert.Equal(BxPPSDataSet.VVOperationBreakTypeEnum.NoBreak, operation.OperationBreak);
            BxPPSDataSet.OperationResourceRequirementsRow requirement = operation.ResourceRequirements.Cast<BxPPSDataSet.OperationResourceRequirementsRow>().Single();
            Assert.Equal(feature, requirement.Feature);
            // The single requirement is needed for setup, job and teardown alike.
            Assert.True(requirement.IsNeededForSetup && requirement.IsNeededForJob && requirement.IsNeededForTeardown);
            Assert.Equal(BxPPSDataSet.VVItemRoleEnum.Operation, myModule.ItemsGetByItemCode(myParams, code).ItemRole);
            Assert.Equal(operation.OperationTimeUoM, myModule.ItemsGetByItemCode(myParams, code).InventoryUOMSBO); // a BoM line's quantity is time in it
            // The operation's item is opened by its code, and a value of 2 is saved in one of its
            // fields. The assertion below reads that value back as LeadTimeSBO.
            string item = Regex.Match(myClient.Send("record 150 " + code), @"opened (F_\d+)").Groups[1].Value;
            myClient.Send("set " + item + " 123 2");
            Assert.DoesNotContain("message box", myClient.Send("click " + item + " 1")); // the item has its warehouse and its group's valuation method
            myClient.Send("close " + item);
            Assert.Equal(2, myModule.ItemsGetByItemCode(myParams, code).LeadTimeSBO);

            // Menu 1281 switches the form for the Find. Typing the code and clicking 1 then loads
            // the stored operation.
            myClient.Send("menu 1281");
            myClient.Send("set " + form + " Name " + code);
            myClient.Send("click " + form + " 1");
            string found = myClient.Send("items " + form);
            // Names equal codes here because AddWorkCenterWithFeature stores each code as its
            // name. That is why the name fields show the codes.
            Assert.Contains("WorkCenterFeatureTrans  it_EDIT = '" + feature + "'", found);
            Assert.Contains("WorkCenterFeatureNameTrans  it_EDIT = '" + feature + "'", found);
            Assert.Contains("PreferredWorkCenterNameTrans  it_EDIT = 'W" + myKey + "'", found);
            myClient.Send("close " + form);
            myModule.ManufacturingOperationDeleteByItemCode(myParams, code);
        }

        /// <summary>Job "manufacturing operations" (BXPPSMANOP): an operation saved with "outsourcable" cleared is no purchase item (what the operation details read), and Find shows the box cleared.</summary>
        [Fact]
        public void ManufacturingOperationFormStoresOutsourcableOnItsItem()
        {
            string code = "OQ" + myKey, feature = "H" + myKey;
            AddWorkCenterWithFeature("X" + myKey, feature, "K" + myKey);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            myClient.Send("menu 1282");
            foreach (string value in new[] { "Name " + code, "DescriptionTrans Paint" + myKey, "JobTimeConvertedTrans 60", "WorkCenterFeatureTrans " + feature })
                myClient.Send("set " + form + " " + value);
            myClient.Send("click " + form + " IsOutsourcableTrans"); // checked for a new operation
            myClient.Send("click " + form + " 1");
            // Clearing the box shows on the item as not being a purchase item.
            Assert.False(myModule.ItemsGetByItemCode(myParams, code).PurchaseItemSBO);

            myClient.Send("menu 1281");
            myClient.Send("set " + form + " Name " + code);
            myClient.Send("click " + form + " 1");
            Assert.Contains("IsOutsourcableTrans  it_CHECK_BOX = unchecked", myClient.Send("items " + form));
            myClient.Send("close " + form);
            myModule.ManufacturingOperationDeleteByItemCode(myParams, code);
        }

        /// <summary>Job "manufacturing operations" (BXPPSMANOP): button 1 with a time base of 0 is refused, and neither the operation nor its item is stored.</summary>
        [Fact]
        public void ManufacturingOperationFormRefusesATimeBaseOfZero()
        {
            string code = "OT" + myKey, feature = "J" + myKey;
            AddWorkCenterWithFeature("Y" + myKey, feature, "N" + myKey);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            myClient.Send("menu 1282");
            foreach (string value in new[] { "Name " + code, "DescriptionTrans Cut" + myKey, "JobTimeConvertedTrans 60", "WorkCenterFeatureTrans " + feature, "TimeBase 0" })
                myClient.Send("set " + form + " " + value);
            // No message is checked here. The two Null assertions show that neither the operation
            // nor its item was written.
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            Assert.Null(myModule.ManufacturingOperationGetByItemCode(myParams, code));
            Assert.Null(myModule.ItemsGetByItemCode(myParams, code));
        }

        /// <summary>Job "manufacturing operations" (BXPPSMANOP): Find with a code that matches two operations lists those two, not the other operations.</summary>
        [Fact]
        public void ManufacturingOperationFindListsOnlyTheMatchingOperations()
        {
            BxPPSDataSet.ManufacturingOperationDataTable operations = BxPPSDataSet.Me.NewManufacturingOperationDataTable();
            // Three operations: two whose codes start with 'OF' + myKey and one that starts with
            // 'OG' + myKey.
            foreach (string code in new[] { "OF" + myKey + "1", "OF" + myKey + "2", "OG" + myKey })
            {
                BxPPSDataSet.ManufacturingOperationRow operation = operations.NewManufacturingOperationRow();
                operation.Code = myModule.TempCode;
                operation.Name = operation.OperationCode = code;
                operation.DescriptionTrans = "Grind " + myKey;
                operation.JobTimeInSeconds = 60m;
                operations.AddManufacturingOperationRow(operation);
            }
            myModule.ManufacturingOperationItemsCreateOrUpdate(myParams, operations, null, null, "01", "A");
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            // The trailing '*' makes the Find match both OF codes. The click answers with the list
            // form it opened, and the regex takes its id.
            myClient.Send("set " + form + " Name OF" + myKey + "*");
            string list = Regex.Match(myClient.Send("click " + form + " 1"), @"form opened: (\S+)").Groups[1].Value;
            string rows = myClient.Send("rows " + list + " CFLGRID");
            Assert.Contains("OF" + myKey + "2", rows);
            Assert.DoesNotContain("OG" + myKey, rows);
            myClient.Send("close " + list);
            myClient.Send("close " + form);
        }

        /// <summary>
        /// Job "manufacturing operations" (BXPPSMANOP) with operation parameters for PDC: Data > Duplicate (1287) of an operation with a
        /// parameter gives the copy's row a code of its own; a save refused for a zero job time and then repeated stores the copy with its
        /// own parameter, and the source keeps its own (also when it is found again and updated after a duplicate left unsaved).
        /// </summary>
        [Fact]
        public void DuplicatedOperationGetsItsOwnParameters()
        {
            string source = "OS" + myKey, copy = "OC" + myKey, feature = "E" + myKey;
            AddWorkCenterWithFeature("Z" + myKey, feature, "R" + myKey);
            BxPPSDataSet.ManufacturingOperationDataTable operations = BxPPSDataSet.Me.NewManufacturingOperationDataTable();
            BxPPSDataSet.ManufacturingOperationRow operation = operations.NewManufacturingOperationRow();
            operation.Code = myModule.TempCode;
            operation.Name = operation.OperationCode = source;
            operation.DescriptionTrans = "Weld " + myKey;
            operation.JobTimeInSeconds = 60m;
            operation.TimeBase = 1;
            operation.OperationTimeUoM = "s";
            operation.OperationBreak = BxPPSDataSet.VVOperationBreakTypeEnum.NoBreak;
            operation.WorkCenterFeatureTrans = feature;
            operation.Parameters = BxPPSDataSet.Me.NewManufacturingOperationParametersDataTable();
            BxPPSDataSet.ManufacturingOperationParametersRow parameter = operation.Parameters.NewManufacturingOperationParametersRow();
            // The parameter gets TempCode as its Code and Name. The code it is stored under is
            // read back below.
            parameter.Code = parameter.Name = myModule.TempCode;
            parameter.OperationCode = source;
            parameter.ParameterName = "Heat";
            parameter.Number = 1;
            operation.Parameters.AddManufacturingOperationParametersRow(parameter);
            operations.AddManufacturingOperationRow(operation);
            myModule.ManufacturingOperationItemsCreateOrUpdate(myParams, operations, null, null, "01", "A");
            // Joins an operation's stored parameters as 'code:name' pairs, e.g. 'P1:Heat' for one
            // parameter with code P1. This lets source and copy be compared as strings.
            Func<string, string> parameters = op => string.Join(" ", myModule.ManufacturingOperationGetByItemCode(myParams, op).Parameters.Cast<BxPPSDataSet.ManufacturingOperationParametersRow>().Select(p => p.Code + ":" + p.ParameterName));
            string stored = parameters(source);

            bool pdc = myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.UseOperationParamsForPDC);
            // Both layout flags and the PDC setting are saved first so the finally block can
            // restore them for the other tests on the shared client.
            bool load = myClient.AddOn.LoadFromSRFWhenAvailable, save = myClient.AddOn.SaveToSRF;
            myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.UseOperationParamsForPDC = true);
            myClient.AddOn.LoadFromSRFWhenAvailable = myClient.AddOn.SaveToSRF = false; // the form's saved layout has no parameters tab
            try
            {
                string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
                myClient.Send("set " + form + " Name " + source);
                myClient.Send("click " + form + " 1");
                myClient.Send("menu 1287"); // a duplicate left unsaved: the source found again and updated keeps its own parameter row
                myClient.Send("menu 1281");
                myClient.Send("set " + form + " Name " + source);
                myClient.Send("click " + form + " 1");
                myClient.Send("set " + form + " DescriptionTrans Reweld" + myKey);
                myClient.Send("click " + form + " 1");
                Assert.Equal(stored, parameters(source));
                myClient.Send("menu 1287");
                // stored.Split(':')[0] is the source parameter's code. The copy's parameter grid
                // must not show it; for the code P1, no '| P1 |' cell.
                Assert.DoesNotContain("| " + stored.Split(':')[0] + " |", myClient.Send("rows " + form + " BXPPSParGd"));
                myClient.Send("set " + form + " Name " + copy);
                myClient.Send("set " + form + " JobTimeConvertedTrans 0");
                // A job time of 0 must be refused. The next save, with 1, stores the copy.
                Assert.Contains("[smt_Error]: " + L.JobTimeMustBeGreaterThan0, myClient.Send("click " + form + " 1"));
                myClient.Send("set " + form + " JobTimeConvertedTrans 1");
                myClient.Send("click " + form + " 1");
                myClient.Send("close " + form);
            }
            finally
            {
                myClient.Run(() => myClient.AddOn.ServiceManager.ConfigService.UseOperationParamsForPDC = pdc);
                myClient.AddOn.LoadFromSRFWhenAvailable = load;
                myClient.AddOn.SaveToSRF = save;
            }
            // Checked after the restore. The source's parameter is unchanged, and the copy has
            // exactly one Heat parameter whose code differs from the source's.
            Assert.Equal(stored, parameters(source));
            Assert.Matches(@"^\S+:Heat$", parameters(copy));
            Assert.NotEqual(stored, parameters(copy));
        }

        /// <summary>The manufacturing operations form (BXPPSMANOP) opens in find mode with no unit beside its times: a time unit chosen there is shown, nothing converted.</summary>
        [Fact]
        public void ManufacturingOperationFormTakesATimeUnitInFindMode()
        {
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            // Setting the unit must not raise an error while the form is in find mode.
            Assert.DoesNotContain("[smt_Error]", myClient.Send("set " + form + " OperationTimeUoM min"));
            // The label beside the safety time shows the chosen unit.
            Assert.Contains("LSafetyTimeConvertedTrans  it_STATIC 'min'", myClient.Send("items " + form));
            myClient.Send("close " + form);
        }

        /// <summary>The reason list and the manufacturing operation list opened with a table (as the operations form's Find opens it over its matches) list that table, not every record of the database.</summary>
        [Fact]
        public void ChooseListsOpenedWithATableListThatTable()
        {
            ValmeTor.BxPPSForms.Frm_ManufacturingOperation client = null;
            // The form is captured inside the lambda so it can be passed to both list factories.
            string form = myClient.Open(() => client = myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            // The reason and operation tables are built in memory and never saved. Finding their
            // codes in the lists therefore shows that each list shows the table it was given.
            BxPPSDataSet.ReasonCodesDataTable reasons = BxPPSDataSet.Me.NewReasonCodesDataTable();
            BxPPSDataSet.ReasonCodesRow reason = reasons.NewReasonCodesRow();
            reason.Code = "R" + myKey;
            reason.Name = "Given " + myKey;
            reasons.Rows.Add(reason);
            BxPPSDataSet.ManufacturingOperationDataTable operations = BxPPSDataSet.Me.NewManufacturingOperationDataTable();
            BxPPSDataSet.ManufacturingOperationRow operation = operations.NewManufacturingOperationRow();
            operation.Code = operation.Name = operation.OperationCode = "OP" + myKey;
            operation.DescriptionTrans = "Given " + myKey;
            operations.AddManufacturingOperationRow(operation);
            string list = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewCFL_Reason(client, "Name", reasons));
            Assert.Contains("| R" + myKey + " |", myClient.Send("rows " + list + " CFLGRID"));
            myClient.Send("close " + list);
            list = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewCFL_ManufacturingOperations(client, "Name", operations));
            Assert.Contains("| OP" + myKey + " |", myClient.Send("rows " + list + " CFLGRID"));
            myClient.Send("close " + list);
            myClient.Send("close " + form);
        }

        /// <summary>The manufacturing operation's '...' lists (BXPPSMANOP): the features of the typed work center, and the work centers of the typed feature.</summary>
        [Fact]
        public void ManufacturingOperationListsTheFeaturesOfItsWorkCenterAndTheWorkCentersOfItsFeature()
        {
            string feature = "H" + myKey, workCenter = "V" + myKey;
            AddWorkCenterWithFeature(workCenter, feature, "M" + myKey);
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            myClient.Send("menu 1282");
            myClient.Send("set " + form + " PreferredWorkCenterTrans " + workCenter);
            // With only the work center typed, the list opened from CWorkCenterFeatureTrans must
            // contain that work center's feature.
            string list = Regex.Match(myClient.Send("click " + form + " CWorkCenterFeatureTrans"), @"form opened: (\S+)").Groups[1].Value;
            Assert.Contains("| " + feature + " |", myClient.Send("rows " + list + " CFLGRID"));
            myClient.Send("close " + list);
            myClient.Send("set " + form + " WorkCenterFeatureTrans " + feature);
            // With the feature typed, the list opened from CPreferredWorkCenterTrans must contain
            // the work center that has the feature.
            list = Regex.Match(myClient.Send("click " + form + " CPreferredWorkCenterTrans"), @"form opened: (\S+)").Groups[1].Value;
            Assert.Contains("| " + workCenter + " |", myClient.Send("rows " + list + " CFLGRID"));
            myClient.Send("close " + list);
            myClient.Send("close " + form);
        }

        /// <summary>
        /// An operation saved from the manufacturing operations form (BXPPSMANOP) with the break type the form sets for a new one (Break
        /// interval) is allocated: an order of 40 half-hour pieces of it (20 h) runs over the work center's shift end.
        /// </summary>
        [Fact]
        public void OperationSavedFromTheFormIsAllocatedOverTheShiftEnd()
        {
            string workCenter = myPlanning.AddWorkCenterWithShifts(), code = "OA" + myKey;
            string form = myClient.Open(() => myClient.AddOn.ServiceManager.UIFactory.NewFrm_ManufacturingOperation());
            myClient.Send("menu 1282");
            // A job time of 30 (half an hour per piece), with the feature 'F' + myPlanning.Key
            // from the planning helper.
            foreach (string value in new[] { "Name " + code, "DescriptionTrans Assembly" + myKey, "JobTimeConvertedTrans 30", "WorkCenterFeatureTrans F" + myPlanning.Key })
                myClient.Send("set " + form + " " + value);
            myClient.Send("click " + form + " 1");
            myClient.Send("close " + form);
            // The break type is not set on the form. The stored type is read back and then used
            // for the order.
            BxPPSDataSet.VVOperationBreakTypeEnum offered = myModule.ManufacturingOperationGetByItemCode(myParams, code).OperationBreak;
            Assert.Equal(BxPPSDataSet.VVOperationBreakTypeEnum.BreakInterval, offered);

            var app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            // 40 pieces at half an hour each make 20 hours, so the allocation has to continue past
            // a shift end.
            int docEntry = myPlanning.AddReleasedOrderWithOperation(workCenter, "", offered, 40m);
            // A fresh statistics object, passed by ref to the allocation.
            var statistics = new ValmeTor.BusinessServiceFramework.MRP.BxPPSMRPStatistics(app.DIApplication, false);
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, app, false, ref statistics);
            var allocations = myModule.ResourceAllocationsGetByProdOrderDocEntries(myParams, new[] { docEntry }).Cast<BxPPSDataSet.ResourceAllocationRow>().ToList();
            // More than one allocation row on the work center shows the job was split across the
            // shift end. The count is given as the failure message.
            Assert.True(allocations.Count(a => a.WorkCenterCode == workCenter) > 1, "allocations: " + allocations.Count);
        }

        /// <summary>The client's existing items hold the add-on's default item role (Material) once the add-on's fields are set up.</summary>
        [Fact]
        public void ExistingItemsGetTheMaterialRoleWhenTheFieldGetsItsDefault()
        {
            // Both the item's role and the field's default are cleared, so the setup has to set
            // them again.
            Run("UPDATE [OITM] SET [U_BXPItemRole] = NULL WHERE [ItemCode] = 'SCREW'");
            Run("UPDATE [CUFD] SET [Dflt] = NULL WHERE [TableID] = 'OITM' AND [AliasID] = 'BXPItemRole'");
            // The database setup is run again from the dataset. The assertion shows that SCREW's
            // role is then Material.
            new BxADONETDatabaseSetup(myParams).SetupOrUpgradeFromDataSet(new BxPPSDataSet());
            Assert.Equal(BxPPSDataSet.VVItemRoleEnum.Material, myModule.ItemsGetByItemCode(myParams, "SCREW").ItemRole);
        }

        /// <summary>Job "licence administration" (BXPPSLCADMX): Assign asks the store once, also after the form is opened again, and the store refuses.</summary>
        [Fact]
        public void LicenceAdministrationAssignsOnceAfterReopeningAndIsRefused()
        {
            // The form is opened twice, so a second opening must not repeat the request to the
            // store.
            foreach (int opening in new[] { 1, 2 })
            {
                myClient.Send("menu BXPPSLCADMX");
                string answer = myClient.Send("click TxLicAdm1 assign");
                // Exactly one 'No license' error per click; a request repeated on reopening would
                // give two.
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(answer, "smt_Error\\]: No license"));
                myClient.Send("close TxLicAdm1");
            }
        }

        /// <summary>
        /// Runs one scalar query with name/value parameter pairs in its own transaction and
        /// converts the result to int. Unlike Run, it commits nothing.
        /// </summary>
        private int Count(string sql, params object[] parameters)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, true))
                return Convert.ToInt32(tx.ExecuteScalar(sql, parameters));
        }

        /// <summary>A work center feature and a work center that has it (link: the code of their link row).</summary>
        private void AddWorkCenterWithFeature(string workCenter, string feature, string link)
        {
            // Rows are inserted directly, with each Name equal to its Code. The 'Y' flags make the
            // work center and its link active.
            Run("INSERT INTO [@BXPRESOURCEFEATURE] ([Code], [Name], [U_BXPResourceType]) VALUES (@c, @c, @t)", "@c", feature, "@t", (int)BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter);
            Run("INSERT INTO [@BXPWORKCENTER] ([Code], [Name], [U_BXPIsActive]) VALUES (@c, @c, 'Y')", "@c", workCenter);
            Run("INSERT INTO [@BXPWORKCENTERFEATURES] ([Code], [Name], [U_BXPWorkCenter], [U_BXPFeature], [U_BXPIsActive]) VALUES (@c, @c, @w, @f, 'Y')", "@c", link, "@w", workCenter, "@f", feature);
        }

        /// <summary>
        /// Executes one SQL statement with name/value parameter pairs and commits it at once, so
        /// the module's own connections see the change.
        /// </summary>
        private void Run(string sql, params object[] parameters)
        {
            using (BxADONETTransaction tx = new BxADONETTransaction(myParams, false))
            {
                tx.ExecuteSQL(sql, parameters);
                tx.Commit();
            }
        }
    }
}
