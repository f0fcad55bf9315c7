-- Point adjustments: the procedures that CardIntegralAdjust.cs calls. An adjustment adds its points
-- to the card's points; changing or deleting it first takes its old points back.

-- Records an adjustment and applies it to the card; returns the new ID.
CREATE PROCEDURE UP_CardIntegralAdjust_ADD
    @ID int = 0,
    @CardNo nvarchar(50),
    @Integral decimal(18,2),
    @AdjustType nvarchar(50),
    @Reason nvarchar(50),
    @CreateDate smalldatetime,
    @CreatorId nvarchar(50),
    @Remark nvarchar(50),
    @OID int
AS
BEGIN
    INSERT INTO CardIntegralAdjust (CardNo, Integral, AdjustType, Reason, CreateDate, CreatorId, Remark, OID)
    VALUES (@CardNo, @Integral, @AdjustType, @Reason, @CreateDate, @CreatorId, @Remark, @OID)
    SET @ID = SCOPE_IDENTITY()
    UPDATE CardInfo SET BalanceIntegral = BalanceIntegral + @Integral WHERE CardNo = @CardNo
    RETURN @ID
END
GO

-- Changes adjustment @ID and moves the card's points from its old to its new value.
CREATE PROCEDURE UP_CardIntegralAdjust_Update
    @ID int,
    @CardNo nvarchar(50),
    @Integral int,
    @AdjustType nvarchar(50),
    @Reason nvarchar(50),
    @CreateDate smalldatetime,
    @CreatorId nvarchar(50),
    @Remark nvarchar(50)
AS
BEGIN
    UPDATE CardInfo SET BalanceIntegral = CardInfo.BalanceIntegral - A.Integral
    FROM CardIntegralAdjust A WHERE A.ID = @ID AND CardInfo.CardNo = A.CardNo
    UPDATE CardIntegralAdjust SET CardNo = @CardNo, Integral = @Integral, AdjustType = @AdjustType, Reason = @Reason,
        CreateDate = @CreateDate, CreatorId = @CreatorId, Remark = @Remark
    WHERE ID = @ID
    IF @@ROWCOUNT > 0
        UPDATE CardInfo SET BalanceIntegral = BalanceIntegral + @Integral WHERE CardNo = @CardNo
END
GO

-- Deletes adjustment @ID and takes its points back from the card.
CREATE PROCEDURE UP_CardIntegralAdjust_Delete
    @ID int
AS
BEGIN
    UPDATE CardInfo SET BalanceIntegral = CardInfo.BalanceIntegral - A.Integral
    FROM CardIntegralAdjust A WHERE A.ID = @ID AND CardInfo.CardNo = A.CardNo
    DELETE FROM CardIntegralAdjust WHERE ID = @ID
END
GO

-- Reads one adjustment.
CREATE PROCEDURE UP_CardIntegralAdjust_GetModel
    @ID int
AS
    SELECT * FROM CardIntegralAdjust WHERE ID = @ID
GO
