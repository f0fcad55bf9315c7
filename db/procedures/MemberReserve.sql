-- Reservations: the procedures that MemberReserve.cs calls. @OID 0 means every shop; @ReserveID 0 means every reservation.

-- Reservations with their member's car (car dealers).
CREATE PROCEDURE MemberReserve_Sel
    @ReserveID int,
    @OID int
AS
SELECT R.*, M.FirstName + M.LastName AS [客户姓名], M.CarNo, M.CarType
FROM MemberReserve R INNER JOIN Member M ON R.MemberID = M.MemberID
WHERE (@ReserveID = 0 OR R.ReserveID = @ReserveID) AND (@OID = 0 OR M.OID = @OID)
ORDER BY R.ReserveTime
GO

-- Reservations with their member (the other trades).
CREATE PROCEDURE MemberReserveCateringIndustry_Sel
    @ReserveID int,
    @OID int
AS
SELECT R.*, M.FirstName + M.LastName AS [客户姓名]
FROM MemberReserve R INNER JOIN Member M ON R.MemberID = M.MemberID
WHERE (@ReserveID = 0 OR R.ReserveID = @ReserveID) AND (@OID = 0 OR M.OID = @OID)
ORDER BY R.ReserveTime
GO

-- The reservations not yet finished.
CREATE PROCEDURE MemberReserve_UndoSel
AS
SELECT R.*, M.FirstName + M.LastName AS [客户姓名]
FROM MemberReserve R LEFT JOIN Member M ON R.MemberID = M.MemberID
WHERE R.IsFinished = 0
ORDER BY R.ReserveTime
GO

-- Adds a reservation; answers its ReserveID.
CREATE PROCEDURE MemberReserve_Insert
    @MemberID int, @ContactNumber varchar(50), @ServiceItemID varchar(50), @ReserveTime datetime, @IsFinished bit,
    @OperatorID varchar(50), @OperateTime datetime, @Remark nvarchar(100), @ServiceItem nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MemberReserve (MemberID, ContactNumber, ServiceItemID, ReserveTime, IsFinished, OperatorID, OperateTime, Remark, ServiceItem)
    VALUES (@MemberID, @ContactNumber, @ServiceItemID, @ReserveTime, @IsFinished, @OperatorID, @OperateTime, @Remark, @ServiceItem)
    SELECT CAST(SCOPE_IDENTITY() AS int)
END
GO

-- Changes the reservation @ReserveID; answers the number of rows changed.
CREATE PROCEDURE MemberReserve_Update
    @MemberID int, @ContactNumber varchar(50), @ServiceItemID varchar(50), @ReserveTime datetime, @IsFinished bit,
    @OperatorID varchar(50), @OperateTime datetime, @Remark nvarchar(100), @ReserveID int, @ServiceItem nvarchar(100)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE MemberReserve SET MemberID = @MemberID, ContactNumber = @ContactNumber, ServiceItemID = @ServiceItemID,
        ReserveTime = @ReserveTime, IsFinished = @IsFinished, OperatorID = @OperatorID, OperateTime = @OperateTime,
        Remark = @Remark, ServiceItem = @ServiceItem
    WHERE ReserveID = @ReserveID
    SELECT @@ROWCOUNT
END
GO

-- Records that the reminder (Model, MemberID, ActualDate) was handled by @Creator with reservation @ReserveID.
CREATE PROCEDURE AddRemindReserve
    @Model nvarchar(50),
    @MemberID int,
    @ActualDate datetime,
    @Creator nvarchar(50),
    @ReserveID int
AS
BEGIN
    UPDATE RemindedRecord SET ReserveID = @ReserveID WHERE Model = @Model AND MemberID = @MemberID AND ActualDate = @ActualDate
    IF @@ROWCOUNT = 0
        INSERT INTO RemindedRecord (Model, MemberID, Creator, ActualDate, ReserveID) VALUES (@Model, @MemberID, @Creator, @ActualDate, @ReserveID)
END
GO
