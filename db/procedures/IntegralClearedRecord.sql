-- Point clearing: the procedures that IntegralClearedRecord.cs calls (Status 1 prepared, 2 cleared, 3 rolled back).

-- Clears every card's points down to those it earned after @EndIntegralDate (its starting points when opened after it,
-- the points of later consumptions and later adjustments), backing up each cleared card's balance and cleared points;
-- answers SUCCESS, or why not when the run was done before.
CREATE PROCEDURE USP_IntegralClearedRecord_Add
    @IntegralClearedRecordID varchar(50),
    @EndIntegralDate datetime,
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF EXISTS (SELECT 1 FROM IntegralClearedRecord WHERE ID = @IntegralClearedRecordID AND [Status] <> 1)
    BEGIN
        SELECT N'该积分清零记录已执行'
        RETURN
    END
    UPDATE IntegralClearedRecord SET EndIntegralDate = @EndIntegralDate, [Status] = 2, Operator = @Operator, Computer = @Computer, OperateTime = GETDATE()
    WHERE ID = @IntegralClearedRecordID
    IF @@ROWCOUNT = 0
        INSERT INTO IntegralClearedRecord (ID, EndIntegralDate, [Status], Operator, Computer)
        VALUES (@IntegralClearedRecordID, @EndIntegralDate, 2, @Operator, @Computer)
    INSERT INTO IntegralClearedBackup (IntegralClearedRecordID, CardNo, BalanceIntegral, ClearedIntegral)
    SELECT @IntegralClearedRecordID, CardNo, BalanceIntegral, BalanceIntegral - CASE WHEN CreateDate > @EndIntegralDate THEN IniIntegral ELSE 0 END
        - ISNULL((SELECT SUM(A.Integral) FROM CardIntegralAdjust A WHERE A.CardNo = CardInfo.CardNo AND A.Integral > 0 AND A.CreateDate > @EndIntegralDate), 0)
        - ISNULL((SELECT SUM(C.Integral) FROM CardConsume C WHERE C.CardNo = CardInfo.CardNo AND C.IsIntegral = 1 AND C.IsUndo = 0 AND C.Integral > 0
            AND C.CreateDate > @EndIntegralDate), 0)
    FROM CardInfo WHERE BalanceIntegral > 0
    DELETE FROM IntegralClearedBackup WHERE IntegralClearedRecordID = @IntegralClearedRecordID AND ClearedIntegral <= 0
    UPDATE CardInfo SET BalanceIntegral = CardInfo.BalanceIntegral - B.ClearedIntegral
    FROM IntegralClearedBackup B WHERE B.IntegralClearedRecordID = @IntegralClearedRecordID AND B.CardNo = CardInfo.CardNo
    SELECT 'SUCCESS'
END
GO

-- Gives the cards back the points that clearing run @IntegralClearedRecordID took; answers SUCCESS,
-- or why not when the run is not cleared.
CREATE PROCEDURE USP_IntegralClearedRecord_Rollback
    @IntegralClearedRecordID varchar(50),
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    IF NOT EXISTS (SELECT 1 FROM IntegralClearedRecord WHERE ID = @IntegralClearedRecordID AND [Status] = 2)
    BEGIN
        SELECT N'该积分清零记录未执行清零,不能回滚'
        RETURN
    END
    UPDATE CardInfo SET BalanceIntegral = CardInfo.BalanceIntegral + B.ClearedIntegral
    FROM IntegralClearedBackup B WHERE B.IntegralClearedRecordID = @IntegralClearedRecordID AND B.CardNo = CardInfo.CardNo
    UPDATE IntegralClearedRecord SET [Status] = 3, Operator = @Operator, Computer = @Computer, OperateTime = GETDATE()
    WHERE ID = @IntegralClearedRecordID
    SELECT 'SUCCESS'
END
GO
