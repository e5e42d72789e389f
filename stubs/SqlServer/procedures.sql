-- Stands in for the SQL Server stored procedures of the accounting system that the code calls
-- (run by the SQL Server stand-in on every new database, after evolution.sql).
IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '_rtblDocLinks')
  CREATE TABLE _rtblDocLinks (idDocLinks int IDENTITY(1,1) NOT NULL, iDocStoreID int, iLinkSource int, iLinkID int, iBranchID int);
IF NOT EXISTS (SELECT 1 FROM sys.tables WHERE name = '_rtblRefNumbers')
  CREATE TABLE _rtblRefNumbers (cRefName varchar(50) NOT NULL, iBranchID int NOT NULL, iNextNo int NOT NULL);
GO
-- Links a document-store row to a record (LinkSource 1 = incident).
CREATE PROCEDURE _rspAttachDocument @DocStoreID int, @LinkSource int, @LinkID int, @iBranchID int = 0
AS
BEGIN
  INSERT INTO _rtblDocLinks (iDocStoreID, iLinkSource, iLinkID, iBranchID) VALUES (@DocStoreID, @LinkSource, @LinkID, @iBranchID)
END
GO
-- Returns the next number of a named reference counter and moves the counter on.
CREATE PROCEDURE _rspRefGetNext @RefName varchar(50), @BranchID int = 0
AS
BEGIN
  DECLARE @n int
  IF NOT EXISTS (SELECT 1 FROM _rtblRefNumbers WHERE cRefName = @RefName AND iBranchID = @BranchID)
    INSERT INTO _rtblRefNumbers (cRefName, iBranchID, iNextNo) VALUES (@RefName, @BranchID, 1)
  SELECT @n = iNextNo FROM _rtblRefNumbers WHERE cRefName = @RefName AND iBranchID = @BranchID
  UPDATE _rtblRefNumbers SET iNextNo = iNextNo + 1 WHERE cRefName = @RefName AND iBranchID = @BranchID
  RETURN @n
END
