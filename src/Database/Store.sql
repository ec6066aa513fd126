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

-- Reference data: stores, taxes, delivery zones, relay services and their codes, products.
CREATE TABLE WIRE_SERVICE (
	ID integer PRIMARY KEY,
	NAME varchar(50) NOT NULL,
	ABBR varchar(10) NOT NULL,
	WIRE_EXCHANGE_RATE numeric(10,4),
	CHART_MULTIPLIER numeric(10,4)
);

CREATE TABLE WIRE_PERCENT (
	ID integer PRIMARY KEY,
	WIRE_SERVICE_ID integer NOT NULL REFERENCES WIRE_SERVICE,
	BASE_AMT numeric(10,2) NOT NULL,
	SENDER_PERCENT numeric(6,2) NOT NULL,
	WIRE_SERVICE_PERCENT numeric(6,2) NOT NULL
);

CREATE TABLE STORE (
	ID integer PRIMARY KEY,
	NAME varchar(50) NOT NULL,
	WIRE_SERVICE_ID integer NOT NULL REFERENCES WIRE_SERVICE
);

CREATE TABLE WIRE_CODE (
	ID integer PRIMARY KEY,
	STORE_ID integer NOT NULL REFERENCES STORE,
	MEMBER_NUMBER varchar(9) NOT NULL,
	MEMBER_SUFFIX varchar(2) NOT NULL,
	OUTGOING_PRIMARY_IND smallint NOT NULL,
	INCOMING_PRIMARY_IND smallint NOT NULL,
	WIRE_SERVICE_ID integer NOT NULL REFERENCES WIRE_SERVICE,
	MAIN_CODE_IND smallint NOT NULL
);

CREATE TABLE TAX_CODE (
	ID integer PRIMARY KEY,
	CODE varchar(10) NOT NULL,
	DESCRIPTION varchar(50) NOT NULL,
	RATE numeric(6,4) NOT NULL
);

CREATE TABLE DELIVERY_ZONE_TYP (
	ID integer PRIMARY KEY,
	DESCRIPTION varchar(50) NOT NULL
);

CREATE TABLE DELIVERY_ZONE (
	ID integer PRIMARY KEY,
	NAME varchar(50) NOT NULL,
	DELIVERY_ZONE_TYP_ID integer NOT NULL REFERENCES DELIVERY_ZONE_TYP,
	LOCAL_IND smallint NOT NULL,
	DELIVERY_CHARGE numeric(10,2),
	DELIVERY_TYP_ID integer,
	CODE varchar(10),
	TAX_CODE_ID integer REFERENCES TAX_CODE,
	POSTAL_CODE varchar(10)
);

CREATE TABLE PRODUCT (
	ID integer PRIMARY KEY,
	CODE varchar(20) NOT NULL,
	PRODUCT_CATEGORY_ID integer NOT NULL,
	TAX_CODE_ID integer REFERENCES TAX_CODE,
	DESCRIPTION varchar(100) NOT NULL,
	SYS_IND smallint NOT NULL DEFAULT 0
);

CREATE TABLE QUICK_SALE (
	TYPE varchar(30) PRIMARY KEY,
	PRODUCT_ID integer NOT NULL REFERENCES PRODUCT
);

CREATE TABLE DEFAULT_WIRE_CODES (
	DEFAULT_FAH_CODE varchar(11) NOT NULL,
	DEFAULT_FOL_CODE varchar(11) NOT NULL,
	DEFAULT_WEBORDER_CODE varchar(11) NOT NULL,
	DEFAULT_EFLORIST_CODE varchar(11) NOT NULL
);

-- Florists of the relay directory, the currency settings of foreign members, states, abbreviations.
CREATE TABLE FLORIST (
	IID varchar(11) NOT NULL,
	WIRE_SERVICE_ID integer NOT NULL REFERENCES WIRE_SERVICE,
	NAME varchar(50) NOT NULL,
	CITY varchar(50) NOT NULL,
	STATE varchar(2) NOT NULL,
	PHONE varchar(20),
	PRIMARY KEY (IID, WIRE_SERVICE_ID)
);

CREATE TABLE MEMBER_CURRENCY (
	MEMBER_CODE varchar(9) NOT NULL,
	MEMBER_SUFFIX varchar(2) NOT NULL,
	OUT_OF_COUNTRY_IND smallint NOT NULL,
	US_CURRENCY smallint NOT NULL,
	PRIMARY KEY (MEMBER_CODE, MEMBER_SUFFIX)
);

CREATE TABLE STATE (
	STATE_CODE varchar(2) PRIMARY KEY,
	STATE_NAME varchar(50) NOT NULL,
	COUNTRY_CODE varchar(3) NOT NULL
);

CREATE TABLE ABBREVIATION (
	ABBREV varchar(10) PRIMARY KEY,
	NAME varchar(100) NOT NULL,
	COUNTRY_CODE varchar(3) NOT NULL
);

CREATE TABLE BATCH_GROUP (
	BATCH_ID integer NOT NULL,
	VALUE integer NOT NULL
);

CREATE TABLE TEXT_MESSAGE_CONFIG (
	STORE_ID integer PRIMARY KEY REFERENCES STORE,
	SERVICE_URL varchar(255) NOT NULL,
	ACCOUNT_NAME varchar(50) NOT NULL,
	FROM_NUMBER varchar(20) NOT NULL
);

-- Contacts of customers, recipients and other individuals or organizations.
CREATE TABLE ADDRESS (
	ID serial PRIMARY KEY,
	CITY_ID integer NOT NULL,
	STATE_PROV_ID integer NOT NULL,
	COUNTRY_ID integer NOT NULL,
	ADDR_TYP_ID integer NOT NULL,
	INDV_ORG_ID integer NOT NULL,
	INDV_ORG_TYP_CD varchar(1) NOT NULL,
	PRIMARY_IND smallint NOT NULL,
	POSTAL_CODE varchar(10) NOT NULL DEFAULT '',
	ADDRESS varchar(255) NOT NULL DEFAULT '',
	VERIFIED_IND smallint NOT NULL DEFAULT 0,
	LATITUDE varchar(20) NOT NULL DEFAULT '',
	LONGITUDE varchar(20) NOT NULL DEFAULT '',
	CITY_NAME varchar(50) NOT NULL DEFAULT '',
	STATE_NAME varchar(50) NOT NULL DEFAULT '',
	COUNTRY_NAME varchar(50) NOT NULL DEFAULT '',
	FIRM_NAME varchar(100) NOT NULL DEFAULT '',
	DESCRIPTION varchar(100) NOT NULL DEFAULT ''
);

CREATE TABLE PHONE (
	ID serial PRIMARY KEY,
	PHONE_TYP_ID integer NOT NULL,
	DESCRIPTION varchar(50),
	INDV_ORG_ID integer NOT NULL,
	INDV_ORG_TYP_CD varchar(1) NOT NULL,
	PHONE_NBR varchar(30) NOT NULL,
	PRIMARY_IND smallint NOT NULL
);

CREATE TABLE EMAIL_ADDRESS (
	ID serial PRIMARY KEY,
	INDV_ORG_ID integer NOT NULL,
	INDV_ORG_TYP_CD varchar(1) NOT NULL,
	EMAIL_ADDRESS varchar(255) NOT NULL
);

-- Licensed modules of the shop.
CREATE TABLE LICENSE (
	MODULE_NAME varchar(50) PRIMARY KEY,
	OPTION_VALUE integer NOT NULL,
	REG_KEY varchar(28) NOT NULL
);

CREATE FUNCTION CP2StoreDataLoad() RETURNS TABLE (ID integer, NAME varchar, WIRE_SERVICE_ID integer) AS $$
	SELECT s.ID, s.NAME, s.WIRE_SERVICE_ID FROM STORE s ORDER BY s.ID;
$$ LANGUAGE sql;

CREATE FUNCTION CP2TaxDataLoad() RETURNS TABLE (ID integer, CODE varchar, DESCRIPTION varchar, RATE numeric) AS $$
	SELECT t.ID, t.CODE, t.DESCRIPTION, t.RATE FROM TAX_CODE t ORDER BY t.ID;
$$ LANGUAGE sql;

-- zoneTypes: 1 local zones, 2 wire-out zones, 3 both.
CREATE FUNCTION AOPGetDeliveryZones(zoneTypes integer)
RETURNS TABLE (ID integer, NAME varchar, DELIVERY_ZONE_TYP_ID integer, DELIVERY_ZONE_TYP_DESCRIPTION varchar, LOCAL_IND smallint,
	DELIVERY_CHARGE numeric, DELIVERY_TYP_ID integer, CODE varchar, TAX_CODE_ID integer, POSTAL_CODE varchar) AS $$
	SELECT z.ID, z.NAME, z.DELIVERY_ZONE_TYP_ID, t.DESCRIPTION, z.LOCAL_IND, z.DELIVERY_CHARGE, z.DELIVERY_TYP_ID, z.CODE,
		z.TAX_CODE_ID, z.POSTAL_CODE
	FROM DELIVERY_ZONE z JOIN DELIVERY_ZONE_TYP t ON t.ID = z.DELIVERY_ZONE_TYP_ID
	WHERE zoneTypes = 3 OR (zoneTypes = 1 AND z.LOCAL_IND <> 0) OR (zoneTypes = 2 AND z.LOCAL_IND = 0)
	ORDER BY z.ID;
$$ LANGUAGE sql;

CREATE FUNCTION WireCodeDataLoad()
RETURNS TABLE (ID integer, STORE_ID integer, MEMBER_NUMBER varchar, MEMBER_SUFFIX varchar, OUTGOING_PRIMARY_IND smallint,
	INCOMING_PRIMARY_IND smallint, WIRE_SERVICE_ID integer, MAIN_CODE_IND smallint) AS $$
	SELECT w.ID, w.STORE_ID, w.MEMBER_NUMBER, w.MEMBER_SUFFIX, w.OUTGOING_PRIMARY_IND, w.INCOMING_PRIMARY_IND, w.WIRE_SERVICE_ID,
		w.MAIN_CODE_IND
	FROM WIRE_CODE w ORDER BY w.ID;
$$ LANGUAGE sql;

CREATE FUNCTION AOPProductGetSys() RETURNS TABLE (ID integer, CODE varchar, PRODUCT_CATEGORY_ID integer, TAX_CODE_ID integer, DESCRIPTION varchar) AS $$
	SELECT p.ID, p.CODE, p.PRODUCT_CATEGORY_ID, p.TAX_CODE_ID, p.DESCRIPTION FROM PRODUCT p WHERE p.SYS_IND <> 0 ORDER BY p.ID;
$$ LANGUAGE sql;

CREATE FUNCTION QuickSaleGetProducts()
RETURNS TABLE (TYPE varchar, PRODUCT_ID integer, PRODUCT_CODE varchar, PRODUCT_CATEGORY_ID integer, TAX_CODE_ID integer, DESCRIPTION varchar) AS $$
	SELECT q.TYPE, p.ID, p.CODE, p.PRODUCT_CATEGORY_ID, p.TAX_CODE_ID, p.DESCRIPTION
	FROM QUICK_SALE q JOIN PRODUCT p ON p.ID = q.PRODUCT_ID ORDER BY q.TYPE;
$$ LANGUAGE sql;

CREATE FUNCTION WireServiceDataLoad()
RETURNS TABLE (ID integer, NAME varchar, ABBR varchar, WIRE_EXCHANGE_RATE numeric, CHART_MULTIPLIER numeric) AS $$
	SELECT w.ID, w.NAME, w.ABBR, w.WIRE_EXCHANGE_RATE, w.CHART_MULTIPLIER FROM WIRE_SERVICE w ORDER BY w.ID;
$$ LANGUAGE sql;

-- Ordered by amount, so the first band whose base amount covers an order is the one that applies.
CREATE FUNCTION WirePercentDataLoad()
RETURNS TABLE (ID integer, WIRE_SERVICE_ID integer, BASE_AMT numeric, SENDER_PERCENT numeric, WIRE_SERVICE_PERCENT numeric) AS $$
	SELECT p.ID, p.WIRE_SERVICE_ID, p.BASE_AMT, p.SENDER_PERCENT, p.WIRE_SERVICE_PERCENT FROM WIRE_PERCENT p
	ORDER BY p.WIRE_SERVICE_ID, p.BASE_AMT;
$$ LANGUAGE sql;

CREATE FUNCTION AOPGetDefaultWireCodes()
RETURNS TABLE (DEFAULT_FAH_CODE varchar, DEFAULT_FOL_CODE varchar, DEFAULT_WEBORDER_CODE varchar, DEFAULT_EFLORIST_CODE varchar) AS $$
	SELECT d.DEFAULT_FAH_CODE, d.DEFAULT_FOL_CODE, d.DEFAULT_WEBORDER_CODE, d.DEFAULT_EFLORIST_CODE FROM DEFAULT_WIRE_CODES d;
$$ LANGUAGE sql;

CREATE FUNCTION GetCurrencySettingsForMember(memberCode varchar, memberSuffix varchar)
RETURNS TABLE (OUT_OF_COUNTRY_IND smallint, US_CURRENCY smallint) AS $$
	SELECT m.OUT_OF_COUNTRY_IND, m.US_CURRENCY FROM MEMBER_CURRENCY m
	WHERE m.MEMBER_CODE = memberCode AND m.MEMBER_SUFFIX = memberSuffix;
$$ LANGUAGE sql;

-- iid is the member code followed by its suffix.
CREATE FUNCTION FloristGetAddressPhone(iid varchar, wireServiceID integer)
RETURNS TABLE (NAME varchar, CITY varchar, STATE varchar, PHONE varchar) AS $$
	SELECT f.NAME, f.CITY, f.STATE, f.PHONE FROM FLORIST f
	WHERE f.IID = FloristGetAddressPhone.iid AND f.WIRE_SERVICE_ID = FloristGetAddressPhone.wireServiceID;
$$ LANGUAGE sql;

-- floristSearch: 1 only the states that have florists, 0 all states.
CREATE FUNCTION GetStates(floristSearch integer) RETURNS TABLE (STATE_CODE varchar, STATE_NAME varchar, COUNTRY_CODE varchar) AS $$
	SELECT s.STATE_CODE, s.STATE_NAME, s.COUNTRY_CODE FROM STATE s
	WHERE floristSearch = 0 OR EXISTS (SELECT 1 FROM FLORIST f WHERE f.STATE = s.STATE_CODE)
	ORDER BY s.STATE_NAME;
$$ LANGUAGE sql;

CREATE FUNCTION GetAbbrevDetail(abbrev varchar) RETURNS TABLE (ABBREV varchar, NAME varchar, COUNTRY_CODE varchar) AS $$
	SELECT a.ABBREV, a.NAME, a.COUNTRY_CODE FROM ABBREVIATION a WHERE a.ABBREV = upper(GetAbbrevDetail.abbrev);
$$ LANGUAGE sql;

CREATE FUNCTION AddBatchGroup(batchID integer, value integer) RETURNS TABLE (BATCH_ID integer) AS $$
	INSERT INTO BATCH_GROUP (BATCH_ID, VALUE) VALUES (batchID, value) RETURNING BATCH_GROUP.BATCH_ID;
$$ LANGUAGE sql;

CREATE FUNCTION GetTextConfig(storeID integer)
RETURNS TABLE (STORE_ID integer, SERVICE_URL varchar, ACCOUNT_NAME varchar, FROM_NUMBER varchar) AS $$
	SELECT t.STORE_ID, t.SERVICE_URL, t.ACCOUNT_NAME, t.FROM_NUMBER FROM TEXT_MESSAGE_CONFIG t WHERE t.STORE_ID = GetTextConfig.storeID;
$$ LANGUAGE sql;

-- Addresses: a new address (addrID not an existing one) is inserted, else updated; returns its ID.
CREATE FUNCTION AddressSave(addrID integer, cityID integer, stateProvinceID integer, countryID integer, addressTypeID integer,
	indvOrgID integer, indvOrgTypCode varchar, primaryInd smallint, postalCode varchar, address varchar, verifiedInd smallint,
	latitude varchar, longitude varchar, cityName varchar, stateName varchar, countryName varchar, firmName varchar,
	description varchar) RETURNS SETOF integer AS $$
#variable_conflict use_variable
BEGIN
	UPDATE ADDRESS a SET CITY_ID = cityID, STATE_PROV_ID = stateProvinceID, COUNTRY_ID = countryID, ADDR_TYP_ID = addressTypeID,
		INDV_ORG_ID = indvOrgID, INDV_ORG_TYP_CD = indvOrgTypCode, PRIMARY_IND = primaryInd, POSTAL_CODE = coalesce(postalCode, ''),
		ADDRESS = coalesce(address, ''), VERIFIED_IND = verifiedInd, LATITUDE = coalesce(latitude, ''),
		LONGITUDE = coalesce(longitude, ''), CITY_NAME = coalesce(cityName, ''), STATE_NAME = coalesce(stateName, ''),
		COUNTRY_NAME = coalesce(countryName, ''), FIRM_NAME = coalesce(firmName, ''), DESCRIPTION = coalesce(description, '')
	WHERE a.ID = addrID;
	IF FOUND THEN
		RETURN QUERY SELECT addrID;
	ELSE
		RETURN QUERY INSERT INTO ADDRESS (CITY_ID, STATE_PROV_ID, COUNTRY_ID, ADDR_TYP_ID, INDV_ORG_ID, INDV_ORG_TYP_CD, PRIMARY_IND,
			POSTAL_CODE, ADDRESS, VERIFIED_IND, LATITUDE, LONGITUDE, CITY_NAME, STATE_NAME, COUNTRY_NAME, FIRM_NAME, DESCRIPTION)
		VALUES (cityID, stateProvinceID, countryID, addressTypeID, indvOrgID, indvOrgTypCode, primaryInd, coalesce(postalCode, ''),
			coalesce(address, ''), verifiedInd, coalesce(latitude, ''), coalesce(longitude, ''), coalesce(cityName, ''),
			coalesce(stateName, ''), coalesce(countryName, ''), coalesce(firmName, ''), coalesce(description, ''))
		RETURNING ADDRESS.ID;
	END IF;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION AddressLoad(addrTypeID integer, indvOrgTypCode varchar, indvOrgID integer) RETURNS SETOF ADDRESS AS $$
	SELECT * FROM ADDRESS a
	WHERE a.ADDR_TYP_ID = addrTypeID AND a.INDV_ORG_TYP_CD = indvOrgTypCode AND a.INDV_ORG_ID = indvOrgID ORDER BY a.ID;
$$ LANGUAGE sql;

CREATE FUNCTION AddressLoadPrimary(indvOrgTypCode varchar, indvOrgID integer) RETURNS SETOF ADDRESS AS $$
	SELECT * FROM ADDRESS a
	WHERE a.PRIMARY_IND <> 0 AND a.INDV_ORG_TYP_CD = indvOrgTypCode AND a.INDV_ORG_ID = indvOrgID ORDER BY a.ID;
$$ LANGUAGE sql;

-- E-mail addresses: a new one (id not an existing one) is inserted, else updated; returns its ID.
CREATE FUNCTION EmailAddressSave(id integer, indvOrgID integer, indvOrgTypCd varchar, email varchar) RETURNS SETOF integer AS $$
BEGIN
	UPDATE EMAIL_ADDRESS e SET INDV_ORG_ID = indvOrgID, INDV_ORG_TYP_CD = indvOrgTypCd, EMAIL_ADDRESS = email
	WHERE e.ID = EmailAddressSave.id;
	IF FOUND THEN
		RETURN QUERY SELECT EmailAddressSave.id;
	ELSE
		RETURN QUERY INSERT INTO EMAIL_ADDRESS (INDV_ORG_ID, INDV_ORG_TYP_CD, EMAIL_ADDRESS)
		VALUES (indvOrgID, indvOrgTypCd, email) RETURNING EMAIL_ADDRESS.ID;
	END IF;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION EmailAddressLoad(orgID integer, orgType varchar) RETURNS SETOF EMAIL_ADDRESS AS $$
	SELECT * FROM EMAIL_ADDRESS e WHERE e.INDV_ORG_ID = orgID AND e.INDV_ORG_TYP_CD = orgType ORDER BY e.ID;
$$ LANGUAGE sql;

-- Phone numbers: a new one (phoneID not an existing one) is inserted, else updated; returns its ID.
CREATE FUNCTION PhoneNumberSave(phoneID integer, phoneTypeID integer, phoneDescription varchar, indvOrgID integer,
	indvOrgTypCode varchar, phoneNumber varchar, primaryInd smallint) RETURNS SETOF integer AS $$
BEGIN
	UPDATE PHONE p SET PHONE_TYP_ID = phoneTypeID, DESCRIPTION = phoneDescription, INDV_ORG_ID = indvOrgID,
		INDV_ORG_TYP_CD = indvOrgTypCode, PHONE_NBR = phoneNumber, PRIMARY_IND = primaryInd
	WHERE p.ID = phoneID;
	IF FOUND THEN
		RETURN QUERY SELECT phoneID;
	ELSE
		RETURN QUERY INSERT INTO PHONE (PHONE_TYP_ID, DESCRIPTION, INDV_ORG_ID, INDV_ORG_TYP_CD, PHONE_NBR, PRIMARY_IND)
		VALUES (phoneTypeID, phoneDescription, indvOrgID, indvOrgTypCode, phoneNumber, primaryInd) RETURNING PHONE.ID;
	END IF;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION PhoneNumberLoad(phoneTypeID integer, indvOrgTypCode varchar, indvOrgID integer) RETURNS SETOF PHONE AS $$
	SELECT * FROM PHONE p
	WHERE p.PHONE_TYP_ID = phoneTypeID AND p.INDV_ORG_TYP_CD = indvOrgTypCode AND p.INDV_ORG_ID = indvOrgID ORDER BY p.ID;
$$ LANGUAGE sql;

-- Returns how many numbers were deleted, as its result (the caller reads it as a scalar).
CREATE FUNCTION PhoneNumberDelete(phoneID integer, phoneTypeID integer, indvOrgID integer, indvOrgTypCode varchar,
	OUT deleted_count integer) AS $$
BEGIN
	DELETE FROM PHONE p WHERE p.ID = phoneID AND p.PHONE_TYP_ID = phoneTypeID AND p.INDV_ORG_ID = indvOrgID
		AND p.INDV_ORG_TYP_CD = indvOrgTypCode;
	GET DIAGNOSTICS deleted_count = ROW_COUNT;
END $$ LANGUAGE plpgsql;

CREATE FUNCTION GetLicenseList() RETURNS TABLE (MODULE_NAME varchar, OPTION_VALUE integer, REG_KEY varchar) AS $$
	SELECT l.MODULE_NAME, l.OPTION_VALUE, l.REG_KEY FROM LICENSE l ORDER BY l.MODULE_NAME;
$$ LANGUAGE sql;

-- The rows a new shop's database holds.
INSERT INTO WIRE_SERVICE (ID, NAME, ABBR, WIRE_EXCHANGE_RATE, CHART_MULTIPLIER) VALUES
	(1, 'CALBETEC', 'CAL', 1.0000, 1.0000),
	(2, 'Telegraph Relay', 'TEL', 1.0000, 1.0000),
	(3, 'Associated Florist Service', 'AFS', 1.0000, 1.0000),
	(4, 'Dove Relay', 'DOV', 1.0000, NULL),
	(5, 'Blossom Network', 'BLM', 1.0000, NULL),
	(6, 'Local Store', 'LOC', NULL, NULL),
	(7, 'Northern Relay', 'VNS', 1.3500, 1.0000);
INSERT INTO WIRE_PERCENT (ID, WIRE_SERVICE_ID, BASE_AMT, SENDER_PERCENT, WIRE_SERVICE_PERCENT) VALUES
	(1, 1, 49.99, 20.00, 7.00),
	(2, 1, 99999.99, 20.00, 5.00),
	(3, 2, 99999.99, 20.00, 6.00);
INSERT INTO STORE (ID, NAME, WIRE_SERVICE_ID) VALUES (1, 'Main Store', 1), (2, 'Toronto Store', 7);
INSERT INTO WIRE_CODE (ID, STORE_ID, MEMBER_NUMBER, MEMBER_SUFFIX, OUTGOING_PRIMARY_IND, INCOMING_PRIMARY_IND, WIRE_SERVICE_ID, MAIN_CODE_IND) VALUES
	(1, 1, '900001', 'AA', 1, 1, 1, 1),
	(2, 2, '900002', 'AA', 1, 1, 7, 0);
INSERT INTO TAX_CODE (ID, CODE, DESCRIPTION, RATE) VALUES (1, 'TAX', 'Sales tax', 0.0825), (2, 'NOTAX', 'Not taxed', 0);
INSERT INTO DELIVERY_ZONE_TYP (ID, DESCRIPTION) VALUES (1, 'Local'), (2, 'Wire out');
INSERT INTO DELIVERY_ZONE (ID, NAME, DELIVERY_ZONE_TYP_ID, LOCAL_IND, DELIVERY_CHARGE, DELIVERY_TYP_ID, CODE, TAX_CODE_ID, POSTAL_CODE) VALUES
	(1, 'Not applicable', 1, 1, NULL, 1, 'NA', NULL, NULL),
	(2, 'Wire out', 2, 0, 14.95, 4, 'WIRE', 1, NULL),
	(3, 'Pickup', 1, 1, 0.00, 3, 'PICK', 2, NULL),
	(4, 'Downtown', 1, 1, 9.95, 2, 'DT', 1, '60601');
INSERT INTO PRODUCT (ID, CODE, PRODUCT_CATEGORY_ID, TAX_CODE_ID, DESCRIPTION, SYS_IND) VALUES
	(1, 'QSFLOWERS', 1, 1, 'Quick Sale Flowers', 1),
	(2, 'QSPLANTS', 2, 1, 'Quick Sale Plants', 1),
	(3, 'QSGIFTS', 3, 1, 'Quick Sale Gifts', 1),
	(4, 'QSOTHER', 4, 2, 'Quick Sale Other', 1),
	(5, 'DELIVERY', 5, 1, 'Delivery Charge', 1);
INSERT INTO QUICK_SALE (TYPE, PRODUCT_ID) VALUES
	('QUICK_SALE_FLOWERS', 1), ('QUICK_SALE_PLANTS', 2), ('QUICK_SALE_GIFTS', 3), ('QUICK_SALE_OTHER', 4);
INSERT INTO DEFAULT_WIRE_CODES VALUES ('FAH0001', 'FOL0001', 'WEB000100', 'EFL000100');
INSERT INTO STATE (STATE_CODE, STATE_NAME, COUNTRY_CODE) VALUES
	('IL', 'Illinois', 'USA'), ('NY', 'New York', 'USA'), ('ON', 'Ontario', 'CAN'), ('QC', 'Quebec', 'CAN');
INSERT INTO FLORIST (IID, WIRE_SERVICE_ID, NAME, CITY, STATE, PHONE) VALUES
	('900001AA', 1, 'Main Street Flowers', 'Chicago', 'IL', '3125550100'),
	('910001AA', 1, 'Queen Street Flowers', 'Toronto', 'ON', '4165550100'),
	('920001AA', 1, 'Fleurs du Vieux-Port', 'Montreal', 'QC', '5145550100');
INSERT INTO MEMBER_CURRENCY (MEMBER_CODE, MEMBER_SUFFIX, OUT_OF_COUNTRY_IND, US_CURRENCY) VALUES
	('910001', 'AA', 1, 0), ('920001', 'AA', 1, 0);
INSERT INTO ABBREVIATION (ABBREV, NAME, COUNTRY_CODE) VALUES ('ON', 'Ontario', 'CAN'), ('IL', 'Illinois', 'USA');
INSERT INTO TEXT_MESSAGE_CONFIG (STORE_ID, SERVICE_URL, ACCOUNT_NAME, FROM_NUMBER) VALUES (1, 'http://localhost/sms', 'mainstore', '3125550199');
INSERT INTO LICENSE (MODULE_NAME, OPTION_VALUE, REG_KEY)
	SELECT m, 0, '' FROM unnest(ARRAY['Billing', 'Credit Card', 'Order Entry', 'POS', 'Reports', 'Text Messaging']) AS m;
