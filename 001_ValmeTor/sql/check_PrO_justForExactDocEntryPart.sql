-- Production order check for the orders given, run by ValidateProductionOrdersDBConsistency
-- (BxPPSDICore.cs). Arguments come as placeholder/value pairs: {1} is the where clause on WOR1
-- (one DocEntry, an IN list, or IS NOT NULL for all), {3} the one on the order operations.
-- Each batch raises one error when it finds inconsistent rows. A line's operation reference is the
-- code (BxID) of its order's operation; '-' (and empty) marks a line without operation.
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [WOR1] WHERE {1} AND [WOR1].[U_BXPOperationReference] IS NOT NULL
               AND [WOR1].[U_BXPOperationReference] NOT IN ('', '-')
               AND NOT EXISTS (SELECT 1 FROM [@BXPPSPRODORDEROPER] O
                               WHERE O.[U_DocEntry] = [WOR1].[DocEntry]
                                 AND O.[Code] = [WOR1].[U_BXPOperationReference])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Production order lines referencing a missing operation (WOR1 -> @BXPPSPRODORDEROPER)';
    END IF;
END
GO
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [@BXPPSPRODORDEROPER] WHERE {3}
               AND NOT EXISTS (SELECT 1 FROM [OWOR] W WHERE W.[DocEntry] = [@BXPPSPRODORDEROPER].[U_DocEntry])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Production order operations without production order (@BXPPSPRODORDEROPER -> OWOR)';
    END IF;
END
