/*
 * Exercises the staff-side data classes (branches, employees, insurance records, test-drive cards,
 * training courses, stored wine and card claims) against a live database, once for each connection
 * type "1" and "2". Each database test calls Login first, clears rows left by earlier runs with
 * Exec, then drives the class through add, read, change, list and delete, and checks results with
 * Scalar queries or the returned models. Keys carry an "A7-" prefix plus the connection type, so
 * the two runs of a theory never touch each other's rows. The last test checks the messages
 * returned for duplicate keys and missing rows.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Member.Common;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so tests sharing the "db"
    /// collection cannot interleave their deletes and inserts on the same tables.
    /// </summary>
    [Collection("db")]
    public class StaffTests
    {
        /// <summary>
        /// The branch id is 9170 plus the connection type, giving 9171 or 9172, so each run has its
        /// own branch and the Add result can be checked against a known number.
        /// </summary>
        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void BranchesAreAddedChangedReadListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            var branches = new Organization();

            int id = branches.Add(new MemberModel.Organization { OrganizationID = 9170 + int.Parse(connectionType), OrganizationName = "A7-分店" + connectionType, City = "杭州", IsHomeOffice = true, BeginTime = "08:00" });
            Assert.Equal(9170 + int.Parse(connectionType), id);
            Assert.True(branches.Exists(id));
            // Country is never set on the model, so this asserts that Add fills in "中国" by itself;
            // the next assert checks that IsHomeOffice = true reaches the column unchanged.
            Assert.Equal("中国", Scalar("select Country from Organization where OrganizationID=" + id));
            Assert.Equal(true, Scalar("select IsHomeOffice from Organization where OrganizationID=" + id));
            // OrgID is set to the new branch before Untread runs, and the card inserted next
            // carries the same OID, so the call works on a card that belongs to the current
            // branch.
            CommonFunction.OrgID = id;
            Exec("insert into CardInfo(CardNo,OID) values('A7-新店" + connectionType + "'," + id + ")");
            Assert.Equal("成功", new CardInfo().Untread("A7-新店" + connectionType, "试用", 0, 0));

            MemberModel.Organization branch = branches.GetModel(id);
            Assert.Equal("杭州", branch.City);
            branch.Phone = "0571-1";
            branches.Update(branch);
            MemberModel.Organization changed = branches.GetModel(id);
            // Only Phone was changed, so comparing all three values as one tuple asserts that
            // Update also writes back IsHomeOffice and BeginTime unchanged, not just the edited
            // field.
            Assert.Equal(("0571-1", true, "08:00"), (changed.Phone, changed.IsHomeOffice, changed.BeginTime));
            Assert.Equal("A7-分店" + connectionType, branches.GetList("select OrganizationName from Organization where OrganizationID=" + id).Tables[0].Rows[0][0]);

            branches.Delete(id);
            Assert.False(branches.Exists(id));
            Assert.Null(branches.GetModel(id));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void BranchStatisticsSumEachMonthAndWorkStateListsTheBranchsRows(string connectionType)
        {
            Login(connectionType);
            // Branch 7021 or 7022 and card "A7-S1" or "A7-S2"; the deletes remove every row an
            // earlier run left for this branch and card, so the sums below count only the rows
            // inserted here.
            int oid = 7020 + int.Parse(connectionType);
            string card = "A7-S" + connectionType;
            Exec("delete from CardConsume where OID=" + oid + "; delete from CardInMoney where OID=" + oid + "; delete from CardIntegralAdjust where OID=" + oid +
                 "; delete from RecordSalesPackage where BillNo like '" + card + "%'; delete from CardInfo where CardNo='" + card + "'; delete from WorkStateOperate where ID like '" + oid + "%'");
            // @@IDENTITY takes the key of the Member row just inserted, so the card is linked to
            // that new member within the same batch.
            Exec("insert into Member(FirstName) values('A7'); insert into CardInfo(CardNo,MemberID) values('" + card + "',@@IDENTITY)");
            // Two January consumptions (10 and 20) and one in February (30), so the monthly
            // discount sums expected below are 10+20=30 for 2024-01 and 30 for 2024-02.
            Exec("insert into CardConsume(CardNo,BillNo,OID,DiscountFee,Integral,CreateDate) values('" + card + "','" + card + "-1'," + oid + ",10,5,'2024-01-05'),('" + card + "','" + card + "-2'," + oid + ",20,7,'2024-01-20'),('" + card + "','" + card + "-3'," + oid + ",30,9,'2024-02-01')");
            Exec("insert into CardInMoney(ID,CardNo,OID,InMoney,CreateDate) values(" + oid + ",'" + card + "'," + oid + ",100,'2024-02-03')");
            Exec("insert into CardIntegralAdjust(CardNo,Integral,OID,CreateDate) values('" + card + "',3," + oid + ",'2024-01-09')");
            Exec("insert into RecordSalesPackage(ID,BillNo,SalesMoney,CreateDate) values('" + card + "','" + card + "-3',88,'2024-02-01')");
            Exec("insert into WorkStateOperate(ID,OperateContent) values('" + oid + "001','A7 来访'),('" + oid + "002','其它'),('1" + oid + "001','A7 别店')");

            DataSet stats = new Organization().GetStatisticalData(oid.ToString());

            Assert.Equal(4, stats.Tables.Count);
            // Table 0 is expected to be ordered by month, with row 0 for January and row 1 for
            // February.
            Assert.Equal("2024-01", stats.Tables[0].Rows[0]["YearMonth"]);
            Assert.Equal(30m, stats.Tables[0].Rows[0]["DiscountFee"]);
            Assert.Equal(30m, stats.Tables[0].Rows[1]["DiscountFee"]);
            Assert.Equal(100, Convert.ToInt32(stats.Tables[1].Rows[0]["InMoney"]));
            // The expected 15 equals January's consumption integral 5+7=12 plus the adjustment of
            // 3 dated 2024-01-09.
            Assert.Equal(15m, Convert.ToDecimal(stats.Tables[2].Rows[0]["Integral"]));
            // Only bill "-3" has a package sale, dated 2024-02-01, so the single month in table 3
            // is February with 88.
            Assert.Equal("2024-02", stats.Tables[3].Rows[0]["YearMonth"]);
            Assert.Equal(88m, stats.Tables[3].Rows[0]["SalesMoney"]);

            // With no filter, only IDs that begin with the branch id are expected: for 7021,
            // "7021001" and "7021002" count, but "17021001" does not, which gives two rows.
            Assert.Equal(2, new Organization().GetWorkState("", oid).Rows.Count);
            CommonFunction.OrgID = oid;
            // The one-argument overload is given only a filter, so the branch comes from OrgID;
            // "1<oid>001" also matches 'A7%' yet is left out, leaving the single "<oid>001" row.
            DataTable visits = new Organization().GetWorkState("OperateContent like 'A7%'");
            Assert.Equal(oid + "001", ((DataRow)Assert.Single(visits.Rows))["ID"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void EmployeesAreAddedChangedReadListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            string id = "A7-E" + connectionType;
            // The like pattern also removes the "B" row added by Add_baobao in an earlier run.
            Exec("delete from EmployeeInfo where EmployeeID like '" + id + "%'");
            var employees = new EmployeeInfo();

            Assert.True(employees.Add(new MemberModel.EmployeeInfo { EmployeeID = id, OID = 1, EmployeeName = "张三", Sex = "男", WorkState = "1" }));
            // The model property EmployeeCardNo is checked in the EmployeeCard column, so
            // Add_baobao is expected to map one onto the other.
            Assert.True(employees.Add_baobao(new MemberModel.EmployeeInfo { EmployeeID = id + "B", OID = 1, EmployeeName = "李四", EmployeeCardNo = "K" + connectionType }));
            Assert.True(employees.Exists(id));
            Assert.Equal("K" + connectionType, Scalar("select EmployeeCard from EmployeeInfo where EmployeeID='" + id + "B'"));

            // Employees are read and deleted by both employee id and branch OID 1, the branch used
            // in both Add calls.
            MemberModel.EmployeeInfo employee = employees.GetModel(id, 1);
            Assert.Equal("张三", employee.EmployeeName);
            employee.Department = "销售部";
            employees.Update(employee);
            Assert.Equal("销售部", employees.GetModel(id, 1).Department);
            // The like pattern matches both id and id + "B", so two rows are expected.
            Assert.Equal(2, employees.GetList("EmployeeID like '" + id + "%'").Tables[0].Rows.Count);

            employees.Delete(id, 1);
            Assert.False(employees.Exists(id));
            Assert.Null(employees.GetModel(id, 1));
        }

        [Fact]
        public void EmployeeImportReadsTheExcelSheet()
        {
            // No Login is called here; the sheet is read from the Data folder in the test output
            // directory, and the test checks two data rows and the first four column headers.
            DataTable rows = new EmployeeInfo().GetImportList(Path.Combine(AppContext.BaseDirectory, "Data", "import.xls"));

            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(new[] { "员工编号", "姓名", "性别", "部门" }, new[] { rows.Columns[0].ColumnName, rows.Columns[1].ColumnName, rows.Columns[2].ColumnName, rows.Columns[3].ColumnName });
            Assert.False(string.IsNullOrEmpty(rows.Rows[0]["姓名"].ToString()));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ScratchInsuranceRecordsAreAddedChangedReadListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            string id = "A7-N" + connectionType;
            Exec("delete from NickInsurance where ID='" + id + "'");
            var insurances = new NickInsurance();

            // Add is expected to return the ID it was given; Maturity is checked below to come
            // back as the same date.
            Assert.Equal(id, insurances.Add(new MemberModel.MemberInsurance { ID = id, CardNo = id, SumFee = 1000, IsNick = true, InsuranceAmount = 500, BalanceAmount = 500, Maturity = new DateTime(2025, 6, 30), CreateDate = DateTime.Now }));
            Assert.True(insurances.Exists(id));

            MemberModel.MemberInsurance insurance = insurances.GetModel(id);
            Assert.True(insurance.IsNick);
            Assert.Equal(new DateTime(2025, 6, 30), insurance.Maturity);
            insurance.BalanceAmount = 320.5m;
            insurances.Update(insurance);
            Assert.Equal(320.5m, insurances.GetModel(id).BalanceAmount);
            Assert.Single(insurances.GetList("CardNo='" + id + "'").Tables[0].Rows);

            Assert.Equal("删除成功", insurances.Delete(id));
            Assert.False(insurances.Exists(id));
            Assert.Null(insurances.GetModel(id));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void TestDriveCardsAreAddedChangedReadListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            string card = "A7-T" + connectionType;
            Exec("delete from TestDrive where CardNo like '" + card + "%'; delete from CardInfo where CardNo='" + card + "'");
            int member = Convert.ToInt32(Scalar("insert into Member(FirstName,LastName) values('王','五'); select @@IDENTITY"));
            Exec("insert into CardInfo(CardNo,MemberID) values('" + card + "'," + member + ")");
            var testDrives = new TestDrive();

            // An EndDate of "0001-01-01" is the smallest DateTime value, and GetModel is expected
            // to give it back as null rather than as that date.
            Assert.Contains("成功", testDrives.Add(new MemberModel.TestDrive { MemberID = member, CardNo = card + "D", State = 1, BeginDate = "2024-03-01", EndDate = "0001-01-01" }));
            Assert.True(testDrives.Exists(card + "D"));
            MemberModel.TestDrive testDrive = testDrives.GetModel(card + "D");
            Assert.Equal(new DateTime(2024, 3, 1), DateTime.Parse(testDrive.BeginDate));
            Assert.Null(testDrive.EndDate);

            // OldTDCardNo tells Update which row to change, so the card number itself can be
            // renamed from "D" to "E"; afterwards the "D" number must no longer exist.
            testDrive.OldTDCardNo = testDrive.CardNo;
            testDrive.CardNo = card + "E";
            testDrive.BeginDate = "2024-03-02";
            Assert.Equal("修改成功", testDrives.Update(testDrive));
            Assert.False(testDrives.Exists(card + "D"));
            MemberModel.TestDrive changed = testDrives.GetModel(card + "E");
            Assert.Equal((new DateTime(2024, 3, 2), null), (DateTime.Parse(changed.BeginDate), changed.EndDate));
            // The filter uses the ci alias, so GetList is expected to join CardInfo; MemberName is
            // expected to join FirstName "王" and LastName "五" into "王五".
            DataRow listed = testDrives.GetList("ci.CardNo='" + card + "'").Tables[0].Rows[0];
            Assert.Equal(card + "E", listed["TestDriveCardNo"]);
            Assert.Equal("王五", listed["MemberName"]);

            // Delete takes the whole model, which now holds the renamed "E" card number.
            testDrives.Delete(testDrive);
            Assert.False(testDrives.Exists(card + "E"));
            Assert.Null(testDrives.GetModel(card + "E"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void TrainingCoursesAreAddedChangedListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            string id = "A7-C" + connectionType;
            Exec("delete from TrainingCourse where ID='" + id + "'");
            var courses = new TrainingCourse();
            // The course runs 9:00 to 11:00 on one day with price 99.5, later checked in the
            // list's Price column.
            var course = new MemberModel.TrainingCourse { TrainingCourseID = id, ItemCode = "I1", OID = 1, Teacher = "陈", TrainingTime = new DateTime(2024, 5, 1, 9, 0, 0), EndTime = new DateTime(2024, 5, 1, 11, 0, 0), TrainingCoursePrice = 99.5m, TrainingCourseOperator = "admin" };

            Assert.Equal("添加成功", courses.AddTrainingCourse(course));
            course.Teacher = "林";
            Assert.Equal("修改成功", courses.UpdateTrainingCourse(course));
            // Assert.Single fails unless exactly one row matches, so a leftover or doubled course
            // would fail here.
            DataRow listed = (DataRow)Assert.Single(courses.GetTrainingCourseList("ID='" + id + "'").Rows);
            Assert.Equal("林", listed["Teacher"]);
            Assert.Equal(99.5m, listed["Price"]);
            Assert.Equal("林", courses.GetTrainingCourseBaseInfo("select Teacher from TrainingCourse where ID='" + id + "'").Tables[0].Rows[0][0]);

            Assert.Equal("删除成功", courses.DelTrainingCourse(id));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from TrainingCourse where ID='" + id + "'")));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void StoredWineAndItsRecordsAreSavedAndRead(string connectionType)
        {
            Login(connectionType);
            string id = "A7-W" + connectionType;
            Exec("delete from StoreWine where ID='" + id + "'; delete from StoreWineRecord where StoreWineID='" + id + "'; insert into StoreWine(ID,OID,MemberID,StorageCapacity) values('" + id + "',1,7,6)");
            var wine = new StoreWine();

            Assert.Equal(6, wine.GetStoreWine("select StorageCapacity from StoreWine where ID='" + id + "'").Rows[0][0]);
            // The member id "7" is passed on its own, and the record read back below is expected
            // to carry MemberID 7 from it; the reply is read from the first cell of the first
            // table.
            DataSet saved = wine.AddStoreWineRecord(new MemberModel.StoreWineRecord { StoreWineID = id, IsStore = false, StorageCapacity = 2, EndDate = new DateTime(2024, 12, 31), RoomNum = "A01", Operator = "admin" }, "7");
            Assert.Equal("保存成功", saved.Tables[0].Rows[0][0]);

            DataRow record = (DataRow)Assert.Single(wine.GetStoreWineRecord("select * from StoreWineRecord where StoreWineID='" + id + "'").Rows);
            Assert.Equal(7, record["MemberID"]);
            Assert.Equal(false, record["IsStore"]);
            Assert.Equal(2, record["StorageCapacity"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardClaimsAreAddedReadAndCancelled(string connectionType)
        {
            Login(connectionType);
            string id = "A7-R" + connectionType;
            Exec("delete from Reception where ID='" + id + "'");
            var receptions = new Reception();

            // AddReception is given the raw insert plus a select, and the test expects it to
            // return the value that select yields, here the new ID.
            Assert.Equal(id, receptions.AddReception("insert into Reception(ID,CardNo,OID,Operator) values('" + id + "','" + id + "C',1,'admin'); select ID from Reception where ID='" + id + "'"));
            Assert.Single(receptions.GetReceptionByCardNo(new StringBuilder("select * from Reception where CardNo='" + id + "C'")).Rows);
            Assert.Equal(id, receptions.GetReception(new StringBuilder("select ID from Reception where OID=1 and ID='" + id + "'")).Rows[0][0]);

            Assert.Equal("取消成功", receptions.CancelReception(id));
            Assert.Equal(0, Convert.ToInt32(Scalar("select count(*) from Reception where ID='" + id + "'")));
        }

        [Fact]
        public void DuplicateNumbersAreRefusedAndMissingRecordsAnswered()
        {
            Login("1");
            Exec("delete from EmployeeInfo where EmployeeID='A7-D'; insert into EmployeeInfo(EmployeeID,OID,EmployeeName) values('A7-D',2,'其它店')");
            // EmployeeID "A7-D" already exists under branch 2, and Add for branch 1 is still
            // refused, so the id must be unique across branches; the Scalar below confirms the old
            // name is kept.
            Assert.False(new EmployeeInfo().Add(new MemberModel.EmployeeInfo { EmployeeID = "A7-D", OID = 1, EmployeeName = "新" }));
            Assert.Equal("其它店", Scalar("select EmployeeName from EmployeeInfo where EmployeeID='A7-D'"));

            Exec("delete from TestDrive where CardNo like 'A7-D%'; insert into TestDrive(MemberID,CardNo) values(1,'A7-D1'); insert into TestDrive(MemberID,CardNo) values(1,'A7-D2')");
            var testDrives = new TestDrive();
            // Adding a card number that already exists must not report success, even though the
            // MemberID differs.
            Assert.DoesNotContain("成功", testDrives.Add(new MemberModel.TestDrive { MemberID = 2, CardNo = "A7-D1", BeginDate = "null", EndDate = "null" }));
            // Renaming card D2 to D1, a number that is already taken, must return the duplicate
            // message, and the Scalar below checks that D1 still belongs to member 1.
            Assert.Equal("试驾卡号已存在", testDrives.Update(new MemberModel.TestDrive { MemberID = 1, CardNo = "A7-D2", OldTDCardNo = "A7-D1", BeginDate = "2024-01-01", EndDate = "2024-01-02" }));
            Assert.Equal(1, Convert.ToInt32(Scalar("select MemberID from TestDrive where CardNo='A7-D1'")));

            Exec("delete from TrainingCourse where ID='A7-D'; insert into TrainingCourse(ID,Teacher) values('A7-D','旧')");
            var courses = new TrainingCourse();
            // A course id that already exists is refused, and the old teacher "旧" must stay in
            // place.
            Assert.Equal("课程编号已存在", courses.AddTrainingCourse(new MemberModel.TrainingCourse { TrainingCourseID = "A7-D", Teacher = "新", TrainingTime = DateTime.Today, EndTime = DateTime.Today }));
            Assert.Equal("旧", Scalar("select Teacher from TrainingCourse where ID='A7-D'"));

            // Deleting or cancelling an id that does not exist returns a not-found message instead
            // of the success string.
            Assert.Equal("课程不存在", courses.DelTrainingCourse("A7-none"));
            Assert.Equal("该保险记录不存在", new NickInsurance().Delete("A7-none"));
            Assert.Equal("领用记录不存在", new Reception().CancelReception("A7-none"));
        }
    }
}
