-- Service items granted to a card type: the procedures that CardServiceItem.cs calls.

-- Grants item @ServiceItem to card type @TypeCode; RETURNs the number of rows added (1).
CREATE PROCEDURE UP_CardServiceItem_ADD
    @TypeCode int, @ServiceItem int, @Times int, @Overdue smalldatetime
AS
BEGIN
    INSERT INTO CardServiceItem (TypeCode, ServiceItem, Times, Overdue) VALUES (@TypeCode, @ServiceItem, @Times, @Overdue)
    RETURN @@ROWCOUNT
END
GO

-- Changes the times and the expiry of item @ServiceItem of card type @TypeCode.
CREATE PROCEDURE UP_CardServiceItem_Update
    @TypeCode int, @ServiceItem int, @Times int, @Overdue smalldatetime
AS
    UPDATE CardServiceItem SET Times = @Times, Overdue = @Overdue WHERE TypeCode = @TypeCode AND ServiceItem = @ServiceItem
GO

-- Takes item @ServiceItem from card type @TypeCode.
CREATE PROCEDURE UP_CardServiceItem_Delete
    @TypeCode int, @ServiceItem int
AS
    DELETE FROM CardServiceItem WHERE TypeCode = @TypeCode AND ServiceItem = @ServiceItem
GO

-- Reads the items of card type @TypeCode with the card type's name and level and the item's name.
CREATE PROCEDURE UP_CardServiceItem_GetModel
    @TypeCode int
AS
    SELECT a.TypeCode, a.ServiceItem, a.Times, a.Overdue, b.CardTypeName, b.CardLevel, c.ItemName
    FROM CardServiceItem a LEFT JOIN CardType b ON a.TypeCode = b.TypeCode
        LEFT JOIN ServiceItem c ON c.ItemCode = CAST(a.ServiceItem AS varchar(50))
    WHERE a.TypeCode = @TypeCode
    ORDER BY a.ServiceItem
GO

-- Reads the times that card type @TypeCode grants of item @ServiceItemId.
CREATE PROCEDURE CardServiceTimes_Sel
    @ServiceItemId nvarchar(50), @TypeCode int
AS
    SELECT TypeCode, ServiceItem, Times, Overdue FROM CardServiceItem
    WHERE TypeCode = @TypeCode AND CAST(ServiceItem AS nvarchar(50)) = @ServiceItemId
GO
