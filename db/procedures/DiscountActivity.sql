-- Discount activities: the procedures that DiscountActivity.cs calls.

-- Lists the discount activities of branch @OID.
CREATE PROCEDURE USP_DiscountActivity_GetList
    @OID int
AS
    SELECT * FROM DiscountActivity WHERE OID = @OID ORDER BY BeginTime DESC
GO

-- Lists the item prices of activity @DiscountActivityID in branch @OID.
CREATE PROCEDURE USP_DiscountActivityPrice_GetList
    @OID int, @DiscountActivityID varchar(50)
AS
    SELECT * FROM DiscountActivityPrice WHERE OID = @OID AND DiscountActivityID = @DiscountActivityID ORDER BY ItemCode
GO
