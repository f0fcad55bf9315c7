-- Scratch (annual) insurance records: the procedures that CustomerInfo.cs, CardInfo.cs and NickInsurance.cs call.

-- Adds an insurance record. NickInsurance.Add gives the ID and the balance; CustomerInfo.AddMemberInsurance
-- gives neither (the next number is taken, the balance starts at the insured amount) but an effective date.
-- Answers the record's ID.
CREATE PROCEDURE UP_NickInsurance_ADD
    @ID nvarchar(50) = NULL,
    @CardNo nvarchar(50),
    @SumFee decimal(18,2),
    @DiscountFee decimal(18,2),
    @IsNick bit,
    @InsuranceAmount decimal(18,2),
    @BalanceAmount decimal(18,2) = NULL,
    @Maturity datetime,
    @Sales nvarchar(50),
    @Creator nvarchar(50),
    @CreateDate datetime,
    @EffectiveDate datetime = NULL
AS
BEGIN
    IF @ID IS NULL OR @ID = ''
        SELECT @ID = CAST(ISNULL(MAX(CAST(ID AS int)), 0) + 1 AS nvarchar(50)) FROM NickInsurance WHERE ISNUMERIC(ID) = 1
    INSERT INTO NickInsurance (ID, CardNo, SumFee, DiscountFee, IsNick, InsuranceAmount, BalanceAmount, Maturity, Sales, Creator, CreateDate, EffectiveDate)
    VALUES (@ID, @CardNo, @SumFee, @DiscountFee, @IsNick, @InsuranceAmount, ISNULL(@BalanceAmount, @InsuranceAmount), @Maturity, @Sales, @Creator, ISNULL(@CreateDate, GETDATE()), @EffectiveDate)
    SELECT @ID
END
GO

-- Reads insurance records: the one whose ID is @ID, all of them when @ID is empty,
-- or, when the caller hands in a condition (a text with a comparison), those that meet it.
CREATE PROCEDURE UP_NickInsurance_GetModel
    @ID nvarchar(4000) = ''
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    SET @sql = N'SELECT ID, CardNo, SumFee, DiscountFee, IsNick, InsuranceAmount, BalanceAmount, Maturity, Sales, Creator, CreateDate, EffectiveDate FROM NickInsurance'
    IF ISNULL(@ID, '') = ''
        EXEC sp_executesql @sql
    ELSE IF CHARINDEX('=', @ID) > 0 OR CHARINDEX('>', @ID) > 0 OR CHARINDEX('<', @ID) > 0 OR CHARINDEX(' ', LTRIM(RTRIM(@ID))) > 0
    BEGIN
        SET @sql = @sql + N' WHERE ' + @ID
        EXEC sp_executesql @sql
    END
    ELSE
    BEGIN
        SET @sql = @sql + N' WHERE ID = @Key'
        EXEC sp_executesql @sql, N'@Key nvarchar(50)', @Key = @ID
    END
END
GO

-- Answers RETURN 1 when the insurance record exists, else 0.
CREATE PROCEDURE UP_NickInsurance_Exists
    @ID nvarchar(50)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM NickInsurance WHERE ID = @ID)
        RETURN 1
    RETURN 0
END
GO

-- Changes an insurance record.
CREATE PROCEDURE UP_NickInsurance_Update
    @ID nvarchar(50),
    @CardNo nvarchar(50),
    @SumFee decimal(18,2),
    @DiscountFee decimal(18,2),
    @IsNick bit,
    @InsuranceAmount decimal(18,2),
    @BalanceAmount decimal(18,2),
    @Maturity datetime,
    @Sales nvarchar(50),
    @Creator nvarchar(50),
    @CreateDate datetime
AS
BEGIN
    UPDATE NickInsurance SET CardNo = @CardNo, SumFee = @SumFee, DiscountFee = @DiscountFee, IsNick = @IsNick, InsuranceAmount = @InsuranceAmount,
        BalanceAmount = @BalanceAmount, Maturity = @Maturity, Sales = @Sales, Creator = @Creator, CreateDate = @CreateDate
    WHERE ID = @ID
END
GO

-- Deletes an insurance record; answers a message.
CREATE PROCEDURE USP_Del_NickInsurance
    @ID nvarchar(50)
AS
BEGIN
    DELETE FROM NickInsurance WHERE ID = @ID
    IF @@ROWCOUNT = 0
        SELECT N'该保险记录不存在'
    ELSE
        SELECT N'删除成功'
END
GO
