-- Production order check over all orders, run after check_PrO_justForExactDocEntryPart.sql by
-- ValidateProductionOrdersDBConsistency (BxPPSDICore.cs); takes no arguments. Each batch raises
-- one error when it finds inconsistent rows.
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [OWOR] P WHERE P.[U_BXPParentProductionOrder] IS NOT NULL
               AND NOT EXISTS (SELECT 1 FROM [OWOR] W WHERE W.[DocEntry] = P.[U_BXPParentProductionOrder])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Production orders with a missing parent production order (OWOR)';
    END IF;
END
