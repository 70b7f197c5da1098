-- Re-checks the rows already stored against the CHECK constraints of the company database, run
-- once a day after the foreign-key check (CheckForeignKeyReferencesInner, ValmeTor.cs); takes no
-- arguments. Raises one error naming the first constraint that rows break.
BEGIN NOT ATOMIC
    DECLARE done INT DEFAULT 0;
    DECLARE tbl, cname VARCHAR(200);
    DECLARE clause LONGTEXT;
    DECLARE c CURSOR FOR SELECT [TABLE_NAME], [CONSTRAINT_NAME], [CHECK_CLAUSE]
        FROM information_schema.[CHECK_CONSTRAINTS] WHERE [CONSTRAINT_SCHEMA] = DATABASE();
    DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = 1;
    SET @bxBroken = 0;
    OPEN c;
    l: LOOP
        FETCH c INTO tbl, cname, clause;
        IF done = 1 THEN LEAVE l; END IF;
        EXECUTE IMMEDIATE CONCAT('SELECT COUNT(*) INTO @bxBroken FROM [', tbl, '] WHERE NOT (', clause, ')');
        IF @bxBroken > 0 THEN
            SET @bxMessage = CONCAT('Rows breaking check constraint ', cname, ' of table ', tbl);
            SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = @bxMessage;
        END IF;
    END LOOP;
    CLOSE c;
END
