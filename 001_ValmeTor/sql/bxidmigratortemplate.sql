-- Gives rows without a BxID one, run by InitializeBxIDs (ValmeTor.cs) at setup: once without
-- arguments (production orders get their DocEntry), then with {0} = OWOR and {1} = WOR1, OITT or
-- ITT1: the rows of {1} without a BxID are numbered on from the highest BxID in {0} and {1}, so
-- the BxIDs stay unique across both tables. Without arguments the second batch does nothing.
UPDATE [OWOR] SET [U_BXPBxID] = CAST([DocEntry] AS CHAR) WHERE [U_BXPBxID] IS NULL
GO
BEGIN NOT ATOMIC
    IF '{1}' <> CONCAT('{', '1}') THEN
        SET @bxNextID = GREATEST(
            COALESCE((SELECT MAX(CAST([U_BXPBxID] AS SIGNED)) FROM [{0}]), 0),
            COALESCE((SELECT MAX(CAST([U_BXPBxID] AS SIGNED)) FROM [{1}]), 0));
        UPDATE [{1}] SET [U_BXPBxID] = (@bxNextID := @bxNextID + 1) WHERE [U_BXPBxID] IS NULL;
    END IF;
END
