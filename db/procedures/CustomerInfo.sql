-- Members (customers, car owners): the procedures that CustomerInfo.cs calls.

-- Registers a member (CustomerInfo.Add; Add_baobao through UP_Member_ADD_old also gives a password).
-- Answers the new MemberID, also set in @MemberID.
CREATE PROCEDURE UP_Member_ADD
    @MemberID int OUTPUT, @OID int, @FirstName nvarchar(50), @LastName nvarchar(50), @NickName nvarchar(50), @IDCard nvarchar(50),
    @Sex nvarchar(1), @BirthDate smalldatetime, @MemberType nvarchar(50), @Address nvarchar(500), @City nvarchar(50), @Province nvarchar(50),
    @LinkMan nvarchar(50), @PostalCode nvarchar(50), @Department nvarchar(50), @Position nvarchar(50), @Mobile nvarchar(50),
    @WorkTel nvarchar(50), @WorkTelExt nvarchar(50), @HomeTel nvarchar(50), @Email nvarchar(50), @Remark nvarchar(500),
    @SaleMan nvarchar(50), @CarType nvarchar(50), @CarNo nvarchar(50), @CarVinNo nvarchar(50), @CarColor nvarchar(50),
    @CarTakeDate smalldatetime, @CarFirstDate smalldatetime, @CarInsureOverdue smalldatetime, @FileCode varchar(50), @QQ varchar(50),
    @TypeOfCar varchar(50), @Design varchar(50), @Engine varchar(50), @TransmissionCase varchar(50), @TrimColor varchar(50),
    @KeyType varchar(50), @Insure varchar(100), @InspectionMonth varchar(50), @RegistrationDate datetime, @LinkManTel varchar(50),
    @LinkManMobile varchar(50), @Introducer varchar(50), @Fax varchar(50), @AutoMatic varchar(50), @SaleShop varchar(50),
    @NextMaintenanceDate varchar(50), @ComeFrom varchar(50), @Interest varchar(100), @NextMaintenance decimal(18,2),
    @PrimaryKey varchar(50), @Warranty datetime, @WarrantyCourse int, @AnnualDate datetime, @ToFactoryDate datetime, @Photo image,
    @Displacement decimal(18,2), @Application varchar(50), @Level varchar(50), @CarRemark varchar(500), @LastCourse decimal(18,2),
    @LinkManFax varchar(50), @LinkManAddress varchar(500), @TransmissionCaseType varchar(50), @DayOfDelivery datetime,
    @Mobile2 varchar(50), @LastMaintenanceDate1 datetime, @LastMaintenance1 decimal(18,2), @LastMaintenanceDate2 datetime,
    @LastMaintenance2 decimal(18,2), @ForeBaffleType varchar(50), @ForeQuarterBaffleType varchar(50), @RearFlankBaffleType varchar(50),
    @BackBaffleType varchar(50), @Creator varchar(50), @Computer varchar(50), @DrivingLicense varchar(10), @NextDLAnnualDate datetime,
    @Company varchar(100) = NULL, @IsCompany bit = NULL, @Password nvarchar(100) = NULL
AS
BEGIN
    SET NOCOUNT ON
    INSERT INTO Member (OID, FirstName, LastName, NickName, IDCard, Sex, BirthDate, [Password], MemberType, Address, City, Province,
        LinkMan, PostalCode, Department, [Position], Mobile, WorkTel, WorkTelExt, HomeTel, Email, Remark, SaleMan, CarType, CarNo,
        CarVinNo, CarColor, CarTakeDate, CarFirstDate, CarInsureOverdue, FileCode, QQ, TypeOfCar, Design, Engine, TransmissionCase,
        TrimColor, KeyType, Insure, InspectionMonth, RegistrationDate, LinkManTel, LinkManMobile, Introducer, Fax, AutoMatic, SaleShop,
        NextMaintenanceDate, ComeFrom, Interest, NextMaintenance, Warranty, WarrantyCourse, AnnualDate, ToFactoryDate, Photo,
        Displacement, Application, [Level], CarRemark, LastCourse, LinkManFax, LinkManAddress, TransmissionCaseType, DayOfDelivery,
        Mobile2, LastMaintenanceDate1, LastMaintenance1, LastMaintenanceDate2, LastMaintenance2, ForeBaffleType, ForeQuarterBaffleType,
        RearFlankBaffleType, BackBaffleType, Computer, DrivingLicense, NextDLAnnualDate, Company, IsCompany)
    VALUES (@OID, @FirstName, @LastName, @NickName, @IDCard, @Sex, @BirthDate, @Password, @MemberType, @Address, @City, @Province,
        @LinkMan, @PostalCode, @Department, @Position, @Mobile, @WorkTel, @WorkTelExt, @HomeTel, @Email, @Remark, @SaleMan, @CarType, @CarNo,
        @CarVinNo, @CarColor, @CarTakeDate, @CarFirstDate, @CarInsureOverdue, @FileCode, @QQ, @TypeOfCar, @Design, @Engine, @TransmissionCase,
        @TrimColor, @KeyType, @Insure, @InspectionMonth, @RegistrationDate, @LinkManTel, @LinkManMobile, @Introducer, @Fax, @AutoMatic, @SaleShop,
        @NextMaintenanceDate, @ComeFrom, @Interest, @NextMaintenance, @Warranty, @WarrantyCourse, @AnnualDate, @ToFactoryDate, @Photo,
        @Displacement, @Application, @Level, @CarRemark, @LastCourse, @LinkManFax, @LinkManAddress, @TransmissionCaseType, @DayOfDelivery,
        @Mobile2, @LastMaintenanceDate1, @LastMaintenance1, @LastMaintenanceDate2, @LastMaintenance2, @ForeBaffleType, @ForeQuarterBaffleType,
        @RearFlankBaffleType, @BackBaffleType, @Computer, @DrivingLicense, @NextDLAnnualDate, @Company, @IsCompany)
    SET @MemberID = SCOPE_IDENTITY()
    SELECT @MemberID
END
GO

-- Registers a member with a password and without the company fields (CustomerInfo.Add_baobao).
CREATE PROCEDURE UP_Member_ADD_old
    @MemberID int OUTPUT, @OID int, @FirstName nvarchar(50), @LastName nvarchar(50), @NickName nvarchar(50), @IDCard nvarchar(50),
    @Sex nvarchar(1), @BirthDate smalldatetime, @Password nvarchar(100), @MemberType nvarchar(50), @Address nvarchar(500), @City nvarchar(50),
    @Province nvarchar(50), @LinkMan nvarchar(50), @PostalCode nvarchar(50), @Department nvarchar(50), @Position nvarchar(50), @Mobile nvarchar(50),
    @WorkTel nvarchar(50), @WorkTelExt nvarchar(50), @HomeTel nvarchar(50), @Email nvarchar(50), @Remark nvarchar(500),
    @SaleMan nvarchar(50), @CarType nvarchar(50), @CarNo nvarchar(50), @CarVinNo nvarchar(50), @CarColor nvarchar(50),
    @CarTakeDate smalldatetime, @CarFirstDate smalldatetime, @CarInsureOverdue smalldatetime, @FileCode varchar(50), @QQ varchar(50),
    @TypeOfCar varchar(50), @Design varchar(50), @Engine varchar(50), @TransmissionCase varchar(50), @TrimColor varchar(50),
    @KeyType varchar(50), @Insure varchar(100), @InspectionMonth varchar(50), @RegistrationDate datetime, @LinkManTel varchar(50),
    @LinkManMobile varchar(50), @Introducer varchar(50), @Fax varchar(50), @AutoMatic varchar(50), @SaleShop varchar(50),
    @NextMaintenanceDate varchar(50), @ComeFrom varchar(50), @Interest varchar(100), @NextMaintenance decimal(18,2),
    @PrimaryKey varchar(50), @Warranty datetime, @WarrantyCourse int, @AnnualDate datetime, @ToFactoryDate datetime, @Photo image,
    @Displacement decimal(18,2), @Application varchar(50), @Level varchar(50), @CarRemark varchar(500), @LastCourse decimal(18,2),
    @LinkManFax varchar(50), @LinkManAddress varchar(500), @TransmissionCaseType varchar(50), @DayOfDelivery datetime,
    @Mobile2 varchar(50), @LastMaintenanceDate1 datetime, @LastMaintenance1 decimal(18,2), @LastMaintenanceDate2 datetime,
    @LastMaintenance2 decimal(18,2), @ForeBaffleType varchar(50), @ForeQuarterBaffleType varchar(50), @RearFlankBaffleType varchar(50),
    @BackBaffleType varchar(50), @Creator varchar(50), @Computer varchar(50), @DrivingLicense varchar(10), @NextDLAnnualDate datetime
AS
BEGIN
    EXEC UP_Member_ADD @MemberID OUTPUT, @OID, @FirstName, @LastName, @NickName, @IDCard, @Sex, @BirthDate, @MemberType, @Address, @City,
        @Province, @LinkMan, @PostalCode, @Department, @Position, @Mobile, @WorkTel, @WorkTelExt, @HomeTel, @Email, @Remark, @SaleMan,
        @CarType, @CarNo, @CarVinNo, @CarColor, @CarTakeDate, @CarFirstDate, @CarInsureOverdue, @FileCode, @QQ, @TypeOfCar, @Design,
        @Engine, @TransmissionCase, @TrimColor, @KeyType, @Insure, @InspectionMonth, @RegistrationDate, @LinkManTel, @LinkManMobile,
        @Introducer, @Fax, @AutoMatic, @SaleShop, @NextMaintenanceDate, @ComeFrom, @Interest, @NextMaintenance, @PrimaryKey, @Warranty,
        @WarrantyCourse, @AnnualDate, @ToFactoryDate, @Photo, @Displacement, @Application, @Level, @CarRemark, @LastCourse, @LinkManFax,
        @LinkManAddress, @TransmissionCaseType, @DayOfDelivery, @Mobile2, @LastMaintenanceDate1, @LastMaintenance1, @LastMaintenanceDate2,
        @LastMaintenance2, @ForeBaffleType, @ForeQuarterBaffleType, @RearFlankBaffleType, @BackBaffleType, @Creator, @Computer,
        @DrivingLicense, @NextDLAnnualDate, NULL, NULL, @Password
END
GO

-- Changes a member. Update gives the company fields, Update_baobao the password: what a caller leaves out stays.
-- Answers the MemberID.
CREATE PROCEDURE UP_Member_Update
    @MemberID int, @OID int, @FirstName nvarchar(50), @LastName nvarchar(50), @NickName nvarchar(50), @IDCard nvarchar(50),
    @Sex nvarchar(1), @BirthDate smalldatetime, @Password nvarchar(100) = NULL, @MemberType nvarchar(50), @Address nvarchar(500),
    @City nvarchar(50), @Province nvarchar(50), @LinkMan nvarchar(50), @PostalCode nvarchar(50), @Department nvarchar(50),
    @Position nvarchar(50), @Mobile nvarchar(50), @WorkTel nvarchar(50), @WorkTelExt nvarchar(50), @HomeTel nvarchar(50), @Email nvarchar(50),
    @Remark nvarchar(500), @SaleMan nvarchar(50), @CarType nvarchar(50), @CarNo nvarchar(50), @CarVinNo nvarchar(50), @CarColor nvarchar(50),
    @CarTakeDate smalldatetime, @CarFirstDate smalldatetime, @CarInsureOverdue smalldatetime, @FileCode varchar(50), @QQ varchar(50),
    @TypeOfCar varchar(50), @Design varchar(50), @Engine varchar(50), @TransmissionCase varchar(50), @TrimColor varchar(50),
    @KeyType varchar(50), @Insure varchar(100), @InspectionMonth varchar(50), @RegistrationDate datetime, @LinkManTel varchar(50),
    @LinkManMobile varchar(50), @Introducer varchar(50), @Fax varchar(50), @AutoMatic varchar(50), @SaleShop varchar(50),
    @NextMaintenanceDate varchar(50), @ComeFrom varchar(50), @Interest varchar(100), @NextMaintenance decimal(18,2),
    @PrimaryKey varchar(50), @Warranty datetime, @WarrantyCourse int, @AnnualDate datetime, @ToFactoryDate datetime, @Photo image,
    @Displacement decimal(18,2), @Application varchar(50), @Level varchar(50), @CarRemark varchar(500), @LastCourse decimal(18,2),
    @LinkManFax varchar(50), @LinkManAddress varchar(500), @TransmissionCaseType varchar(50), @DayOfDelivery datetime,
    @Mobile2 varchar(50), @LastMaintenanceDate1 datetime, @LastMaintenance1 decimal(18,2), @LastMaintenanceDate2 datetime,
    @LastMaintenance2 decimal(18,2), @ForeBaffleType varchar(50), @ForeQuarterBaffleType varchar(50), @RearFlankBaffleType varchar(50),
    @BackBaffleType varchar(50), @Modifier varchar(50), @Computer varchar(50), @DrivingLicense varchar(10), @NextDLAnnualDate datetime,
    @Company varchar(100) = NULL, @IsCompany bit = NULL
AS
BEGIN
    SET NOCOUNT ON
    UPDATE Member SET OID = @OID, FirstName = @FirstName, LastName = @LastName, NickName = @NickName, IDCard = @IDCard, Sex = @Sex,
        BirthDate = @BirthDate, [Password] = ISNULL(@Password, [Password]), MemberType = @MemberType, Address = @Address, City = @City,
        Province = @Province, LinkMan = @LinkMan, PostalCode = @PostalCode, Department = @Department, [Position] = @Position,
        Mobile = @Mobile, WorkTel = @WorkTel, WorkTelExt = @WorkTelExt, HomeTel = @HomeTel, Email = @Email, Remark = @Remark,
        SaleMan = @SaleMan, CarType = @CarType, CarNo = @CarNo, CarVinNo = @CarVinNo, CarColor = @CarColor, CarTakeDate = @CarTakeDate,
        CarFirstDate = @CarFirstDate, CarInsureOverdue = @CarInsureOverdue, FileCode = @FileCode, QQ = @QQ, TypeOfCar = @TypeOfCar,
        Design = @Design, Engine = @Engine, TransmissionCase = @TransmissionCase, TrimColor = @TrimColor, KeyType = @KeyType,
        Insure = @Insure, InspectionMonth = @InspectionMonth, RegistrationDate = @RegistrationDate, LinkManTel = @LinkManTel,
        LinkManMobile = @LinkManMobile, Introducer = @Introducer, Fax = @Fax, AutoMatic = @AutoMatic, SaleShop = @SaleShop,
        NextMaintenanceDate = @NextMaintenanceDate, ComeFrom = @ComeFrom, Interest = @Interest, NextMaintenance = @NextMaintenance,
        Warranty = @Warranty, WarrantyCourse = @WarrantyCourse, AnnualDate = @AnnualDate, ToFactoryDate = @ToFactoryDate, Photo = @Photo,
        Displacement = @Displacement, Application = @Application, [Level] = @Level, CarRemark = @CarRemark, LastCourse = @LastCourse,
        LinkManFax = @LinkManFax, LinkManAddress = @LinkManAddress, TransmissionCaseType = @TransmissionCaseType,
        DayOfDelivery = @DayOfDelivery, Mobile2 = @Mobile2, LastMaintenanceDate1 = @LastMaintenanceDate1,
        LastMaintenance1 = @LastMaintenance1, LastMaintenanceDate2 = @LastMaintenanceDate2, LastMaintenance2 = @LastMaintenance2,
        ForeBaffleType = @ForeBaffleType, ForeQuarterBaffleType = @ForeQuarterBaffleType, RearFlankBaffleType = @RearFlankBaffleType,
        BackBaffleType = @BackBaffleType, Modifier = @Modifier, Computer = @Computer, DrivingLicense = @DrivingLicense,
        NextDLAnnualDate = @NextDLAnnualDate, Company = ISNULL(@Company, Company), IsCompany = ISNULL(@IsCompany, IsCompany)
    WHERE MemberID = @MemberID
    SELECT @MemberID
END
GO

-- Deletes a member; answers the MemberID.
CREATE PROCEDURE UP_Member_Delete
    @MemberID int
AS
BEGIN
    SET NOCOUNT ON
    DELETE FROM Member WHERE MemberID = @MemberID
    SELECT @MemberID
END
GO

-- Reads one member (no row when there is none).
CREATE PROCEDURE UP_Member_GetModel
    @MemberID int
AS
    SELECT * FROM Member WHERE MemberID = @MemberID
GO

-- RETURN 1 when a member has this file code (FileCode), else 0.
CREATE PROCEDURE UP_Member_Exists
    @Code varchar(30)
AS
BEGIN
    IF EXISTS (SELECT 1 FROM Member WHERE FileCode = @Code)
        RETURN 1
    RETURN 0
END
GO

-- Lists the members of the view the caller names that meet the caller's condition: those of shop @OID,
-- or of every shop for a user who may operate all shops, a super administrator, or when customer data is public (@Publicity = 1).
CREATE PROCEDURE USP_GetView_Member
    @OID int, @Where nvarchar(max) = '', @UserGroup nvarchar(50) = '', @Publicity int = 0, @ViewName nvarchar(128), @OperateAllShops bit = 0
AS
BEGIN
    DECLARE @sql nvarchar(max)
    SET @sql = N'SELECT * FROM ' + @ViewName + N' WHERE 1 = 1'
    IF ISNULL(@OperateAllShops, 0) = 0 AND ISNULL(@UserGroup, '') <> N'超级管理员' AND ISNULL(@Publicity, 0) <> 1
        SET @sql = @sql + N' AND OID = @OID'
    IF LTRIM(ISNULL(@Where, '')) <> ''
        SET @sql = @sql + N' AND (' + @Where + N')'
    EXEC sp_executesql @sql, N'@OID int', @OID = @OID
END
GO

-- Answers the names of the customer groups the member is in, separated by commas ('' for none).
CREATE PROCEDURE GetMatchEthnicGroup
    @MemberID int = NULL
AS
    SELECT ISNULL((SELECT STRING_AGG(g.GroupName, ',') FROM GroupAddMember a INNER JOIN MemberGroup g ON a.GroupID = g.GroupID
        WHERE a.MemberID = @MemberID), '')
GO

-- Lists the cards in use with their member, car and the latest maturity of their insurance, for taking out insurance.
CREATE PROCEDURE UP_CardInfo_Insurance
AS
    SELECT c.CardNo, c.CustomerName, m.MemberID, m.Mobile, m.CarNo,
        (SELECT MAX(n.Maturity) FROM NickInsurance n WHERE n.CardNo = c.CardNo) AS Maturity
    FROM CardInfo c LEFT JOIN Member m ON c.MemberID = m.MemberID
    WHERE c.IsVaild = 1 AND c.IsLoss = 0 AND c.IsUntread = 0
    ORDER BY c.CardNo
GO
