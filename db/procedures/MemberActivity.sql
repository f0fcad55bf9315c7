-- Member activities and their attendees: the procedures that MemberActivity.cs calls.

-- The activity @ActivityID, or every activity when it is 0.
CREATE PROCEDURE MemberActivity_Sel
    @ActivityID int
AS
SELECT * FROM MemberActivity WHERE @ActivityID = 0 OR ActivityID = @ActivityID ORDER BY ActivityDate
GO

-- The member groups.
CREATE PROCEDURE MemberGroup_Sel
AS
SELECT GroupID, GroupName FROM MemberGroup ORDER BY GroupID
GO

-- Adds an activity; answers its ActivityID.
CREATE PROCEDURE MemberActivity_Insert
    @ActivityTheme nvarchar(100), @ActivityContent nvarchar(200), @ActivityType nvarchar(50), @ActivityDate datetime,
    @ActivityPlace nvarchar(100), @BeginTime varchar(50), @EndTime varchar(50), @Principal nvarchar(50), @Remark nvarchar(100),
    @OperateTime datetime, @OperatorID varchar(50), @Integral decimal(18,2), @OID int
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MemberActivity (ActivityTheme, ActivityContent, ActivityType, ActivityDate, ActivityPlace, BeginTime, EndTime,
        Principal, Remark, OperateTime, OperatorID, Integral, OID)
    VALUES (@ActivityTheme, @ActivityContent, @ActivityType, @ActivityDate, @ActivityPlace, @BeginTime, @EndTime,
        @Principal, @Remark, @OperateTime, @OperatorID, @Integral, @OID)
    SELECT CAST(SCOPE_IDENTITY() AS int)
END
GO

-- Changes the activity @ActivityID; answers the number of rows changed.
CREATE PROCEDURE MemberActivity_Update
    @ActivityTheme nvarchar(100), @ActivityContent nvarchar(200), @ActivityType nvarchar(50), @ActivityDate datetime,
    @ActivityPlace nvarchar(100), @BeginTime varchar(50), @EndTime varchar(50), @Principal nvarchar(50), @Remark nvarchar(100),
    @OperateTime datetime, @OperatorID varchar(50), @ActivityID int, @Integral decimal(18,2)
AS
BEGIN
    SET NOCOUNT ON
    UPDATE MemberActivity SET ActivityTheme = @ActivityTheme, ActivityContent = @ActivityContent, ActivityType = @ActivityType,
        ActivityDate = @ActivityDate, ActivityPlace = @ActivityPlace, BeginTime = @BeginTime, EndTime = @EndTime,
        Principal = @Principal, Remark = @Remark, OperateTime = @OperateTime, OperatorID = @OperatorID, Integral = @Integral
    WHERE ActivityID = @ActivityID
    SELECT @@ROWCOUNT
END
GO

-- Removes every attendee of the activity; answers how many.
CREATE PROCEDURE Attendee_Del
    @ActivityID int,
    @OperatorID varchar(50),
    @OID int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Attendee WHERE ActivityID = @ActivityID
    SELECT @@ROWCOUNT
END
GO

-- Deletes the activity with its attendees; answers the number of activities deleted.
CREATE PROCEDURE MemberActivity_Delete
    @ActivityID int,
    @OperatorID varchar(50)
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Attendee WHERE ActivityID = @ActivityID
    DELETE FROM MemberActivity WHERE ActivityID = @ActivityID
    SELECT @@ROWCOUNT
END
GO
