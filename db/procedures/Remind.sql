-- Reminders: the procedures that Remind.cs calls. A date reminder is due when its date falls within the next 7 days.

-- Lists today's birthdays (@RemindType 1) or the open reservations due (@RemindType 2).
CREATE PROCEDURE Remind_Sel
    @RemindType int
AS
BEGIN
    IF @RemindType = 1
        SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, BirthDate FROM Member
        WHERE MONTH(BirthDate) = MONTH(GETDATE()) AND DAY(BirthDate) = DAY(GETDATE())
    ELSE
        SELECT R.ReserveID, R.MemberID, M.FirstName + M.LastName AS [客户姓名], R.ContactNumber, R.ServiceItem, R.ReserveTime
        FROM MemberReserve R INNER JOIN Member M ON R.MemberID = M.MemberID
        WHERE R.IsFinished = 0 AND DATEDIFF(day, GETDATE(), R.ReserveTime) BETWEEN 0 AND 7
END
GO

-- Lists the initial gifts (dishes) whose giving day is due.
CREATE PROCEDURE Remind_Sel2
AS
SELECT P.ID, P.MemberID, M.FirstName + M.LastName AS [客户姓名], M.Mobile, P.GivenMoney, P.StartDate
FROM IniPresent P INNER JOIN Member M ON P.MemberID = M.MemberID
WHERE DATEDIFF(day, GETDATE(), P.StartDate) BETWEEN 0 AND 7
GO

-- Lists the insurance policies (guarantee slips) that mature soon.
CREATE PROCEDURE Remind_DueGuaranteeSlip
AS
SELECT N.ID, N.CardNo, M.MemberID, M.FirstName + M.LastName AS [客户姓名], M.Mobile, N.Maturity
FROM NickInsurance N INNER JOIN CardInfo C ON N.CardNo = C.CardNo INNER JOIN Member M ON C.MemberID = M.MemberID
WHERE DATEDIFF(day, GETDATE(), N.Maturity) BETWEEN 0 AND 7
GO

-- Lists the members whose warranty ends soon.
CREATE PROCEDURE DueWarranty
AS
SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, CarNo, Warranty FROM Member
WHERE DATEDIFF(day, GETDATE(), Warranty) BETWEEN 0 AND 7
GO

-- Counts each card's visit (consumption) days of this month, for the check-in discount.
CREATE PROCEDURE Attendance
AS
SELECT C.CardNo, M.MemberID, M.FirstName + M.LastName AS [客户姓名], M.Mobile, COUNT(DISTINCT CONVERT(varchar(10), K.CreateDate, 120)) AS [签到天数]
FROM CardConsume K INNER JOIN CardInfo C ON K.CardNo = C.CardNo INNER JOIN Member M ON C.MemberID = M.MemberID
WHERE K.IsUndo = 0 AND DATEDIFF(month, K.CreateDate, GETDATE()) = 0
GROUP BY C.CardNo, M.MemberID, M.FirstName, M.LastName, M.Mobile
GO

-- Lists the members whose vehicle inspection is due.
CREATE PROCEDURE Remind_VehicleSpection
AS
SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, CarNo, AnnualDate FROM Member
WHERE DATEDIFF(day, GETDATE(), AnnualDate) BETWEEN 0 AND 7
GO

-- Lists the cards whose annual fee is due.
CREATE PROCEDURE Remind_YearFee
AS
SELECT C.CardNo, M.MemberID, M.FirstName + M.LastName AS [客户姓名], M.Mobile, C.YearFee, C.DateOfPayment
FROM CardInfo C INNER JOIN Member M ON C.MemberID = M.MemberID
WHERE DATEDIFF(day, GETDATE(), C.DateOfPayment) BETWEEN 0 AND 7
GO

-- Lists the members due their first maintenance (none recorded yet).
CREATE PROCEDURE FirsMaintenance
AS
SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, CarNo, NextMaintenanceDate, NextMaintenance FROM Member
WHERE LastMaintenanceDate1 IS NULL AND DATEDIFF(day, GETDATE(), NextMaintenanceDate) BETWEEN 0 AND 7
GO

-- Lists the customers whose last repair visit was 7 days ago.
CREATE PROCEDURE AfterRetrun
AS
SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, CarNo, ToFactoryDate FROM Member
WHERE DATEDIFF(day, ToFactoryDate, GETDATE()) = 7
GO

-- Lists the customers whose car was delivered 3 days ago, for the sales return visit.
CREATE PROCEDURE SalesRetrun
AS
SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, CarNo, DayOfDelivery FROM Member
WHERE DATEDIFF(day, DayOfDelivery, GETDATE()) = 3
GO

-- Lists the opinions whose first or second return visit is due and not yet made.
CREATE PROCEDURE VisitbackDateRemaind
AS
SELECT O.OpinionID, O.MemberID, M.FirstName + M.LastName AS [客户姓名], O.ContactNumber, O.OpinionTheme, O.VisitbackDate1, O.VisitbackDate2
FROM MemberOpinion O INNER JOIN Member M ON O.MemberID = M.MemberID
WHERE (O.IsReturnVisit = 0 AND DATEDIFF(day, GETDATE(), O.VisitbackDate1) BETWEEN 0 AND 7)
    OR (O.IsReturnVisit2 = 0 AND DATEDIFF(day, GETDATE(), O.VisitbackDate2) BETWEEN 0 AND 7)
GO

-- Lists the members whose driving-licence annual check is due.
CREATE PROCEDURE Remind_DrivingLicenseAnnualDate
AS
SELECT MemberID, FirstName + LastName AS [客户姓名], Mobile, DrivingLicense, NextDLAnnualDate FROM Member
WHERE DATEDIFF(day, GETDATE(), NextDLAnnualDate) BETWEEN 0 AND 7
GO

-- Lists the cards holding points whose validity ends soon.
CREATE PROCEDURE Remind_IntegralLimitDate
AS
SELECT C.CardNo, M.MemberID, M.FirstName + M.LastName AS [客户姓名], M.Mobile, C.BalanceIntegral, C.EndDate
FROM CardInfo C INNER JOIN Member M ON C.MemberID = M.MemberID
WHERE C.BalanceIntegral > 0 AND DATEDIFF(day, GETDATE(), C.EndDate) BETWEEN 0 AND 7
GO

-- Marks a member's reminder (Model, ActualDate) as handled.
CREATE PROCEDURE InsertRemindedRecord
    @Model nvarchar(50),
    @MemberID int,
    @Creator nvarchar(50),
    @IsAutomatic bit,
    @ActualDate datetime,
    @IsCall bit,
    @IsSms bit,
    @CallDate datetime,
    @SmsDate datetime,
    @IsCallVerified bit,
    @CallDate2 datetime = NULL,
    @CallDate3 datetime = NULL
AS
INSERT INTO RemindedRecord (Model, MemberID, Creator, IsAutomatic, ActualDate, IsCall, IsSms, CallDate, SmsDate, IsCallVerified, CallDate2, CallDate3)
VALUES (@Model, @MemberID, @Creator, @IsAutomatic, @ActualDate, @IsCall, @IsSms, @CallDate, @SmsDate, @IsCallVerified, @CallDate2, @CallDate3)
GO

-- Undoes the member's handled reminders of that Model.
CREATE PROCEDURE DelRemindedRecord
    @Model nvarchar(50),
    @MemberID int
AS
DELETE FROM RemindedRecord WHERE Model = @Model AND MemberID = @MemberID
GO

-- The reservations linked to a handled reminder (AddRemindReserve).
CREATE PROCEDURE USP_GetMemberReserveByRemind
    @Model nvarchar(50),
    @MemberID int,
    @ActualDate datetime
AS
SELECT R.* FROM MemberReserve R INNER JOIN RemindedRecord D ON R.ReserveID = D.ReserveID
WHERE D.Model = @Model AND D.MemberID = @MemberID AND D.ActualDate = @ActualDate
GO

-- The member's opinions taken on the day of the reminder.
CREATE PROCEDURE USP_GetMemberOpinionByRemind
    @Model nvarchar(50),
    @MemberID int,
    @ActualDate datetime
AS
SELECT * FROM MemberOpinion
WHERE MemberID = @MemberID AND DATEDIFF(day, @ActualDate, OpinionTime) = 0
GO
