-- BoM consistency check, run by ValidateBoMDBConsistency (BxPPSDICore.cs) through
-- ExecuteDBValidatorSQLFile. Arguments come as placeholder/value pairs: {1} is the where clause
-- on ITT1 (the tree code, or IS NOT NULL for all trees), {3} the one on the tree operations.
-- Each batch raises one error when it finds inconsistent rows; the caller collects the messages.
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [ITT1] WHERE {1}
               AND NOT EXISTS (SELECT 1 FROM [OITT] T WHERE T.[Code] = [ITT1].[Father])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'BoM lines without BoM header (ITT1 -> OITT)';
    END IF;
END
GO
BEGIN NOT ATOMIC
    IF EXISTS (SELECT 1 FROM [@BXPPRODTREEOPER] WHERE {3}
               AND NOT EXISTS (SELECT 1 FROM [OITT] T WHERE T.[Code] = [@BXPPRODTREEOPER].[U_BXPMPCod])) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'BoM operations without BoM (@BXPPRODTREEOPER -> OITT)';
    END IF;
END
