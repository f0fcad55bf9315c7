-- Branches: the procedures that Organization.cs calls.

-- Answers RETURN 1 when the branch exists, else 0.
CREATE PROCEDURE UP_Organization_Exists
    @OrganizationID int
AS
BEGIN
    IF EXISTS (SELECT 1 FROM Organization WHERE OrganizationID = @OrganizationID)
        RETURN 1
    RETURN 0
END
GO

-- Adds a branch under the given number, or the next free one when none is given; RETURNs the branch's number.
CREATE PROCEDURE UP_Organization_ADD
    @OrganizationID int,
    @OrganizationName nvarchar(50),
    @OrganizationType nvarchar(50),
    @Address nvarchar(50),
    @City nvarchar(50),
    @Province nvarchar(50),
    @Country nvarchar(50),
    @ContactPerson nvarchar(50),
    @Position nvarchar(50),
    @Phone nvarchar(50),
    @Fax nvarchar(50),
    @Email nvarchar(50),
    @PostalCode nvarchar(50),
    @Remark nvarchar(150),
    @IsHomeOffice bit,
    @BeginTime varchar(50),
    @EndTime varchar(50),
    @Area nvarchar(50)
AS
BEGIN
    IF ISNULL(@OrganizationID, 0) = 0
        SELECT @OrganizationID = ISNULL(MAX(OrganizationID), 0) + 1 FROM Organization
    INSERT INTO Organization (OrganizationID, OrganizationName, OrganizationType, Address, City, Province, Country, ContactPerson, [Position], Phone, Fax, Email, PostalCode, Remark, IsHomeOffice, BeginTime, EndTime, Area)
    VALUES (@OrganizationID, @OrganizationName, @OrganizationType, @Address, @City, @Province, @Country, @ContactPerson, @Position, @Phone, @Fax, @Email, @PostalCode, @Remark, @IsHomeOffice, @BeginTime, @EndTime, @Area)
    -- the new branch's CardInMoney running number, next to every ID taken
    IF NOT EXISTS (SELECT 1 FROM TableRunningNumber WHERE TableName = 'CardInMoney' AND OID = @OrganizationID)
        INSERT INTO TableRunningNumber (TableName, OID, RunningNumber) SELECT 'CardInMoney', @OrganizationID, ISNULL(MAX(ID), 0) + 1 FROM CardInMoney
    RETURN @OrganizationID
END
GO

-- Changes a branch's details.
CREATE PROCEDURE UP_Organization_Update
    @OrganizationID int,
    @OrganizationName nvarchar(50),
    @OrganizationType nvarchar(50),
    @Address nvarchar(50),
    @City nvarchar(50),
    @Province nvarchar(50),
    @Country nvarchar(50),
    @ContactPerson nvarchar(50),
    @Position nvarchar(50),
    @Phone nvarchar(50),
    @Fax nvarchar(50),
    @Email nvarchar(50),
    @PostalCode nvarchar(50),
    @Remark nvarchar(150),
    @IsHomeOffice bit,
    @BeginTime varchar(50),
    @EndTime varchar(50),
    @Area nvarchar(50)
AS
BEGIN
    UPDATE Organization SET OrganizationName = @OrganizationName, OrganizationType = @OrganizationType, Address = @Address, City = @City,
        Province = @Province, Country = @Country, ContactPerson = @ContactPerson, [Position] = @Position, Phone = @Phone, Fax = @Fax,
        Email = @Email, PostalCode = @PostalCode, Remark = @Remark, IsHomeOffice = @IsHomeOffice, BeginTime = @BeginTime,
        EndTime = @EndTime, Area = @Area
    WHERE OrganizationID = @OrganizationID
END
GO

-- Deletes a branch.
CREATE PROCEDURE UP_Organization_Delete
    @OrganizationID int
AS
BEGIN
    DELETE FROM Organization WHERE OrganizationID = @OrganizationID
END
GO

-- Reads one branch.
CREATE PROCEDURE UP_Organization_GetModel
    @OrganizationID int
AS
BEGIN
    SELECT * FROM Organization WHERE OrganizationID = @OrganizationID
END
GO
