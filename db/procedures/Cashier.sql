-- Package sales: the procedure that Cashier.BuyCourse calls after UP_CardConsume_ADD (db/procedures/CardConsume.sql).

-- Records the sale of @CourseCount times package @CourseCode on bill @BillNo (the sale's ID is the bill no)
-- and gives the card the package's count-based services; fails when the package does not exist.
CREATE PROCEDURE USP_RecordSalesPackage_Course1
    @CourseCount varchar(50),
    @CourseCode varchar(50),
    @OID int,
    @BillNo varchar(50),
    @CardNo varchar(50),
    @Operator varchar(50),
    @Computer varchar(50)
AS
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Combo WHERE ID = @CourseCode)
    BEGIN
        RAISERROR(N'套餐不存在', 16, 1)
        RETURN
    END
    INSERT INTO RecordSalesPackage (ID, BillNo, CardNo, ComboID, CourseCount, SalesMoney, OID, Operator, Computer)
    SELECT @BillNo, @BillNo, @CardNo, @CourseCode, CAST(@CourseCount AS int), ISNULL(SUM(DiscountFee), 0), @OID, @Operator, @Computer
    FROM CardConsume WHERE BillNo = @BillNo
    INSERT INTO CardComboService (SalesPackageID, CardNo, ComboID, ItemCode, ItemType, ItemName, Times)
    SELECT @BillNo, @CardNo, ComboID, ItemCode, ItemType, ItemName, Times * CAST(@CourseCount AS int)
    FROM ComboService WHERE ComboID = @CourseCode
END
GO
