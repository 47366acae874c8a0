-- 006 file storage (Belbeto.FileStorage: DiskStorageProvider, FileStorageFactory, FileStorageMgr,
-- VersionPolicy) for MariaDB (lower_case_table_names=1). The content lives on disk under
-- AppConfig.BaseFileStorage/<FILEPATH>/<FILEID>; these tables hold the profiles, versions, relations and
-- the download log. Ids are upper-case GUID text (SqlDialectFactory.ConvertGuidToId), hence varchar(36).
-- Re-runnable: CREATE TABLE IF NOT EXISTS, DROP PROCEDURE IF EXISTS. Load with the mariadb client
-- (the procedures use DELIMITER). Load after schema.sql.

-- One row per stored file or version (DiskStorageProvider.CreateFile/GetProfile/UpdateFile/DeleteFile).
-- FILEPATH is the folder below the storage root (FileEntity.FolderId, e.g. 'Form\202501').
-- FLAG: 1 = a counted version (default), 0 = a copy being edited after a checkout (GetCurrentEditId);
-- VersionPolicy counts FLAG 1 and 7. CURRENTID, on the root row, is the id of the current version;
-- CHECKOUTUSERID, on the root row, is the user who holds the checkout. VERLABEL is "1", "2", ...
CREATE TABLE IF NOT EXISTS PORTALFILESTORAGE (
  FILEID varchar(36) NOT NULL PRIMARY KEY,
  FILENAME varchar(500),
  FILESOURCEID varchar(36),
  FILESOURCEFLAG varchar(50),
  FILEPATH varchar(500),
  CREATEDATE datetime,
  CREATEUSERID varchar(36),
  CREATEUSERNAME varchar(100),
  FILESIZE double,
  LASTMODIFYDATE datetime,
  FLAG smallint NOT NULL DEFAULT 1,
  CURRENTID varchar(36),
  VERLABEL varchar(50),
  FILETYPE varchar(50),
  FILECODE varchar(100),
  SECRETLEVEL int,
  CHECKOUTUSERID varchar(36),
  KEY IX_PORTALFILESTORAGE_SOURCE (FILESOURCEID)
);

-- Ids of the same file in external stores (GetProfile: StorageType.PW, UNIS, Documentum).
CREATE TABLE IF NOT EXISTS PORTALFILESTORAGEEXTEND (
  FILEID varchar(36) NOT NULL PRIMARY KEY,
  PW varchar(200),
  UNIS varchar(200),
  DOCUMENTUM varchar(200)
);

-- Every version of a file points at its root (the file first stored). OPFLAG: 2 = created (CreateFile),
-- 1 = checked out (P_File_Checkout), 3 = checked in (P_File_Checkin).
CREATE TABLE IF NOT EXISTS PORTALFILEVERSION (
  ROOTID varchar(36) NOT NULL,
  FILEID varchar(36) NOT NULL PRIMARY KEY,
  OPFLAG int,
  KEY IX_PORTALFILEVERSION_ROOT (ROOTID)
);

-- Files linked to business records (FileStorageMgr.CreateFileRelation).
CREATE TABLE IF NOT EXISTS PORTALFILERELATION (
  FILEID varchar(36) NOT NULL,
  OBJECTID varchar(36) NOT NULL,
  PRIMARY KEY (FILEID, OBJECTID)
);

-- One row per download (FileStorageMgr.CreateFileDownloadLog).
CREATE TABLE IF NOT EXISTS PORTALFILEDOWNLOADLOG (
  LOGID varchar(36) NOT NULL PRIMARY KEY,
  USERID varchar(36),
  FILEID varchar(36),
  DOWNLOADTIME datetime,
  KEY IX_PORTALFILEDOWNLOADLOG_FILE (FILEID)
);

DELIMITER //

-- FileStorageFactory.CheckoutFile: checks out the file that p_fileId (any version) belongs to for
-- p_currUserId. Returns one row with the id of the edit copy: p_newFileId, a new row (FLAG 0) copied from
-- the current version's profile, whose content the caller then copies (CopyContent from GetCurrentId);
-- or the user's own edit copy when the user holds the checkout already; or NULL when another user
-- holds it (the caller then names that user from GetCheckoutUserId).
DROP PROCEDURE IF EXISTS P_File_Checkout //
CREATE PROCEDURE P_File_Checkout(IN p_fileId varchar(36), IN p_newFileId varchar(36), IN p_currUserId varchar(36))
BEGIN
  DECLARE v_rootId varchar(36);
  DECLARE v_currentId varchar(36);
  DECLARE v_checkoutUserId varchar(36);
  DECLARE v_editId varchar(36);

  SELECT MAX(ROOTID) INTO v_rootId FROM PORTALFILEVERSION WHERE FILEID = p_fileId;
  IF v_rootId IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'P_File_Checkout: the file has no version record.';
  END IF;

  -- The root row is locked for the transaction, so two checkouts of one file run one after the other.
  SELECT IFNULL(CURRENTID, FILEID), CHECKOUTUSERID INTO v_currentId, v_checkoutUserId
    FROM PORTALFILESTORAGE WHERE FILEID = v_rootId FOR UPDATE;

  IF v_checkoutUserId IS NOT NULL AND v_checkoutUserId <> '' AND v_checkoutUserId <> p_currUserId THEN
    SELECT NULL AS CURRENTID;
  ELSE
    SELECT MAX(S.FILEID) INTO v_editId FROM PORTALFILESTORAGE S
      JOIN PORTALFILEVERSION V ON V.FILEID = S.FILEID
      WHERE V.ROOTID = v_rootId AND S.FLAG = 0 AND S.CREATEUSERID = p_currUserId;
    IF v_editId IS NULL THEN
      INSERT INTO PORTALFILESTORAGE (FILEID, FILENAME, FILESOURCEID, FILESOURCEFLAG, FILEPATH, CREATEDATE,
          CREATEUSERID, CREATEUSERNAME, FILESIZE, LASTMODIFYDATE, FLAG, CURRENTID, VERLABEL, FILETYPE, FILECODE,
          SECRETLEVEL)
        SELECT p_newFileId, S.FILENAME, S.FILESOURCEID, S.FILESOURCEFLAG, S.FILEPATH, NOW(),
          p_currUserId, U.USERNAME, S.FILESIZE, NOW(), 0, NULL, NULL, S.FILETYPE, S.FILECODE, S.SECRETLEVEL
        FROM PORTALFILESTORAGE S
        LEFT JOIN ORGANIZATIONUSERS U ON U.USERID = p_currUserId
        WHERE S.FILEID = v_currentId;
      INSERT INTO PORTALFILEVERSION (ROOTID, FILEID, OPFLAG) VALUES (v_rootId, p_newFileId, 1);
      SET v_editId = p_newFileId;
    END IF;
    UPDATE PORTALFILESTORAGE SET CHECKOUTUSERID = p_currUserId WHERE FILEID = v_rootId;
    SELECT v_editId AS CURRENTID;
  END IF;
END //

-- FileStorageFactory.CheckinFile: the edit copy p_editFileId (from GetCurrentEditId) becomes the current
-- version of the root p_RootFileId with the label p_ver, and the checkout held by p_currUserId ends.
DROP PROCEDURE IF EXISTS P_File_Checkin //
CREATE PROCEDURE P_File_Checkin(IN p_RootFileId varchar(36), IN p_editFileId varchar(36), IN p_ver varchar(50),
  IN p_currUserId varchar(36))
BEGIN
  DECLARE v_rootId varchar(36);

  IF p_editFileId IS NULL OR p_editFileId = '' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'P_File_Checkin: the file is not checked out by this user.';
  END IF;

  -- p_RootFileId may name any version; the checkout lives on the root row.
  SELECT IFNULL(MAX(ROOTID), p_RootFileId) INTO v_rootId FROM PORTALFILEVERSION WHERE FILEID = p_RootFileId;

  UPDATE PORTALFILESTORAGE SET FLAG = 1, VERLABEL = p_ver, LASTMODIFYDATE = NOW() WHERE FILEID = p_editFileId;
  UPDATE PORTALFILEVERSION SET OPFLAG = 3 WHERE FILEID = p_editFileId;
  UPDATE PORTALFILESTORAGE SET CURRENTID = p_editFileId, CHECKOUTUSERID = NULL WHERE FILEID = v_rootId;
END //

DELIMITER ;
