-- The tables of the membership-card database, one CREATE TABLE per table, in T-SQL.
-- Columns are those the DAL (src/*.cs) and its stored procedures name; money is decimal(18,2),
-- flags bit, dates datetime, Chinese text nvarchar, codes varchar.
-- Columns that a reader casts without a DBNull check are NOT NULL with a DEFAULT.

-- Members (customers, car owners).
CREATE TABLE Member (
    MemberID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    OID int NOT NULL DEFAULT (0),
    FirstName nvarchar(50) NULL,
    LastName nvarchar(50) NULL,
    NickName nvarchar(50) NULL,
    IDCard nvarchar(50) NULL,
    Sex nvarchar(1) NULL,
    BirthDate smalldatetime NULL,
    [Password] nvarchar(100) NULL,
    MemberType nvarchar(50) NULL,
    Address nvarchar(500) NULL,
    City nvarchar(50) NULL,
    Province nvarchar(50) NULL,
    LinkMan nvarchar(50) NULL,
    PostalCode nvarchar(50) NULL,
    Department nvarchar(50) NULL,
    [Position] nvarchar(50) NULL,
    Mobile nvarchar(50) NULL,
    Mobile2 varchar(50) NULL,
    WorkTel nvarchar(50) NULL,
    WorkTelExt nvarchar(50) NULL,
    HomeTel nvarchar(50) NULL,
    Email nvarchar(50) NULL,
    Remark nvarchar(500) NULL,
    SaleMan nvarchar(50) NULL,
    CarType nvarchar(50) NULL,
    CarNo nvarchar(50) NULL,
    CarVinNo nvarchar(50) NULL,
    CarColor nvarchar(50) NULL,
    CarTakeDate smalldatetime NULL,
    CarFirstDate smalldatetime NULL,
    CarInsureOverdue smalldatetime NULL,
    FileCode varchar(50) NULL,
    QQ varchar(50) NULL,
    TypeOfCar varchar(50) NULL,
    Design varchar(50) NULL,
    Engine varchar(50) NULL,
    TransmissionCase varchar(50) NULL,
    TrimColor varchar(50) NULL,
    KeyType varchar(50) NULL,
    Insure varchar(100) NULL,
    InspectionMonth varchar(50) NULL,
    RegistrationDate datetime NULL,
    LinkManTel varchar(50) NULL,
    LinkManMobile varchar(50) NULL,
    Introducer varchar(50) NULL,
    Fax varchar(50) NULL,
    AutoMatic varchar(50) NULL,
    SaleShop varchar(50) NULL,
    NextMaintenanceDate datetime NULL,
    ComeFrom varchar(50) NULL,
    Interest varchar(100) NULL,
    NextMaintenance decimal(18,2) NOT NULL DEFAULT (0),
    Warranty datetime NULL,
    WarrantyCourse int NULL,
    AnnualDate datetime NULL,
    ToFactoryDate datetime NULL,
    Photo image NULL,
    Displacement decimal(18,2) NULL,
    Application varchar(50) NULL,
    [Level] varchar(50) NULL,
    CarRemark varchar(500) NULL,
    LastCourse decimal(18,2) NULL,
    LinkManFax varchar(50) NULL,
    LinkManAddress varchar(500) NULL,
    TransmissionCaseType varchar(50) NULL,
    DayOfDelivery datetime NULL,
    LastMaintenanceDate1 datetime NULL,
    LastMaintenance1 decimal(18,2) NULL,
    LastMaintenanceDate2 datetime NULL,
    LastMaintenance2 decimal(18,2) NULL,
    ForeBaffleType varchar(50) NULL,
    ForeQuarterBaffleType varchar(50) NULL,
    RearFlankBaffleType varchar(50) NULL,
    BackBaffleType varchar(50) NULL,
    DrivingLicense varchar(10) NULL,
    NextDLAnnualDate datetime NULL,
    Company varchar(100) NULL,
    IsCompany bit NULL,
    Modifier varchar(50) NULL,
    Computer varchar(50) NULL
)
GO

-- Branches (shops). The caller chooses OrganizationID (Exists, then Add).
CREATE TABLE Organization (
    OrganizationID int NOT NULL PRIMARY KEY,
    OrganizationName nvarchar(50) NULL,
    OrganizationType nvarchar(50) NULL,
    Address nvarchar(50) NULL,
    City nvarchar(50) NULL,
    Province nvarchar(50) NULL,
    Country nvarchar(50) NULL,
    ContactPerson nvarchar(50) NULL,
    [Position] nvarchar(50) NULL,
    Phone nvarchar(50) NULL,
    Fax nvarchar(50) NULL,
    Email nvarchar(50) NULL,
    PostalCode nvarchar(50) NULL,
    Remark nvarchar(150) NULL,
    IsHomeOffice bit NOT NULL DEFAULT (0),
    BeginTime varchar(50) NULL,
    EndTime varchar(50) NULL,
    Area nvarchar(50) NULL
)
GO

CREATE TABLE ChinaCity (
    CityName nvarchar(50) NOT NULL,
    CityPostCode varchar(6) NOT NULL,
    CitySimple nvarchar(50) NULL
)
GO

-- Card types (levels).
CREATE TABLE CardType (
    TypeCode int NOT NULL PRIMARY KEY,
    CardTypeName nvarchar(50) NULL,
    CardLevel nvarchar(50) NULL,
    CardMoney int NOT NULL DEFAULT (0),
    CardUpMoney int NULL,
    CardUpOweIntegral int NULL,
    CardUpConsuMoney int NULL,
    OneTimeConsumeIntegral int NULL,
    CardUpInMoney int NULL,
    CardUpInMoney2 int NULL,
    YearFee decimal(18,2) NOT NULL DEFAULT (0),
    DiscountByYearFee bit NOT NULL DEFAULT (0),
    PeriodOfValidity int NOT NULL DEFAULT (0),
    POVUnit nvarchar(2) NULL,
    YearFeeIntegral int NOT NULL DEFAULT (0),
    CardUpDeductIntegral int NOT NULL DEFAULT (0),
    Discount decimal(18,2) NOT NULL DEFAULT (1)
)
GO

-- Discount and points of each consume item under a card type.
CREATE TABLE ConsumeItem (
    CardType int NOT NULL,
    ConsumeItem nvarchar(50) NOT NULL,
    Discount decimal(18,2) NOT NULL DEFAULT (1),
    Integral decimal(18,2) NOT NULL DEFAULT (0),
    PRIMARY KEY (CardType, ConsumeItem)
)
GO

-- Member cards. Balances are NOT NULL: the DAL and the procedures add to them.
CREATE TABLE CardInfo (
    CardNo varchar(50) NOT NULL PRIMARY KEY,
    MemberID int NULL,
    CardTypeCode int NOT NULL DEFAULT (0),
    IniIntegral int NOT NULL DEFAULT (0),
    SumIntegral decimal(18,2) NOT NULL DEFAULT (0),
    BalanceIntegral decimal(18,2) NOT NULL DEFAULT (0),
    SumInMoney int NOT NULL DEFAULT (0),
    BalanceMoney decimal(18,2) NOT NULL DEFAULT (0),
    SumGiven decimal(18,2) NOT NULL DEFAULT (0),
    BalanceGiven decimal(18,2) NOT NULL DEFAULT (0),
    GivenMoneyByConsume decimal(18,2) NULL,
    TotalConsume decimal(18,2) NOT NULL DEFAULT (0),
    NoduleNumber int NULL,
    StartDate datetime NULL,
    EndDate datetime NULL,
    IsVaild bit NOT NULL DEFAULT (1),
    IsLoss bit NOT NULL DEFAULT (0),
    IsUntread bit NOT NULL DEFAULT (0),
    Remark nvarchar(500) NOT NULL DEFAULT (''),
    InitiateMode nvarchar(50) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    Creator varchar(50) NULL,
    CustomerName nvarchar(50) NULL,
    SaleMan nvarchar(50) NULL,
    DiscountByYearFee bit NOT NULL DEFAULT (0),
    YearFee decimal(18,2) NOT NULL DEFAULT (0),
    DateOfPayment datetime NULL,
    GivenPeriodOfValidity datetime NULL,
    OID int NOT NULL DEFAULT (0),
    ICCardID varchar(50) NULL,
    [Password] varchar(100) NULL,
    Password2 varchar(100) NULL,
    Deposit decimal(18,2) NULL
)
GO

-- Join (secondary) cards of a main card.
CREATE TABLE CardInfoJoin (
    JoinCard varchar(50) NOT NULL PRIMARY KEY,
    -- a join card follows its main card to a new number (replenished or replaced card)
    MainCard varchar(50) NOT NULL REFERENCES CardInfo(CardNo) ON UPDATE CASCADE,
    IsLoss bit NOT NULL DEFAULT (0)
)
GO

-- Administrator cards.
CREATE TABLE CRM_T_AdminCard (
    CardNo varchar(50) NOT NULL PRIMARY KEY
)
GO

-- Card numbers issued (printed); a new card's number must be here.
CREATE TABLE CardNoList (
    DecryptionCardNo varchar(50) NOT NULL PRIMARY KEY
)
GO

-- Card history; ID is the branch's OrgID followed by dbo.fn_GetMaxNum('CardRevisionHistory', OrgID).
CREATE TABLE CardRevisionHistory (
    ID varchar(50) NOT NULL PRIMARY KEY,
    Variable nvarchar(50) NULL,
    CardNo varchar(50) NULL,
    IsMainCard bit NOT NULL DEFAULT (1),
    Remark nvarchar(500) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    Creator varchar(50) NULL,
    OID int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE CardRevisionHistoryOfResetCard (
    OldCardNo varchar(50) NULL,
    OperateType nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
    Deposite decimal(18,2) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    Creator varchar(50) NULL,
    OID int NULL,
    NewCardNo varchar(50) NULL,
    BalanceGiven decimal(18,2) NULL,
    BalanceIntegral decimal(18,2) NULL,
    BalanceMoney decimal(18,2) NULL
)
GO

CREATE TABLE CardPause (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NOT NULL,
    PauseDate datetime NOT NULL
)
GO

CREATE TABLE SysLog (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Infomation nvarchar(1000) NULL,
    OperateModule nvarchar(50) NULL,
    OperateMan nvarchar(100) NULL,
    OperateTime datetime NOT NULL DEFAULT (getdate())
)
GO

-- System settings, one row a KeyWord (db/data.sql holds the keys the DAL reads).
CREATE TABLE SysSeting (
    KeyWord varchar(50) NOT NULL PRIMARY KEY,
    [Value] nvarchar(500) NOT NULL DEFAULT ('')
)
GO

-- Running numbers per table and branch. RunningNumber is the next free number:
-- CardInfo.Untread inserts it as the new CardInMoney.ID; the trigger on CardInMoney advances it.
CREATE TABLE TableRunningNumber (
    TableName varchar(50) NOT NULL,
    OID int NOT NULL,
    RunningNumber int NOT NULL DEFAULT (1),
    PRIMARY KEY (TableName, OID)
)
GO

-- Recharges. ID is not an identity: CardInfo.Untread inserts it from TableRunningNumber.
CREATE TABLE CardInMoney (
    ID int NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    InMoney int NOT NULL DEFAULT (0),
    InType nvarchar(50) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    Creator varchar(50) NULL,
    Remark nvarchar(200) NULL,
    Given decimal(18,2) NOT NULL DEFAULT (0),
    ProposalID int NOT NULL DEFAULT (0),
    NoduleNumber int NULL,
    CardInMoneyTemporary varchar(50) NULL,
    BillNo varchar(50) NULL,
    Computer varchar(50) NULL,
    InMoneyCardNo varchar(50) NULL,
    IsChargeClass int NOT NULL DEFAULT (0),
    SaleMan varchar(50) NULL,
    IsCancel bit NOT NULL DEFAULT (0),
    IsMerge bit NOT NULL DEFAULT (0),
    CardProposalID int NOT NULL DEFAULT (0)
)
GO

-- Keeps the branches' CardInMoney running numbers above every ID taken, also when CardInfo.Untread takes one.
CREATE TRIGGER TR_CardInMoney_RunningNumber ON CardInMoney AFTER INSERT
AS
    UPDATE TableRunningNumber SET RunningNumber = (SELECT MAX(ID) + 1 FROM CardInMoney)
    WHERE TableName = 'CardInMoney' AND RunningNumber <= (SELECT MAX(ID) FROM CardInMoney)
GO

-- Recharge requests waiting for approval (Status: 0 pending, 1 approved, 2 cancelled).
CREATE TABLE CardInMoneyTemporary (
    ID varchar(50) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    InMoney int NOT NULL DEFAULT (0),
    InType nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
    Given decimal(18,2) NOT NULL DEFAULT (0),
    ProposalID int NOT NULL DEFAULT (0),
    NoduleNumber int NULL,
    [Status] int NOT NULL DEFAULT (0),
    Operator varchar(50) NULL,
    Computer varchar(50) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    ApprovalMan varchar(50) NULL,
    ApprovalDate datetime NULL
)
GO

-- Card level changes.
CREATE TABLE CardUpgrade (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    OldLevel nvarchar(50) NULL,
    NewLevel nvarchar(50) NULL,
    UpgradeType nvarchar(50) NULL,
    IsUpgrade bit NOT NULL DEFAULT (1),
    Reason nvarchar(50) NULL,
    Remark nvarchar(50) NULL,
    CreateDate smalldatetime NOT NULL DEFAULT (getdate()),
    Creator varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    AssociatedID varchar(50) NULL
)
GO

-- Recharge-gift promotion plans.
CREATE TABLE Proposal (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ProposalName nvarchar(50) NULL,
    Prestore decimal(18,2) NOT NULL DEFAULT (0),
    Given decimal(18,2) NOT NULL DEFAULT (0),
    IfStepByStep bit NOT NULL DEFAULT (0),
    NumberOfPeriods int NULL,
    CollectedBalancesDate nvarchar(50) NULL,
    PeriodOfValidity nvarchar(50) NULL,
    [Condition] nvarchar(200) NULL,
    IfSMS bit NOT NULL DEFAULT (0),
    DeferredCondition nvarchar(200) NULL,
    IfDefer bit NOT NULL DEFAULT (0),
    DeferredDays nvarchar(50) NULL,
    ProposalEndDate datetime NULL,
    Remark nvarchar(200) NULL,
    OperateDate datetime NULL,
    Operator nvarchar(50) NULL,
    IsMerge bit NOT NULL DEFAULT (0),
    OID int NOT NULL DEFAULT (0),
    IsValid int NOT NULL DEFAULT (1),
    EffectedTime datetime NULL DEFAULT (getdate())
)
GO

-- Gift conditions of a plan (ConditionalSentence is a SQL condition text).
CREATE TABLE ConditionOfGiven (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ConditionType nvarchar(50) NULL,
    ConditionalSentence nvarchar(max) NULL,
    ProposalID int NOT NULL DEFAULT (0),
    IfInvocation bit NOT NULL DEFAULT (0),
    Remark nvarchar(200) NULL,
    OperateDate datetime NULL,
    Operator nvarchar(50) NULL
)
GO

-- Gift validity extensions of a recharge.
CREATE TABLE ExtandDays (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    RechargeID int NOT NULL,
    PeriodOfValidity datetime NULL
)
GO

-- Initial gifts; ID is the branch's OrgID followed by dbo.fn_GetMaxNum6('IniPresent', OrgID).
CREATE TABLE IniPresent (
    ID varchar(50) NOT NULL PRIMARY KEY,
    MemberID int NULL,
    GivenMoney decimal(18,2) NOT NULL DEFAULT (0),
    PeriodOfValidity nvarchar(50) NULL,
    ComboID nvarchar(50) NULL,
    Proposer nvarchar(50) NULL,
    [Status] nvarchar(50) NULL,
    CardTypeCode int NULL,
    IniIntegral int NOT NULL DEFAULT (0),
    InitiateMode nvarchar(50) NULL,
    StartDate datetime NULL,
    EndDate datetime NULL,
    MemberGroupID nvarchar(50) NULL,
    IntroCardNo nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
    SaleMan nvarchar(50) NULL,
    Operator nvarchar(50) NULL,
    OperateTime datetime NULL,
    BalanceGivenMoney decimal(18,2) NULL,
    IsMerge bit NOT NULL DEFAULT (0),
    ManagerAutograph nvarchar(50) NULL,
    FinanceAutograph nvarchar(50) NULL
)
GO

-- Consume items an initial gift may be used on.
CREATE TABLE IniPresentUseType (
    UseType2 nvarchar(50) NULL,
    UseType1 nvarchar(50) NULL,
    ConsumeItem nvarchar(50) NULL,
    IniPresent varchar(50) NOT NULL
)
GO

-- Consumptions.
CREATE TABLE CardConsume (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    BillNo varchar(50) NULL,
    IsIntegral bit NOT NULL DEFAULT (0),
    Integral decimal(18,2) NOT NULL DEFAULT (0),
    SumFee decimal(18,2) NOT NULL DEFAULT (0),
    DiscountFee decimal(18,2) NOT NULL DEFAULT (0),
    Remark nvarchar(50) NULL,
    Creator varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    SaleMan varchar(50) NULL,
    PayType nvarchar(50) NULL,
    GivenPart decimal(18,2) NOT NULL DEFAULT (0),
    IsUndo bit NOT NULL DEFAULT (0),
    ServiceType nvarchar(50) NULL,
    CurrentCourse decimal(18,2) NOT NULL DEFAULT (0),
    BalanceMoney decimal(18,2) NOT NULL DEFAULT (0),
    BalanceIntegral decimal(18,2) NOT NULL DEFAULT (0),
    MaintenanceBillNo varchar(50) NULL,
    SourceDB varchar(50) NULL,
    CardTypeCode int NULL,
    DiscountPrice decimal(18,2) NOT NULL DEFAULT (0),
    NoduleNumber int NULL,
    CardConsumeTemporaryID int NULL,
    IniGivenPart decimal(18,2) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate())
)
GO

-- Item lines of a consumption bill.
CREATE TABLE CardConsumeItem (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    BillNo varchar(50) NOT NULL,
    CardNo varchar(50) NULL,
    ItemCode varchar(50) NULL,
    ItemType nvarchar(50) NULL,
    ItemName nvarchar(50) NULL,
    Times int NOT NULL DEFAULT (0),
    Price decimal(18,2) NOT NULL DEFAULT (0)
)
GO

-- Pending consumptions (confirmed by an SA, waiting for the cashier or a group-price approval).
CREATE TABLE CardConsumeTemporary (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    BillNo varchar(50) NULL,
    IsIntegral bit NOT NULL DEFAULT (0),
    Integral decimal(18,2) NOT NULL DEFAULT (0),
    SumFee decimal(18,2) NOT NULL DEFAULT (0),
    DiscountFee decimal(18,2) NOT NULL DEFAULT (0),
    Remark nvarchar(50) NULL,
    Creator varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    SA varchar(50) NULL,
    IsUndo bit NOT NULL DEFAULT (0),
    ServiceType nvarchar(50) NULL,
    CurrentCourse decimal(18,2) NOT NULL DEFAULT (0),
    DiscountPrice decimal(18,2) NOT NULL DEFAULT (0),
    IniGivenPart decimal(18,2) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    ApprovalState int NOT NULL DEFAULT (0),
    ApprovalMan varchar(50) NULL,
    ApprovalDate datetime NULL,
    Computer varchar(50) NULL
)
GO

-- Service items (ItemCode per branch OID).
CREATE TABLE ServiceItem (
    ItemCode varchar(50) NOT NULL,
    OID int NOT NULL DEFAULT (0),
    ItemType nvarchar(50) NULL,
    ItemName nvarchar(50) NULL,
    ItemPrice decimal(18,2) NOT NULL DEFAULT (0),
    ItemNumber int NULL,
    IntegralRate decimal(18,2) NOT NULL DEFAULT (0),
    Unit nvarchar(20) NULL,
    Remark nvarchar(50) NULL,
    VIPSpecialOffer decimal(18,2) NULL,
    BarCode varchar(50) NULL,
    Creator varchar(50) NULL,
    Computer varchar(50) NULL,
    StyleID varchar(50) NULL,
    SizeID varchar(50) NULL,
    ColorID varchar(50) NULL,
    GroupPrice decimal(18,2) NULL,
    IniGivenUsedPercent decimal(18,2) NULL,
    InMoneyGivenUsedPercent decimal(18,2) NULL,
    ConsumeGivenUsedPercent decimal(18,2) NULL,
    PeriodOfValidity datetime NULL,
    GenerateTime datetime NULL DEFAULT (getdate())
)
GO

-- Service items granted to a card type.
CREATE TABLE CardServiceItem (
    TypeCode int NOT NULL,
    ServiceItem int NOT NULL,
    Times int NOT NULL DEFAULT (0),
    Overdue smalldatetime NULL,
    PRIMARY KEY (TypeCode, ServiceItem)
)
GO

-- Service items of a card and how often each was used.
CREATE TABLE CardServiceTimes (
    CardNo varchar(50) NOT NULL,
    ServiceItemId varchar(50) NOT NULL,
    Times int NOT NULL DEFAULT (0),
    ServiceTimes int NULL
)
GO

-- Items given with a consumption.
CREATE TABLE CardPresentedItem (
    ConsumeBillNo varchar(50) NOT NULL,
    ItemName nvarchar(50) NULL,
    ItemType nvarchar(50) NULL,
    Times int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE PresntServiceRecord (
    BillNo varchar(50) NOT NULL,
    PresentType nvarchar(50) NULL,
    PresentProject nvarchar(50) NULL,
    UsedTime datetime NULL,
    PresentAmount decimal(18,2) NOT NULL DEFAULT (0),
    BalanceAmount decimal(18,2) NOT NULL DEFAULT (0)
)
GO

-- Service packages (combos) and their items.
CREATE TABLE Combo (
    ID varchar(50) NOT NULL PRIMARY KEY,
    ComboName nvarchar(50) NULL,
    PeriodOfValidity int NOT NULL DEFAULT (0),
    Unit nvarchar(2) NULL,
    [Status] int NOT NULL DEFAULT (1),
    Operator varchar(50) NULL,
    OperateTime datetime NOT NULL DEFAULT (getdate())
)
GO

CREATE TABLE ComboService (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ComboID varchar(50) NOT NULL,
    ItemCode varchar(50) NULL,
    ItemType nvarchar(50) NULL,
    ItemName nvarchar(50) NULL,
    Times int NOT NULL DEFAULT (0)
)
GO

-- Combos sold with a card type.
CREATE TABLE CardTypeCombo (
    ComboID varchar(50) NOT NULL,
    CardTypeCode int NOT NULL,
    Price decimal(18,2) NULL,
    Integral int NULL,
    UsefullLife int NULL,
    UsefullLifeUnit nvarchar(2) NULL
)
GO

-- Package sales; SalesPackageID of CardComboService is their ID.
CREATE TABLE RecordSalesPackage (
    ID varchar(50) NOT NULL PRIMARY KEY,
    BillNo varchar(50) NULL,
    CardNo varchar(50) NULL,
    ComboID varchar(50) NULL,
    CourseCount int NOT NULL DEFAULT (1),
    SalesMoney decimal(18,2) NOT NULL DEFAULT (0),
    OID int NOT NULL DEFAULT (0),
    Operator varchar(50) NULL,
    Computer varchar(50) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate())
)
GO

-- Count-based services a card bought with a package.
CREATE TABLE CardComboService (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    SalesPackageID varchar(50) NOT NULL,
    CardNo varchar(50) NULL,
    ComboID varchar(50) NULL,
    ItemCode varchar(50) NULL,
    ItemType nvarchar(50) NULL,
    ItemName nvarchar(50) NULL,
    Times int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE CardIntegralAdjust (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    Integral int NOT NULL DEFAULT (0),
    AdjustType nvarchar(50) NULL,
    Reason nvarchar(50) NULL,
    CreateDate smalldatetime NOT NULL DEFAULT (getdate()),
    CreatorId nvarchar(50) NULL,
    Remark nvarchar(50) NULL,
    OID int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE IntegralAdjustType (
    TypeID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TypeName nvarchar(50) NULL,
    Integral int NOT NULL DEFAULT (0),
    Remark nvarchar(100) NULL
)
GO

-- Point-clearing runs (Status: 1 prepared, 2 cleared, 3 rolled back) and the per-card backup of each.
CREATE TABLE IntegralClearedRecord (
    ID varchar(50) NOT NULL PRIMARY KEY,
    EndIntegralDate datetime NULL,
    [Status] int NOT NULL DEFAULT (1),
    Operator varchar(50) NULL,
    Computer varchar(50) NULL,
    OperateTime datetime NOT NULL DEFAULT (getdate())
)
GO

CREATE TABLE IntegralClearedBackup (
    IntegralClearedRecordID varchar(50) NOT NULL,
    CardNo varchar(50) NOT NULL,
    BalanceIntegral decimal(18,2) NOT NULL DEFAULT (0),
    ClearedIntegral decimal(18,2) NOT NULL DEFAULT (0)
)
GO

-- Cashier shift handovers.
CREATE TABLE HandOver (
    Cashier varchar(50) NULL,
    TotalConsumeCash decimal(18,2) NOT NULL DEFAULT (0),
    TotalInMoneyCash decimal(18,2) NOT NULL DEFAULT (0),
    TotalConsumeCredit decimal(18,2) NOT NULL DEFAULT (0),
    TotalInMoneyCredit decimal(18,2) NOT NULL DEFAULT (0),
    TotalConsumeCheck decimal(18,2) NOT NULL DEFAULT (0),
    TotalInMoneyCheck decimal(18,2) NOT NULL DEFAULT (0),
    TotalConsumeCard decimal(18,2) NOT NULL DEFAULT (0),
    WorkBeginTime datetime NULL,
    WorkEndTime datetime NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate())
)
GO

-- Traffic violations, and the copy kept for the second CRM database.
CREATE TABLE BreakTheRules (
    ID varchar(50) NOT NULL PRIMARY KEY,
    CarNo nvarchar(50) NULL,
    CarType nvarchar(50) NULL,
    IllegalDate datetime NULL,
    IllegalCode varchar(50) NULL,
    injuria nvarchar(500) NULL,
    IllegalAddress nvarchar(200) NULL,
    HandlingSites nvarchar(200) NULL,
    Hotline varchar(50) NULL,
    DocumentCategories nvarchar(50) NULL,
    DocumentNo varchar(50) NULL,
    [Money] decimal(18,2) NULL,
    SendMessagesAmount int NULL
)
GO

CREATE TABLE DealwithBreRules (
    ID varchar(50) NOT NULL PRIMARY KEY,
    CarNo nvarchar(50) NULL,
    CarType nvarchar(50) NULL,
    IllegalDate datetime NULL,
    IllegalCode varchar(50) NULL,
    injuria nvarchar(500) NULL,
    IllegalAddress nvarchar(200) NULL,
    HandlingSites nvarchar(200) NULL,
    Hotline varchar(50) NULL,
    DocumentCategories nvarchar(50) NULL,
    DocumentNo varchar(50) NULL,
    [Money] decimal(18,2) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    OID int NOT NULL DEFAULT (0)
)
GO

-- SMS templates.
CREATE TABLE Smscontent (
    SmsId int NOT NULL PRIMARY KEY,
    Smscontent nvarchar(500) NULL
)
GO

-- Cars of a member (car dealers).
CREATE TABLE CarInfo (
    MemberID int NOT NULL,
    CarNo nvarchar(50) NULL,
    CarVinNo varchar(50) NULL
)
GO

-- Customer groups and their members.
CREATE TABLE MemberGroup (
    GroupID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    GroupName nvarchar(50) NULL
)
GO

CREATE TABLE GroupAddMember (
    GroupID int NOT NULL,
    MemberID int NOT NULL,
    PRIMARY KEY (GroupID, MemberID)
)
GO

-- Reminders marked as handled; ReserveID links a reservation made for the reminder (AddRemindReserve).
CREATE TABLE RemindedRecord (
    Model nvarchar(50) NOT NULL,
    MemberID int NOT NULL,
    Creator nvarchar(50) NULL,
    IsAutomatic bit NOT NULL DEFAULT (0),
    ActualDate datetime NULL,
    IsCall bit NOT NULL DEFAULT (0),
    IsSms bit NOT NULL DEFAULT (0),
    CallDate datetime NULL,
    SmsDate datetime NULL,
    IsCallVerified bit NOT NULL DEFAULT (0),
    CallDate2 datetime NULL,
    CallDate3 datetime NULL,
    ReserveID int NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate())
)
GO

-- Phone calls (written by the telephone system).
CREATE TABLE CallRecord (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    CallTime datetime NULL,
    EndTime datetime NULL,
    CallManID nvarchar(50) NULL,
    CalledManID varchar(50) NULL,
    OutCode varchar(50) NULL
)
GO

CREATE TABLE MaintenanceRecord (
    ID uniqueidentifier NOT NULL PRIMARY KEY,
    MemberID int NOT NULL,
    MaintenanceDate datetime NULL,
    Maintenance decimal(18,2) NULL,
    LastMaintenanceDate1 datetime NULL,
    LastMaintenance1 decimal(18,2) NULL,
    LastMaintenanceDate2 datetime NULL,
    LastMaintenance2 decimal(18,2) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    Creator varchar(50) NULL
)
GO

CREATE TABLE OpinionType (
    TypeID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    TypeName nvarchar(50) NOT NULL
)
GO

-- Member opinions (complaints, suggestions) and their handling.
CREATE TABLE MemberOpinion (
    OpinionID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MemberID int NULL,
    ContactNumber varchar(50) NULL,
    OpinionTime datetime NULL,
    OpinionType nvarchar(50) NULL,
    OpinionTheme nvarchar(50) NULL,
    OpinionContent nvarchar(2000) NULL,
    OpinionOperator nvarchar(50) NULL,
    IsHandle bit NOT NULL DEFAULT (0),
    HandleOpinion nvarchar(2000) NULL,
    HandleTime datetime NULL,
    HandleOperator nvarchar(50) NULL,
    IsReturnVisit bit NOT NULL DEFAULT (0),
    ReturnVisitOpinion nvarchar(2000) NULL,
    ReturnVisitTime datetime NULL,
    ReturnVisitOperator nvarchar(50) NULL,
    DestClerk nvarchar(50) NULL,
    SolvePersonnel nvarchar(50) NULL,
    ImportantDegree nvarchar(50) NULL,
    Hope nvarchar(2000) NULL,
    Handling nvarchar(50) NULL,
    Reason1 nvarchar(200) NULL,
    Analyst1 nvarchar(50) NULL,
    Reason2 nvarchar(200) NULL,
    Analyst2 nvarchar(50) NULL,
    Reason3 nvarchar(200) NULL,
    Analyst3 nvarchar(50) NULL,
    Evaluation nvarchar(50) NULL,
    OpinionToEmployee nvarchar(2000) NULL,
    DecisionMaker nvarchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    IsReturnVisit2 bit NOT NULL DEFAULT (0),
    Evaluation2 nvarchar(50) NULL,
    ReturnVisitTime2 datetime NULL,
    ReturnVisitOpinion2 nvarchar(2000) NULL,
    ReturnVisitOperator2 nvarchar(50) NULL,
    OpinionToEmployee2 nvarchar(2000) NULL,
    DecisionMaker2 nvarchar(50) NULL,
    VisitbackDate1 datetime NULL,
    VisitbackDate2 datetime NULL,
    MaintenanceDate datetime NULL,
    Maintenance decimal(18,2) NULL
)
GO

CREATE TABLE MemberReserve (
    ReserveID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MemberID int NULL,
    ContactNumber varchar(50) NULL,
    ServiceItemID varchar(50) NULL,
    ReserveTime datetime NULL,
    IsFinished bit NOT NULL DEFAULT (0),
    OperatorID varchar(50) NULL,
    OperateTime datetime NULL,
    Remark nvarchar(100) NULL,
    ServiceItem nvarchar(100) NULL
)
GO

-- Member activities and their attendees.
CREATE TABLE MemberActivity (
    ActivityID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ActivityTheme nvarchar(100) NULL,
    ActivityContent nvarchar(200) NULL,
    ActivityType nvarchar(50) NULL,
    ActivityDate datetime NULL,
    ActivityPlace nvarchar(100) NULL,
    BeginTime varchar(50) NULL,
    EndTime varchar(50) NULL,
    Principal nvarchar(50) NULL,
    Remark nvarchar(100) NULL,
    OperateTime datetime NULL,
    OperatorID varchar(50) NULL,
    Integral decimal(18,2) NOT NULL DEFAULT (0),
    OID int NOT NULL DEFAULT (0)
)
GO

CREATE TABLE Attendee (
    ActivityID int NOT NULL,
    MemberID int NOT NULL,
    PRIMARY KEY (ActivityID, MemberID)
)
GO

-- Staff.
CREATE TABLE EmployeeInfo (
    EmployeeID nvarchar(50) NOT NULL PRIMARY KEY,
    OID int NOT NULL DEFAULT (0),
    EmployeeName nvarchar(50) NULL,
    Sex nvarchar(1) NULL,
    Phone nvarchar(50) NULL,
    Department nvarchar(50) NULL,
    Headship nvarchar(50) NULL,
    Email nvarchar(50) NULL,
    line nvarchar(50) NULL,
    Mobile nvarchar(50) NULL,
    Remark nvarchar(200) NULL,
    WorkState nvarchar(50) NULL,
    EmployeeCard varchar(50) NULL
)
GO

-- Work status entries of a branch; ID is the OID followed by a 3-digit number.
CREATE TABLE WorkStateOperate (
    ID varchar(50) NOT NULL PRIMARY KEY,
    OperateContent nvarchar(500) NULL,
    Operator varchar(50) NULL,
    OperateTime datetime NOT NULL DEFAULT (getdate())
)
GO

-- Scratch insurance of a card.
CREATE TABLE NickInsurance (
    ID nvarchar(50) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    SumFee decimal(18,2) NOT NULL DEFAULT (0),
    DiscountFee decimal(18,2) NOT NULL DEFAULT (0),
    IsNick bit NOT NULL DEFAULT (0),
    InsuranceAmount decimal(18,2) NOT NULL DEFAULT (0),
    BalanceAmount decimal(18,2) NULL,
    Maturity datetime NULL,
    Sales varchar(50) NULL,
    Creator varchar(50) NULL,
    CreateDate datetime NOT NULL DEFAULT (getdate()),
    EffectiveDate datetime NULL
)
GO

-- Test-drive cards.
CREATE TABLE TestDrive (
    ID int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    MemberID int NOT NULL,
    CardNo varchar(30) NOT NULL UNIQUE,
    [State] int NULL,
    Creator varchar(50) NULL,
    CreateTime datetime NOT NULL DEFAULT (getdate()),
    Modifier varchar(50) NULL,
    ModifyTime datetime NULL,
    BeginDate datetime NULL,
    EndDate datetime NULL
)
GO

CREATE TABLE TrainingCourse (
    ID varchar(50) NOT NULL PRIMARY KEY,
    ItemCode varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    Teacher nvarchar(50) NULL,
    Address nvarchar(300) NULL,
    TrainingTime datetime NULL,
    EndTime datetime NULL,
    Price decimal(18,2) NOT NULL DEFAULT (0),
    Remark nvarchar(300) NULL,
    Operator varchar(50) NULL,
    ActivityName nvarchar(50) NULL
)
GO

-- Wine a member stores, and each store / take-out record.
CREATE TABLE StoreWine (
    ID varchar(50) NOT NULL PRIMARY KEY,
    OID int NOT NULL DEFAULT (0),
    MemberID int NOT NULL,
    StorageCapacity int NOT NULL DEFAULT (0),
    EndDate datetime NULL
)
GO

CREATE TABLE StoreWineRecord (
    OID int NOT NULL DEFAULT (0),
    MemberID int NOT NULL,
    StoreWineID varchar(50) NOT NULL,
    IsStore bit NOT NULL DEFAULT (1),
    StorageCapacity int NOT NULL DEFAULT (0),
    EndDate datetime NULL,
    RoomNum varchar(50) NULL,
    Remark nvarchar(100) NULL,
    Operator varchar(50) NULL
)
GO

-- Card claims (领用).
CREATE TABLE Reception (
    ID varchar(50) NOT NULL PRIMARY KEY,
    CardNo varchar(50) NULL,
    OID int NOT NULL DEFAULT (0),
    Operator varchar(50) NULL,
    OperateTime datetime NOT NULL DEFAULT (getdate())
)
GO

-- Discount activities of a branch and their item prices.
CREATE TABLE DiscountActivity (
    ID varchar(50) NOT NULL PRIMARY KEY,
    OID int NOT NULL DEFAULT (0),
    ActivityName nvarchar(50) NULL,
    BeginTime datetime NULL,
    EndTime datetime NULL
)
GO

CREATE TABLE DiscountActivityPrice (
    DiscountActivityID varchar(50) NOT NULL,
    OID int NOT NULL DEFAULT (0),
    ItemCode varchar(50) NOT NULL,
    Price decimal(18,2) NOT NULL DEFAULT (0)
)
GO

-- Clothing discount activities.
CREATE TABLE DiscountActivity2 (
    ID varchar(50) NOT NULL PRIMARY KEY,
    OID int NOT NULL DEFAULT (0),
    ActivityName nvarchar(50) NULL,
    ActivityDiscount decimal(18,2) NOT NULL DEFAULT (1),
    VIPDiscount decimal(18,2) NOT NULL DEFAULT (1),
    IsFoldTheDiscount bit NOT NULL DEFAULT (0),
    BeginTime datetime NULL,
    EndTime datetime NULL,
    [State] int NOT NULL DEFAULT (0),
    Operator varchar(50) NULL,
    Computer varchar(50) NULL
)
GO
