-- The Store database: tables and stored procedures for PostgreSQL, which does the work behind the
-- SQL Server stand-in (stubs/SqlServer). Each procedure is a function of the name the library calls,
-- taking its parameter names without the @. A procedure that changes rows returns rows_affected; one
-- with a RETURN value returns return_value; output parameters are INOUT parameters.
-- Load with: psql -d Store -f Store.sql

CREATE TABLE COUNTER (
	CKEY varchar(50) PRIMARY KEY,
	CVALUE integer NOT NULL
);

CREATE TABLE CONFIG_SETTING (
	CONFIG_GROUP_ID integer NOT NULL,
	NAME varchar(50) NOT NULL,
	SETTING_VALUE varchar(4000),
	PRIMARY KEY (CONFIG_GROUP_ID, NAME)
);

CREATE TABLE FILE_INDEX (
	ID serial PRIMARY KEY,
	FILE_GROUP_ID integer NOT NULL,
	SEQUENCE_NUMBER integer NOT NULL,
	FILE_NAME varchar(255),
	PHYSICAL_FILE_NAME varchar(255),
	FILE_TYP_ID integer NOT NULL,
	FILE_STATUS_ID smallint NOT NULL,
	FILE_PATH varchar(255),
	FILE_EXTENSION varchar(20)
);

CREATE TABLE MERCURY_DIRECT_API (
	API_URL varchar(255) NOT NULL,
	MEMBER_CODE varchar(11) NOT NULL
);

-- Counters: returns the next value of the named counter, starting at 1.
CREATE FUNCTION GetNextCounter(ckey varchar, OUT return_value integer) AS $$
	INSERT INTO COUNTER AS c (CKEY, CVALUE) VALUES (GetNextCounter.ckey, 1)
	ON CONFLICT (CKEY) DO UPDATE SET CVALUE = c.CVALUE + 1
	RETURNING CVALUE;
$$ LANGUAGE sql;

-- Configuration settings of one group.
CREATE FUNCTION ConfigSettingLoad(configGroupID integer)
RETURNS TABLE (CONFIG_GROUP_ID integer, NAME varchar, SETTING_VALUE varchar) AS $$
	SELECT s.CONFIG_GROUP_ID, s.NAME, s.SETTING_VALUE FROM CONFIG_SETTING s
	WHERE s.CONFIG_GROUP_ID = ConfigSettingLoad.configGroupID ORDER BY s.NAME;
$$ LANGUAGE sql;

CREATE FUNCTION ConfigSettingInsert(configGroupID integer, settingName varchar, settingValue varchar, OUT rows_affected integer) AS $$
BEGIN
	INSERT INTO CONFIG_SETTING (CONFIG_GROUP_ID, NAME, SETTING_VALUE) VALUES (configGroupID, settingName, settingValue);
	GET DIAGNOSTICS rows_affected = ROW_COUNT;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION ConfigSettingUpdate(configGroupID integer, settingName varchar, settingValue varchar, OUT rows_affected integer) AS $$
BEGIN
	UPDATE CONFIG_SETTING s SET SETTING_VALUE = settingValue
	WHERE s.CONFIG_GROUP_ID = configGroupID AND s.NAME = settingName;
	GET DIAGNOSTICS rows_affected = ROW_COUNT;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION ConfigSettingDelete(configGroupID integer, settingName varchar, OUT rows_affected integer) AS $$
BEGIN
	DELETE FROM CONFIG_SETTING s WHERE s.CONFIG_GROUP_ID = configGroupID AND s.NAME = settingName;
	GET DIAGNOSTICS rows_affected = ROW_COUNT;
END $$ LANGUAGE plpgsql;

-- File index: records of files kept on disk, in numbered groups.
CREATE FUNCTION FileIndexLoad(FileID integer)
RETURNS TABLE (ID integer, FILE_GROUP_ID integer, SEQUENCE_NUMBER integer, FILE_NAME varchar, PHYSICAL_FILE_NAME varchar,
	FILE_TYP_ID integer, FILE_STATUS_ID smallint, FilePath varchar, FileExtension varchar) AS $$
	SELECT f.ID, f.FILE_GROUP_ID, f.SEQUENCE_NUMBER, f.FILE_NAME, f.PHYSICAL_FILE_NAME, f.FILE_TYP_ID, f.FILE_STATUS_ID,
		f.FILE_PATH, f.FILE_EXTENSION
	FROM FILE_INDEX f WHERE f.ID = FileIndexLoad.FileID;
$$ LANGUAGE sql;

CREATE FUNCTION FileIndexLoadByGroupID(GroupID integer)
RETURNS TABLE (ID integer, FILE_GROUP_ID integer, SEQUENCE_NUMBER integer, FILE_NAME varchar, PHYSICAL_FILE_NAME varchar,
	FILE_TYP_ID integer, FILE_STATUS_ID smallint, FilePath varchar, FileExtension varchar) AS $$
	SELECT f.ID, f.FILE_GROUP_ID, f.SEQUENCE_NUMBER, f.FILE_NAME, f.PHYSICAL_FILE_NAME, f.FILE_TYP_ID, f.FILE_STATUS_ID,
		f.FILE_PATH, f.FILE_EXTENSION
	FROM FILE_INDEX f WHERE f.FILE_GROUP_ID = FileIndexLoadByGroupID.GroupID ORDER BY f.SEQUENCE_NUMBER, f.ID;
$$ LANGUAGE sql;

CREATE FUNCTION FileIndexInsert(INOUT FileID integer, FileGroupID integer, SequenceNumber integer, FileName varchar,
	PhysicalFileName varchar, FileTypeID integer, FileStatusID smallint, FilePath varchar, FileExtension varchar,
	OUT rows_affected integer) AS $$
BEGIN
	INSERT INTO FILE_INDEX (FILE_GROUP_ID, SEQUENCE_NUMBER, FILE_NAME, PHYSICAL_FILE_NAME, FILE_TYP_ID, FILE_STATUS_ID, FILE_PATH, FILE_EXTENSION)
	VALUES (FileGroupID, SequenceNumber, FileName, PhysicalFileName, FileTypeID, FileStatusID, FilePath, FileExtension)
	RETURNING ID INTO FileID;
	GET DIAGNOSTICS rows_affected = ROW_COUNT;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION FileIndexUpdate(FileID integer, FileStatusID smallint, OUT rows_affected integer) AS $$
BEGIN
	UPDATE FILE_INDEX SET FILE_STATUS_ID = FileStatusID WHERE ID = FileID;
	GET DIAGNOSTICS rows_affected = ROW_COUNT;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION FileIndexDelete(FileID integer, OUT rows_affected integer) AS $$
BEGIN
	DELETE FROM FILE_INDEX WHERE ID = FileID;
	GET DIAGNOSTICS rows_affected = ROW_COUNT;
END $$ LANGUAGE plpgsql;

-- Settings of the direct order interface.
CREATE FUNCTION MercuryDirectApiInfo()
RETURNS TABLE (API_URL varchar, MEMBER_CODE varchar) AS $$
	SELECT a.API_URL, a.MEMBER_CODE FROM MERCURY_DIRECT_API a;
$$ LANGUAGE sql;

INSERT INTO MERCURY_DIRECT_API (API_URL, MEMBER_CODE) VALUES ('http://localhost/mercurydirect', '9000000000');
