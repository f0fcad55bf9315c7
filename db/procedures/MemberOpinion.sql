-- Member opinions: the procedures that MemberOpinion.cs calls. @OID 0 means every shop.

-- All opinions (@Operate 1) or the one with @OpinionID, of shop @OID.
CREATE PROCEDURE MemberOpinion_Sel
    @Operate int,
    @OpinionID int,
    @OID int
AS
SELECT * FROM MemberOpinion
WHERE (@Operate = 1 OR OpinionID = @OpinionID) AND (@OID = 0 OR OID = @OID)
ORDER BY OpinionID
GO

-- The opinions of shop @OID that meet the caller's condition @WhereString.
CREATE PROCEDURE USP_GetMemberOpinion
    @OID int,
    @WhereString varchar(1000)
AS
BEGIN
    DECLARE @sql nvarchar(2000)
    SET @sql = N'SELECT * FROM MemberOpinion WHERE (@OID = 0 OR OID = @OID)'
    IF LTRIM(ISNULL(@WhereString, '')) <> ''
        SET @sql = @sql + N' AND (' + @WhereString + N')'
    EXEC sp_executesql @sql, N'@OID int', @OID = @OID
END
GO

-- Adds an opinion; answers its OpinionID.
CREATE PROCEDURE MemberOpinion_Insert
    @MemberID int, @ContactNumber varchar(50), @OpinionTime datetime, @OpinionType nvarchar(50), @OpinionTheme nvarchar(50),
    @OpinionContent nvarchar(2000), @OpinionOperator nvarchar(50), @IsHandle bit, @HandleOpinion nvarchar(2000),
    @HandleTime datetime, @HandleOperator nvarchar(50), @IsReturnVisit bit, @ReturnVisitOpinion nvarchar(2000),
    @ReturnVisitTime datetime, @ReturnVisitOperator nvarchar(50), @DestClerk nvarchar(50), @SolvePersonnel nvarchar(50),
    @ImportantDegree nvarchar(50), @Hope nvarchar(2000), @Handling nvarchar(50), @Reason1 nvarchar(200), @Analyst1 nvarchar(50),
    @Reason2 nvarchar(200), @Analyst2 nvarchar(50), @Reason3 nvarchar(200), @Analyst3 nvarchar(50), @Evaluation nvarchar(50),
    @OpinionToEmployee nvarchar(2000), @DecisionMaker nvarchar(50), @OID int, @IsReturnVisit2 bit, @Evaluation2 nvarchar(50),
    @ReturnVisitTime2 datetime, @ReturnVisitOpinion2 nvarchar(2000), @ReturnVisitOperator2 nvarchar(50),
    @OpinionToEmployee2 nvarchar(2000), @DecisionMaker2 nvarchar(50), @VisitbackDate1 datetime, @VisitbackDate2 datetime,
    @MaintenanceDate datetime, @Maintenance decimal(18,2)
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO MemberOpinion (MemberID, ContactNumber, OpinionTime, OpinionType, OpinionTheme, OpinionContent, OpinionOperator,
        IsHandle, HandleOpinion, HandleTime, HandleOperator, IsReturnVisit, ReturnVisitOpinion, ReturnVisitTime, ReturnVisitOperator,
        DestClerk, SolvePersonnel, ImportantDegree, Hope, Handling, Reason1, Analyst1, Reason2, Analyst2, Reason3, Analyst3,
        Evaluation, OpinionToEmployee, DecisionMaker, OID, IsReturnVisit2, Evaluation2, ReturnVisitTime2, ReturnVisitOpinion2,
        ReturnVisitOperator2, OpinionToEmployee2, DecisionMaker2, VisitbackDate1, VisitbackDate2, MaintenanceDate, Maintenance)
    VALUES (@MemberID, @ContactNumber, @OpinionTime, @OpinionType, @OpinionTheme, @OpinionContent, @OpinionOperator,
        @IsHandle, @HandleOpinion, @HandleTime, @HandleOperator, @IsReturnVisit, @ReturnVisitOpinion, @ReturnVisitTime, @ReturnVisitOperator,
        @DestClerk, @SolvePersonnel, @ImportantDegree, @Hope, @Handling, @Reason1, @Analyst1, @Reason2, @Analyst2, @Reason3, @Analyst3,
        @Evaluation, @OpinionToEmployee, @DecisionMaker, @OID, @IsReturnVisit2, @Evaluation2, @ReturnVisitTime2, @ReturnVisitOpinion2,
        @ReturnVisitOperator2, @OpinionToEmployee2, @DecisionMaker2, @VisitbackDate1, @VisitbackDate2, @MaintenanceDate, @Maintenance)
    SELECT CAST(SCOPE_IDENTITY() AS int)
END
GO

-- Changes the opinion @OpinionID; answers the number of rows changed.
CREATE PROCEDURE MemberOpinion_Update
    @OpinionID varchar(50), @MemberID int, @ContactNumber varchar(50), @OpinionTime datetime, @OpinionType nvarchar(50),
    @OpinionTheme nvarchar(50), @OpinionContent nvarchar(2000), @OpinionOperator nvarchar(50), @IsHandle bit,
    @HandleOpinion nvarchar(2000), @HandleTime datetime, @HandleOperator nvarchar(50), @IsReturnVisit bit,
    @ReturnVisitOpinion nvarchar(2000), @ReturnVisitTime datetime, @ReturnVisitOperator nvarchar(50), @DestClerk nvarchar(50),
    @SolvePersonnel nvarchar(50), @ImportantDegree nvarchar(50), @Hope nvarchar(2000), @Handling nvarchar(50),
    @Reason1 nvarchar(200), @Analyst1 nvarchar(50), @Reason2 nvarchar(200), @Analyst2 nvarchar(50), @Reason3 nvarchar(200),
    @Analyst3 nvarchar(50), @Evaluation nvarchar(50), @OpinionToEmployee nvarchar(2000), @DecisionMaker nvarchar(50),
    @IsReturnVisit2 bit, @Evaluation2 nvarchar(50), @ReturnVisitTime2 datetime, @ReturnVisitOpinion2 nvarchar(2000),
    @ReturnVisitOperator2 nvarchar(50), @OpinionToEmployee2 nvarchar(2000), @DecisionMaker2 nvarchar(50),
    @VisitbackDate1 datetime, @VisitbackDate2 datetime
AS
BEGIN
    SET NOCOUNT ON
    UPDATE MemberOpinion SET MemberID = @MemberID, ContactNumber = @ContactNumber, OpinionTime = @OpinionTime,
        OpinionType = @OpinionType, OpinionTheme = @OpinionTheme, OpinionContent = @OpinionContent, OpinionOperator = @OpinionOperator,
        IsHandle = @IsHandle, HandleOpinion = @HandleOpinion, HandleTime = @HandleTime, HandleOperator = @HandleOperator,
        IsReturnVisit = @IsReturnVisit, ReturnVisitOpinion = @ReturnVisitOpinion, ReturnVisitTime = @ReturnVisitTime,
        ReturnVisitOperator = @ReturnVisitOperator, DestClerk = @DestClerk, SolvePersonnel = @SolvePersonnel,
        ImportantDegree = @ImportantDegree, Hope = @Hope, Handling = @Handling, Reason1 = @Reason1, Analyst1 = @Analyst1,
        Reason2 = @Reason2, Analyst2 = @Analyst2, Reason3 = @Reason3, Analyst3 = @Analyst3, Evaluation = @Evaluation,
        OpinionToEmployee = @OpinionToEmployee, DecisionMaker = @DecisionMaker, IsReturnVisit2 = @IsReturnVisit2,
        Evaluation2 = @Evaluation2, ReturnVisitTime2 = @ReturnVisitTime2, ReturnVisitOpinion2 = @ReturnVisitOpinion2,
        ReturnVisitOperator2 = @ReturnVisitOperator2, OpinionToEmployee2 = @OpinionToEmployee2, DecisionMaker2 = @DecisionMaker2,
        VisitbackDate1 = @VisitbackDate1, VisitbackDate2 = @VisitbackDate2
    WHERE OpinionID = @OpinionID
    SELECT @@ROWCOUNT
END
GO

-- The opinion types.
CREATE PROCEDURE OpinionType_Sel
AS
SELECT TypeID, TypeName FROM OpinionType ORDER BY TypeID
GO
