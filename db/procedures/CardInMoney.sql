-- Recharges and class charges: the procedures that CardInMoney.cs calls, and the helpers they share with CardInMoneyApproval.sql.

-- Takes the next free CardInMoney ID for branch @OID: the larger of the branch's running number and MAX(ID)+1,
-- and stores that ID + 1 back as the running number.
CREATE PROCEDURE UP_CardInMoney_NewID
    @OID int, @ID int OUTPUT
AS
BEGIN
    SELECT @ID = ISNULL(MAX(ID), 0) + 1 FROM CardInMoney
    SELECT @ID = RunningNumber FROM TableRunningNumber WHERE TableName = 'CardInMoney' AND OID = @OID AND RunningNumber > @ID
    UPDATE TableRunningNumber SET RunningNumber = @ID + 1 WHERE TableName = 'CardInMoney' AND OID = @OID
    IF @@ROWCOUNT = 0
        INSERT INTO TableRunningNumber (TableName, OID, RunningNumber) VALUES ('CardInMoney', @OID, @ID + 1)
END
GO

-- Moves the card's balances by the amounts of CardInMoney row @ID (negative for a reversal): a recharge (IsChargeClass 0)
-- adds to BalanceMoney, a class charge to the card's classes; both count in SumInMoney. Fails when the card is missing
-- or a balance would fall below zero.
CREATE PROCEDURE UP_CardInMoney_Apply
    @ID int
AS
BEGIN
    DECLARE @CardNo varchar(50), @InMoney int, @Given decimal(18,2), @NoduleNumber int, @IsChargeClass int
    SELECT @CardNo = CardNo, @InMoney = InMoney, @Given = Given, @NoduleNumber = ISNULL(NoduleNumber, 0), @IsChargeClass = IsChargeClass
    FROM CardInMoney WHERE ID = @ID
    UPDATE CardInfo SET BalanceMoney = BalanceMoney + CASE WHEN @IsChargeClass = 0 THEN @InMoney ELSE 0 END,
        SumInMoney = SumInMoney + @InMoney, BalanceGiven = BalanceGiven + @Given, SumGiven = SumGiven + @Given,
        NoduleNumber = ISNULL(NoduleNumber, 0) + @NoduleNumber
    WHERE CardNo = @CardNo
    IF @@ROWCOUNT = 0
        RAISERROR (N'会员卡不存在', 16, 1)
    IF EXISTS (SELECT 1 FROM CardInfo WHERE CardNo = @CardNo AND (BalanceMoney < 0 OR BalanceGiven < 0 OR NoduleNumber < 0))
        RAISERROR (N'余额不足', 16, 1)
END
GO

-- Reverses CardInMoney row @ID: writes a correcting row with the amounts negated (a class charge's as IsChargeClass 2,
-- '取消充课'), marks both rows cancelled and moves the card's balances back. Answers the new row's ID in @NewID.
CREATE PROCEDURE UP_CardInMoney_Reverse
    @ID int, @OID int, @Creator nvarchar(50), @Remark nvarchar(200), @Computer varchar(50), @NewID int OUTPUT
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM CardInMoney WHERE ID = @ID AND IsCancel = 0)
        RAISERROR (N'充值记录不存在或已充正', 16, 1)
    EXEC UP_CardInMoney_NewID @OID, @NewID OUTPUT
    INSERT INTO CardInMoney (ID, CardNo, OID, InMoney, InType, CreateDate, Creator, Remark, Given, ProposalID, NoduleNumber,
        CardInMoneyTemporary, BillNo, Computer, InMoneyCardNo, IsChargeClass, SaleMan, IsCancel)
    SELECT @NewID, CardNo, @OID, -InMoney, InType, GETDATE(), @Creator, @Remark, -Given, ProposalID, -NoduleNumber,
        CardInMoneyTemporary, BillNo, @Computer, InMoneyCardNo, CASE WHEN IsChargeClass = 1 THEN 2 ELSE IsChargeClass END, SaleMan, 1
    FROM CardInMoney WHERE ID = @ID
    UPDATE CardInMoney SET IsCancel = 1 WHERE ID = @ID
    EXEC UP_CardInMoney_Apply @NewID
END
GO

-- Records a recharge (IsChargeClass 0) or class charge (1) and moves the card's balances.
-- Answers ('SUCCESS', new ID) to CardInMoney.Add and ('ok', new ID) to Add_baobao, which sends no @IsChargeClass;
-- an error text otherwise.
CREATE PROCEDURE UP_CardInMoney_ADD
    @ID int = NULL OUTPUT, @CardNo nvarchar(50), @OID int, @InMoney int, @InType nvarchar(50), @CreateDate smalldatetime,
    @Creator nvarchar(50), @Remark nvarchar(200), @Given decimal(18,2), @ProposalID int, @NoduleNumber int = NULL,
    @CardInMoneyTemporary varchar(50) = NULL, @BillNo varchar(50) = NULL, @Computer varchar(50) = NULL,
    @InMoneyCardNo varchar(50) = NULL, @IsChargeClass int = NULL, @SaleMan varchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    BEGIN TRY
        BEGIN TRANSACTION
        EXEC UP_CardInMoney_NewID @OID, @ID OUTPUT
        INSERT INTO CardInMoney (ID, CardNo, OID, InMoney, InType, CreateDate, Creator, Remark, Given, ProposalID, NoduleNumber,
            CardInMoneyTemporary, BillNo, Computer, InMoneyCardNo, IsChargeClass, SaleMan)
        VALUES (@ID, @CardNo, @OID, @InMoney, @InType, ISNULL(@CreateDate, GETDATE()), @Creator, @Remark, ISNULL(@Given, 0), ISNULL(@ProposalID, 0),
            @NoduleNumber, @CardInMoneyTemporary, @BillNo, @Computer, @InMoneyCardNo, ISNULL(@IsChargeClass, 0), @SaleMan)
        EXEC UP_CardInMoney_Apply @ID
        COMMIT
        SELECT CASE WHEN @IsChargeClass IS NULL THEN 'ok' ELSE 'SUCCESS' END, @ID
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK
        SELECT ERROR_MESSAGE(), 0
    END CATCH
END
GO

-- Changes the recorded details of recharge @ID.
CREATE PROCEDURE UP_CardInMoney_Update
    @ID int, @CardNo nvarchar(50), @OID int, @InMoney int, @InType nvarchar(50), @CreateDate smalldatetime,
    @Creator nvarchar(50), @Remark nvarchar(200)
AS
    UPDATE CardInMoney SET CardNo = @CardNo, OID = @OID, InMoney = @InMoney, InType = @InType, CreateDate = @CreateDate,
        Creator = @Creator, Remark = @Remark
    WHERE ID = @ID
GO

-- Reverses recharge @ID (see UP_CardInMoney_Reverse) in branch @OID. Answers ('SUCCESS', correcting row's ID, BillNo),
-- or an error text.
CREATE PROCEDURE UP_CardInMoney_Delete
    @ID int, @CardNo nvarchar(50), @OID int, @InMoney int, @InType nvarchar(50), @CreateDate smalldatetime,
    @Creator nvarchar(50), @Remark nvarchar(200), @Given decimal(18,2), @ProposalID int, @NoduleNumber int = NULL,
    @CardInMoneyTemporary varchar(50) = NULL, @Computer varchar(50) = NULL, @InMoneyCardNo varchar(50) = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @NewID int
    BEGIN TRY
        BEGIN TRANSACTION
        EXEC UP_CardInMoney_Reverse @ID, @OID, @Creator, @Remark, @Computer, @NewID OUTPUT
        COMMIT
        SELECT 'SUCCESS', @NewID, BillNo FROM CardInMoney WHERE ID = @NewID
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK
        SELECT ERROR_MESSAGE(), 0, ''
    END CATCH
END
GO

-- Reverses class charge @ID as UP_CardInMoney_Delete does; refuses a record that is no class charge.
CREATE PROCEDURE UP_CardInClass_Delete
    @ID int, @CardNo nvarchar(50), @OID int, @InMoney int, @InType nvarchar(50), @CreateDate smalldatetime,
    @Creator nvarchar(50), @Remark nvarchar(200), @Given decimal(18,2), @ProposalID int, @NoduleNumber int = NULL,
    @CardInMoneyTemporary varchar(50) = NULL, @Computer varchar(50) = NULL, @InMoneyCardNo varchar(50) = NULL
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM CardInMoney WHERE ID = @ID AND IsChargeClass = 1)
        SELECT N'不是充课记录', 0, ''
    ELSE
        EXEC UP_CardInMoney_Delete @ID, @CardNo, @OID, @InMoney, @InType, @CreateDate, @Creator, @Remark, @Given, @ProposalID,
            @NoduleNumber, @CardInMoneyTemporary, @Computer, @InMoneyCardNo
END
GO

-- Reads recharge @ID.
CREATE PROCEDURE UP_CardInMoney_GetModel
    @ID int
AS
    SELECT * FROM CardInMoney WHERE ID = @ID
GO

-- The level change @ID of card @CardNo that a reversal undoes: its OldLevel and NewLevel, no row when there is none.
CREATE PROCEDURE USP_CardInMoney_CardUpgradeReturn
    @ID int, @CardNo varchar(50)
AS
    SELECT OldLevel, NewLevel FROM CardUpgrade WHERE ID = @ID AND CardNo = @CardNo
GO
