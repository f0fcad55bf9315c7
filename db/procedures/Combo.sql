-- Service packages: the procedures that Combo.cs calls.

-- Adds a package under the next free number (the caller's char values lose their padding); answers its ID.
CREATE PROCEDURE USP_Combo_ADD
    @ComboName nvarchar(50), @PeriodOfValidity int, @Unit nvarchar(2), @Status int, @Operator varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ID varchar(50)
    SELECT @ID = CAST(ISNULL(MAX(CAST(ID AS int)), 0) + 1 AS varchar(50)) FROM Combo WHERE ISNUMERIC(ID) = 1
    INSERT INTO Combo (ID, ComboName, PeriodOfValidity, Unit, [Status], Operator, OperateTime)
    VALUES (@ID, RTRIM(@ComboName), @PeriodOfValidity, RTRIM(@Unit), @Status, RTRIM(@Operator), GETDATE())
    SELECT @ID
END
GO

-- Changes package @ID; answers 'SUCCESS'.
CREATE PROCEDURE USP_Combo_Update
    @ID varchar(50), @ComboName nvarchar(50), @PeriodOfValidity int, @Unit nvarchar(2), @Status int
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Combo SET ComboName = RTRIM(@ComboName), PeriodOfValidity = @PeriodOfValidity, Unit = RTRIM(@Unit), [Status] = @Status WHERE ID = @ID
    SELECT 'SUCCESS'
END
GO
