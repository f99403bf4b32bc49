-- Schema of the database that the DAL reads and writes: its tables and the usp_ procedures it calls.
-- Run it in an empty database; GO separates the batches.

CREATE TABLE SecCustomFormsListMaster (
    SecCustomFormsListMasterID INT IDENTITY(1,1) PRIMARY KEY,
    GSecCustomFormsListMasterID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    ListName NVARCHAR(200) NULL,
    ListKind TINYINT NULL,
    LovTableName NVARCHAR(200) NULL,
    LovFieldValue NVARCHAR(200) NULL,
    LovFieldDisplay NVARCHAR(200) NULL,
    LovSelectQuery NVARCHAR(MAX) NULL,
    GCompanyID UNIQUEIDENTIFIER NULL
);

CREATE TABLE SecCustomFormsList (
    ListID INT IDENTITY(1,1) PRIMARY KEY,
    GListID UNIQUEIDENTIFIER NOT NULL UNIQUE,
    GSecCustomFormsListMasterID UNIQUEIDENTIFIER NULL,
    ListValue NVARCHAR(200) NULL,
    ListDisplay NVARCHAR(200) NULL,
    GCompanyID UNIQUEIDENTIFIER NULL
);

CREATE TABLE SecCustomFormsDetail (
    GSecCustomFormsDetailID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    GFormID UNIQUEIDENTIFIER NOT NULL,
    GSecCustomFormsListMasterID UNIQUEIDENTIFIER NULL
);

CREATE TABLE SecCustomReportsDetail (
    GReportsDetailId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    GReportsID UNIQUEIDENTIFIER NOT NULL,
    ReportsDetailTitle NVARCHAR(200) NULL,
    TableName NVARCHAR(200) NULL,
    Query NVARCHAR(MAX) NULL,
    CreatedByDate DATETIME NOT NULL,
    GCreatedByID UNIQUEIDENTIFIER NOT NULL,
    LastUpdatedDate DATETIME NULL,
    GLastUpdatedBy UNIQUEIDENTIFIER NULL
);

CREATE TABLE TUA_User (
    GuCode UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    uName NVARCHAR(100) NULL
);

CREATE TABLE Messages (
    GMessageID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    MessageDate DATETIME NULL,
    Sender INT NULL,
    GSenderID UNIQUEIDENTIFIER NOT NULL,
    SubjectDesc NVARCHAR(200) NULL,
    MessageDesc NVARCHAR(MAX) NULL,
    MessageStatusCode NVARCHAR(50) NULL,
    GMainPageID UNIQUEIDENTIFIER NULL
);

CREATE TABLE MessageRecs (
    GMessageRecID UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    GMessageID UNIQUEIDENTIFIER NOT NULL,
    GUserID UNIQUEIDENTIFIER NOT NULL,
    IsRead BIT NULL,
    ReadDateTime DATETIME NULL
);
GO

CREATE PROCEDURE usp_SecCustomFormsListMasterInsert
    @ListName NVARCHAR(200), @ListKind TINYINT, @LovTableName NVARCHAR(200), @LovFieldValue NVARCHAR(200),
    @LovFieldDisplay NVARCHAR(200), @LovSelectQuery NVARCHAR(MAX), @GCompanyID UNIQUEIDENTIFIER
AS
INSERT INTO SecCustomFormsListMaster
    (GSecCustomFormsListMasterID, ListName, ListKind, LovTableName, LovFieldValue, LovFieldDisplay, LovSelectQuery, GCompanyID)
VALUES
    (NEWID(), @ListName, @ListKind, @LovTableName, @LovFieldValue, @LovFieldDisplay, @LovSelectQuery, @GCompanyID);
SELECT GSecCustomFormsListMasterID FROM SecCustomFormsListMaster WHERE SecCustomFormsListMasterID = SCOPE_IDENTITY();
GO

CREATE PROCEDURE usp_SecCustomFormsListMasterSelect @GSecCustomFormsListMasterID UNIQUEIDENTIFIER
AS
SELECT * FROM SecCustomFormsListMaster WHERE GSecCustomFormsListMasterID = @GSecCustomFormsListMasterID;
GO

CREATE PROCEDURE usp_SecCustomFormsListMasterSelectBySecCustomFormsListMasterId @SecCustomFormsListMasterID INT
AS
SELECT * FROM SecCustomFormsListMaster WHERE SecCustomFormsListMasterID = @SecCustomFormsListMasterID;
GO

CREATE PROCEDURE usp_SecCustomFormsListMasterSelectAll
AS
SELECT * FROM SecCustomFormsListMaster;
GO

CREATE PROCEDURE usp_SecCustomFormsListMasterDelete @GSecCustomFormsListMasterID UNIQUEIDENTIFIER
AS
DELETE FROM SecCustomFormsListMaster WHERE GSecCustomFormsListMasterID = @GSecCustomFormsListMasterID;
GO

CREATE PROCEDURE usp_SecCustomFormsListInsert
    @GSecCustomFormsListMasterID UNIQUEIDENTIFIER, @ListValue NVARCHAR(200), @ListDisplay NVARCHAR(200),
    @GCompanyID UNIQUEIDENTIFIER
AS
INSERT INTO SecCustomFormsList (GListID, GSecCustomFormsListMasterID, ListValue, ListDisplay, GCompanyID)
VALUES (NEWID(), @GSecCustomFormsListMasterID, @ListValue, @ListDisplay, @GCompanyID);
SELECT GListID FROM SecCustomFormsList WHERE ListID = SCOPE_IDENTITY();
GO

CREATE PROCEDURE usp_SecCustomFormsListSelect @GListID UNIQUEIDENTIFIER
AS
SELECT * FROM SecCustomFormsList WHERE GListID = @GListID;
GO

CREATE PROCEDURE usp_SecCustomFormsListSelectBySecCustomFormsListId @ListID INT
AS
SELECT * FROM SecCustomFormsList WHERE ListID = @ListID;
GO

CREATE PROCEDURE usp_SecCustomFormsListSelectAll
AS
SELECT * FROM SecCustomFormsList;
GO

CREATE PROCEDURE usp_SecCustomFormsListUpdate
    @GListID UNIQUEIDENTIFIER, @GSecCustomFormsListMasterID UNIQUEIDENTIFIER, @ListValue NVARCHAR(200),
    @ListDisplay NVARCHAR(200), @GCompanyID UNIQUEIDENTIFIER
AS
UPDATE SecCustomFormsList
SET GSecCustomFormsListMasterID = @GSecCustomFormsListMasterID, ListValue = @ListValue,
    ListDisplay = @ListDisplay, GCompanyID = @GCompanyID
WHERE GListID = @GListID;
GO

CREATE PROCEDURE usp_SecCustomFormsListDelete @GListID UNIQUEIDENTIFIER
AS
DELETE FROM SecCustomFormsList WHERE GListID = @GListID;
GO
