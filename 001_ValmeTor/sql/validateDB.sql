-- Whole-database consistency check of the add-on's tables, run by ValidateDBConsistency
-- (BxPPSDICore.cs, menu BXPPSVLDDB); takes no arguments. Each batch raises one error when it
-- finds rows whose operation is missing; the caller collects the messages.
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [@BXPPRODUCTIONORDEROPERATIONPARAMETERS] P
               WHERE NOT EXISTS (SELECT 1 FROM [@BXPPSPRODORDEROPER] O WHERE O.[Code] = P.[U_BXPProductionOrderOperationID])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Production order operation parameters without operation';
    END IF;
END
GO
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [@BXPPRODUCTIONORDEROPERATIONRESOURCEREQUIREMENTS] R
               WHERE NOT EXISTS (SELECT 1 FROM [@BXPPSPRODORDEROPER] O WHERE O.[Code] = R.[U_BXPProductionOrderOperationID])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Production order operation resource requirements without operation';
    END IF;
END
GO
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [@BXPPRODUCTTREEOPERATIONPARAMETERS] P
               WHERE NOT EXISTS (SELECT 1 FROM [@BXPPRODTREEOPER] O WHERE O.[Code] = P.[U_BXPProductTreeOperationID])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'BoM operation parameters without operation';
    END IF;
END
GO
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [@BXPPRODUCTTREEOPERATIONRESOURCEREQUIREMENTS] R
               WHERE NOT EXISTS (SELECT 1 FROM [@BXPPRODTREEOPER] O WHERE O.[Code] = R.[U_BXPProductTreeOperationID])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'BoM operation resource requirements without operation';
    END IF;
END
