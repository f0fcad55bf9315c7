-- Initial gifts (IniPresent) and the consume items they may be used on (IniPresentUseType): the procedures that
-- IniPresent.cs calls. Those that change a gift answer 'SUCCESS' or an error text.

-- Lists the gifts, with the member's name and mobile, that meet the caller's condition @Where (all when empty).
CREATE PROCEDURE USP_IniPresent_GetList
    @Where varchar(1000) = ''
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    SET @sql = N'SELECT * FROM (SELECT IniPresent.*, CONCAT(Member.FirstName, Member.LastName) AS MemberName, Member.Mobile'
        + N' FROM IniPresent LEFT JOIN Member ON IniPresent.MemberID = Member.MemberID) Presents'
    IF LTRIM(ISNULL(@Where, '')) <> ''
        SET @sql = @sql + N' WHERE ' + @Where
    EXEC sp_executesql @sql
END
GO

-- The gifts of member @MemberID, then their consume items.
CREATE PROCEDURE USP_IniPresent_GetList2
    @MemberID int
AS
BEGIN
    SELECT * FROM IniPresent WHERE MemberID = @MemberID
    SELECT IniPresentUseType.* FROM IniPresentUseType INNER JOIN IniPresent ON IniPresentUseType.IniPresent = IniPresent.ID
    WHERE IniPresent.MemberID = @MemberID
END
GO

-- Signs gift @ID in its signature column @ColumnName (ManagerAutograph or FinanceAutograph) with @Autograph;
-- a NULL @Autograph clears the signature.
CREATE PROCEDURE USP_IniPresent_Autograph
    @ID varchar(50), @ColumnName varchar(50), @Autograph varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF @ColumnName NOT IN ('ManagerAutograph', 'FinanceAutograph')
        SELECT N'签字字段不存在'
    ELSE
    BEGIN
        UPDATE IniPresent SET ManagerAutograph = CASE WHEN @ColumnName = 'ManagerAutograph' THEN @Autograph ELSE ManagerAutograph END,
            FinanceAutograph = CASE WHEN @ColumnName = 'FinanceAutograph' THEN @Autograph ELSE FinanceAutograph END
        WHERE ID = @ID
        SELECT CASE WHEN @@ROWCOUNT = 0 THEN N'初始赠送不存在' ELSE 'SUCCESS' END
    END
END
GO

-- Clears the signature in column @ColumnName of gift @ID.
CREATE PROCEDURE USP_IniPresent_CancelAutograph
    @ID varchar(50), @ColumnName varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
    EXEC USP_IniPresent_Autograph @ID, @ColumnName, NULL, @Operator, @Computer
GO

-- Sets the status of gift @ID (examined, or approved by force).
CREATE PROCEDURE USP_IniPresent_ExamineAndApprove
    @ID varchar(50), @Status varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE IniPresent SET [Status] = @Status WHERE ID = @ID
    SELECT CASE WHEN @@ROWCOUNT = 0 THEN N'初始赠送不存在' ELSE 'SUCCESS' END
END
GO

-- Deletes gift @ID and its consume items, unless part of the gift has been spent.
CREATE PROCEDURE USP_IniPresent_Del
    @ID varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM IniPresent WHERE ID = @ID)
        SELECT N'初始赠送不存在'
    ELSE IF EXISTS (SELECT 1 FROM IniPresent WHERE ID = @ID AND BalanceGivenMoney < GivenMoney)
        SELECT N'赠送金额已使用,不能删除'
    ELSE
    BEGIN
        DELETE FROM IniPresentUseType WHERE IniPresent = @ID
        DELETE FROM IniPresent WHERE ID = @ID
        SELECT 'SUCCESS'
    END
END
GO

-- The gift money member @MemberID is to be given: the sum of the member's gifts.
CREATE PROCEDURE USP_IniPresent_GetGivenMoney
    @MemberID int
AS
    SELECT ISNULL(SUM(GivenMoney), 0) AS GivenMoney FROM IniPresent WHERE MemberID = @MemberID
GO
