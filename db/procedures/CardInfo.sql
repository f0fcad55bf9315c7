-- Member cards: the procedures that CardInfo.cs calls.

-- Opens a card (Add sends the passwords, Add_baobao the deposit; @CardNo comes as char(16), blank-padded) and gives it
-- the services of combo @ComboID when one is chosen. Returns 1, or 0 when the card number is taken.
CREATE PROCEDURE UP_CardInfo_ADD
    @MemberID varchar(50),
    @CardNo varchar(50),
    @CardTypeCode int,
    @IniIntegral int,
    @SumIntegral decimal(18,2),
    @BalanceIntegral decimal(18,2),
    @SumInMoney int,
    @BalanceMoney decimal(18,2),
    @StartDate varchar(50),
    @EndDate varchar(50) = NULL,
    @Remark nvarchar(500),
    @InitiateMode nvarchar(50),
    @Creator varchar(50),
    @CustomerName nvarchar(50),
    @SaleMan nvarchar(50),
    @ComboID varchar(50) = NULL,
    @OID int,
    @Computer varchar(50),
    @ICCardID varchar(50),
    @Password varchar(100) = NULL,
    @Password2 varchar(100) = NULL,
    @Deposit decimal(18,2) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SET @CardNo = RTRIM(@CardNo)
    IF EXISTS (SELECT 1 FROM CardInfo WHERE CardNo = @CardNo)
        RETURN 0
    INSERT INTO CardInfo (CardNo, MemberID, CardTypeCode, IniIntegral, SumIntegral, BalanceIntegral, SumInMoney, BalanceMoney,
        StartDate, EndDate, Remark, InitiateMode, Creator, CustomerName, SaleMan, OID, ICCardID, [Password], Password2, Deposit)
    VALUES (@CardNo, @MemberID, @CardTypeCode, @IniIntegral, @SumIntegral, @BalanceIntegral, @SumInMoney, @BalanceMoney,
        @StartDate, @EndDate, ISNULL(@Remark, ''), @InitiateMode, @Creator, @CustomerName, @SaleMan, @OID, @ICCardID, @Password, @Password2, @Deposit)
    IF ISNULL(@ComboID, '') <> ''
        INSERT INTO CardComboService (SalesPackageID, CardNo, ComboID, ItemCode, ItemType, ItemName, Times)
        SELECT @CardNo, @CardNo, ComboID, ItemCode, ItemType, ItemName, Times FROM ComboService WHERE ComboID = @ComboID
    INSERT INTO SysLog (Infomation, OperateModule, OperateMan)
    VALUES (N'新开会员卡,会员卡号:' + @CardNo, N'会员卡管理', @Computer + ':' + @Creator)
    RETURN 1
END
GO

-- Changes a card's type, dates, remark and people; the deposit only when Update_baobao sends one.
CREATE PROCEDURE UP_CardInfo_Update
    @CardNo varchar(50),
    @CardTypeCode int,
    @StartDate varchar(50),
    @EndDate varchar(50) = NULL,
    @Remark nvarchar(500),
    @InitiateMode nvarchar(50),
    @Creator varchar(50),
    @CustomerName nvarchar(50),
    @SaleMan nvarchar(50),
    @Deposit decimal(18,2) = NULL
AS
    UPDATE CardInfo SET CardTypeCode = @CardTypeCode, StartDate = @StartDate, EndDate = @EndDate, Remark = ISNULL(@Remark, ''),
        InitiateMode = @InitiateMode, Creator = @Creator, CustomerName = @CustomerName, SaleMan = @SaleMan, Deposit = ISNULL(@Deposit, Deposit)
    WHERE CardNo = @CardNo
GO

-- Deletes a card and its join-card links unless money or consumption is booked on it; answers 'SUCCESS' or why not.
CREATE PROCEDURE UP_CardInfo_Delete
    @CardNo varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM CardInfo WHERE CardNo = @CardNo)
        SELECT N'会员卡不存在'
    ELSE IF EXISTS (SELECT 1 FROM CardInMoney WHERE CardNo = @CardNo) OR EXISTS (SELECT 1 FROM CardConsume WHERE CardNo = @CardNo)
        SELECT N'该卡已有充值或消费记录,不能删除'
    ELSE
    BEGIN
        DELETE FROM CardInfoJoin WHERE MainCard = @CardNo
        DELETE FROM CardInfo WHERE CardNo = @CardNo
        SELECT 'SUCCESS'
    END
END
GO

-- One card, with the names of its member's groups and the balance of its unexpired insurance.
CREATE PROCEDURE UP_CardInfo_GetModel
    @CardNo varchar(50)
AS
    SELECT CardInfo.*,
        (SELECT STRING_AGG(MemberGroup.GroupName, ',') FROM GroupAddMember INNER JOIN MemberGroup ON MemberGroup.GroupID = GroupAddMember.GroupID
         WHERE GroupAddMember.MemberID = CardInfo.MemberID) AS GroupNames,
        (SELECT SUM(BalanceAmount) FROM NickInsurance WHERE NickInsurance.CardNo = CardInfo.CardNo AND (Maturity IS NULL OR Maturity >= GETDATE())) AS BalanceNickInsurance
    FROM CardInfo
    WHERE CardNo = @CardNo
GO

-- Lists the cards (View_CardInfo) that meet the caller's condition @Where: the branch's own cards, or all branches'
-- when the user may operate all shops, is a super administrator, or customer data is shared (@Publicity = 1).
-- @Level orders the list by card type (USP_GetVIEW_CardInfo_Level).
CREATE PROCEDURE USP_GetVIEW_CardInfo
    @OID int,
    @Where varchar(8000) = '',
    @UserGroup varchar(50) = '',
    @Publicity int = 0,
    @CompanyNature varchar(50) = '',
    @OperateAllShops bit = 0,
    @Level bit = 0
AS
BEGIN
    DECLARE @sql nvarchar(max), @All bit
    SET @All = CASE WHEN @OperateAllShops = 1 OR @UserGroup = N'超级管理员' OR @Publicity = 1 THEN 1 ELSE 0 END
    SET @sql = N'SELECT * FROM View_CardInfo WHERE (@All = 1 OR OID = @OID)'
    IF ISNULL(@Where, '') <> ''
        SET @sql = @sql + N' AND (' + @Where + N')'
    IF @Level = 1
        SET @sql = @sql + N' ORDER BY CardTypeCode, CardNo'
    EXEC sp_executesql @sql, N'@OID int, @All bit', @OID = @OID, @All = @All
END
GO

-- The card list of USP_GetVIEW_CardInfo, ordered by card type (level).
CREATE PROCEDURE USP_GetVIEW_CardInfo_Level
    @OID int,
    @Where varchar(8000) = '',
    @UserGroup varchar(50) = '',
    @Publicity int = 0,
    @CompanyNature varchar(50) = '',
    @OperateAllShops bit = 0
AS
    EXEC USP_GetVIEW_CardInfo @OID, @Where, @UserGroup, @Publicity, @CompanyNature, @OperateAllShops, 1
GO

-- The state of a main card, or of a join card (then on its main card's row): balances, dates and
-- CardState 已退卡 (returned), 挂失 (lost), 暂停 (paused), 过期 (expired) or 正常 (in use).
CREATE PROCEDURE USP_GetCardState
    @CardNo varchar(50)
AS
    SELECT CardInfo.CardNo, CardInfoJoin.JoinCard, CardInfo.MemberID, CardInfo.CustomerName, CardType.CardTypeName,
        CardInfo.BalanceMoney, CardInfo.BalanceGiven, CardInfo.BalanceIntegral, CardInfo.Deposit, CardInfo.StartDate, CardInfo.EndDate,
        CASE WHEN CardInfo.IsUntread = 1 THEN N'已退卡' WHEN CardInfo.IsLoss = 1 OR CardInfoJoin.IsLoss = 1 THEN N'挂失'
            WHEN CardInfo.IsVaild = 0 THEN N'暂停' WHEN CardInfo.EndDate < GETDATE() THEN N'过期' ELSE N'正常' END AS CardState
    FROM CardInfo
        LEFT JOIN CardInfoJoin ON CardInfoJoin.MainCard = CardInfo.CardNo AND CardInfoJoin.JoinCard = @CardNo
        LEFT JOIN CardType ON CardType.TypeCode = CardInfo.CardTypeCode
    WHERE CardInfo.CardNo = @CardNo OR CardInfoJoin.JoinCard IS NOT NULL
GO

-- Checks a card number (GetCardState_baobao): the state table of USP_GetCardState.
CREATE PROCEDURE Pro_Brasavel_CkCardNo
    @CardNo varchar(50),
    @Rcode int = 0
AS
    EXEC USP_GetCardState @CardNo
GO

-- Detaches join card @JoinCard from its main card: it becomes a card of its own (the main card's member, type
-- and end date, no balances) and the change goes into the card history. Answers '成功' or why not.
CREATE PROCEDURE USP_BreakAwayRelation
    @JoinCard varchar(50),
    @Creator varchar(50),
    @OID int,
    @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @MainCard varchar(50)
    SELECT @MainCard = MainCard FROM CardInfoJoin WHERE JoinCard = @JoinCard
    IF @MainCard IS NULL
    BEGIN
        SELECT N'该卡不是附属卡'
        RETURN
    END
    BEGIN TRANSACTION
    DELETE FROM CardInfoJoin WHERE JoinCard = @JoinCard
    INSERT INTO CardInfo (CardNo, MemberID, CardTypeCode, StartDate, EndDate, CustomerName, Creator, OID)
    SELECT @JoinCard, MemberID, CardTypeCode, GETDATE(), EndDate, CustomerName, @Creator, @OID FROM CardInfo WHERE CardNo = @MainCard
    INSERT INTO CardRevisionHistory (ID, Variable, CardNo, IsMainCard, Remark, CreateDate, Creator, OID)
    VALUES (CAST(@OID AS varchar(20)) + dbo.fn_GetMaxNum('CardRevisionHistory', @OID), N'解除主附卡关系', @JoinCard, 0, N'原主卡:' + @MainCard, GETDATE(), @Creator, @OID)
    INSERT INTO SysLog (Infomation, OperateModule, OperateMan)
    VALUES (N'附属卡解除主附卡关系,附属卡号:' + @JoinCard + N',原主卡:' + @MainCard, N'会员卡管理', @Computer + ':' + @Creator)
    COMMIT TRANSACTION
    SELECT N'成功'
END
GO
