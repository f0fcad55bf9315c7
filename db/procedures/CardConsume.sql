-- Consumptions: the procedures that CardConsume.cs calls; Cashier.BuyCourse calls UP_CardConsume_ADD too.
-- A consumption takes from the card the money part (paid by card, '卡付'), the gift parts and its lessons
-- (NoduleNumber), and adds the points it earns (Integral, when IsIntegral) to the card's points; its undo turns these back.

-- Records a consumption and books it on the card; fails when the card cannot pay its money, gift parts or lessons.
-- Posting a pending consumption (@CardConsumeTemporaryID) marks it done (ApprovalState 1).
CREATE PROCEDURE UP_CardConsume_ADD
    @CardNo nvarchar(50),
    @BillNo nvarchar(50),
    @IsIntegral bit,
    @Integral decimal(18,2),
    @SumFee decimal(18,2),
    @DiscountFee decimal(18,2),
    @Remark varchar(50),
    @Creator varchar(50),
    @OID int,
    @SaleMan varchar(50),
    @PayType varchar(50),
    @GivenPart decimal(18,2),
    @IsUndo bit,
    @ServiceType varchar(50),
    @CurrentCourse decimal(18,2),
    @BalanceMoney decimal(18,2),
    @BalanceIntegral decimal(18,2),
    @MaintenanceBillNo varchar(50),
    @SourceDB varchar(50),
    @CardTypeCode int,
    @DiscountPrice decimal(18,2),
    @NoduleNumber int = NULL,
    @CardConsumeTemporaryID int = NULL,
    @IniGivenPart decimal(18,2) = NULL,
    @Cash decimal(18,2) = 0,
    @MemberID int = NULL,
    @Subscription decimal(18,2) = 0,
    @SubscriptionPayType int = NULL,
    @OperateType int = NULL
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @Given decimal(18,2), @Money decimal(18,2), @Points decimal(18,2)
    SET @Given = @GivenPart + ISNULL(@IniGivenPart, 0)
    SET @Money = CASE WHEN @PayType = N'卡付' THEN @DiscountFee - @Given ELSE 0 END
    SET @Points = CASE WHEN @IsIntegral = 1 THEN @Integral ELSE 0 END
    UPDATE CardInfo SET BalanceMoney = BalanceMoney - @Money, BalanceGiven = BalanceGiven - @Given, BalanceIntegral = BalanceIntegral + @Points,
        SumIntegral = SumIntegral + @Points, TotalConsume = TotalConsume + @DiscountFee, NoduleNumber = NoduleNumber - ISNULL(@NoduleNumber, 0)
    WHERE CardNo = @CardNo AND BalanceMoney >= @Money AND BalanceGiven >= @Given AND ISNULL(NoduleNumber, 0) >= ISNULL(@NoduleNumber, 0)
    IF @@ROWCOUNT = 0
    BEGIN
        RAISERROR(N'会员卡不存在或余额不足', 16, 1)
        RETURN
    END
    UPDATE CardConsumeTemporary SET ApprovalState = 1 WHERE ID = @CardConsumeTemporaryID
    SET NOCOUNT OFF
    INSERT INTO CardConsume (CardNo, BillNo, IsIntegral, Integral, SumFee, DiscountFee, Remark, Creator, OID, SaleMan, PayType, GivenPart, IsUndo,
        ServiceType, CurrentCourse, BalanceMoney, BalanceIntegral, MaintenanceBillNo, SourceDB, CardTypeCode, DiscountPrice, NoduleNumber, CardConsumeTemporaryID, IniGivenPart)
    VALUES (@CardNo, @BillNo, @IsIntegral, @Integral, @SumFee, @DiscountFee, @Remark, @Creator, @OID, @SaleMan, @PayType, @GivenPart, @IsUndo,
        @ServiceType, @CurrentCourse, @BalanceMoney, @BalanceIntegral, @MaintenanceBillNo, @SourceDB, @CardTypeCode, @DiscountPrice, @NoduleNumber, @CardConsumeTemporaryID, @IniGivenPart)
END
GO

-- Records a consumption confirmed by an SA, pending (ApprovalState 0) until the cashier posts it.
CREATE PROCEDURE UP_CardConsumeTemporary_ADD
    @CardNo nvarchar(50),
    @BillNo nvarchar(50),
    @IsIntegral bit,
    @Integral decimal(18,2),
    @SumFee decimal(18,2),
    @DiscountFee decimal(18,2),
    @Remark varchar(50),
    @Creator varchar(50),
    @OID int,
    @SA varchar(50),
    @IsUndo bit,
    @ServiceType varchar(50),
    @CurrentCourse decimal(18,2),
    @DiscountPrice decimal(18,2),
    @IniGivenPart decimal(18,2) = NULL
AS
    INSERT INTO CardConsumeTemporary (CardNo, BillNo, IsIntegral, Integral, SumFee, DiscountFee, Remark, Creator, OID, SA, IsUndo,
        ServiceType, CurrentCourse, DiscountPrice, IniGivenPart)
    VALUES (@CardNo, @BillNo, @IsIntegral, @Integral, @SumFee, @DiscountFee, @Remark, @Creator, @OID, @SA, @IsUndo,
        @ServiceType, @CurrentCourse, @DiscountPrice, @IniGivenPart)
GO

-- Reads one consumption.
CREATE PROCEDURE UP_CardConsume_GetModel
    @ID int
AS
    SELECT * FROM CardConsume WHERE ID = @ID
GO

-- Undoes consumption @ID: marks it undone, gives the card back what it took, takes back the points it earned and records the
-- reversal under the new bill @BillNo with the reason; fails when there is nothing to undo.
CREATE PROCEDURE UP_CardConsume_Undo
    @ID int,
    @BillNo varchar(50),
    @Reason nvarchar(50)
AS
BEGIN
    DECLARE @CardNo varchar(50), @Money decimal(18,2), @Given decimal(18,2), @Points decimal(18,2), @Fee decimal(18,2), @Lessons int
    SELECT @CardNo = CardNo, @Given = GivenPart + ISNULL(IniGivenPart, 0), @Fee = DiscountFee,
        @Money = CASE WHEN PayType = N'卡付' THEN DiscountFee - GivenPart - ISNULL(IniGivenPart, 0) ELSE 0 END,
        @Points = CASE WHEN IsIntegral = 1 THEN Integral ELSE 0 END, @Lessons = ISNULL(NoduleNumber, 0)
    FROM CardConsume WHERE ID = @ID AND IsUndo = 0
    IF @CardNo IS NULL
    BEGIN
        RAISERROR(N'消费记录不存在或已撤消', 16, 1)
        RETURN
    END
    UPDATE CardConsume SET IsUndo = 1 WHERE ID = @ID
    UPDATE CardInfo SET BalanceMoney = BalanceMoney + @Money, BalanceGiven = BalanceGiven + @Given, BalanceIntegral = BalanceIntegral - @Points,
        SumIntegral = SumIntegral - @Points, TotalConsume = TotalConsume - @Fee, NoduleNumber = NoduleNumber + @Lessons
    WHERE CardNo = @CardNo
    INSERT INTO CardConsume (CardNo, BillNo, IsIntegral, Integral, SumFee, DiscountFee, Remark, Creator, OID, SaleMan, PayType, GivenPart, IsUndo,
        ServiceType, CurrentCourse, BalanceMoney, BalanceIntegral, MaintenanceBillNo, SourceDB, CardTypeCode, DiscountPrice, IniGivenPart, NoduleNumber)
    SELECT C.CardNo, @BillNo, C.IsIntegral, -C.Integral, -C.SumFee, -C.DiscountFee, @Reason, C.Creator, C.OID, C.SaleMan, C.PayType, -C.GivenPart, 1,
        C.ServiceType, C.CurrentCourse, I.BalanceMoney, I.BalanceIntegral, C.MaintenanceBillNo, C.SourceDB, C.CardTypeCode, C.DiscountPrice, -C.IniGivenPart, -C.NoduleNumber
    FROM CardConsume C INNER JOIN CardInfo I ON I.CardNo = C.CardNo WHERE C.ID = @ID
END
GO

-- Undoes part of bill @OldBillNo of card @CardNo as bill @BillNo: gives the card back the stated money and
-- gift parts, takes back the stated points, records the reversal, and answers SUCCESS or why not.
CREATE PROCEDURE USP_CardConsume_PartUndo
    @OldBillNo varchar(50),
    @BillNo varchar(50),
    @Integral decimal(18,2),
    @SumFee decimal(18,2),
    @Cash decimal(18,2),
    @Money decimal(18,2),
    @IniGiven decimal(18,2),
    @InMoneyGiven decimal(18,2),
    @ConsumeGiven decimal(18,2),
    @Remark varchar(50),
    @CardNo varchar(50),
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM CardConsume WHERE BillNo = @OldBillNo AND CardNo = @CardNo AND IsUndo = 0)
    BEGIN
        SELECT N'原消费记录不存在或已撤消'
        RETURN
    END
    UPDATE CardInfo SET BalanceMoney = BalanceMoney + @Money, BalanceGiven = BalanceGiven + @IniGiven + @InMoneyGiven + @ConsumeGiven,
        BalanceIntegral = BalanceIntegral - @Integral, SumIntegral = SumIntegral - @Integral, TotalConsume = TotalConsume - (@Cash + @Money + @IniGiven + @InMoneyGiven + @ConsumeGiven)
    WHERE CardNo = @CardNo
    INSERT INTO CardConsume (CardNo, BillNo, IsIntegral, Integral, SumFee, DiscountFee, Remark, Creator, OID, SaleMan, PayType, GivenPart, IsUndo,
        ServiceType, CurrentCourse, BalanceMoney, BalanceIntegral, MaintenanceBillNo, SourceDB, CardTypeCode, DiscountPrice, IniGivenPart)
    SELECT TOP 1 C.CardNo, @BillNo, C.IsIntegral, -@Integral, -@SumFee, -(@Cash + @Money + @IniGiven + @InMoneyGiven + @ConsumeGiven), @Remark, @Operator, C.OID,
        C.SaleMan, C.PayType, -(@InMoneyGiven + @ConsumeGiven), 1, C.ServiceType, C.CurrentCourse, I.BalanceMoney, I.BalanceIntegral, C.MaintenanceBillNo,
        C.SourceDB, C.CardTypeCode, C.DiscountPrice, -@IniGiven
    FROM CardConsume C INNER JOIN CardInfo I ON I.CardNo = C.CardNo WHERE C.BillNo = @OldBillNo AND C.CardNo = @CardNo
    SELECT 'SUCCESS'
END
GO

-- After the maintenance of work order @TRAININGID, posts the card's pending consumption (bill @BILLNO,
-- or its latest one when @BILLNO is empty) as a card payment, and answers the bill no.
CREATE PROCEDURE SS_SaveConsumeRecord
    @CARDID varchar(50),
    @BUYTYPE varchar(1),
    @BILLNO varchar(50),
    @SYNCFLAG bit = 0,
    @TRAININGID varchar(50),
    @HasWriteCard bit = 0,
    @FromPC bit = 1
AS
BEGIN
    SET NOCOUNT ON
    DECLARE @ID int, @Bill varchar(50), @IsIntegral bit, @Integral decimal(18,2), @SumFee decimal(18,2), @DiscountFee decimal(18,2), @Remark varchar(50),
        @Creator varchar(50), @OID int, @SA varchar(50), @ServiceType varchar(50), @CurrentCourse decimal(18,2), @DiscountPrice decimal(18,2),
        @IniGivenPart decimal(18,2), @CardTypeCode int, @BalanceMoney decimal(18,2), @BalanceIntegral decimal(18,2)
    SELECT TOP 1 @ID = ID, @Bill = BillNo, @IsIntegral = IsIntegral, @Integral = Integral, @SumFee = SumFee, @DiscountFee = DiscountFee,
        @Remark = Remark, @Creator = Creator, @OID = OID, @SA = SA, @ServiceType = ServiceType, @CurrentCourse = CurrentCourse,
        @DiscountPrice = DiscountPrice, @IniGivenPart = IniGivenPart
    FROM CardConsumeTemporary
    WHERE CardNo = @CARDID AND ApprovalState = 0 AND (ISNULL(@BILLNO, '') = '' OR BillNo = @BILLNO)
    ORDER BY ID DESC
    IF @ID IS NULL
    BEGIN
        RAISERROR(N'没有待结算的消费记录', 16, 1)
        RETURN
    END
    SELECT @CardTypeCode = CardTypeCode, @BalanceMoney = BalanceMoney - @DiscountFee + ISNULL(@IniGivenPart, 0),
        @BalanceIntegral = BalanceIntegral + CASE WHEN @IsIntegral = 1 THEN @Integral ELSE 0 END
    FROM CardInfo WHERE CardNo = @CARDID
    EXEC UP_CardConsume_ADD @CARDID, @Bill, @IsIntegral, @Integral, @SumFee, @DiscountFee, @Remark, @Creator, @OID, @SA, N'卡付', 0, 0,
        @ServiceType, @CurrentCourse, @BalanceMoney, @BalanceIntegral, @TRAININGID, NULL, @CardTypeCode, @DiscountPrice, NULL, @ID, @IniGivenPart
    SELECT @Bill
END
GO
