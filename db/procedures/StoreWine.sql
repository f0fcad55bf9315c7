-- Stored wine: the procedure that StoreWine.cs calls.

-- Records wine stored (@IsStore = 1) or taken out (0) by a member in a branch; answers a message.
CREATE PROCEDURE StoreWineRecord_Add
    @OID int,
    @MemberID int,
    @StoreWineID varchar(50),
    @IsStore bit,
    @StorageCapacity int,
    @EndDate datetime,
    @RoomNum varchar(50),
    @Remark varchar(100),
    @Operator varchar(50)
AS
BEGIN
    INSERT INTO StoreWineRecord (OID, MemberID, StoreWineID, IsStore, StorageCapacity, EndDate, RoomNum, Remark, Operator)
    VALUES (@OID, @MemberID, @StoreWineID, @IsStore, @StorageCapacity, @EndDate, @RoomNum, @Remark, @Operator)
    SELECT N'保存成功'
END
GO
