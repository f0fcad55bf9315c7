-- Recharge requests waiting for approval (CardInMoneyTemporary; Status 0 pending, 1 approved, 2 cancelled):
-- the procedures that CardInMoneyApproval.cs calls. Each answers 'SUCCESS' or an error text.

-- Lists the requests, with the card holder's name, that meet the caller's condition @Where (all when empty).
CREATE PROCEDURE USP_CardInMoneyTemporary_GetList
    @Where varchar(2000) = ''
AS
BEGIN
    DECLARE @sql nvarchar(4000)
    SET @sql = N'SELECT * FROM (SELECT CardInMoneyTemporary.*, CardInfo.CustomerName FROM CardInMoneyTemporary'
        + N' LEFT JOIN CardInfo ON CardInMoneyTemporary.CardNo = CardInfo.CardNo) Requests'
    IF LTRIM(ISNULL(@Where, '')) <> ''
        SET @sql = @sql + N' WHERE ' + @Where
    EXEC sp_executesql @sql
END
GO

-- Submits a recharge request @ID for card @CardNo.
CREATE PROCEDURE USP_CardInMoneyTemporary_Add
    @ID varchar(50), @CardNo nvarchar(50), @OID int, @InMoney int, @InType nvarchar(50), @Remark nvarchar(200),
    @Given decimal(18,2), @ProposalID int, @NoduleNumber int = NULL, @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM CardInfo WHERE CardNo = @CardNo)
        SELECT N'会员卡不存在'
    ELSE IF EXISTS (SELECT 1 FROM CardInMoneyTemporary WHERE ID = @ID)
        SELECT N'申请单号已存在'
    ELSE
    BEGIN
        INSERT INTO CardInMoneyTemporary (ID, CardNo, OID, InMoney, InType, Remark, Given, ProposalID, NoduleNumber, Operator, Computer)
        VALUES (@ID, @CardNo, @OID, @InMoney, @InType, @Remark, ISNULL(@Given, 0), ISNULL(@ProposalID, 0), @NoduleNumber, @Operator, @Computer)
        SELECT 'SUCCESS'
    END
END
GO

-- Cancels pending request @ID.
CREATE PROCEDURE USP_CardInMoneyTemporary_Cancel
    @ID varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE CardInMoneyTemporary SET [Status] = 2, ApprovalMan = @Operator, ApprovalDate = GETDATE() WHERE ID = @ID AND [Status] = 0
    IF @@ROWCOUNT = 0
        SELECT N'申请不存在或已处理'
    ELSE
        SELECT 'SUCCESS'
END
GO

-- Approves pending request @ID: records its recharge (CardInMoney.CardInMoneyTemporary = @ID) and moves the card's balances.
CREATE PROCEDURE USP_CardInMoneyTemporary_Approval
    @ID varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @OID int, @NewID int
    BEGIN TRY
        BEGIN TRANSACTION
        SELECT @OID = OID FROM CardInMoneyTemporary WHERE ID = @ID AND [Status] = 0
        IF @OID IS NULL
            RAISERROR (N'申请不存在或已处理', 16, 1)
        EXEC UP_CardInMoney_NewID @OID, @NewID OUTPUT
        INSERT INTO CardInMoney (ID, CardNo, OID, InMoney, InType, CreateDate, Creator, Remark, Given, ProposalID, NoduleNumber,
            CardInMoneyTemporary, Computer, InMoneyCardNo, SaleMan)
        SELECT @NewID, CardNo, OID, InMoney, InType, GETDATE(), Operator, Remark, Given, ProposalID, NoduleNumber, ID, @Computer, CardNo, Operator
        FROM CardInMoneyTemporary WHERE ID = @ID
        EXEC UP_CardInMoney_Apply @NewID
        UPDATE CardInMoneyTemporary SET [Status] = 1, ApprovalMan = @Operator, ApprovalDate = GETDATE() WHERE ID = @ID
        COMMIT
        SELECT 'SUCCESS'
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK
        SELECT ERROR_MESSAGE()
    END CATCH
END
GO

-- Undoes the approval of request @ID: reverses its recharge and sets the request back to pending.
CREATE PROCEDURE USP_CardInMoneyTemporary_CancelApproval
    @ID varchar(50), @Operator varchar(50), @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @OID int, @RechargeID int, @NewID int
    BEGIN TRY
        BEGIN TRANSACTION
        SELECT @OID = OID FROM CardInMoneyTemporary WHERE ID = @ID AND [Status] = 1
        IF @OID IS NULL
            RAISERROR (N'申请不存在或未审批', 16, 1)
        SELECT @RechargeID = ID FROM CardInMoney WHERE CardInMoneyTemporary = @ID AND IsCancel = 0
        EXEC UP_CardInMoney_Reverse @RechargeID, @OID, @Operator, N'反审批', @Computer, @NewID OUTPUT
        UPDATE CardInMoneyTemporary SET [Status] = 0, ApprovalMan = NULL, ApprovalDate = NULL WHERE ID = @ID
        COMMIT
        SELECT 'SUCCESS'
    END TRY
    BEGIN CATCH
        IF @@TRANCOUNT > 0 ROLLBACK
        SELECT ERROR_MESSAGE()
    END CATCH
END
GO
