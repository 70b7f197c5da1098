/*
 * Checks production planning records against master data fetched through the app's BLL modules
 * manager: resource features, work centers, bill-of-materials (product tree) operations and
 * production order operations. The three lookup helpers return a bool and may rewrite a ref code
 * to the stored code they matched. The operation validators return nothing and report the first
 * broken rule by throwing BxValidationException with a localized message. Operation checks run
 * field rules first; when referentialIntegrityVerification is true they also compare the linked
 * line and header, then check resource requirements and suppliers with the flag set to false.
 */
namespace ValmeTor.BusinessServiceFramework
{
	using System;

	using BxLib;
	using BxLibCore;

	using TxLocalization;

	using SAPbobsCOM;

	using BxPPSDataSets;
	using BxPPSDataSets.DataObjects;

	using BxExtensionModules;

	/// <summary>
	/// Has only static methods and no fields, so no state is shared between calls and no call order
	/// is needed.
	/// </summary>
	public class BxPPSValidations
	{
		/// <summary>
		/// Matches featureCode to a stored resource feature of the requested type. An exact lookup
		/// runs first, then a LIKE search that takes the first row ordered by code. It returns true
		/// when a feature is found, rewriting featureCode and setting wasModified if the chosen
		/// code differs. It returns false, leaving featureCode as it was, when nothing matches.
		/// Only WorkCenter and Employee are accepted; any other type throws a plain Exception
		/// before any lookup.
		/// </summary>
		public static bool ResourceFeature_Validate(ValmeTor app, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum resourceType, ref string featureCode, out bool wasModified)
		{
			// Set first so callers read false on every return where the code is kept.
			wasModified = false;

			// 1. Check if the feature exists for the right resource type --> if yes just return
			if (
					resourceType != BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter &&
					resourceType != BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee)
				throw new Exception(BxPPSLocalization.L.OnlyWorkCentersEmployeesSupportedInThisReleaseOfAddOn);

			// The exact lookup ignores type, so a feature found under another resource type does
			// not end the method; control falls through to the pattern search below.
			BxPPSDataSets.BxPPSDataSet.ResourceFeatureRow fRow = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(app.DBConnectionParams, featureCode);

			// Because resourceType is limited to these two values above, the condition amounts to
			// fRow.ResourceType == resourceType.
			if (fRow != null && (
				(resourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter && fRow.ResourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter) ||
				(resourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee && fRow.ResourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee)))
			{
				// found exactly 1 feature
				if (featureCode != fRow.Code)
				{
					// The caller's code is replaced only when it differs from the stored code, so
					// an identical match leaves wasModified false.
					featureCode = fRow.Code;
					wasModified = true;
				}

				return true;
			}

			// 2. If no feature exists for the right resource type, maybe a feature exists that is like the given one --> use this one
			string whereClause = BxCoreUtility.ClauseLIKE(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.CodeColumn, featureCode);
			// Exactly one of the two type filters is appended, joined with AND, so the pattern
			// search returns only features of the requested type. For WorkCenter, the clause is
			// the LIKE clause on the code column, then " AND ", then an equality on the resource
			// type column with WorkCenter's integer value.
			if (resourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter)
				whereClause += " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.ResourceTypeColumn, BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter));
			if (resourceType == BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee)
				whereClause += " AND " + BxCoreUtility.ClauseEQ(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.ResourceTypeColumn, BxPPSDataSets.BxPPSDataSet.VVOperationResourceType.ToInt(BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee));

			// Sorting by the code column makes qdt[0] the first matching code in that order, so
			// repeated calls with the same input pick the same feature.
			string orderByClause = BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.ResourceFeature.CodeColumn);
			BxPPSDataSets.BxPPSDataSet.ResourceFeatureDataTable qdt = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQuery(app.DBConnectionParams, whereClause, orderByClause, 1);

			BxPPSDataSets.BxPPSDataSet.ResourceFeatureRow queryRow;
			if (qdt.Count > 0)
			{
				queryRow = qdt[0];
				// Any pattern match sets wasModified, even when the returned code equals the
				// input.
				wasModified = true;
				featureCode = queryRow.Code;
			}
			else return false;

			return true;
		}

		/// <summary>
		/// Same two-step match for work centers, with no type filter. An exact hit returns true and
		/// leaves wcCode untouched. Otherwise the first LIKE match ordered by code replaces wcCode,
		/// and no match returns false. There is no wasModified output, so callers compare codes
		/// themselves to detect a change.
		/// </summary>
		public static bool WorkCenter_Validate(ValmeTor app, ref string wcCode)
		{
			BxPPSDataSets.BxPPSDataSet.WorkCenterRow wcRow = app.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(app.DBConnectionParams, wcCode);

			if (wcRow != null)
			{
				// found exactly 1 WC
				return true;
			}

			// 2. If no work center exists with the given code, maybe a work center exists that is like the given one --> use this one
			string whereClause = BxCoreUtility.ClauseLIKE(BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.CodeColumn, wcCode);
			string orderByClause = BxCoreUtility.DBColumnName(BxPPSDataSets.BxPPSDataSet.Me.WorkCenter.CodeColumn);
			// Only the first row of the sorted result is used.
			BxPPSDataSets.BxPPSDataSet.WorkCenterDataTable qdt = app.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQuery(app.DBConnectionParams, whereClause, orderByClause, 1);

			BxPPSDataSets.BxPPSDataSet.WorkCenterRow queryRow;
			if (qdt.Count > 0)
			{
				queryRow = qdt[0];

				// wcCode is overwritten with the stored code of the first pattern match.
				wcCode = queryRow.Code;
			}
			else return false;

			return true;
		}

		/// <summary>
		/// Tests wcCode against the work centers that offer the given feature. If wcCode names an
		/// existing work center, it is set to that center's stored code, and the result is whether
		/// that code appears in the feature's set; no fallback is tried. Otherwise the first center
		/// in the set whose code starts with wcCode is taken. For example, input "WC1" with no
		/// exact row and a set of "WC10", "WC12" in that order gives wcCode "WC10" and true.
		/// </summary>
		public static bool WorkCenter_ValidateForResourceFeature(ValmeTor app, ref string wcCode, string feature)
		{
			// Loaded once up front and shared by the exact-match branch and the prefix branch.
			BxPPSDataSets.BxPPSDataSet.WorkCenterDataTable wcs = app.BLLModulesManager.GetMasterDataBLLModule().WorkCentersQueryForFeature(app.DBConnectionParams, feature, false);
			BxPPSDataSets.BxPPSDataSet.WorkCenterRow wc = app.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(app.DBConnectionParams, wcCode);

			if (wc != null)
			{
				if (wcCode != wc.Code)
				{
					wcCode = wc.Code;
				}

				foreach (BxPPSDataSets.BxPPSDataSet.WorkCenterRow wcr in wcs)
				{
					// String.Equals here is an ordinal, case-sensitive comparison against the
					// stored code.
					if (wcr.Code.Equals(wcCode))
						return true;
				}

				// A work center that exists but lacks the feature fails here without trying the
				// prefix search.
				return false;
			}

			foreach (BxPPSDataSets.BxPPSDataSet.WorkCenterRow wcr in wcs)
			{
				// The set's order decides which prefix match wins; an empty wcCode matches the
				// first row, because every string starts with "".
				if (wcr.Code.StartsWith(wcCode))
				{
					wcCode = wcr.Code;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks one BoM operation row and throws at the first broken rule. The field rules are:
		/// the allocation window is not negative; a unit is present when the allocation window or
		/// teardown gap is positive; the operation and main product codes are neither empty nor the
		/// localized question text; the operation code names an item whose role is Operation; and
		/// the break type is set. With referentialIntegrityVerification, bomOp.Code serves as the
		/// object entry for the BoM line, and the main product must have a BoM.
		/// </summary>
		public static void ProductTreeOperation_Validate(ValmeTor app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bomOp, bool referentialIntegrityVerification)
		{
			// new decimal(0, 0, 0, false, 1) is zero with scale one (0.0), so this rejects only
			// negative values: -0.5 throws and 0 passes.
			if (bomOp.AllocationWindow < new decimal(0, 0, 0, false, 1))
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.AllocationWindowTimeCannotBeNegative);
			}

			// A zero window needs no unit; a window of 2, for example, requires
			// AllocationWindowUoM to be filled.
			if (bomOp.AllocationWindow > new decimal(0, 0, 0, false, 1) && BxCoreUtility.IsEmpty(bomOp.AllocationWindowUoM))
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.AllocationWindowUoMNotDefined);
			}

			// The teardown gap follows the same unit rule: any positive value needs
			// TeardownGapUoM.
			if (bomOp.TeardownGap > new decimal(0, 0, 0, false, 1) && BxCoreUtility.IsEmpty(bomOp.TeardownGapUoM))
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.TeardownGapUoMNotDefined);
			}

			// The localized question text counts as unset, so a code holding only that text fails
			// like an empty one.
			if (BxCoreUtility.IsEmpty(bomOp.OperationCode) || bomOp.OperationCode == BxPPSLocalization.L.Question)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeIsMandatoryForBoMOperationFormat(bomOp.Code));

			if (BxCoreUtility.IsEmpty(bomOp.MainProductCode) || bomOp.MainProductCode == BxPPSLocalization.L.Question)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.MainProductCodeIsMandatoryForBoMOperationFormat(bomOp.Code));

			// Existence is checked first, then the item's role, so a code that names a normal item
			// gets its own message.
			BxPPSDataSets.BxPPSDataSet.ItemsRow opItem = app.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(app.DBConnectionParams, bomOp.OperationCode);
			if (opItem == null)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindItemForOperationCodeFormat(bomOp.OperationCode));
			}
			if (opItem.ItemRole != BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ItemFoundIsNotOperationItemFormat(bomOp.OperationCode));
			}

			// A break type of Unknown counts as not set.
			if (bomOp.OperationBreak == BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.Unknown)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationBreakTypeMustBeSet);

			if (referentialIntegrityVerification)
			{
				// The operation's Code is passed as the object entry of the BoM line; that line
				// must carry the same item code and be an operation row.
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTrees_LinesObjectRow treeLine = app.BLLModulesManager.GetMasterDataBLLModule().ProductTreesLineGetByObjEntry(app.DBConnectionParams, bomOp.Code);
				if (treeLine == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindBoMLineForCodeFormat(bomOp.Code));
				}
				if (treeLine.ItemCodeSBO != bomOp.OperationCode)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeIsDifferentForObjEntryInBoMLineItemCodeInBoMOperationOperationCodeIsFormat(bomOp.OperationCode, bomOp.Code, treeLine.ItemCodeSBO));
				}
				if (treeLine.RowType != BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.BoMLineIsNotOperationForObjEntryFormat(bomOp.Code));
				}

				// Only the existence of the main product's BoM is checked here.
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreesObjectRow bom = app.BLLModulesManager.GetMasterDataBLLModule().ProductTreeGetByProductCode(app.DBConnectionParams, bomOp.MainProductCode);
				if (bom == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindBoMForProductCodeFormat(bomOp.MainProductCode));
				}

				// Both child checks get false, so they skip their own referential lookups. The
				// requirements call throws when the operation has none.
				ProductTreeOperation_ValidateResourceRequirements(app, bomOp, false);
				ProductTreeOperation_ValidateSuppliers(app, bomOp, false);
			}
		}

		/// <summary>
		/// Requires at least one resource requirement: a null or empty collection throws. Otherwise
		/// each row is checked in collection order, and the first failure ends the loop. The else
		/// belongs to the outer if, because the foreach is that if's whole body.
		/// </summary>
		public static void ProductTreeOperation_ValidateResourceRequirements(ValmeTor app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bomOp, bool referentialIntegrityVerification)
		{
			if (bomOp.ResourceRequirements != null && bomOp.ResourceRequirements.Count > 0)
				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow resReq in bomOp.ResourceRequirements)
				{
					ProductTreeOperationResourceRequirements_Validate(app, resReq, referentialIntegrityVerification);
				}
			else
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoResourceRequirementsDefinedForOperation);
		}

		/// <summary>
		/// Suppliers are optional: a null or empty collection passes without error. Each row is
		/// passed on with app.BxPPSDIApplication rather than app itself.
		/// </summary>
		public static void ProductTreeOperation_ValidateSuppliers(ValmeTor app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow bomOp, bool referentialIntegrityVerification)
		{
			if (bomOp.Suppliers != null && bomOp.Suppliers.Count > 0)
				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow sup in bomOp.Suppliers)
				{
					ProductTreeOperationSuppliers_Validate(app.BxPPSDIApplication, sup, referentialIntegrityVerification);
				}
		}

		/// <summary>
		/// Checks one BoM operation requirement. The operation code and the parent operation id
		/// must be set, with the localized question text counted as unset. It then runs the feature
		/// consistency check and the operation item check. With referentialIntegrityVerification,
		/// the parent operation must exist and carry the same operation code.
		/// </summary>
		static public void ProductTreeOperationResourceRequirements_Validate(ValmeTor app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationResourceRequirementsObjectRow resReq, bool referentialIntegrityVerification)
		{
			if (BxCoreUtility.IsEmpty(resReq.OperationCode) || resReq.OperationCode == BxPPSLocalization.L.Question)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeIsMandatoryForBoMOperationResourceRequirementFormat(resReq.ProductTreeOperationID));
			if (BxCoreUtility.IsEmpty(resReq.ProductTreeOperationID) || resReq.ProductTreeOperationID == BxPPSLocalization.L.Question)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ObjEntryIsMandatory);

			// This runs before the item lookup, so a row failing both reports the feature problem.
			OperationResourceRequirements_ValidateFeatureConsistency(app.BxPPSDIApplication, resReq.IsMandatoryResource, resReq.PreferredWorkCenter, resReq.Feature, resReq.ResourceType);

			BxPPSDataSets.BxPPSDataSet.ItemsRow opItem = app.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(app.DBConnectionParams, resReq.OperationCode);
			if (opItem == null)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindItemForOperationCodeFormat(resReq.OperationCode));
			}
			if (opItem.ItemRole != BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ItemFoundIsNotOperationItemFormat(resReq.OperationCode));
			}

			if (referentialIntegrityVerification)
			{
				// The parent operation is looked up by ProductTreeOperationID, the same id
				// required to be non-empty above.
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationObjectRow productionOrderOp = app.BLLModulesManager.GetMasterDataBLLModule().ProductTreeOperationGetByCode(app.DBConnectionParams, resReq.ProductTreeOperationID, false, false);
				if (productionOrderOp == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindProductTreeOperationForObjEntryFormat(resReq.ProductTreeOperationID));
				}
				if (productionOrderOp.OperationCode != resReq.OperationCode)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeIsDifferentForObjEntryInProductTreeOperationOperationCodeInProductTreeOperationRequirementOperationCodeIsFormat(resReq.OperationCode, resReq.Code, productionOrderOp.OperationCode));
				}
			}
		}

		/// <summary>
		/// Every requirement needs a feature that exists. When isFixResource is true, fixResource
		/// must also name an existing resource of resourceType; for a work center, the feature must
		/// also be among that center's features. When isFixResource is false, only the feature
		/// check applies. Used by both the BoM and the production order requirement checks.
		/// </summary>
		public static void OperationResourceRequirements_ValidateFeatureConsistency(BxPPSIDICore app, bool isFixResource, string fixResource, string feature, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum resourceType)
		{
			// The literal "?" is the unset placeholder here.
			if (BxCoreUtility.IsEmpty(feature) || feature == "?")
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.FeatureIsMandatoryForNonFixResourceRequirement);
			}
			BxPPSDataSets.BxPPSDataSet.ResourceFeatureRow resFeature = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeatureGetByCode(app.DBConnectionParams, feature);
			if (resFeature == null)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindResourceFeatureForFeatureFormat(feature));
			}

			if (isFixResource)
			{
				// A fixed requirement needs a named resource, with "?" counted as empty.
				if (BxCoreUtility.IsEmpty(fixResource) || fixResource == "?")
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoResourceDefinedForFixResourceRequirement);
				}


				// Employee and both tool types are checked for existence only, with no feature
				// match; any other type throws with the type and resource in the message.
				switch (resourceType)
				{
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.WorkCenter:
						BxPPSDataSets.BxPPSDataSet.WorkCenterRow wcRow = app.BLLModulesManager.GetMasterDataBLLModule().WorkCenterGetByCode(app.DBConnectionParams, fixResource);
						if (wcRow == null)
							throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoWorkCenterFoundForFixResourceRequirementFormat(fixResource));

						bool isFeatureFoundOnWorkCenter = false;
						// Loads every feature attached to this work center so the requested one
						// can be searched for in memory.
						BxPPSDataSets.BxPPSDataSet.ResourceFeatureDataTable featuresFoundForWorkCenter = app.BLLModulesManager.GetManufacturingResourceManagementBLLModule().ResourceFeaturesQueryForWorkCenter(app.DBConnectionParams, fixResource);
						if (!BxCoreUtility.IsEmpty(feature))
						{
							foreach (BxPPSDataSets.BxPPSDataSet.ResourceFeatureRow rfRow in featuresFoundForWorkCenter)
							{
								// Plain string equality, case-sensitive. For example, feature
								// "WELD" against center features "CUT", "WELD" sets the flag on
								// the second row and stops.
								if (feature == rfRow.Code)
								{
									isFeatureFoundOnWorkCenter = true;
									break;
								}
							}
						}

						// The message uses the stored work center code from wcRow.
						if (!isFeatureFoundOnWorkCenter)
							throw new BxValidationException(app, null, null, BxPPSLocalization.L.WorkCenterDoesNotSupportFeatureFormat(wcRow.Code, feature));

						break;
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee:
						BxPPSDataSets.BxPPSDataSet.IResourceRow empRow = app.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(app.DBConnectionParams, fixResource, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.Employee);
						if (empRow == null)
							throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoEmployeeeFoundForFixResourceRequirementFormat(fixResource));

						break;
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.ManufacturingTool:
						BxPPSDataSets.BxPPSDataSet.IResourceRow toolRow = app.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(app.DBConnectionParams, fixResource, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.ManufacturingTool);
						if (toolRow == null)
							throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoToolFoundForFixResourceRequirementFormat(fixResource));

						break;
					case BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.CleaningTool:
						BxPPSDataSets.BxPPSDataSet.IResourceRow cleanToolRow = app.BLLModulesManager.GetMasterDataBLLModule().ResourceGetByCode(app.DBConnectionParams, fixResource, BxPPSDataSets.BxPPSDataSet.VVOperationResourceTypeEnum.CleaningTool);
						if (cleanToolRow == null)
							throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoToolFoundForFixResourceRequirementFormat(fixResource));
						break;
					default:
						throw new BxValidationException(app, null, null, BxPPSLocalization.L.UnknownResourceTypeForFixResourceRequirementFormat(resourceType, fixResource));
				}
			}
		}

		public static void ProductTreeOperationSuppliers_Validate(BxPPSIDICore app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductTreeOperationSuppliersObjectRow sup, bool referentialIntegrityVerification)
		{
		}

		/// <summary>
		/// Same field rules as the BoM operation check, plus the main product must exist as an
		/// item. With referentialIntegrityVerification, the production order line found by Code
		/// must match the operation item and be an operation row. The order found by
		/// ProductionOrderDocEntry must exist, have the main product as its item, and report the
		/// same absolute entry. Requirements and suppliers are then checked with the flag set to
		/// false.
		/// </summary>
		public static void ProductionOrderOperation_Validate(BxPPSIDICore app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp, bool referentialIntegrityVerification)
		{
			if (prodOrderOp.AllocationWindow < new decimal(0, 0, 0, false, 1))
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.AllocationWindowTimeCannotBeNegative);
			}

			if (prodOrderOp.AllocationWindow > new decimal(0, 0, 0, false, 1) && BxCoreUtility.IsEmpty(prodOrderOp.AllocationWindowUoM))
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.AllocationWindowUoMNotDefined);
			}

			if (prodOrderOp.TeardownGap > new decimal(0, 0, 0, false, 1) && BxCoreUtility.IsEmpty(prodOrderOp.TeardownGapUoM))
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.TeardownGapUoMNotDefined);
			}

			// The literal "?" is the unset placeholder in this check.
			if (BxCoreUtility.IsEmpty(prodOrderOp.OperationCode) || prodOrderOp.OperationCode == "?")
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeMandatoryForProdOperationFormat(prodOrderOp.Code));

			if (BxCoreUtility.IsEmpty(prodOrderOp.MainProductCode) || prodOrderOp.MainProductCode == "?")
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ProductCodeMandatory);

			BxPPSDataSets.BxPPSDataSet.ItemsRow opItem = app.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(app.DBConnectionParams, prodOrderOp.OperationCode);
			if (opItem == null)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindOperationItemForOperationCodeFormat(prodOrderOp.OperationCode));
			}
			if (opItem.ItemRole != BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ItemFoundForOperationCodeNotOperationFormat(prodOrderOp.OperationCode));
			}

			// Unlike the BoM check, the main product must exist as an item.
			BxPPSDataSets.BxPPSDataSet.ItemsRow mainProd = app.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(app.DBConnectionParams, prodOrderOp.MainProductCode);
			if (mainProd == null)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindItemForProductCodeFormat(prodOrderOp.MainProductCode));
			}

			if (prodOrderOp.OperationBreak == BxPPSDataSets.BxPPSDataSet.VVOperationBreakTypeEnum.Unknown)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationBreakTypeMustBeSet);

			if (referentialIntegrityVerification)
			{
				// The operation's Code is used as the object entry of the production order line.
				BxPPSDataSets.BxPPSDataSet.ProductionOrders_LinesRow prodOrderLine = app.BLLModulesManager.GetProdOrderBLLModule().ProdOrderLineGetByObjEntry(app.DBConnectionParams, prodOrderOp.Code);
				if (prodOrderLine == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindProductionOrderLineForCodeFormat(prodOrderOp.Code));
				}
				if (prodOrderLine.ItemNoSBO != prodOrderOp.OperationCode)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeDifferentForObjEntryFormat(prodOrderOp.OperationCode, prodOrderOp.Code, prodOrderLine.ItemNoSBO));
				}
				if (prodOrderLine.RowType != BxPPSDataSets.BxPPSDataSet.VVBOMRowTypeEnum.Operation)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.ProductionOrderLineNotOperationForObjEntryFormat(prodOrderOp.Code));
				}

				// The header is fetched by the operation's ProductionOrderDocEntry and compared on
				// item number and absolute entry.
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = app.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(app.DBConnectionParams, prodOrderOp.ProductionOrderDocEntry);
				if (prodOrder == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(prodOrderOp.ProductionOrderDocEntry));
				}
				if (prodOrder.ItemNoSBO != prodOrderOp.MainProductCode)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.ProductCodeDifferentFormat(prodOrderOp.MainProductCode, prodOrder.ItemNoSBO));
				}
				if (prodOrder.AbsoluteEntrySBO != prodOrderOp.ProductionOrderDocEntry)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.DocEntryDifferentFormat(prodOrderOp.ProductionOrderDocEntry, prodOrder.AbsoluteEntrySBO));
				}

				ProductionOrderOperation_ValidateResourceRequirements(app, prodOrderOp, false);
				ProductionOrderOperation_ValidateSuppliers(app, prodOrderOp, false);
			}
		}

		/// <summary>
		/// Same rule as for BoM operations, except that rows flagged HasBeenDeleted are skipped.
		/// Those rows still count toward the non-empty test, so a collection of only flagged rows
		/// passes without any row being checked.
		/// </summary>
		public static void ProductionOrderOperation_ValidateResourceRequirements(BxPPSIDICore app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp, bool referentialIntegrityVerification)
		{
			if (prodOrderOp.ResourceRequirements != null && prodOrderOp.ResourceRequirements.Count > 0)
				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow resReq in prodOrderOp.ResourceRequirements)
				{
					if (!resReq.HasBeenDeleted)
						ProductionOrderOperationResourceRequirements_Validate(app, resReq, referentialIntegrityVerification);
				}
			else
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.NoResourceRequirementsDefinedForOperation);
		}

		/// <summary>
		/// Suppliers are optional here too; each row is checked with the same app and flag.
		/// </summary>
		public static void ProductionOrderOperation_ValidateSuppliers(BxPPSIDICore app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow prodOrderOp, bool referentialIntegrityVerification)
		{
			if (prodOrderOp.Suppliers != null && prodOrderOp.Suppliers.Count > 0)
				foreach (BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow sup in prodOrderOp.Suppliers)
				{
					ProductionOrderOperationSuppliers_Validate(app, sup, referentialIntegrityVerification);
				}
		}

		/// <summary>
		/// Same checks as the BoM requirement check: operation code, parent id, feature consistency
		/// and operation item. The referential part also requires the production order named by the
		/// requirement's own doc entry to exist and report that same absolute entry.
		/// </summary>
		public static void ProductionOrderOperationResourceRequirements_Validate(BxPPSIDICore app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationResourceRequirementsObjectRow resReq, bool referentialIntegrityVerification)
		{
			if (BxCoreUtility.IsEmpty(resReq.OperationCode) || resReq.OperationCode == BxPPSLocalization.L.Question)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeIsMandatory);
			if (BxCoreUtility.IsEmpty(resReq.ProductionOrderOperationID) || resReq.ProductionOrderOperationID == BxPPSLocalization.L.Question)
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ObjEntryIsMandatoryForProdOrderOperationResouyrceRequirementFormat(resReq.ProductionOrderOperationID));

			OperationResourceRequirements_ValidateFeatureConsistency(app, resReq.IsMandatoryResource, resReq.PreferredWorkCenter, resReq.Feature, resReq.ResourceType);

			BxPPSDataSets.BxPPSDataSet.ItemsRow opItem = app.BLLModulesManager.GetMasterDataBLLModule().ItemsGetByItemCode(app.DBConnectionParams, resReq.OperationCode);
			if (opItem == null)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindItemForOperationCodeFormat(resReq.OperationCode));
			}
			if (opItem.ItemRole != BxPPSDataSets.BxPPSDataSet.VVItemRoleEnum.Operation)
			{
				throw new BxValidationException(app, null, null, BxPPSLocalization.L.ItemFoundIsNotOperationItemFormat(resReq.OperationCode));
			}

			if (referentialIntegrityVerification)
			{
				// The parent operation is looked up by ProductionOrderOperationID and must carry
				// the requirement's operation code.
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationObjectRow productionOrderOp = app.BLLModulesManager.GetProdOrderBLLModule().ProdOrderOperationGetByCode(app.DBConnectionParams, resReq.ProductionOrderOperationID);
				if (productionOrderOp == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindProductionOrderOperationForObjEntryFormat(resReq.ProductionOrderOperationID));
				}
				if (productionOrderOp.OperationCode != resReq.OperationCode)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.OperationCodeIsDifferentForObjEntryInProductionOrderOperationOperationCodeInProductionOrderOperationRequirementOperationCodeFormat(resReq.OperationCode, resReq.Code, productionOrderOp.OperationCode));
				}

				// The production order is fetched by the requirement's ProductionOrderDocEntry,
				// not through the parent operation.
				BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrdersObjectRow prodOrder = app.BLLModulesManager.GetProdOrderBLLModule().ProdOrderGetByDocEntry(app.DBConnectionParams, resReq.ProductionOrderDocEntry);
				if (prodOrder == null)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.CannotFindProductionOrderForDocEntryFormat(resReq.ProductionOrderDocEntry));
				}
				if (prodOrder.AbsoluteEntrySBO != resReq.ProductionOrderDocEntry)
				{
					throw new BxValidationException(app, null, null, BxPPSLocalization.L.DocEntryIsDifferentProductionOrderHasWhileOperationResourceRequirementHasFormat(resReq.ProductionOrderDocEntry, prodOrder.AbsoluteEntrySBO));
				}
			}
		}

		public static void ProductionOrderOperationSuppliers_Validate(BxPPSIDICore app, BxPPSDataSets.DataObjects.BxPPSDataObjectSet.ProductionOrderOperationSuppliersObjectRow sup, bool referentialIntegrityVerification)
		{
		}
	}
}
