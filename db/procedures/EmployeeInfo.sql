-- Employees: the procedures that EmployeeInfo.cs calls.

-- Answers RETURN 1 when an employee has this number in any branch, else 0.
CREATE PROCEDURE UP_EmployeeInfo_Exists
    @EmployeeID nvarchar(50)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM EmployeeInfo WHERE EmployeeID = @EmployeeID)
        RETURN 1
    RETURN 0
END
GO

-- Adds an employee; Add_baobao also gives the employee's card number.
CREATE PROCEDURE UP_EmployeeInfo_ADD
    @EmployeeID nvarchar(50),
    @OID int,
    @EmployeeName nvarchar(50),
    @Sex nvarchar(1),
    @Phone nvarchar(50),
    @Department nvarchar(50),
    @Headship nvarchar(50),
    @Email nvarchar(50),
    @line nvarchar(50),
    @Mobile nvarchar(50),
    @Remark nvarchar(200),
    @WorkState varchar(50),
    @EmployeeCard varchar(50) = NULL
AS
BEGIN
    INSERT INTO EmployeeInfo (EmployeeID, OID, EmployeeName, Sex, Phone, Department, Headship, Email, line, Mobile, Remark, WorkState, EmployeeCard)
    VALUES (@EmployeeID, @OID, @EmployeeName, @Sex, @Phone, @Department, @Headship, @Email, @line, @Mobile, @Remark, @WorkState, @EmployeeCard)
END
GO

-- Changes an employee's details, the branch included.
CREATE PROCEDURE UP_EmployeeInfo_Update
    @EmployeeID nvarchar(50),
    @OID int,
    @EmployeeName nvarchar(50),
    @Sex nvarchar(1),
    @Phone nvarchar(50),
    @Department nvarchar(50),
    @Headship nvarchar(50),
    @Email nvarchar(50),
    @line nvarchar(50),
    @Mobile nvarchar(50),
    @Remark nvarchar(200),
    @WorkState varchar(50)
AS
BEGIN
    UPDATE EmployeeInfo SET OID = @OID, EmployeeName = @EmployeeName, Sex = @Sex, Phone = @Phone, Department = @Department,
        Headship = @Headship, Email = @Email, line = @line, Mobile = @Mobile, Remark = @Remark, WorkState = @WorkState
    WHERE EmployeeID = @EmployeeID
END
GO

-- Deletes an employee of a branch.
CREATE PROCEDURE UP_EmployeeInfo_Delete
    @EmployeeID nvarchar(50),
    @OID int
AS
BEGIN
    DELETE FROM EmployeeInfo WHERE EmployeeID = @EmployeeID AND OID = @OID
END
GO

-- Reads an employee of a branch.
CREATE PROCEDURE UP_EmployeeInfo_GetModel
    @EmployeeID nvarchar(50),
    @OID int
AS
BEGIN
    SELECT * FROM EmployeeInfo WHERE EmployeeID = @EmployeeID AND OID = @OID
END
GO
