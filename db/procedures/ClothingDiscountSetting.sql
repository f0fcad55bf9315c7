-- Clothing discount activities: the procedures that ClothingDiscountSetting.cs calls.

-- Lists the activities that meet the caller's condition text @Where (all when it is empty).
CREATE PROCEDURE USP_DiscountActivity2_GetList
    @Where varchar(1000) = ''
AS
BEGIN
    DECLARE @sql nvarchar(2000)
    SET @sql = N'SELECT * FROM DiscountActivity2'
    IF LTRIM(ISNULL(@Where, '')) <> ''
        SET @sql = @sql + N' WHERE ' + @Where
    EXEC sp_executesql @sql
END
GO

-- Adds activity @ID; answers 'SUCCESS'.
CREATE PROCEDURE USP_DiscountActivity2_Add
    @ID varchar(50), @OID int, @ActivityName nvarchar(50), @ActivityDiscount decimal(18,2), @VIPDiscount decimal(18,2),
    @IsFoldTheDiscount bit, @BeginTime datetime, @EndTime datetime, @State int, @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO DiscountActivity2 (ID, OID, ActivityName, ActivityDiscount, VIPDiscount, IsFoldTheDiscount, BeginTime, EndTime, [State], Operator, Computer)
    VALUES (@ID, @OID, @ActivityName, @ActivityDiscount, @VIPDiscount, @IsFoldTheDiscount, @BeginTime, @EndTime, @State, @Operator, @Computer)
    SELECT 'SUCCESS'
END
GO

-- Changes activity @ID; answers 'SUCCESS'.
CREATE PROCEDURE USP_DiscountActivity2_Update
    @ID varchar(50), @OID int, @ActivityName nvarchar(50), @ActivityDiscount decimal(18,2), @VIPDiscount decimal(18,2),
    @IsFoldTheDiscount bit, @BeginTime datetime, @EndTime datetime, @State int, @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE DiscountActivity2 SET OID = @OID, ActivityName = @ActivityName, ActivityDiscount = @ActivityDiscount, VIPDiscount = @VIPDiscount,
        IsFoldTheDiscount = @IsFoldTheDiscount, BeginTime = @BeginTime, EndTime = @EndTime, [State] = @State, Operator = @Operator, Computer = @Computer
    WHERE ID = @ID
    SELECT 'SUCCESS'
END
GO

-- Deletes activity @ID; answers 'SUCCESS'.
CREATE PROCEDURE USP_DiscountActivity2_Delete
    @ID varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM DiscountActivity2 WHERE ID = @ID
    SELECT 'SUCCESS'
END
GO
