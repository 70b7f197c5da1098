-- Column changes to the add-on's tables that the data-set setup does not make (it only adds
-- missing tables and columns). Run by BxPPSIndexAndFKParameters.AlterColumns inside the setup
-- transaction. The schema of this version needs none.
SELECT 1
