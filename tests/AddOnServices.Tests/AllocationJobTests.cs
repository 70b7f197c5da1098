using System;
using System.Collections.Generic;
using BxDALforADONET;
using BxDALInterfaces;
using BxPPS_BLL;
using BxPPSBLLModules;
using BxPPSDataSets;
using BxPPSDataSets.DataObjects;
using ValmeTor.BusinessServiceFramework.MRP;
using Xunit;

namespace AddOnServices.Tests
{
    /// <summary>Job "reallocate production orders" (message ReallocPro): what the add-on runs for each released order.</summary>
    public class AllocationJobTests : IClassFixture<CompanyDatabase>
    {
        private readonly BxDBConnectionParams myParams;
        private readonly string myKey = Guid.NewGuid().ToString("N").Substring(0, 10);

        public AllocationJobTests(CompanyDatabase db)
        {
            myParams = db.Params;
        }

        [Fact]
        public void ReleasedOrderOperationIsAllocatedToItsWorkCenter()
        {
            global::ValmeTor.ValmeTor app = new global::ValmeTor.ValmeTor(true);
            app.BrokerConnect(myParams);
            BxPPSBLLModule module = BxPPS_BLLModulesManager.Get(myParams).GetBLLModule();
            BxPPSDataSet.WorkCenterDataTable centers = new BxPPSDataSet.WorkCenterDataTable();
            BxPPSDataSet.WorkCenterRow center = centers.NewWorkCenterRow();
            center.Code = "W" + myKey;
            center.Name = center.Code;
            center.IsActive = true;
            center.IsUnlimited = true;
            centers.AddWorkCenterRow(center);
            using (BxIADONETTransaction tx = module.StartADONETTransaction())
            {
                tx.SaveDataTable(centers);
                tx.Commit();
            }
            SAPbobsCOM.Company company = BxDALforSBODIAPI.BxSBODITransactionCache.Me.GetCompany(myParams);
            SAPbobsCOM.ProductionOrders document = (SAPbobsCOM.ProductionOrders)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oProductionOrders);
            document.ItemNo = "BIKE";
            document.PlannedQuantity = 2;
            document.DueDate = DateTime.Today.AddDays(30);
            Assert.Equal(0, document.Add());
            int docEntry = int.Parse(company.GetNewObjectKey());
            Assert.True(document.GetByKey(docEntry));
            document.Lines.Add();
            document.Lines.ItemNo = "FRAME";
            document.Lines.PlannedQuantity = 2;
            document.Lines.UserFields.Fields.Item("U_BXPRowTy").Value = (int)BxPPSDataSet.VVBOMRowTypeEnum.Operation;
            document.Lines.UserFields.Fields.Item("U_BXPBxID").Value = "O" + myKey;
            document.ProductionOrderStatus = SAPbobsCOM.BoProductionOrderStatusEnum.boposReleased;
            Assert.Equal(0, document.Update());

            BxPPSDataObjectSet.ProductionOrderOperationObjectRow operation = new BxPPSDataObjectSet.ProductionOrderOperationObjectRow();
            operation.Code = "O" + myKey;
            operation.Name = operation.Code;
            operation.ProductionOrderDocEntry = docEntry;
            operation.OperationCode = "OP-" + myKey;
            operation.PlannedQuantity = 2m;
            operation.JobTimeInSeconds = 3600m;
            BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow requirement = new BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow();
            requirement.Code = "R" + myKey;
            requirement.Name = requirement.Code;
            requirement.ResourceType = BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter;
            requirement.PreferredWorkCenter = center.Code;
            operation.ResourceRequirements.Add(requirement);
            BxPPSDataObjectSet.ProductionOrderOperationObjectList operations = new BxPPSDataObjectSet.ProductionOrderOperationObjectList();
            operations.Add(operation);
            module.ProductionOrderOperationCreateOrUpdate(myParams, operations, true, true, false);

            BxPPSMRPStatistics statistics = new BxPPSMRPStatistics(app.DIApplication, false);
            app.ServiceManager.OpenBxPPSBSProductionOrder().DoAllocationForDocEntry(docEntry, app, false, ref statistics);

            Assert.NotEmpty(module.ResourceAllocationQueryByDateAndResourceIdentifiers(myParams, new List<string> { center.Code }, DateTime.Today.AddYears(-1), DateTime.Today.AddYears(1)));
        }
    }
}
