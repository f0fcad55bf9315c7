-- Service items: the procedures that ServiceItem.cs calls.

-- Adds a service item; the _baobao caller leaves out the last four values. Answers 'SUCCESS'.
CREATE PROCEDURE UP_ServiceItem_ADD
    @ItemType nvarchar(50), @ItemCode varchar(50), @ItemName nvarchar(50), @ItemPrice decimal(18,2), @ItemNumber int,
    @IntegralRate decimal(18,2), @Unit nvarchar(20), @Remark nvarchar(50), @VIPSpecialOffer decimal(18,2), @BarCode varchar(50),
    @Creator varchar(50), @Computer varchar(50), @OID int, @StyleID varchar(50), @SizeID varchar(50), @ColorID varchar(50),
    @GroupPrice decimal(18,2), @IniGivenUsedPercent decimal(18,2) = NULL, @InMoneyGivenUsedPercent decimal(18,2) = NULL,
    @ConsumeGivenUsedPercent decimal(18,2) = NULL, @PeriodOfValidity datetime = NULL
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO ServiceItem (ItemType, ItemCode, ItemName, ItemPrice, ItemNumber, IntegralRate, Unit, Remark, VIPSpecialOffer, BarCode,
        Creator, Computer, OID, StyleID, SizeID, ColorID, GroupPrice, IniGivenUsedPercent, InMoneyGivenUsedPercent,
        ConsumeGivenUsedPercent, PeriodOfValidity, GenerateTime)
    VALUES (@ItemType, @ItemCode, @ItemName, @ItemPrice, @ItemNumber, @IntegralRate, @Unit, @Remark, @VIPSpecialOffer, @BarCode,
        @Creator, @Computer, @OID, @StyleID, @SizeID, @ColorID, @GroupPrice, @IniGivenUsedPercent, @InMoneyGivenUsedPercent,
        @ConsumeGivenUsedPercent, @PeriodOfValidity, GETDATE())
    SELECT 'SUCCESS'
END
GO

-- Changes the item @ItemCode of branch @OID; a value the _baobao caller leaves out keeps what the item holds. Answers 'SUCCESS'.
CREATE PROCEDURE UP_ServiceItem_Update
    @ItemType nvarchar(50), @ItemCode varchar(50), @ItemName nvarchar(50), @ItemPrice decimal(18,2), @ItemNumber int,
    @IntegralRate decimal(18,2), @Unit nvarchar(20), @Remark nvarchar(50), @VIPSpecialOffer decimal(18,2), @BarCode varchar(50),
    @Creator varchar(50), @Computer varchar(50), @OID int, @StyleID varchar(50), @SizeID varchar(50), @ColorID varchar(50),
    @GroupPrice decimal(18,2), @IniGivenUsedPercent decimal(18,2) = NULL, @InMoneyGivenUsedPercent decimal(18,2) = NULL,
    @ConsumeGivenUsedPercent decimal(18,2) = NULL, @PeriodOfValidity datetime = NULL
AS
BEGIN
    SET NOCOUNT ON
    UPDATE ServiceItem SET ItemType = @ItemType, ItemName = @ItemName, ItemPrice = @ItemPrice, ItemNumber = @ItemNumber,
        IntegralRate = @IntegralRate, Unit = @Unit, Remark = @Remark, VIPSpecialOffer = @VIPSpecialOffer, BarCode = @BarCode,
        Creator = @Creator, Computer = @Computer, StyleID = @StyleID, SizeID = @SizeID, ColorID = @ColorID, GroupPrice = @GroupPrice,
        IniGivenUsedPercent = ISNULL(@IniGivenUsedPercent, IniGivenUsedPercent),
        InMoneyGivenUsedPercent = ISNULL(@InMoneyGivenUsedPercent, InMoneyGivenUsedPercent),
        ConsumeGivenUsedPercent = ISNULL(@ConsumeGivenUsedPercent, ConsumeGivenUsedPercent),
        PeriodOfValidity = ISNULL(@PeriodOfValidity, PeriodOfValidity)
    WHERE ItemCode = @ItemCode AND OID = @OID
    SELECT 'SUCCESS'
END
GO

-- Deletes the item @ItemCode.
CREATE PROCEDURE UP_ServiceItem_Delete
    @ItemCode varchar(50)
AS
    DELETE FROM ServiceItem WHERE ItemCode = @ItemCode
GO

-- Reads the item @ItemCode of branch @OID.
CREATE PROCEDURE UP_ServiceItem_GetModel
    @ItemCode varchar(50), @OID int
AS
    SELECT * FROM ServiceItem WHERE ItemCode = @ItemCode AND OID = @OID
GO

-- Reads the item @ItemCode of branch @OID, with its creation time.
CREATE PROCEDURE UP_ServiceItem_GetModel_baobao
    @ItemCode varchar(50), @OID int
AS
    EXEC UP_ServiceItem_GetModel @ItemCode, @OID
GO

-- Lists the service items that are counted off a card: those a card type grants times of.
CREATE PROCEDURE USP_ServiceItem_Consume
AS
    SELECT ItemCode, ItemName, ItemType, ItemPrice, Unit, OID FROM ServiceItem
    WHERE ItemCode IN (SELECT CAST(ServiceItem AS varchar(50)) FROM CardServiceItem)
    ORDER BY ItemType, ItemCode
GO
