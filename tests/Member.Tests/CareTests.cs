/*
 * Exercises the reminder, opinion, reservation, activity, group and member data classes against
 * the test database. NewMember seeds a member, and optionally a card, with raw SQL and returns its
 * identity; Count and Lists are small readers used by the checks. Each test logs in, seeds, calls
 * one or more data-class methods, and then checks the returned values and the rows left behind.
 * Some tests also change CommonFunction settings such as UserGroup or CompanyNature to reach other
 * query paths.
 */
using System;
using System.Data;
using System.Linq;
using Member.Common;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    /// <summary>
    /// Sharing the "db" collection with CardTests keeps xUnit from running the two classes in
    /// parallel against the same tables.
    /// </summary>
    [Collection("db")]
    public class CareTests
    {
        /// <summary>Adds a member (with a card when cardNo is given) and answers its MemberID.</summary>
        static int NewMember(string lastName, string cardNo = null, string columns = "", string values = "", int oid = 1)
        {
            // Mobile is 139 followed by the last name's length, e.g. 1392 for a two-character
            // name. Callers pass extra columns and values with their leading commas. select
            // @@identity returns a numeric, so the result is converted to int.
            int id = Convert.ToInt32(Scalar("insert into Member(OID,FirstName,LastName,Mobile" + columns + ") values(" + oid + ",'A6','" + lastName + "','139" + lastName.Length + "'" + values + "); select @@identity"));
            // When a card number is given, any old card with it is deleted first. The new card
            // gets 10 points, DateOfPayment four days ahead, EndDate six days ahead and the
            // password old.
            if (cardNo != null)
                Exec("delete from CardInfo where CardNo='" + cardNo + "'; insert into CardInfo(CardNo,MemberID,BalanceIntegral,DateOfPayment,EndDate,Password) values('" + cardNo + "'," + id + ",10,dateadd(day,4,getdate()),dateadd(day,6,getdate()),'old')");
            return id;
        }

        static int Count(string from)
        {
            return Convert.ToInt32(Scalar("select count(*) from " + from));
        }

        static bool Lists(DataTable table, string column, object value)
        {
            // Values are compared as strings, so an int ID matches whatever type the column holds.
            return table.Rows.Cast<DataRow>().Any(r => r[column].ToString() == value.ToString());
        }

        [Fact]
        public void RemindListsShowTheMembersWhoseDatesAreDue()
        {
            Login("1");
            string due = "A6-Due", later = "A6-Later";
            // The due member has every tracked date a few days from today and a birth date exactly
            // 28 years back. The later member's dates are 30 days out, its birth date is 40 days
            // back, and its after-sales dates sit one day further back.
            int dueID = NewMember("到期", due, ",BirthDate,AnnualDate,Warranty,NextDLAnnualDate,NextMaintenanceDate,ToFactoryDate,DayOfDelivery",
                ",dateadd(year,-28,getdate()),dateadd(day,3,getdate()),dateadd(day,2,getdate()),dateadd(day,1,getdate()),dateadd(day,5,getdate()),dateadd(day,-7,getdate()),dateadd(day,-3,getdate())");
            int laterID = NewMember("未到", later, ",BirthDate,AnnualDate,Warranty,NextDLAnnualDate,NextMaintenanceDate,ToFactoryDate,DayOfDelivery",
                ",dateadd(day,-40,getdate()),dateadd(day,30,getdate()),dateadd(day,30,getdate()),dateadd(day,30,getdate()),dateadd(day,30,getdate()),dateadd(day,-8,getdate()),dateadd(day,-4,getdate())");
            // The later member's card gets payment and end dates 30 days out.
            Exec("update CardInfo set DateOfPayment=dateadd(day,30,getdate()),EndDate=dateadd(day,30,getdate()) where CardNo='" + later + "'");
            // Further rows give the due member a consumption, an insurance maturing in five days,
            // a present starting tomorrow, a visit-back date in two days and an unfinished
            // reservation for tomorrow.
            Exec("insert into CardConsume(CardNo,BillNo) values('" + due + "','A6')");
            Exec("delete from NickInsurance where ID='" + due + "'; insert into NickInsurance(ID,CardNo,Maturity) values('" + due + "','" + due + "',dateadd(day,5,getdate()))");
            Exec("delete from IniPresent where ID='" + due + "'; insert into IniPresent(ID,MemberID,StartDate) values('" + due + "'," + dueID + ",dateadd(day,1,getdate()))");
            Exec("insert into MemberOpinion(MemberID,VisitbackDate1) values(" + dueID + ",dateadd(day,2,getdate()))");
            Exec("insert into MemberReserve(MemberID,ReserveTime,IsFinished) values(" + dueID + ",dateadd(day,1,getdate()),0)");
            var remind = new Remind();

            var memberLists = new[] { remind.BirthDayRemindSel(), remind.ReserveRemindSel(), remind.GivenRemindSel(), remind.DueGuaranteeSlip(),
                remind.DueWarranty(), remind.Attendance(), remind.VehicleSpection(), remind.DateOfPayment(), remind.FirstMaintenance(),
                remind.AfterReturn(), remind.SalesReturn(), remind.VisitbackDate(), remind.DrivingLicenseAnnualDate(), remind.IntegralLimitDate() };

            // All fourteen lists must include the due member and exclude the later one.
            Assert.All(memberLists, list => Assert.True(Lists(list, "MemberID", dueID)));
            Assert.All(memberLists, list => Assert.False(Lists(list, "MemberID", laterID)));
            // In Attendance, the sixth list, the due card shows one day in 签到天数; the card has one
            // CardConsume row.
            Assert.Equal(1, Convert.ToInt32(memberLists[5].Rows.Cast<DataRow>().Single(r => r["CardNo"].ToString() == due)["签到天数"]));
        }

        [Fact]
        public void CarMaturityGivesTheCardsVehicleDueDates()
        {
            Login("1");
            string card = "A6-Car";
            NewMember("车辆", card, ",NextMaintenanceDate,CarInsureOverdue,Warranty", ",'2031-05-06','2031-07-08','2032-01-02'");

            // CarMaturity returns three one-row tables, one date each, as yyyy-MM-dd text.
            DataSet dates = new Remind().CarMaturity(card);

            Assert.Equal(3, dates.Tables.Count);
            Assert.Equal("2031-05-06", dates.Tables[0].Rows[0]["NextMaintenanceDate"]);
            Assert.Equal("2031-07-08", dates.Tables[1].Rows[0]["CarInsureOverdue"]);
            Assert.Equal("2032-01-02", dates.Tables[2].Rows[0]["Warranty"]);
        }

        [Fact]
        public void RemindersAreMarkedDoneListedAndUndone()
        {
            Login("1");
            int id = NewMember("生日");
            var remind = new Remind();

            // The long overload records a call without an SMS: IsCall is true, CallDate is
            // 2030-03-03, SmsDate stays NULL and Creator is 管理员.
            Assert.Equal(1, remind.SetRemindedRecord("生日提醒", id.ToString(), "0", "2030-03-04", true, false, "2030-03-03", "", "", ""));

            var done = Sql("select * from RemindedRecord where MemberID=" + id).Rows[0];
            Assert.Equal(true, done["IsCall"]);
            Assert.Equal(new DateTime(2030, 3, 3), done["CallDate"]);
            Assert.Equal(DBNull.Value, done["SmsDate"]);
            Assert.Equal("管理员", done["Creator"]);
            // BirthDayReminded then lists the member under its full name with 电话招揽 true, and
            // DelRemindedRecord removes the record.
            var reminded = remind.BirthDayReminded().Rows.Cast<DataRow>().Single(r => r["客户姓名"].ToString() == "A6生日");
            Assert.Equal(true, reminded["电话招揽"]);
            Assert.Equal(1, remind.DelRemindedRecord("生日提醒", id.ToString()));
            Assert.Equal(0, Count("RemindedRecord where MemberID=" + id));
        }

        [Fact]
        public void AReminderIsMarkedDoneByCallOnlyAfterALongEnoughCallToday()
        {
            Login("1");
            int id = NewMember("电话");
            var remind = new Remind();
            Func<int> set = () => remind.SetRemindedRecord("回访提醒", id.ToString(), "1", "A6-Out", "2030-03-04");
            string call = "insert into CallRecord(CallTime,EndTime,CallManID,CalledManID,OutCode) values(dateadd(ss,-{0},getdate()),getdate(),'管理员','" + id + "','A6-Out')";

            // With a null call flag the short overload returns -1 before any call is looked at.
            Assert.Equal(-1, remind.SetRemindedRecord("回访提醒", id.ToString(), null, "A6-Out", "2030-03-04"));
            // A 30-second call from 管理员 to the member with OutCode A6-Out still gives -1. After a
            // 120-second call the record is saved with IsCallVerified true.
            Exec(string.Format(call, 30));
            Assert.Equal(-1, set());
            Exec(string.Format(call, 120));
            Assert.Equal(1, set());
            Assert.Equal(true, Sql("select IsCallVerified from RemindedRecord where MemberID=" + id).Rows[0][0]);
        }

        [Fact]
        public void VehicleDatesAreChangedWithAMaintenanceRecord()
        {
            Login("1");
            int id = NewMember("保养");
            var remind = new Remind();

            // AlterNextMaintenanceDate sets the next date and mileage and the last-maintenance
            // pairs on Member, and writes a MaintenanceRecord with Creator admin.
            Assert.Equal(2, remind.AlterNextMaintenanceDate(id.ToString(), new DateTime(2031, 2, 3), 15000m, "2030-08-01", 10000m, "2030-02-01", 5000m, null, null));
            Assert.Equal(1, remind.AlterCarInsureOverdue(id.ToString(), new DateTime(2031, 4, 5)));
            Assert.Equal(1, remind.AlterAnnualDate(id.ToString(), new DateTime(2031, 6, 7)));

            var member = Sql("select * from Member where MemberID=" + id).Rows[0];
            Assert.Equal(new DateTime(2031, 2, 3), member["NextMaintenanceDate"]);
            Assert.Equal(15000m, member["NextMaintenance"]);
            Assert.Equal(new DateTime(2030, 8, 1), member["LastMaintenanceDate1"]);
            Assert.Equal(5000m, member["LastMaintenance2"]);
            Assert.Equal(new DateTime(2031, 4, 5), member["CarInsureOverdue"]);
            Assert.Equal(new DateTime(2031, 6, 7), member["AnnualDate"]);
            Assert.Equal("admin", Scalar("select Creator from MaintenanceRecord where MemberID=" + id));

            // Non-numeric text for a mileage surfaces as a SqlException. The earlier 15000 stays,
            // so the failed call leaves Member unchanged.
            Assert.Throws<System.Data.SqlClient.SqlException>(() => remind.AlterNextMaintenanceDate(id.ToString(), new DateTime(2032, 1, 1), 20000m, "2031-02-03", "两万", null, null, null, null));
            Assert.Equal(15000m, Scalar("select NextMaintenance from Member where MemberID=" + id));
        }

        [Fact]
        public void ReminderGivesSmsTextAndTheReservationsAndOpinionsTakenForIt()
        {
            Login("1");
            Exec("delete from Smscontent where SmsId=96; insert into Smscontent(SmsId,Smscontent) values(96,N'生日快乐')");
            int id = NewMember("预约");
            int reserve = new MemberReserve().ReserveInsert(new MemberModel.MemberReserve { MemberID = id, ReserveTime = new DateTime(2030, 5, 6), OperateTime = DateTime.Now, ServiceItem = "洗车" });
            Exec("insert into MemberOpinion(MemberID,OpinionTheme,OpinionTime) values(" + id + ",N'服务','2030-05-01 10:00')");
            // RemindReserve records a 保养提醒 reminder for 2030-05-01 with the reservation ID.
            new MemberReserve().RemindReserve("保养提醒", id.ToString(), "2030-05-01", reserve.ToString());

            Assert.Equal("生日快乐", new Remind().GetSMSContent("96"));
            DataSet found = new Remind().GetMemberReserveAndOpinionByRemind("保养提醒", id.ToString(), "2030-05-01");

            // The lookup returns reservations in its first table and opinions in its second, one
            // of each here. This reminder's Creator is admin, whereas the long SetRemindedRecord
            // call stored 管理员.
            Assert.Equal(reserve, Assert.Single(found.Tables[0].Rows.Cast<DataRow>())["ReserveID"]);
            Assert.Equal("服务", Assert.Single(found.Tables[1].Rows.Cast<DataRow>())["OpinionTheme"]);
            Assert.Equal("admin", Scalar("select Creator from RemindedRecord where MemberID=" + id));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void OpinionsAreAddedFoundChangedAndDeleted(string connectionType)
        {
            Login(connectionType);
            int member = NewMember("意见");
            var dal = new MemberOpinion();
            var opinion = new MemberModel.MemberOpinion { MemberID = member, OpinionTheme = "A6-噪音" + connectionType, OpinionTime = new DateTime(2030, 1, 2), MaintenanceDate = new DateTime(2030, 1, 1) };

            // MemberOpinionInsert returns the new ID as a string, which the checks parse or embed
            // in SQL.
            opinion.OpinionID = dal.MemberOpinionInsert(opinion);
            opinion.IsHandle = true;
            opinion.HandleOpinion = "已处理";

            // MemberOpinionSel(1, 0) lists this opinion among others, while (0, id) returns just
            // the one with that ID.
            Assert.True(Lists(dal.MemberOpinionSel(1, 0), "OpinionID", opinion.OpinionID));
            Assert.Equal(member, Assert.Single(dal.MemberOpinionSel(0, int.Parse(opinion.OpinionID)).Rows.Cast<DataRow>())["MemberID"]);
            Assert.True(Lists(dal.MemberOpinionSel("OpinionTheme='A6-噪音" + connectionType + "'"), "OpinionID", opinion.OpinionID));
            Assert.Equal(1, dal.MemberOpinionUpdate(opinion));
            Assert.Equal("已处理", Scalar("select HandleOpinion from MemberOpinion where OpinionID=" + opinion.OpinionID));
            // The test expects a type named 投诉 without seeding it.
            Assert.True(Lists(dal.OpinionTypeSel(), "TypeName", "投诉"));
            Assert.Equal(1, dal.MemberOpinionDel(opinion.OpinionID));
            Assert.Equal(0, Count("MemberOpinion where OpinionID=" + opinion.OpinionID));
            // The SysLog row is the one MemberOpinionUpdate writes, naming the record ID.
            Assert.Equal(1, Count("SysLog where Infomation like '修改会员意见,记录ID:" + opinion.OpinionID + ",%'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ReservationsAreAddedListedFinishedAndDeleted(string connectionType)
        {
            Login(connectionType);
            string card = "A6-Res" + connectionType;
            int member = NewMember("预约单", card);
            // The same item code is inserted for branches 1 and 2, yet ReserveItem must list it
            // only once.
            Exec("delete from ServiceItem where ItemCode='A6-I'; insert into ServiceItem(ItemCode,ItemName,OID) values('A6-I',N'A6保养',1); insert into ServiceItem(ItemCode,ItemName,OID) values('A6-I',N'A6保养',2)");
            var dal = new MemberReserve();
            var reserve = new MemberModel.MemberReserve { MemberID = member, ContactNumber = "1390", ServiceItemID = "A6-I", ServiceItem = "A6保养", ReserveTime = DateTime.Now, OperateTime = DateTime.Now };

            reserve.ReserveID = dal.ReserveInsert(reserve);

            // IsReserve is true while the card's member has an unfinished reservation, and false
            // once IsFinished is saved; the undone list drops it at the same point.
            Assert.True(dal.IsReserve(card));
            Assert.Equal("A6保养", Assert.Single(dal.ReserveSel(reserve.ReserveID).Rows.Cast<DataRow>())["ServiceItem"]);
            Assert.True(Lists(dal.ReserveUndoSel(), "ReserveID", reserve.ReserveID));
            Assert.Single(dal.ReserveItem().Rows.Cast<DataRow>(), r => r["ItemCode"].ToString() == "A6-I");
            reserve.IsFinished = true;
            Assert.Equal(1, dal.ReserveUpdate(reserve));
            Assert.False(dal.IsReserve(card));
            Assert.False(Lists(dal.ReserveUndoSel(), "ReserveID", reserve.ReserveID));
            // With CompanyNature set to 餐饮, ReserveSel(0) still lists the finished reservation.
            CommonFunction.CompanyNature = "餐饮";
            Assert.True(Lists(dal.ReserveSel(0), "ReserveID", reserve.ReserveID));
            Assert.Equal(1, dal.ReserveDelete(reserve.ReserveID));
            Assert.Equal(0, Count("MemberReserve where ReserveID=" + reserve.ReserveID));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ActivitiesAndTheirAttendeesAreSavedAndRemoved(string connectionType)
        {
            Login(connectionType);
            int first = NewMember("活动甲"), second = NewMember("活动乙");
            Exec("insert into MemberGroup(GroupName) values(N'A6-组" + connectionType + "')");
            var dal = new MemberActivity();
            var activity = new MemberModel.MemberActivity { ActivityTheme = "A6-年会", ActivityDate = new DateTime(2030, 6, 1), OperateTime = DateTime.Now, Integral = 20m, OID = 1 };

            activity.ActivityID = dal.MemberActivityInsert(activity);
            activity.ActivityPlace = "礼堂";
            string select = "select ActivityID,MemberID from Attendee where ActivityID=" + activity.ActivityID;
            // Attendees are saved by editing a DataSet loaded with the same select and passing
            // both to ActivityListInsert. The two added rows are inserted; deleting the first
            // reloaded row then removes that attendee, leaving only the second member.
            DataSet attendees = DbHelper.Query(select);
            attendees.Tables[0].Rows.Add(activity.ActivityID, first);
            attendees.Tables[0].Rows.Add(activity.ActivityID, second);
            dal.ActivityListInsert(attendees, select);
            attendees = DbHelper.Query(select);
            attendees.Tables[0].Rows[0].Delete();
            dal.ActivityListInsert(attendees, select);

            Assert.Equal(20m, Assert.Single(dal.MemberActivitySel(activity.ActivityID).Rows.Cast<DataRow>())["Integral"]);
            Assert.True(Lists(dal.MemberActivitySel(0), "ActivityID", activity.ActivityID));
            Assert.True(Lists(dal.MemberGroup(), "GroupName", "A6-组" + connectionType));
            Assert.Equal(1, dal.MemberActivityUpdate(activity));
            Assert.Equal("礼堂", Scalar("select ActivityPlace from MemberActivity where ActivityID=" + activity.ActivityID));
            // MemberInfoSel with an activity ID lists that activity's attendees.
            Assert.Equal(second, Assert.Single(new MemberInfo().MemberInfoSel(activity.ActivityID).Rows.Cast<DataRow>())["MemberID"]);
            Assert.Equal(1, dal.ActivityListDel(activity.ActivityID));
            Assert.Equal(0, Count("Attendee where ActivityID=" + activity.ActivityID));
            Assert.Equal(1, dal.MemberActivityDel(activity.ActivityID));
            Assert.Equal(0, Count("MemberActivity where ActivityID=" + activity.ActivityID));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void GroupMembershipIsAddedMovedListedAndRemoved(string connectionType)
        {
            Login(connectionType);
            int member = NewMember("分组"), other = NewMember("分组二");
            var dal = new GroupAddMember();
            // GetMaxId gives the next free GroupID and goes up by one after Add, which returns the
            // member ID rather than the group.
            int next = dal.GetMaxId();

            Assert.Equal(member, dal.Add(new MemberModel.GroupAddMember { GroupID = next, MemberID = member }));
            Assert.True(dal.Exists(next, member));
            Assert.False(dal.Exists(next, other));
            Assert.Equal(next + 1, dal.GetMaxId());
            // Update moves the member's row to another group. GetModel looks the row up by member
            // alone and returns null for a member with no group.
            dal.Update(new MemberModel.GroupAddMember { GroupID = next + 5, MemberID = member });
            Assert.Equal(next + 5, dal.GetModel(member).GroupID);
            Assert.Null(dal.GetModel(other));
            dal.Delete(next + 5, member);
            Assert.False(dal.Exists(next + 5, member));

            var rows = new DataSet();
            rows.Tables.Add().Columns.Add("GroupID");
            rows.Tables[0].Columns.Add("MemberID");
            rows.Tables[0].Rows.Add(next, member);
            rows.Tables[0].Rows.Add(next, other);
            // Adding the same two-row DataSet twice still leaves two rows, so a repeated pair is
            // not stored twice. DeleteDataSet then removes both.
            dal.AddDataSet(rows);
            dal.AddDataSet(rows);
            Assert.Equal(2, dal.GetList("GroupID=" + next).Tables[0].Rows.Count);
            dal.DeleteDataSet(rows);
            Assert.Empty(dal.GetList("GroupID=" + next).Tables[0].Rows);
        }

        [Fact]
        public void ListsKeepToTheUsersShopUnlessTheUserMaySeeAllShops()
        {
            Login("1");
            // The member belongs to branch 2 and has an opinion, a reservation and a group row.
            int elsewhere = NewMember("他店", null, "", "", 2);
            Exec("insert into MemberOpinion(MemberID,OID) values(" + elsewhere + ",2); insert into MemberReserve(MemberID) values(" + elsewhere + ")");
            Exec("insert into GroupAddMember(GroupID,MemberID) values(96," + elsewhere + ")");
            Func<bool[]> seen = () => new[] { Lists(new MemberOpinion().MemberOpinionSel(1, 0), "MemberID", elsewhere),
                Lists(new MemberReserve().ReserveSel(0), "MemberID", elsewhere), Lists(new GroupAddMember().GetList("GA.MemberID=" + elsewhere).Tables[0], "MemberID", elsewhere) };

            // A plain branch-1 login sees it in none of the three lists; the 超级管理员 user group sees
            // it in all three.
            Assert.DoesNotContain(true, seen());
            CommonFunction.UserGroup = "超级管理员";
            Assert.DoesNotContain(false, seen());
        }

        [Fact]
        public void MembersAreFoundThroughTheCallersProcedureAndPasswordsChanged()
        {
            Login("1");
            // Two procedures are created for the test: one filters by an operation code and a last
            // name, the other runs the caller's where text. MemberInfoSel calls each by name with
            // those arguments.
            Exec("CREATE PROCEDURE A6_MemberSearch @Operate int, @P varchar(50) AS SELECT MemberID, LastName FROM Member WHERE @Operate = 1 AND LastName = @P");
            Exec("CREATE PROCEDURE A6_MemberWhere @WhereString varchar(500) AS BEGIN DECLARE @sql nvarchar(1000) SET @sql = N'SELECT MemberID, LastName FROM Member WHERE ' + @WhereString EXEC sp_executesql @sql END");
            string card = "A6-Pwd";
            int member = NewMember("查找", card);
            var dal = new MemberInfo();

            Assert.Equal(member, Assert.Single(dal.MemberInfoSel("A6_MemberSearch", "Member", 1, "查找").Rows.Cast<DataRow>())["MemberID"]);
            Assert.Empty(dal.MemberInfoSel("A6_MemberSearch", "Member", 2, "查找").Rows);
            Assert.Equal(member, Assert.Single(dal.MemberInfoSel("A6_MemberWhere", "Member", "MemberID=" + member).Rows.Cast<DataRow>())["MemberID"]);
            // GetMenberPwd reads the card's password and gives an empty string for an unknown
            // card.
            Assert.Equal("old", dal.GetMenberPwd(card));
            Exec("insert into CardInfo(CardNo,MemberID,Password) values('" + card + "2'," + member + ",'old')");
            // With a second card of the same member present, UpdateMemberPwd returns 2. Only the
            // named card changes, though: Password becomes new and Password2 becomes new2.
            Assert.Equal(2, dal.UpdateMemberPwd("new", card, "new2"));
            Assert.Equal("new", dal.GetMenberPwd(card));
            Assert.Equal("old", dal.GetMenberPwd(card + "2"));
            Assert.Equal("new2", Scalar("select Password2 from CardInfo where CardNo='" + card + "'"));
            Assert.Equal("", dal.GetMenberPwd("A6-none"));
        }
    }
}
