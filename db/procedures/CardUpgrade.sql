-- Card level changes: the procedures that CardUpgrade.cs calls.

-- Records a level change (@ID is ignored: the key is an identity; @CardNo comes as char(16)) and returns the new ID.
-- A change that took place (@IsUpgrade = 1) moves the card to the card type of the new level in its type's family.
CREATE PROCEDURE UP_CardUpgrade_ADD
    @ID int = 0,
    @CardNo varchar(50),
    @OldLevel nvarchar(50),
    @NewLevel nvarchar(50),
    @UpgradeType nvarchar(50),
    @IsUpgrade bit,
    @Reason nvarchar(50),
    @Remark nvarchar(50),
    @CreateDate smalldatetime,
    @Creator varchar(50),
    @OID int,
    @AssociatedID varchar(50) = NULL
AS
BEGIN
    INSERT INTO CardUpgrade (CardNo, OldLevel, NewLevel, UpgradeType, IsUpgrade, Reason, Remark, CreateDate, Creator, OID, AssociatedID)
    VALUES (RTRIM(@CardNo), @OldLevel, @NewLevel, @UpgradeType, @IsUpgrade, @Reason, @Remark, @CreateDate, @Creator, @OID, @AssociatedID)
    DECLARE @NewID int, @TypeCode int
    SET @NewID = SCOPE_IDENTITY()
    SELECT @TypeCode = n.TypeCode FROM CardInfo c INNER JOIN CardType o ON o.TypeCode = c.CardTypeCode
        INNER JOIN CardType n ON n.CardTypeName = o.CardTypeName AND n.CardLevel = @NewLevel
    WHERE c.CardNo = RTRIM(@CardNo) AND @IsUpgrade = 1
    IF @TypeCode IS NOT NULL
        UPDATE CardInfo SET CardTypeCode = @TypeCode WHERE CardNo = RTRIM(@CardNo)
    RETURN @NewID
END
GO

-- Changes the level change with @ID.
CREATE PROCEDURE UP_CardUpgrade_Update
    @ID int,
    @CardNo varchar(50),
    @OldLevel nvarchar(50),
    @NewLevel nvarchar(50),
    @UpgradeType nvarchar(50),
    @IsUpgrade bit,
    @Reason nvarchar(50),
    @Remark nvarchar(50),
    @CreateDate smalldatetime,
    @Creator varchar(50)
AS
    UPDATE CardUpgrade SET CardNo = RTRIM(@CardNo), OldLevel = @OldLevel, NewLevel = @NewLevel, UpgradeType = @UpgradeType, IsUpgrade = @IsUpgrade,
        Reason = @Reason, Remark = @Remark, CreateDate = @CreateDate, Creator = @Creator
    WHERE ID = @ID
GO

-- Cancels (deletes) the level change with @ID.
CREATE PROCEDURE UP_CardUpgrade_Delete
    @ID int
AS
    DELETE FROM CardUpgrade WHERE ID = @ID
GO

-- The level change with @ID.
CREATE PROCEDURE UP_CardUpgrade_GetModel
    @ID int
AS
    SELECT ID, CardNo, OldLevel, NewLevel, UpgradeType, IsUpgrade, Reason, Remark, CreateDate, Creator, AssociatedID FROM CardUpgrade WHERE ID = @ID
GO
