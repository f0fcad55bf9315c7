/*
 * Drives CustomerInfo against the shared database and checks what it writes and reads by querying
 * the tables directly through the fixture's helpers. Most tests are theories run for connection
 * types "1" and "2". Each begins with Login, because that resets static CommonFunction values
 * which other tests change. Test rows carry an "A1-" name plus the connection type, so the two
 * runs never touch each other's rows.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Member.Common;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    /// <summary>
    /// Joining the db collection gives every class the one DatabaseFixture, and xUnit runs them one
    /// at a time; the tests rely on this because they share the database and the static settings.
    /// </summary>
    [Collection("db")]
    public class MemberTests
    {
        /// <summary>
        /// Every date derives from 5 March 2024, so BirthDate is 1994-03-05 and NextMaintenanceDate
        /// is 2024-09-05 when they are asserted later. OID is left unset.
        /// </summary>
        static MemberModel.CustomerInfo NewMember(string name)
        {
            var day = new DateTime(2024, 3, 5);
            return new MemberModel.CustomerInfo
            {
                FirstName = name, LastName = "先生", Mobile = "13900000000", WorkTel = "0571-1", CarNo = name + "-car", CarVinNo = name + "-vin",
                BirthDate = day.AddYears(-30), CarTakeDate = day, CarFirstDate = day, CarInsureOverdue = day.AddYears(1), RegistrationDate = day,
                NextMaintenanceDate = day.AddMonths(6), NextMaintenance = 5000, Company = "A1公司", IsCompany = true, Password = "pw",
            };
        }

        /// <summary>
        /// Deleting by name first lets a rerun start clean. Add returns the new MemberID as a
        /// string, and int.Parse throws if anything else comes back.
        /// </summary>
        static int Add(string name)
        {
            Exec("delete from Member where FirstName='" + name + "'");
            return int.Parse(new CustomerInfo().Add(NewMember(name), ""));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void RegistersAMember(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            int id = Add("A1-add" + connectionType);

            // The new member must hold the highest MemberID, which is true only while no other
            // test inserts members at the same time.
            Assert.Equal(id, customers.GetMaxMemberID());
            DataRow row = Sql("select * from Member where MemberID=" + id).Rows[0];
            // OID comes back as 1, matching the OrgID that Login sets, and Computer comes back as
            // the machine name.
            Assert.Equal(new object[] { "A1-add" + connectionType, 1, Environment.MachineName, "A1公司", true, 5000m, new DateTime(2024, 9, 5) },
                new[] { row["FirstName"], row["OID"], row["Computer"], row["Company"], row["IsCompany"], row["NextMaintenance"], row["NextMaintenanceDate"] });

            var old = NewMember("A1-addold" + connectionType);
            old.OID = 2;
            // Add_baobao keeps the model's OID of 2 and stores the password, but the row's Company
            // is NULL although the model carries one.
            int oldId = int.Parse(customers.Add_baobao(old, ""));
            Assert.Equal(new object[] { 2, "pw", DBNull.Value }, Sql("select OID,Password,Company from Member where MemberID=" + oldId).Rows[0].ItemArray);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void LoadsOneMember(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            int id = Add("A1-get" + connectionType);
            // Writing the photo bytes and a NULL WarrantyCourse directly gives GetModel binary
            // data and a null to convert.
            Exec("update Member set Photo=0x0102, Password='pw2', WarrantyCourse=null where MemberID=" + id);

            var model = customers.GetModel(id);
            Assert.Equal(("A1-get" + connectionType, "A1-get" + connectionType + "-car", new DateTime(1994, 3, 5), new DateTime(2024, 9, 5)),
                (model.FirstName, model.CarNo, model.BirthDate, model.NextMaintenanceDate));
            // The NULL WarrantyCourse reads back as -1 in WarrantyCource, and CurrentCourse reads
            // back as 0.
            Assert.Equal((5000m, -1, 0m, "A1公司", true), (model.NextMaintenance, model.WarrantyCource, model.CurrentCourse, model.Company, model.IsCompany));
            Assert.Equal(new byte[] { 1, 2 }, model.Photo);
            Assert.Equal("pw2", customers.GetModel_baobao(id).Password);
            // An ID with no row gives null from both readers.
            Assert.Null(customers.GetModel(-1));
            Assert.Null(customers.GetModel_baobao(-1));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ChangesAMember(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            int id = Add("A1-upd" + connectionType);
            // A known password lets the check below show that Update leaves it unchanged.
            Exec("update Member set Password='pw' where MemberID=" + id);
            var model = customers.GetModel(id);
            model.Mobile = "13800000000";
            model.CurrentCourse = 12000;

            // Update returns the MemberID as a string. It stores CurrentCourse in LastMaintenance1
            // and the Login user as Modifier.
            Assert.Equal(id.ToString(), customers.Update(model, ""));
            Assert.Equal(new object[] { "13800000000", 12000m, "pw", "A1公司", "admin" }, Sql("select Mobile,LastMaintenance1,Password,Company,Modifier from Member where MemberID=" + id).Rows[0].ItemArray);

            model.Password = "new";
            model.Company = null;
            model.CurrentCourse = 0;
            // Update_baobao writes the new password but keeps the stored Company although the
            // model's is null, and a CurrentCourse of 0 ends up as NULL.
            Assert.Equal(id.ToString(), customers.Update_baobao(model, ""));
            Assert.Equal(new object[] { DBNull.Value, "new", "A1公司" }, Sql("select LastMaintenance1,Password,Company from Member where MemberID=" + id).Rows[0].ItemArray);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void DeletesAMember(string connectionType)
        {
            Login(connectionType);
            int id = Add("A1-del" + connectionType);

            Assert.Equal(id.ToString(), new CustomerInfo().Delete(id));
            Assert.Null(Scalar("select MemberID from Member where MemberID=" + id));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ListsMembersActivitiesAndCallerQueries(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            int id = Add("A1-list" + connectionType);
            // The pattern below, for example 'A1-list%1' for type 1, matches both A1-list1 and
            // this branch-2 row A1-list21, and no row of the other run.
            Exec("delete from Member where FirstName='A1-list2" + connectionType + "'; insert into Member(OID,FirstName) values(2,'A1-list2" + connectionType + "')");
            string where = "FirstName like 'A1-list%" + connectionType + "'";

            // With OperateAllShops false, only the branch-1 member is listed; with it true, both
            // are.
            Assert.Equal(new object[] { id }, customers.GetList(where).Tables[0].Rows.Cast<DataRow>().Select(r => r["MemberID"]).ToArray());
            CommonFunction.OperateAllShops = true;
            Assert.Equal(2, customers.GetList(where).Tables[0].Rows.Count);
            // A CompanyNature other than the one Login sets gives a result without CarNo; the
            // changed statics stay until the next Login.
            CommonFunction.CompanyNature = "餐饮";
            Assert.False(customers.GetList(where).Tables[0].Columns.Contains("CarNo"));

            string card = "A1-act" + connectionType;
            Exec("delete from CardInfo where CardNo='" + card + "'; insert into CardInfo(CardNo,MemberID) values('" + card + "'," + id + ")");
            // Both inserts run in one batch, so @@identity is the new activity's ID.
            Exec("insert into MemberActivity(ActivityTheme) values('" + card + "'); insert into Attendee(ActivityID,MemberID) values(@@identity," + id + ")");
            DataTable activities = customers.GetActivityList("ActivityTheme='" + card + "'").Tables[0];
            // The single activity row carries the card number in both 卡号 and 会员卡号.
            Assert.Equal(new object[] { card, card }, new[] { activities.Rows.Cast<DataRow>().Single()["卡号"], activities.Rows[0]["会员卡号"] });

            Assert.Equal(id, customers.GetBaseData("select MemberID from Member where FirstName='A1-list" + connectionType + "'").Tables[0].Rows[0][0]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ChecksForDuplicates(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            string name = "A1-dup" + connectionType;
            int id = Add(name);
            // The car number contains an apostrophe, doubled inside the SQL literal, so the
            // lookups below receive a quote.
            Exec("update Member set FileCode='" + name + "', CarNo='" + name + "''s' where MemberID=" + id);

            // The method returns false when name, last name and work phone all match this member,
            // and true once the phone differs.
            Assert.False(customers.getcustomInfoby(name, "先生", "0571-1"));
            Assert.True(customers.getcustomInfoby(name, "先生", "0571-2"));
            Assert.True(customers.IfExistCustomerInfo(name));
            Assert.False(customers.IfExistCustomerInfo(name + "x"));
            // The second argument is a MemberID to leave out: 0 finds the car, the owner's own ID
            // hides it, and a non-numeric x gives false instead of throwing. The VIN check follows
            // the same rule.
            Assert.True(customers.IsExistCarNo(name + "'s", "0"));
            Assert.False(customers.IsExistCarNo(name + "'s", id.ToString()));
            Assert.False(customers.IsExistCarNo(name + "'s", "x"));
            Assert.True(customers.IsExistCarVinNo(name + "-vin", "0"));
            Assert.False(customers.IsExistCarVinNo(name + "-vin", id.ToString()));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ListsProvincesAndCities(string connectionType)
        {
            Login(connectionType);
            // Replaces the 96xxxx rows on each run with four entries: a province 960000, a city
            // 960100 with CitySimple, 960101 with the same CitySimple, and 960200 without one.
            Exec("delete from ChinaCity where CityPostCode like '96%'; insert into ChinaCity(CityName,CityPostCode) values('A1省','960000'); insert into ChinaCity(CityName,CityPostCode,CitySimple) values('A1市','960100','A1')");
            Exec("insert into ChinaCity(CityName,CityPostCode,CitySimple) values('A1区','960101','A1'); insert into ChinaCity(CityName,CityPostCode) values('A1县','960200')");
            var customers = new CustomerInfo();

            // Province() gives the province as the two-digit code 96. City() lists A1市 but neither
            // A1区 nor A1县.
            Assert.Equal(new[] { "96" }, customers.Province().Rows.Cast<DataRow>().Where(r => r["CityName"].ToString().StartsWith("A1")).Select(r => r["CityPostCode"]));
            Assert.Equal(new[] { "A1市" }, customers.City().Rows.Cast<DataRow>().Where(r => r["CityName"].ToString().StartsWith("A1")).Select(r => r["CityName"]));
        }

        [Fact]
        public void ReadsAnExcelSheetForImport()
        {
            // Reads a sheet of the import.xls in the output Data folder with the caller's select;
            // no Login is needed because no database is used.
            DataTable rows = new CustomerInfo().GetImportList(Path.Combine(AppContext.BaseDirectory, "Data", "import.xls"), "select * from [会员资料$]");

            Assert.Equal(new[] { "姓", "名", "手机", "车牌号" }, rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, rows.Rows.Count);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void NamesTheGroupsAMemberIsIn(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            int id = Add("A1-grp" + connectionType);
            // Each batch inserts a group and links the member to it through @@identity.
            Exec("insert into MemberGroup(GroupName) values('A1金卡'); insert into GroupAddMember(GroupID,MemberID) values(@@identity," + id + ")");
            Exec("insert into MemberGroup(GroupName) values('A1车主'); insert into GroupAddMember(GroupID,MemberID) values(@@identity," + id + ")");

            // Group names are joined with commas in insertion order; an unknown ID or a
            // non-numeric one gives "".
            Assert.Equal("A1金卡,A1车主", customers.GetMatchEthnicGroup(id.ToString()));
            Assert.Equal("", customers.GetMatchEthnicGroup("-1"));
            Assert.Equal("", customers.GetMatchEthnicGroup("x"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ListsCardsForInsuranceAndSavesAnInsurance(string connectionType)
        {
            Login(connectionType);
            var customers = new CustomerInfo();
            string card = "A1-ins" + connectionType;
            // Clears earlier cards with this prefix and their insurance, then adds a card and a
            // lost card ending in L.
            Exec("delete from CardInfo where CardNo like '" + card + "%'; delete from NickInsurance where CardNo='" + card + "'");
            Exec("insert into CardInfo(CardNo,CustomerName) values('" + card + "','张三'); insert into CardInfo(CardNo,IsLoss) values('" + card + "L',1)");
            var insurance = new MemberModel.MemberInsurance
            {
                CardNo = card, SumFee = 300, DiscountFee = 270, IsNick = true, InsuranceAmount = 2000, Maturity = new DateTime(2026, 1, 1),
                Sales = "李四", Creator = "admin", CreateDate = DateTime.Today, EffectiveDate = new DateTime(2025, 1, 1),
            };

            string insuranceID = customers.AddMemberInsurance(insurance);

            // BalanceAmount starts equal to InsuranceAmount, which is 2000.
            Assert.Equal(new object[] { card, 2000m, 2000m, new DateTime(2025, 1, 1) },
                Sql("select CardNo,InsuranceAmount,BalanceAmount,EffectiveDate from NickInsurance where ID='" + insuranceID + "'").Rows[0].ItemArray);
            // GetCardInfo lists only the card that is not lost, with its CustomerName and the
            // Maturity of its insurance.
            DataRow[] listed = customers.GetCardInfo().Rows.Cast<DataRow>().Where(r => r["CardNo"].ToString().StartsWith(card)).ToArray();
            Assert.Equal(new object[] { card, "张三", new DateTime(2026, 1, 1) }, new[] { listed.Single()["CardNo"], listed[0]["CustomerName"], listed[0]["Maturity"] });
        }
    }
}
