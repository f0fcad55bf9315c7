-- The views the DAL selects from, each with the columns it reads under the names it uses.
-- View names are case-insensitive: View_CardInfo and VIEW_CardInfo are one view.

-- Members, for car dealers (USP_GetView_Member).
CREATE VIEW View_Member AS
SELECT Member.*, Organization.OrganizationName AS [所属分店]
FROM Member LEFT JOIN Organization ON Member.OID = Organization.OrganizationID
GO

-- Members, for the other trades (no car columns).
CREATE VIEW View_MemberCateringIndustry AS
SELECT Member.MemberID, Member.OID, Member.FirstName, Member.LastName, Member.NickName, Member.IDCard,
    Member.Sex, Member.BirthDate, Member.MemberType, Member.Address, Member.City, Member.Province,
    Member.Mobile, Member.Mobile2, Member.WorkTel, Member.HomeTel, Member.Email, Member.QQ,
    Member.Remark, Member.SaleMan, Member.RegistrationDate, Member.Company, Member.IsCompany,
    Organization.OrganizationName AS [所属分店]
FROM Member LEFT JOIN Organization ON Member.OID = Organization.OrganizationID
GO

-- Cards with their member, type and branch; [卡号] is the card number (joined with View_ActivityDetail.[会员卡号]).
CREATE VIEW View_CardInfo AS
SELECT CardInfo.CardNo AS [卡号], CardInfo.*,
    CONCAT(Member.FirstName, Member.LastName) AS [会员姓名], Member.Mobile,
    CardType.CardTypeName, CardType.CardLevel, Organization.OrganizationName AS [所属分店]
FROM CardInfo LEFT JOIN Member ON CardInfo.MemberID = Member.MemberID
    LEFT JOIN CardType ON CardInfo.CardTypeCode = CardType.TypeCode
    LEFT JOIN Organization ON CardInfo.OID = Organization.OrganizationID
GO

-- Attendees of member activities, one row a card of the attendee.
CREATE VIEW View_ActivityDetail AS
SELECT MemberActivity.ActivityID, MemberActivity.ActivityTheme, MemberActivity.ActivityContent,
    MemberActivity.ActivityType, MemberActivity.ActivityDate, MemberActivity.ActivityPlace,
    MemberActivity.BeginTime, MemberActivity.EndTime, MemberActivity.Principal, MemberActivity.Integral,
    CardInfo.CardNo AS [会员卡号]
FROM Attendee INNER JOIN MemberActivity ON Attendee.ActivityID = MemberActivity.ActivityID
    INNER JOIN CardInfo ON Attendee.MemberID = CardInfo.MemberID
GO

-- Recharges with the shop of the recharge (InMoneyOID) and of the member (MemberOID).
CREATE VIEW VIEW_CardInMoney AS
SELECT CardInMoney.*, CardInMoney.OID AS InMoneyOID, Member.OID AS MemberOID,
    CardInfo.CustomerName, Member.MemberID
FROM CardInMoney LEFT JOIN CardInfo ON CardInMoney.CardNo = CardInfo.CardNo
    LEFT JOIN Member ON CardInfo.MemberID = Member.MemberID
GO

-- Members with their cards, for the recharge-gift list.
CREATE VIEW View_RestoreGiven AS
SELECT Organization.OrganizationName AS [所属分店],
    CONCAT(Member.FirstName, Member.LastName) AS [会员姓名],
    CardInfo.CardNo AS [卡号], Member.OID, CardInfo.CardNo, Member.Mobile, Member.MemberID
FROM Member LEFT JOIN CardInfo ON Member.MemberID = CardInfo.MemberID
    LEFT JOIN Organization ON Member.OID = Organization.OrganizationID
GO

CREATE VIEW VIEW_CardUpgrade AS
SELECT CardUpgrade.*, CardInfo.CustomerName
FROM CardUpgrade LEFT JOIN CardInfo ON CardUpgrade.CardNo = CardInfo.CardNo
GO

CREATE VIEW VIEW_CardIntegralAdjust AS
SELECT CardIntegralAdjust.*, CardInfo.CustomerName
FROM CardIntegralAdjust LEFT JOIN CardInfo ON CardIntegralAdjust.CardNo = CardInfo.CardNo
GO

CREATE VIEW VIEW_EmployeeInfo AS
SELECT EmployeeInfo.*, Organization.OrganizationName
FROM EmployeeInfo LEFT JOIN Organization ON EmployeeInfo.OID = Organization.OrganizationID
GO

-- Consumptions: for car dealers (with the car), for the other trades, for catering.
CREATE VIEW View_CardConsume AS
SELECT CardConsume.*, CardInfo.CustomerName, Member.CarNo
FROM CardConsume LEFT JOIN CardInfo ON CardConsume.CardNo = CardInfo.CardNo
    LEFT JOIN Member ON CardInfo.MemberID = Member.MemberID
GO

CREATE VIEW View_CardConsumeDetail AS
SELECT CardConsume.*, CardInfo.CustomerName, Organization.OrganizationName
FROM CardConsume LEFT JOIN CardInfo ON CardConsume.CardNo = CardInfo.CardNo
    LEFT JOIN Organization ON CardConsume.OID = Organization.OrganizationID
GO

CREATE VIEW View_CardConsumeCateringIndustry AS
SELECT CardConsume.*, CardInfo.CustomerName
FROM CardConsume LEFT JOIN CardInfo ON CardConsume.CardNo = CardInfo.CardNo
GO

-- Service items by trade; the branch column is named as ServiceItem.GetList filters it.
CREATE VIEW View_ServiceItem AS
SELECT ServiceItem.ItemCode, ServiceItem.OID, ServiceItem.ItemType, ServiceItem.ItemName,
    ServiceItem.ItemPrice, ServiceItem.ItemNumber, ServiceItem.IntegralRate, ServiceItem.Unit,
    ServiceItem.Remark, ServiceItem.VIPSpecialOffer, ServiceItem.BarCode, ServiceItem.GroupPrice,
    ServiceItem.IniGivenUsedPercent, ServiceItem.InMoneyGivenUsedPercent, ServiceItem.ConsumeGivenUsedPercent,
    ServiceItem.PeriodOfValidity, ServiceItem.OID AS [分公司编号]
FROM ServiceItem
GO

CREATE VIEW View_ServiceItemClothing AS
SELECT ServiceItem.*, ServiceItem.OID AS [分公司编号]
FROM ServiceItem
GO

CREATE VIEW View_ServiceItemTrainingCourse AS
SELECT ServiceItem.*, ServiceItem.OID AS [分店编号]
FROM ServiceItem
GO

CREATE VIEW View_ServiceItem_baobao AS
SELECT ServiceItem.*, ServiceItem.OID AS [分店编号]
FROM ServiceItem
GO
