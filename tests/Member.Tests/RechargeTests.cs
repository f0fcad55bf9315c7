/*
 * Exercises recharges, recharge requests, gift plans, initial gifts and gift conditions against
 * the shared database. Helpers insert cards and members with raw SQL and build models with fixed
 * values. Assertions read back CardInfo balances, CardInMoney rows and each branch's running
 * number in TableRunningNumber. Most tests are theories for connection types "1" and "2" that
 * start with Login and add the type to their card numbers. Cards are inserted without deleting
 * first, so each number can be used once per fixture, which loads the database from the scripts
 * whenever it starts.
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
    [Collection("db")]
    public class RechargeTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own data
        /// objects.
        /// </summary>
        readonly CardInMoney recharges = new CardInMoney();
        readonly CardInMoneyApproval approvals = new CardInMoneyApproval();
        readonly PrestoreGiven plans = new PrestoreGiven();
        readonly IniPresent presents = new IniPresent();

        /// <summary>A card of branch 1 with empty balances, of member memberID.</summary>
        static string Card(string cardNo, int memberID = 93000, int cardType = 0)
        {
            // No Member row is created for the default MemberID, and no earlier row with the same
            // CardNo is removed.
            Exec("insert into CardInfo(CardNo,MemberID,OID,CardTypeCode,CustomerName) values('" + cardNo + "'," + memberID + ",1," + cardType + ",'A3客户')");
            return cardNo;
        }

        /// <summary>A member A3-lastName of branch oid.</summary>
        static int NewMember(string lastName, int oid)
        {
            // Both statements run in one batch, so @@identity is the MemberID of this insert.
            return Convert.ToInt32(Scalar("insert into Member(FirstName,LastName,OID) values('A3-','" + lastName + "'," + oid + "); select @@identity"));
        }

        static MemberModel.CardInMoney Recharge(string cardNo, int money, decimal given, int chargeClass = 0, int? classes = null)
        {
            // The fixed date and the B- bill number make the stored rows checkable. A chargeClass
            // of 1 with a class count marks a class charge.
            return new MemberModel.CardInMoney { CardNo = cardNo, OID = 1, InMoney = money, InType = "现金", CreateDate = new DateTime(2024, 5, 6), Creator = "admin", Remark = "充值", Given = given, NoduleNumber = classes, BillNo = "B-" + cardNo, InMoneyCardNo = cardNo, IsChargeClass = chargeClass };
        }

        static object RunningNumber(int oid)
        {
            return Scalar("select RunningNumber from TableRunningNumber where TableName='CardInMoney' and OID=" + oid);
        }

        static object[] Balances(string cardNo)
        {
            // Returns BalanceMoney, SumInMoney, BalanceGiven, SumGiven and NoduleNumber, in that
            // order.
            return Sql("select BalanceMoney,SumInMoney,BalanceGiven,SumGiven,NoduleNumber from CardInfo where CardNo='" + cardNo + "'").Rows[0].ItemArray;
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void RecordsARechargeAndAClassCharge(string connectionType)
        {
            Login(connectionType);
            string card = Card("A3-ADD" + connectionType);

            int id = recharges.Add(Recharge(card, 100, 10m));
            // Adding moves branch 1's running number to one past the ID just used.
            Assert.Equal(id + 1, RunningNumber(1));
            int classId = recharges.Add(Recharge(card, 30, 0m, 1, 3));
            Assert.Equal(id + 1, classId);
            // The class charge of 30 adds to SumInMoney and NoduleNumber but not to BalanceMoney.
            // That gives a balance of 100, a sum of 100+30=130, 10 given in both gift columns, and
            // 3 classes.
            Assert.Equal(new object[] { 100m, 130, 10m, 10m, 3 }, Balances(card));

            int oldId = recharges.Add_baobao(Recharge(card, 50, 5m));
            Assert.Equal(classId + 1, oldId);
            // Add_baobao takes the next ID, leaves NoduleNumber NULL and sets SaleMan to the Login
            // user. Its 50 and 5 raise the balances to 150, 180, 15 and 15.
            Assert.Equal(new object[] { card, 50, 5m, DBNull.Value, "admin", 0 }, Sql("select CardNo,InMoney,Given,NoduleNumber,SaleMan,IsChargeClass from CardInMoney where ID=" + oldId).Rows[0].ItemArray);
            Assert.Equal(new object[] { 150m, 180, 15m, 15m, 3 }, Balances(card));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void EditsAndReversesRechargesAndClassCharges(string connectionType)
        {
            Login(connectionType);
            string card = Card("A3-DEL" + connectionType);
            var recharge = Recharge(card, 100, 10m);
            recharge.ID = recharges.Add(recharge);
            var classCharge = Recharge(card, 30, 0m, 1, 3);
            classCharge.ID = recharges.Add(classCharge);
            int original = recharge.ID;

            recharge.Remark = "改备注";
            recharge.InType = "信用卡";
            recharges.Update(recharge);
            // Update rewrites Remark and InType on the existing row.
            Assert.Equal(new object[] { "改备注", "信用卡" }, Sql("select Remark,InType from CardInMoney where ID=" + original).Rows[0].ItemArray);

            // Delete keeps the original row and flags it IsCancel. It inserts a reversing row of
            // -100 and -10, points recharge.ID at that row and leaves BillNo as it was.
            recharges.Delete(recharge);
            Assert.True(recharge.ID > original);
            Assert.Equal("B-" + card, recharge.BillNo);
            Assert.Equal(new object[] { -100, -10m, 0, true }, Sql("select InMoney,Given,IsChargeClass,IsCancel from CardInMoney where ID=" + recharge.ID).Rows[0].ItemArray);
            Assert.Equal(true, Scalar("select IsCancel from CardInMoney where ID=" + original));

            // InClassDelete reverses the class charge with -30 and -3 classes and IsChargeClass 2.
            // After both reversals every balance is back at zero.
            recharges.InClassDelete(classCharge);
            Assert.Equal(new object[] { -30, -3, 2 }, Sql("select InMoney,NoduleNumber,IsChargeClass from CardInMoney where ID=" + classCharge.ID).Rows[0].ItemArray);
            Assert.Equal(new object[] { 0m, 0, 0m, 0m, 0 }, Balances(card));
        }

        [Fact]
        public void ARechargeIsRefusedForAMissingCardAndAReversalWhenItCannotBeTakenBack()
        {
            Login("1");
            // For a card missing from CardInfo, Add returns 0 and writes nothing.
            Assert.Equal(0, recharges.Add(Recharge("A3-NONE", 100, 0m)));
            Assert.Null(Scalar("select ID from CardInMoney where CardNo='A3-NONE'"));

            string card = Card("A3-REF");
            var recharge = Recharge(card, 100, 0m);
            int id = recharge.ID = recharges.Add(recharge);
            // InClassDelete on a plain recharge leaves its ID unchanged, and the balances below
            // show that SumInMoney stays at 100.
            recharges.InClassDelete(recharge);
            Assert.Equal(id, recharge.ID);

            // With the balance at 40, below the 100 to take back, Delete leaves both the ID and
            // the balances as they were.
            Exec("update CardInfo set BalanceMoney=40 where CardNo='" + card + "'");
            recharges.Delete(recharge);
            Assert.Equal(id, recharge.ID);
            Assert.Equal(new object[] { 40m, 100, 0m, 0m, 0 }, Balances(card));

            // With the balance back at 100, the first Delete reverses the recharge. After the ID
            // is reset to the original, a second Delete leaves the ID unchanged and the balance at
            // 0.
            Exec("update CardInfo set BalanceMoney=100 where CardNo='" + card + "'");
            recharges.Delete(recharge);
            recharge.ID = id;
            recharges.Delete(recharge);
            Assert.Equal(id, recharge.ID);
            Assert.Equal(0m, Balances(card)[0]);
        }

        [Fact]
        public void ANewRechargeTakesTheLargerOfTheRunningNumberAndTheNextFreeID()
        {
            Login("1");
            string card = Card("A3-NUM");
            // Forces the running number and the highest ID apart. Example: with max(ID) 10, the
            // running number becomes 60 and Add returns 60. After the running number is set to 1,
            // the next Add returns 61, the next free ID, and the running number becomes 62.
            const string set = "update TableRunningNumber set RunningNumber={0} where TableName='CardInMoney' and OID=1";
            Exec(string.Format(set, "(select max(ID)+50 from CardInMoney)"));
            int ahead = (int)RunningNumber(1);
            Assert.Equal(ahead, recharges.Add(Recharge(card, 10, 0m)));
            Exec(string.Format(set, 1));
            Assert.Equal(ahead + 1, recharges.Add(Recharge(card, 10, 0m)));
            Assert.Equal(ahead + 2, RunningNumber(1));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ReadsAndListsRecharges(string connectionType)
        {
            Login(connectionType);
            // The card belongs to branch 1, but its member belongs to branch 2.
            string card = Card("A3-GET" + connectionType, NewMember("A3-list", 2));
            int id = recharges.Add(Recharge(card, 100, 10m));
            var other = Recharge(card, 30, 0m, 1, 3);
            other.OID = 2;
            int otherId = recharges.Add(other);
            // A branch-2 record advances branch 2's running number, which is kept apart from
            // branch 1's.
            Assert.Equal(otherId + 1, RunningNumber(2));

            var model = recharges.GetModel(id);
            Assert.Equal((id, card, 1, 100, "现金", new DateTime(2024, 5, 6), "admin", "充值"), (model.ID, model.CardNo, model.OID, model.InMoney, model.InType, model.CreateDate, model.Creator, model.Remark));
            Assert.Null(recharges.GetModel(-1));

            // With OperateAllShops false, GetList finds only the branch-1 recharge, labelled 充值
            // under 类型, and GetList_baobao finds nothing for this card.
            DataTable own = recharges.GetList("CardNo='" + card + "'").Tables[0];
            Assert.Equal("充值", own.Rows.Cast<DataRow>().Single()["类型"]);
            Assert.Empty(recharges.GetList_baobao("CardNo='" + card + "'").Tables[0].Rows);
            CommonFunction.OperateAllShops = true;
            // With OperateAllShops true, both rows appear and the class charge is labelled 充课.
            // GetIniData returns one table per statement of the batch.
            Assert.Equal(new object[] { "充值", "充课" }, recharges.GetList("CardNo='" + card + "'").Tables[0].Rows.Cast<DataRow>().OrderBy(r => r["ID"]).Select(r => r["类型"]).ToArray());
            Assert.Equal(otherId, recharges.GetList_baobao("CardNo='" + card + "' and InMoneyOID=2").Tables[0].Rows.Cast<DataRow>().Single()["ID"]);
            Assert.Equal(2, recharges.GetIniData("select 1; select 2").Tables.Count);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void LevelsACardUpAfterARechargeAndDownAfterAReversal(string connectionType)
        {
            Login(connectionType);
            // Recreates three card types of rising level, with 0, 1000 and 5000 in CardUpInMoney
            // and 0, 500 and 3000 in CardUpInMoney2.
            Exec("delete from CardType where TypeCode between 9301 and 9303; insert into CardType(TypeCode,CardTypeName,CardLevel,CardUpInMoney,CardUpInMoney2)"
                + " values(9301,'会员卡','普卡',0,0),(9302,'会员卡','银卡',1000,500),(9303,'会员卡','金卡',5000,3000)");
            string card = Card("A3-UP" + connectionType, 93000, 9301);
            int id = recharges.Add(Recharge(card, 1200, 0m));

            // A recharge of 1200 lifts the card from 9301 to 9302, not to 9303. It writes a
            // CardUpgrade row tied to the recharge by AssociatedID, with reason 充值自动升级 and creator
            // 自动.
            recharges.CardTypeUpdate(card, 1200, id, "11");
            DataRow up = Sql("select ID,OldLevel,NewLevel,Reason,Creator from CardUpgrade where AssociatedID='" + id + "'").Rows[0];
            Assert.Equal(new object[] { "普卡", "银卡", "充值自动升级", "自动" }, up.ItemArray.Skip(1).ToArray());
            Assert.Equal(9302, Scalar("select CardTypeCode from CardInfo where CardNo='" + card + "'"));

            // Passing the upgrade's ID writes a 充正自动降级 row from 银卡 back to 普卡 and restores 9301.
            // An ID of -1 adds no row, so the count stays at two.
            recharges.CardTypeUpdateReturn(card, (int)up["ID"]);
            Assert.Equal(new object[] { "银卡", "普卡" }, Sql("select OldLevel,NewLevel from CardUpgrade where CardNo='" + card + "' and Reason='充正自动降级'").Rows[0].ItemArray);
            Assert.Equal(9301, Scalar("select CardTypeCode from CardInfo where CardNo='" + card + "'"));
            recharges.CardTypeUpdateReturn(card, -1);
            Assert.Equal(2, Scalar("select count(*) from CardUpgrade where CardNo='" + card + "'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void SubmitsAndListsRechargeRequests(string connectionType)
        {
            Login(connectionType);
            string card = Card("A3-REQ" + connectionType);
            var request = Recharge(card, 200, 20m);
            request.TemporaryID = "A3-T" + connectionType;

            Assert.Equal("SUCCESS", approvals.Add(request));
            // A second request with the same TemporaryID is refused with a message, not an
            // exception.
            Assert.Equal("申请单号已存在", approvals.Add(request));
            DataRow row = approvals.GetCardInMoneyTemporaryData("CardNo='" + card + "'").Rows.Cast<DataRow>().Single();
            // The request row uses the TemporaryID as its ID, with Status 0, the Login user as
            // Operator and the card's customer name. The card balance stays untouched until
            // approval.
            Assert.Equal(new object[] { request.TemporaryID, 200, 20m, 0, "admin", "A3客户" }, new[] { row["ID"], row["InMoney"], row["Given"], row["Status"], row["Operator"], row["CustomerName"] });
            Assert.Equal(0m, Balances(card)[0]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ApprovesUnapprovesAndCancelsRequests(string connectionType)
        {
            Login(connectionType);
            string card = Card("A3-APP" + connectionType);
            var request = Recharge(card, 200, 20m);
            request.TemporaryID = "A3-A" + connectionType;
            approvals.Add(request);

            // Approval credits 200 and 20 to the card and writes a CardInMoney row linked through
            // CardInMoneyTemporary. An already approved request is refused.
            Assert.Equal("SUCCESS", approvals.Approval(request.TemporaryID));
            Assert.Equal(new object[] { 200m, 200, 20m, 20m, 0 }, Balances(card));
            Assert.Equal(200, Scalar("select InMoney from CardInMoney where CardInMoneyTemporary='" + request.TemporaryID + "' and IsCancel=0"));
            Assert.Equal("申请不存在或已处理", approvals.Approval(request.TemporaryID));

            // UnApproval takes the credit back and returns Status to 0; a second UnApproval is
            // refused.
            Assert.Equal("SUCCESS", approvals.UnApproval(request.TemporaryID));
            Assert.Equal(new object[] { 0m, 0, 0m, 0m, 0 }, Balances(card));
            Assert.Equal(0, Scalar("select Status from CardInMoneyTemporary where ID='" + request.TemporaryID + "'"));
            Assert.Equal("申请不存在或未审批", approvals.UnApproval(request.TemporaryID));

            // CancelApproval sets Status to 2, after which Approval is refused.
            Assert.Equal("SUCCESS", approvals.CancelApproval(request.TemporaryID));
            Assert.Equal(2, Scalar("select Status from CardInMoneyTemporary where ID='" + request.TemporaryID + "'"));
            Assert.Equal("申请不存在或已处理", approvals.Approval(request.TemporaryID));
        }

        static MemberModel.PrestoreGivenProposal Plan(string name)
        {
            // The far end date, IsValid 1 and branch 1 make the plan usable unless a test changes
            // one of them.
            return new MemberModel.PrestoreGivenProposal { ProposalName = name, Prestore = 1000m, Given = 100m, IfSMS = true, DeferredDays = "30", ProposalEndDate = new DateTime(2099, 1, 1), Remark = "r", OperateDate = new DateTime(2024, 5, 6, 10, 0, 0), Operator = "admin", IsMerge = true, OID = 1, IsValid = 1 };
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void GiftPlansAreAddedChangedReadAndDeleted(string connectionType)
        {
            Login(connectionType);
            var plan = Plan("A3-充1000送100" + connectionType);
            plan.ID = plans.Add(plan);
            var read = plans.GetModel(plan.ID);
            // PeriodOfValidity was never set, so it reads back as null.
            Assert.Equal((plan.ProposalName, 1000m, 100m, null, true, "30", new DateTime(2099, 1, 1), new DateTime(2024, 5, 6, 10, 0, 0)), (read.ProposalName, read.Prestore, read.Given, read.PeriodOfValidity, read.IfSMS, read.DeferredDays, read.ProposalEndDate, read.OperateDate));

            plan.PeriodOfValidity = "1年";
            plan.ProposalEndDate = null;
            // Update returns 1, and the null ProposalEndDate is stored as NULL.
            Assert.Equal(1, plans.Update(plan));
            DataRow listed = plans.GetList("ID=" + plan.ID).Tables[0].Rows[0];
            Assert.Equal(new object[] { "1年", DBNull.Value, true }, new[] { listed["PeriodOfValidity"], listed["ProposalEndDate"], listed["IsMerge"] });

            // GetList_baobao returns the branch's OrganizationName, so branch 1 must exist.
            Exec("if not exists (select 1 from Organization where OrganizationID=1) insert into Organization(OrganizationID,OrganizationName) values(1,'总店')");
            var shopPlan = Plan("A3-分店方案" + connectionType);
            shopPlan.ID = plans.Add_baobao(shopPlan);
            shopPlan.IsValid = 0;
            Assert.Equal(1, plans.Update_baobao(shopPlan));
            // The filter names the ID column through Proposal.
            DataRow shop = plans.GetList_baobao("Proposal.ID=" + shopPlan.ID).Tables[0].Rows[0];
            Assert.Equal(new object[] { 0, 1, Scalar("select OrganizationName from Organization where OrganizationID=1") }, new[] { shop["IsValid"], shop["OID"], shop["OrganizationName"] });

            // Delete returns 1, after which GetModel finds nothing.
            Assert.Equal(1, plans.Delete(plan.ID));
            Assert.Null(plans.GetModel(plan.ID));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void FindsTheValidPlansOfACardAndWhetherAPlanWasUsed(string connectionType)
        {
            Login(connectionType);
            string card = Card("A3-PLAN" + connectionType);
            // Names the plan with the connection type, lets the caller alter it, then saves it
            // with Add_baobao.
            Func<string, Action<MemberModel.PrestoreGivenProposal>, int> add = (name, change) => { var plan = Plan(name + connectionType); change(plan); return plans.Add_baobao(plan); };
            int valid = add("A3-有效", plan => { });
            // Creates one plan of each kind: valid, saved with Add, disabled, of branch 2, and
            // ended in 2020.
            int[] ids = { valid, plans.Add(Plan("A3-全店" + connectionType)), add("A3-停用", plan => plan.IsValid = 0), add("A3-他店", plan => plan.OID = 2), add("A3-过期", plan => plan.ProposalEndDate = new DateTime(2020, 1, 1)) };

            var found = plans.GetProposalByCardNo(card).Rows.Cast<DataRow>().Select(r => (int)r["ID"]).ToArray();
            // For a branch-1 card, only the valid plan and the one saved with Add are offered.
            Assert.Equal(new[] { true, true, false, false, false }, ids.Select(found.Contains));

            // A plan counts as used once a recharge carries its ProposalID.
            Assert.False(plans.IsUsed(valid));
            var recharge = Recharge(card, 1000, 100m);
            recharge.ProposalID = valid;
            recharges.Add(recharge);
            Assert.True(plans.IsUsed(valid));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ListsEligibleCustomersCreditsAGiftAndReadsItsValidity(string connectionType)
        {
            Login(connectionType);
            int member = NewMember("合格" + connectionType, 1);
            string card = Card("A3-GIV" + connectionType, member);

            // The amounts passed as strings come back as 1000 and 100, beside the member's full
            // name and card, with 选择 false.
            DataRow row = plans.GetEligibleList("MemberID=" + member, "1000", "100").Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { false, "A3-合格" + connectionType, card, 1000, 100 }, new[] { row["选择"], row["会员姓名"], row["卡号"], row["预存储金额"], row["赠送金额"] });

            // UpdateCardInfo returns 1 and puts 100 into BalanceGiven and SumGiven of the empty
            // card.
            Assert.Equal(1, plans.UpdateCardInfo(card, 100m));
            Assert.Equal(new object[] { 100m, 100m }, Balances(card).Skip(2).Take(2));

            var plan = Plan("A3-有效期" + connectionType);
            plan.PeriodOfValidity = "1年";
            var recharge = Recharge(card, 1000, 100m);
            recharge.InType = "预存款赠送";
            recharge.ProposalID = plans.Add(plan);
            int id = recharges.Add(recharge);
            // The extended expiry date is inserted by hand for the recharge just made.
            Exec("insert into ExtandDays(RechargeID,PeriodOfValidity) values(" + id + ",'2025-05-06')");
            // The first table gives the plan's PeriodOfValidity, and the second gives the date
            // from ExtandDays.
            DataSet info = plans.GetCardPrestoreGivenInfo(card);
            Assert.Equal("1年", info.Tables[0].Rows[0]["PeriodOfValidity"]);
            Assert.Equal(new DateTime(2025, 5, 6), info.Tables[1].Rows[0][0]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void KeepsTheGivenPrincipalSetting(string connectionType)
        {
            Login(connectionType);
            // GetGivenPrincipal returns the value that SetGivenPrincipal just wrote.
            plans.SetGivenPrincipal("按充值日期" + connectionType);
            Assert.Equal("按充值日期" + connectionType, plans.GetGivenPrincipal());
        }

        static MemberModel.IniPresent Present(int memberID)
        {
            // Dates are passed as strings; EndDate reads back from IniPresent as a date.
            return new MemberModel.IniPresent { MemberID = memberID, GivenMoney = 100m, PeriodOfValidity = "1年", ComboID = "", Proposer = "admin", Status = "未审核", CardTypeCode = 1, IniIntegral = 10, InitiateMode = "赠送", StartDate = "2024-01-01", EndDate = "2024-12-31", MemberGroupID = "", IntroCardNo = "", Remark = "r", SaleMan = "s", Operator = "admin", OperateTime = "2024-01-01 10:00:00" };
        }

        string AddPresent(int memberID)
        {
            // Add answers with a table whose first row holds 成功 and the new gift ID; any other
            // answer fails the calling test.
            DataTable added = presents.Add(Present(memberID)).Tables[0];
            Assert.Equal("成功", added.Rows[0][0]);
            return (string)added.Rows[0][1];
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CreatesAnInitialGiftWithItsItemsAndListsIt(string connectionType)
        {
            Login(connectionType);
            int member = NewMember("赠送" + connectionType, 1);
            string id = AddPresent(member);
            // The new ID starts with 1, and IsMerge is stored as false.
            Assert.StartsWith("1", id);
            Assert.Equal(new object[] { 100m, new DateTime(2024, 12, 31), false }, Sql("select GivenMoney,EndDate,IsMerge from IniPresent where ID='" + id + "'").Rows[0].ItemArray);

            // Each item row fills only one of UseType1 and UseType2 and refers to the gift by its
            // ID.
            var items = new DataTable();
            foreach (string column in new[] { "UseType2", "UseType1", "ConsumeItem", "IniPresent" })
                items.Columns.Add(column);
            items.Rows.Add(DBNull.Value, "洗车", "普洗", id);
            items.Rows.Add("美容", DBNull.Value, "打蜡", id);
            presents.AddConsumeItem(items);

            // Read by filter, the gift row carries the member's full name. Read by MemberID, the
            // first table holds the gift and the second its two items, whose first two columns are
            // UseType2 and UseType1.
            Assert.Equal("A3-赠送" + connectionType, presents.GetIniPresentList("ID='" + id + "'").Tables[0].Rows.Cast<DataRow>().Single()["MemberName"]);
            DataSet ofMember = presents.GetIniPresentList(member);
            Assert.Equal(id, ofMember.Tables[0].Rows.Cast<DataRow>().Single()["ID"]);
            Assert.Equal(2, ofMember.Tables[1].Rows.Count);
            Assert.Equal(new object[] { DBNull.Value, "洗车" }, ofMember.Tables[1].Select("ConsumeItem='普洗'")[0].ItemArray.Take(2));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void SignsApprovesAndDeletesAnInitialGift(string connectionType)
        {
            Login(connectionType);
            // Uses MemberID 93101 or 93102, one per connection type, with no Member row.
            int member = 93100 + int.Parse(connectionType);
            string id = AddPresent(member);

            // AddAutograph writes the name into the named signature column and refuses a column
            // such as Status that is not one. CancelAutograph sets the column back to NULL.
            Assert.Equal("SUCCESS", presents.AddAutograph(id, "ManagerAutograph", "王经理"));
            Assert.Equal("王经理", Scalar("select ManagerAutograph from IniPresent where ID='" + id + "'"));
            Assert.Equal("签字字段不存在", presents.AddAutograph(id, "Status", "x"));
            Assert.Equal("SUCCESS", presents.CancelAutograph(id, "ManagerAutograph"));
            Assert.Null(Scalar("select ManagerAutograph from IniPresent where ID='" + id + "'"));

            // GetExamineAndApproveRequire runs the caller's SQL. After approval, the member's
            // GivenMoney reads 100.
            Assert.Equal("SUCCESS", presents.ExamineAndApprove(id, "已审核"));
            Assert.Equal("已审核", presents.GetExamineAndApproveRequire("select Status from IniPresent where ID='" + id + "'").Rows[0][0]);
            Assert.Equal(100m, presents.GetIniGinvenMonye(member).Rows[0]["GivenMoney"]);

            // A BalanceGivenMoney of 60, below the GivenMoney of 100, blocks deletion and
            // restoring 100 allows it. A second delete reports the gift missing, and the member's
            // given money then reads 0.
            Exec("update IniPresent set BalanceGivenMoney=60 where ID='" + id + "'");
            Assert.Equal("赠送金额已使用,不能删除", presents.DelIniPresent(id));
            Exec("update IniPresent set BalanceGivenMoney=100 where ID='" + id + "'");
            Assert.Equal("SUCCESS", presents.DelIniPresent(id));
            Assert.Equal("初始赠送不存在", presents.DelIniPresent(id));
            Assert.Equal(0m, presents.GetIniGinvenMonye(member).Rows[0]["GivenMoney"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void GiftConditionsAreAddedChangedReadAndDeleted(string connectionType)
        {
            Login(connectionType);
            var conditions = new ConditionOfGiven();
            int plan = plans.Add(Plan("A3-条件方案" + connectionType));
            var condition = new MemberModel.ConditionOfGiven { ConditionType = "充值金额", ConditionalSentence = "InMoney>='1000'", ProposalID = plan, IfInvocation = true, Remark = "r", OperateDate = new DateTime(2024, 5, 6), Operator = "admin" };

            // Update turns IfInvocation off, and GetModel reports the plan's name in Proposal.
            condition.ID = conditions.Add(condition);
            condition.IfInvocation = false;
            conditions.Update(condition);
            var read = conditions.GetModel(condition.ID);
            Assert.Equal(("InMoney>='1000'", false, "A3-条件方案" + connectionType, new DateTime(2024, 5, 6)), (read.ConditionalSentence, read.IfInvocation, read.Proposal, read.OperateDate));
            Assert.Equal(condition.ID, conditions.GetList("ProposalID=" + plan).Tables[0].Rows.Cast<DataRow>().Single()["ID"]);

            // CheckSqlString returns the caller's first value as an int and ConditionType returns
            // a table. Invocation returns a value, or null when no row matches.
            Assert.Equal(plan, conditions.CheckSqlString("select ProposalID from ConditionOfGiven where ID=" + condition.ID));
            Assert.Equal("充值金额", conditions.ConditionType("select ConditionType from ConditionOfGiven where ProposalID=" + plan).Rows[0][0]);
            Assert.Equal("InMoney>='1000'", conditions.Invocation("select ConditionalSentence from ConditionOfGiven where ID=" + condition.ID));
            Assert.Null(conditions.Invocation("select ConditionalSentence from ConditionOfGiven where ID=-1"));

            // Delete returns 1, after which GetModel gives null.
            Assert.Equal(1, conditions.Delete(condition.ID));
            Assert.Null(conditions.GetModel(condition.ID));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ConditionSetUpRunsTheCallersQueriesAndRejectsBadSql(string connectionType)
        {
            Login(connectionType);
            var setup = new SetCondition();
            string card = Card("A3-SET" + connectionType);

            // Each method runs the caller's SQL. The card's CardNo and CustomerName come back,
            // CheckSql finds no row because BalanceMoney is not above 0, and a batch yields one
            // table per statement.
            Assert.Equal(card, setup.GetConditionColumns("select CardNo from CardInfo where CardNo='" + card + "'").Rows[0][0]);
            Assert.Empty(setup.CheckSql("select CardNo from CardInfo where CardNo='" + card + "' and BalanceMoney>0").Rows);
            Assert.Equal("A3客户", setup.GetMemberGroup("select CustomerName from CardInfo where CardNo='" + card + "'").Rows[0][0]);
            Assert.Equal(2, setup.GetFrmConditionIniData("select 1; select 2").Tables.Count);
            // An unknown column makes CheckSql throw rather than return an empty table.
            Assert.ThrowsAny<Exception>(() => setup.CheckSql("select NoSuchColumn from CardInfo"));
        }
    }
}
