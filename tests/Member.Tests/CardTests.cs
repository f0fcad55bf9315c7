/*
 * Exercises the card data layer and a few related data classes against the test database through
 * the fixture's Login, Exec, Sql and Scalar helpers. Most tests log in first, seed rows with raw
 * SQL, call the class under test, and then check both its return value and the rows it left
 * behind. Card, NewCard and History are the shared seeding and reading helpers. In most theories
 * the seeded numbers end in the connection type, so the "1" and "2" runs touch different rows.
 * Several tests also read CardRevisionHistory and SysLog to check the side records an operation is
 * expected to write.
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
    /// Sharing the "db" collection with CareTests stops xUnit from running the two classes in
    /// parallel, since both write to the same tables.
    /// </summary>
    [Collection("db")]
    public class CardTests
    {
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so this data-layer object is never
        /// shared between tests.
        /// </summary>
        readonly CardInfo cards = new CardInfo();

        /// <summary>A card of branch 1 with a balance of 100, valid to 2030-01-01; set changes its columns.</summary>
        static void Card(string cardNo, string set = null)
        {
            // The optional update is appended to the same batch, so the fixed insert values act as
            // defaults that set can override. For example, Card("X", "IsLoss=1") inserts X with
            // balance 100 and then marks it lost.
            Exec("insert into CardInfo(CardNo,MemberID,CardTypeCode,OID,EndDate,BalanceMoney) values('" + cardNo + "',92000,1,1,'2030-01-01',100)"
                + (set == null ? "" : " update CardInfo set " + set + " where CardNo='" + cardNo + "'"));
        }

        /// <summary>
        /// Builds an unsaved model for the Add tests: member 9202, type 2, 500 in money, 10 points
        /// and password "123". EndDate is left unset, and the open test expects it to be stored as
        /// NULL.
        /// </summary>
        static MemberModel.CardInfo NewCard(string cardNo)
        {
            return new MemberModel.CardInfo { MemberID = 9202, CardNo = cardNo, CardTypeCode = 2, IniIntegral = 10, SumIntegral = 10, BalanceIntegral = 10, SumInMoney = 500, BalanceMoney = 500, StartDate = "2024-01-01", Remark = "新卡", InitiateMode = "购买", Creator = "admin", CustomerName = "张三", SaleMan = "李四", Password = "123" };
        }

        static string[] History(string cardNo)
        {
            // Returns the Variable column of every history row for the card, oldest ID first, so a
            // test can compare the exact sequence of recorded operations. An empty array means
            // nothing was recorded.
            return Sql("select Variable from CardRevisionHistory where CardNo='" + cardNo + "' order by ID").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToArray();
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoChecksExistenceAndState(string connectionType)
        {
            Login(connectionType);
            // From one stem the test seeds a plain card owned by member 9201 plus the type digit,
            // a lost copy (L) and a returned copy (U). It also adds a join card (J) that exists
            // only in CardInfoJoin and an admin card (A) that exists only in CRM_T_AdminCard.
            string card = "A2-E" + connectionType;
            Card(card, "MemberID=9201" + connectionType);
            Card(card + "L", "IsLoss=1");
            Card(card + "U", "IsUntread=1");
            Exec("insert into CardInfoJoin(MainCard,JoinCard) values('" + card + "','" + card + "J'); insert into CRM_T_AdminCard(CardNo) values('" + card + "A')");

            Assert.True(cards.Exists(card));
            // Exists looks only at real card rows, so the J number is not found, yet ExistsCard
            // below resolves that same number to its main card.
            Assert.False(cards.Exists(card + "J"));
            // The int overload checks by member ID; with type "1" the parsed value is 92011.
            Assert.True(cards.Exists(int.Parse("9201" + connectionType)));
            Assert.True(cards.Exists_AdminCard(card + "A"));
            Assert.Equal(card, cards.ExistsCard(card));
            Assert.Equal(card, cards.ExistsCard(card + "J"));
            // ExistsCard and CardEndDate answer an empty string, not null, for an unknown number.
            Assert.Equal("", cards.ExistsCard(card + "X"));
            Assert.True(cards.IsLoss(card + "L"));
            Assert.False(cards.IsLoss(card));
            Assert.True(cards.IsUntread(card + "U"));
            Assert.False(cards.IsUntread(card));
            // CardEndDate returns text, so it is parsed before being compared with the 2030-01-01
            // that Card inserts.
            Assert.Equal(new DateTime(2030, 1, 1), DateTime.Parse(cards.CardEndDate(card)));
            Assert.Equal("", cards.CardEndDate(card + "X"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoOpensACardWithItsComboOrDeposit(string connectionType)
        {
            Login(connectionType);
            string card = "A2-OPN" + connectionType;
            // The number is registered in CardNoList (here with a 0000 prefix) and a combo with
            // three uses is defined, so Add finds both.
            Exec("insert into CardNoList(DecryptionCardNo) values('0000" + card + "'); insert into ComboService(ComboID,ItemCode,ItemType,ItemName,Times) values('A2-C" + connectionType + "','X1','洗车','精洗',3)");
            var model = NewCard(card);

            // Add with a combo ID returns 1 and copies the combo's items, with their Times, into
            // CardComboService.
            Assert.Equal(1, cards.Add(model, "A2-C" + connectionType));

            DataRow row = Sql("select * from CardInfo where CardNo='" + card + "'").Rows[0];
            Assert.Equal(500m, row["BalanceMoney"]);
            Assert.Equal("123", row["Password"]);
            Assert.Equal(DBNull.Value, row["EndDate"]);
            Assert.Equal(3, Scalar("select Times from CardComboService where CardNo='" + card + "' and ItemName='精洗'"));

            // The same model is reused under a new number for Add_baobao, with a null combo. That
            // number was never put in CardNoList, yet Add_baobao still returns 1 and stores YaJin
            // as Deposit along with the given EndDate.
            model.CardNo = card + "B";
            model.YaJin = 50;
            model.EndDate = new DateTime(2031, 1, 1);
            Assert.Equal(1, cards.Add_baobao(model, null));
            row = Sql("select * from CardInfo where CardNo='" + card + "B'").Rows[0];
            Assert.Equal(50m, row["Deposit"]);
            Assert.Equal(new DateTime(2031, 1, 1), row["EndDate"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoEditsAndDeletesACard(string connectionType)
        {
            Login(connectionType);
            string card = "A2-ED" + connectionType;
            Card(card);
            // Clearing EndDate on the loaded model checks that Update writes NULL rather than
            // keeping the old date.
            var model = cards.GetModel(card);
            model.CardTypeCode = 3;
            model.EndDate = null;

            cards.Update(model);
            DataRow row = Sql("select * from CardInfo where CardNo='" + card + "'").Rows[0];
            Assert.Equal(3, row["CardTypeCode"]);
            Assert.Equal(DBNull.Value, row["EndDate"]);

            // Update_baobao is the call checked for writing YaJin into the Deposit column.
            model.YaJin = 20;
            cards.Update_baobao(model);
            Assert.Equal(20m, Scalar("select Deposit from CardInfo where CardNo='" + card + "'"));

            // Delete answers "SUCCESS" as text and logs the card number to SysLog. This card has
            // no CardInMoney rows, unlike the one that is refused in
            // OpeningDeletingAndDetachingRefuseWhatTheyMayNot.
            Assert.Equal("SUCCESS", cards.Delete(card));
            Assert.False(cards.Exists(card));
            Assert.NotNull(Scalar("select ID from SysLog where Infomation='删除会员信息,会员卡号:" + card + "'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoReportsLossPausesAndReEnablesCards(string connectionType)
        {
            Login(connectionType);
            // The main card carries a given balance of 5.5 and 7 points so the reset snapshot can
            // be checked. The other card is unrelated, and its EndDate must not move when the
            // pause ends.
            string card = "A2-LS" + connectionType, join = card + "J", other = card + "O";
            Card(card, "BalanceGiven=5.5,BalanceIntegral=7");
            Card(other);
            Exec("insert into CardInfoJoin(MainCard,JoinCard) values('" + card + "','" + join + "')");

            Assert.Equal(2, cards.SetLoss(card, "丢了"));
            Assert.True(cards.IsLoss(card));
            // Here the flag is true after a loss; after the pause below it is false, and that path
            // is the one that extends EndDate.
            cards.ReUesCard(card, true, "找到了");
            Assert.False(cards.IsLoss(card));
            // Each loss appends 主卡挂失: plus its reason to Remark, comma-separated, as the following
            // check shows.
            cards.SetLoss_baobao(card, "又丢了");
            Assert.Equal("主卡挂失:丢了,主卡挂失:又丢了", Scalar("select Remark from CardInfo where CardNo='" + card + "'"));
            // SetLoss_baobao also copies the balances into CardRevisionHistoryOfResetCard under
            // OldCardNo: money 100 from Card, plus the 5.5 and 7 seeded above.
            DataRow reset = Sql("select * from CardRevisionHistoryOfResetCard where OldCardNo='" + card + "'").Rows[0];
            Assert.Equal(100m, reset["BalanceMoney"]);
            Assert.Equal(5.5m, reset["BalanceGiven"]);
            Assert.Equal(7m, reset["BalanceIntegral"]);
            cards.ReUesCard(card, true, "又找到了");

            // Join cards have their own pair of calls, which toggle IsLoss on the CardInfoJoin
            // row.
            cards.SetLoss2(join, "附卡丢了");
            Assert.Equal(true, Scalar("select IsLoss from CardInfoJoin where JoinCard='" + join + "'"));
            cards.ReUseCard2(join, "附卡找到了");
            Assert.Equal(false, Scalar("select IsLoss from CardInfoJoin where JoinCard='" + join + "'"));

            // While paused, the card reads as lost through IsLoss.
            Assert.Equal(2, cards.SetPause(card));
            Assert.True(cards.IsLoss(card));
            // Moving the pause back three days makes re-enabling push EndDate from 2030-01-01 to
            // 2030-01-04, three days for three. The unrelated card keeps 2030-01-01.
            Exec("update CardPause set PauseDate=dateadd(dd,-3,PauseDate) where CardNo='" + card + "'");
            cards.ReUesCard(card, false, "恢复");
            Assert.False(cards.IsLoss(card));
            Assert.Equal(new DateTime(2030, 1, 4), Scalar("select EndDate from CardInfo where CardNo='" + card + "'"));
            Assert.Equal(new DateTime(2030, 1, 1), Scalar("select EndDate from CardInfo where CardNo='" + other + "'"));

            // Six state changes on the main card leave five entries in call order, so one of the
            // two pause steps records none. The join card holds only its own loss and recovery.
            Assert.Equal(new[] { "挂失", "解除挂失", "挂失", "解除挂失", "重新启用" }, History(card));
            Assert.Equal(new[] { "挂失", "解除挂失" }, History(join));
        }

        [Fact]
        public void CardInfoMovesACardToANewNumber()
        {
            Login("1");
            string card = "A2-RP";
            // The card starts out lost; replenishing it under a new number removes the old number
            // and leaves the new one not lost.
            Card(card, "IsLoss=1");
            Exec("insert into CardInfoJoin(MainCard,JoinCard) values('" + card + "','" + card + "J')");

            Assert.Equal(2, cards.SetToReplenishCard(card, card + "N"));
            Assert.False(cards.Exists(card));
            Assert.False(cards.IsLoss(card + "N"));

            // Replacing moves the card again while keeping its balance of 100. The join card now
            // points at the newest number, as both ExistsCard and GetCardState show.
            cards.SetToReplaceCard(card + "N", card + "M");
            Assert.Equal(100m, cards.GetBalanceMoney(card + "M"));
            Assert.Equal(card + "M", cards.ExistsCard(card + "J"));
            Assert.Equal(card + "M", cards.GetCardState(card + "J").Rows[0]["CardNo"]);
            // Each new number gets one history entry of its own kind.
            Assert.Equal(new[] { "补卡" }, History(card + "N"));
            Assert.Equal(new[] { "转新卡号" }, History(card + "M"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoReadsACardAndItsState(string connectionType)
        {
            Login(connectionType);
            // The member is 9206 plus the type digit, e.g. 92061, and owns the card, two groups
            // and two NickInsurance rows.
            string card = "A2-GM" + connectionType, member = "9206" + connectionType;
            Card(card, "MemberID=" + member + ",Deposit=15");
            Exec("insert into MemberGroup(GroupName) values('A2-VIP" + connectionType + "'); insert into MemberGroup(GroupName) values('A2-老客" + connectionType + "')");
            Exec("insert into GroupAddMember(GroupID,MemberID) select GroupID," + member + " from MemberGroup where GroupName like 'A2-%" + connectionType + "'");
            // Only the row maturing in 2099 is expected in BalanceNickInsurance (200); the 50 that
            // matured in 2001 is left out.
            Exec("insert into NickInsurance(ID,CardNo,BalanceAmount,Maturity) values('A2-GM" + connectionType + "a','" + card + "',200,'2099-01-01'); insert into NickInsurance(ID,CardNo,BalanceAmount,Maturity) values('A2-GM" + connectionType + "b','" + card + "',50,'2001-01-01')");

            var model = cards.GetModel(card);

            Assert.Equal(100m, model.BalanceMoney);
            Assert.Equal(new DateTime(2030, 1, 1), model.EndDate);
            Assert.Equal(200m, model.BalanceNickInsurance);
            // GroupNames is a comma-joined string; the test sorts the names ordinally rather than
            // relying on their order.
            Assert.Equal(new[] { "A2-VIP" + connectionType, "A2-老客" + connectionType }, model.GroupNames.Split(',').OrderBy(g => g, StringComparer.Ordinal));
            Assert.Equal(1, cards.GetModel_baobao(card).OID);
            Assert.Null(cards.GetModel(card + "X"));
            // A card that is not lost, paused, returned or expired reads as 正常.
            Assert.Equal("正常", cards.GetCardState(card).Rows[0]["CardState"]);
            Assert.Equal(15m, cards.GetCardState_baobao(card).Rows[0]["Deposit"]);
        }

        [Fact]
        public void CardInfoListsCardsAndPoints()
        {
            Login("1");
            string card = "A2-LI";
            // Three cards are seeded: a type 3 with 12 points, a type 2, and one in branch 2.
            // Logged in to branch 1, GetList shows only a and b.
            Card(card + "a", "CardTypeCode=3,BalanceIntegral=12");
            Card(card + "b", "CardTypeCode=2");
            Card(card + "c", "OID=2");

            DataTable list = cards.GetList("CardNo like '" + card + "%'").Tables[0];
            Assert.Equal(new[] { card + "a", card + "b" }, list.Rows.Cast<DataRow>().Select(r => (string)r["CardNo"]).OrderBy(c => c));
            DataTable level = cards.GetList_Level("CardNo like '" + card + "%'").Tables[0];
            // GetList_Level returns b (CardTypeCode 2) before a (CardTypeCode 3).
            Assert.Equal(new[] { card + "b", card + "a" }, level.Rows.Cast<DataRow>().Select(r => (string)r["CardNo"]));
            // GetIntegral returns the balance points in the first column.
            Assert.Equal(12m, cards.GetIntegral("CardNo='" + card + "a'").Tables[0].Rows[0][0]);
        }

        [Fact]
        public void CardInfoReadsAndAdjustsBalances()
        {
            Login("1");
            string card = "A2-BA";
            Card(card, "SumInMoney=300,BalanceIntegral=50");

            Assert.Equal(100m, cards.GetBalanceMoney(card));
            // GetSumInMoney returns an int, so 300 compares as an int.
            Assert.Equal(300, cards.GetSumInMoney(card));
            // UpdateIntegral subtracts its amount (50 - 12.5 = 37.5), and UpdateMoney likewise
            // takes 40 from 100, leaving 60.
            Assert.Equal(1, cards.UpdateIntegral(card, 12.5m));
            Assert.Equal(37.5m, Scalar("select BalanceIntegral from CardInfo where CardNo='" + card + "'"));
            Assert.Equal(1, cards.UpdateMoney(card, 40));
            Assert.Equal(60m, cards.GetBalanceMoney(card));
        }

        /// <summary>As a recharge leaves it: the branch's running number is the next free CardInMoney ID.</summary>
        static int NextCardInMoneyID()
        {
            // Sets branch 1's CardInMoney running number to one past the highest existing ID (1 on
            // an empty table) and returns it, so the test knows the ID the next refund row should
            // get.
            Exec("update TableRunningNumber set RunningNumber=(select isnull(max(ID),0)+1 from CardInMoney) where TableName='CardInMoney' and OID=1");
            return (int)Scalar("select RunningNumber from TableRunningNumber where TableName='CardInMoney' and OID=1");
        }

        [Fact]
        public void CardInfoReturnsACardAndRefundsItsBalance()
        {
            Login("1");
            string card = "A2-UT";
            Card(card, "BalanceGiven=8.5");
            int id = NextCardInMoneyID();

            // Untread is given the money and the given balance to refund. It returns 成功, marks the
            // card returned, zeroes BalanceMoney, and writes a CardInMoney row at the
            // running-number ID with both amounts negated.
            Assert.Equal("成功", cards.Untread(card, "搬家", 100m, 8.5m));

            Assert.True(cards.IsUntread(card));
            Assert.Equal(0m, cards.GetBalanceMoney(card));
            DataRow refund = Sql("select * from CardInMoney where ID=" + id).Rows[0];
            Assert.Equal(card, refund["CardNo"]);
            // InMoney comes back as an int and Given as a decimal, so the expected values use
            // those types.
            Assert.Equal(-100, refund["InMoney"]);
            Assert.Equal(-8.5m, refund["Given"]);
            Assert.Equal(new[] { "退还会员卡" }, History(card));
            Assert.NotNull(Scalar("select ID from SysLog where Infomation='退还会员卡,卡号:" + card + ",原因:搬家'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoMovesAMemberToAnotherGroup(string connectionType)
        {
            Login(connectionType);
            // The member is 922 plus the type digit, e.g. 9221.
            string member = "922" + connectionType;
            Exec("insert into GroupAddMember(GroupID,MemberID) values(9101," + member + ")");

            // The first call moves the member from group 9101 to 9102. The second, with an empty
            // member, must not move that row, so the member ends up only in 9102.
            cards.UpdateGroupMember(member, "9101", "9102");
            cards.UpdateGroupMember("", "9102", "9103");

            Assert.Equal(new[] { 9102 }, Sql("select GroupID from GroupAddMember where MemberID=" + member).Rows.Cast<DataRow>().Select(r => (int)r[0]));
        }

        [Fact]
        public void CardInfoDetachesAJoinCard()
        {
            Login("1");
            string card = "A2-BK", join = card + "J";
            Card(card, "CustomerName='王五'");
            Exec("insert into CardInfoJoin(MainCard,JoinCard) values('" + card + "','" + join + "')");

            // BreakAwayRelation returns 成功 and clears MainCard on the join row. It also leaves a
            // CardInfo row for the join number that carries the main card's CustomerName.
            Assert.Equal("成功", cards.BreakAwayRelation(join));

            Assert.Null(Scalar("select MainCard from CardInfoJoin where JoinCard='" + join + "'"));
            Assert.Equal("王五", Scalar("select CustomerName from CardInfo where CardNo='" + join + "'"));
            Assert.Equal(new[] { "解除主附卡关系" }, History(join));
        }

        [Fact]
        public void CardInfoRunsTheCallersQueries()
        {
            Login("1");
            string card = "A2-PT";
            Card(card, "MemberID=9212");
            Exec("insert into NickInsurance(ID,CardNo,InsuranceAmount,BalanceAmount) values('" + card + "','" + card + "',300,300)");

            // Each of these calls runs SQL text supplied by the caller. GetOweNickInsurance takes
            // a quoted card list instead, and with an empty string it lists every outstanding row,
            // this one included.
            Assert.Equal(card, cards.GetMemberInfoby("select CardNo from CardInfo where MemberID=9212").Tables[0].Rows[0][0]);
            Assert.Equal(300m, cards.GetOweNickInsurance("'" + card + "'").Tables[0].Rows[0]["BalanceAmount"]);
            Assert.Contains(cards.GetOweNickInsurance("").Tables[0].Rows.Cast<DataRow>(), r => (string)r["ID"] == card);
            // MustApplicationForm returns the first value as a string, and IsUsingCard returns a
            // DataTable rather than a DataSet.
            Assert.Equal("9212", cards.MustApplicationForm("select MemberID from CardInfo where CardNo='" + card + "'"));
            Assert.Single(cards.IsUsingCard("select ID from NickInsurance where CardNo='" + card + "'").Rows);
            Assert.Equal(100m, cards.GetMainCardInfo("select BalanceMoney from CardInfo where CardNo='" + card + "'").Tables[0].Rows[0][0]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardInfoJoinLinksChangesReadsAndRemovesJoinCards(string connectionType)
        {
            Login(connectionType);
            var joins = new CardInfoJoin();
            string main = "A2-JN" + connectionType, join = main + "J";
            Card(main);

            // Add and Update run the caller's statement and return its trailing select, here
            // SUCCESS.
            Assert.Equal("SUCCESS", joins.Add("insert into CardInfoJoin(MainCard,JoinCard) values('" + main + "','" + join + "') select 'SUCCESS'"));
            Assert.Equal("SUCCESS", joins.Update("update CardInfoJoin set IsLoss=1 where JoinCard='" + join + "' select 'SUCCESS'"));
            Assert.Equal(join, joins.GetModel(main, join).JoinCard);
            Assert.Equal(true, joins.GetList("MainCard='" + main + "'").Tables[0].Rows[0]["IsLoss"]);
            Assert.Equal(join, joins.GetJoinCardComboAndPresent("select JoinCard from CardInfoJoin where MainCard='" + main + "'").Tables[0].Rows[0][0]);

            // After Delete, GetModel returns null for the pair.
            joins.Delete(main, join);
            Assert.Null(joins.GetModel(main, join));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardRevisionHistoryListsACardsHistory(string connectionType)
        {
            Login(connectionType);
            string card = "A2-HI" + connectionType;
            Card(card, "CustomerName='赵六'");
            // SetLoss writes one history row, and the list returns it together with the card's
            // CustomerName.
            cards.SetLoss(card, "丢");

            DataTable history = new CardRevisionHistory().GetCardRevisionHistoryList("CardNo='" + card + "'");

            Assert.Single(history.Rows);
            Assert.Equal("挂失", history.Rows[0]["Variable"]);
            Assert.Equal("赵六", history.Rows[0]["CustomerName"]);
        }

        [Fact]
        public void CardUpgradeRecordsChangesReadsAndCancelsALevelChange()
        {
            Login("1");
            var upgrades = new CardUpgrade();
            string card = "A2-UP";
            var model = new MemberModel.CardUpgrade { CardNo = card, OldLevel = "银卡", NewLevel = "金卡", UpgradeType = "充值", IsUpgrade = true, Reason = "充值满额", Remark = "", CreateDate = DateTime.Today, Creator = "admin", AssociatedID = "77" };

            // Add returns the new ID and also writes it back into model.ID.
            int id = upgrades.Add(model);

            Assert.Equal(id, model.ID);
            Assert.Equal("77", Scalar("select AssociatedID from CardUpgrade where ID=" + id));
            model.NewLevel = "钻石卡";
            model.IsUpgrade = false;
            upgrades.Update(model);
            var read = upgrades.GetModel(id);
            Assert.Equal("钻石卡", read.NewLevel);
            Assert.False(read.IsUpgrade);
            // CreateDate survives the round trip as a date.
            Assert.Equal(DateTime.Today, read.CreateDate);
            Assert.Equal(id, upgrades.GetList("CardNo='" + card + "'").Tables[0].Rows[0]["ID"]);
            upgrades.Delete(id);
            Assert.Null(upgrades.GetModel(id));
        }

        [Fact]
        public void ClothingReadsTheLaundryBaseData()
        {
            Login("1");
            Exec("insert into ServiceItem(ItemCode,OID,ItemType,ItemName) values('A2-CL',1,'洗护','羽绒服')");

            // The item inserted into ServiceItem is read back through View_ServiceItemClothing
            // with the caller's query.
            DataSet items = new Clothing().GetClothingBaseInfo("select ItemName from View_ServiceItemClothing where ItemCode='A2-CL'");

            Assert.Equal("羽绒服", items.Tables[0].Rows[0][0]);
        }

        [Fact]
        public void OpeningDeletingAndDetachingRefuseWhatTheyMayNot()
        {
            Login("1");
            Card("A2-DUP1");
            Card("A2-DEL1");
            // A2-DUP1 is both listed in CardNoList and already a card. A2-DEL1 gets a CardInMoney
            // row at the next free ID, which is what makes Delete refuse it.
            Exec("insert into CardNoList(DecryptionCardNo) values('A2-DUP1'); insert into CardInMoney(ID,CardNo) select isnull(max(ID),0)+1,'A2-DEL1' from CardInMoney");

            // Add returns -1 for a number missing from CardNoList and 0 for one that is already a
            // card; the existing card's balance stays at 100.
            Assert.Equal(-1, cards.Add(NewCard("A2-NOL1"), null));
            Assert.False(cards.Exists("A2-NOL1"));
            Assert.Equal(0, cards.Add(NewCard("A2-DUP1"), null));
            Assert.Equal(100m, cards.GetBalanceMoney("A2-DUP1"));
            Assert.Equal("该卡已有充值或消费记录,不能删除", cards.Delete("A2-DEL1"));
            Assert.True(cards.Exists("A2-DEL1"));
            Assert.Equal("会员卡不存在", cards.Delete("A2-NONE"));
            // BreakAwayRelation refuses a number that is not a join card.
            Assert.Equal("该卡不是附属卡", cards.BreakAwayRelation("A2-DEL1"));
        }

        [Fact]
        public void CardStateTellsLostPausedReturnedAndExpiredCardsAndJoinCards()
        {
            Login("1");
            Card("A2-ST1", "IsLoss=1");
            Card("A2-ST2", "IsVaild=0");
            Card("A2-ST3", "IsUntread=1");
            Card("A2-ST4", "EndDate='2001-01-01'");
            Card("A2-ST5");
            Exec("insert into CardInfoJoin(MainCard,JoinCard,IsLoss) values('A2-ST5','A2-ST5J',1)");

            // The four seeded cards map, in order, to their state words: IsLoss, IsVaild=0,
            // IsUntread and a past EndDate.
            Assert.Equal(new[] { "挂失", "暂停", "已退卡", "过期" }, new[] { 1, 2, 3, 4 }.Select(n => cards.GetCardState("A2-ST" + n).Rows[0]["CardState"]));
            // A lost join card reports its main card's number together with the lost state.
            DataRow join = cards.GetCardState("A2-ST5J").Rows[0];
            Assert.Equal("A2-ST5", join["CardNo"]);
            Assert.Equal("挂失", join["CardState"]);
        }

        [Fact]
        public void RefundsInARowTakeFreeIDsAndARefundThatFailsComesBackAsTheErrorTextAndChangesNothing()
        {
            Login("1");
            Card("A2-RF1");
            Card("A2-RF2");
            Card("A2-RF3");
            // Two refunds in a row take id and id+1, so Untread advances the running number on
            // each call.
            int id = NextCardInMoneyID();
            Assert.Equal("成功", cards.Untread("A2-RF1", "一", 100m, 0m));
            Assert.Equal("成功", cards.Untread("A2-RF2", "二", 100m, 0m));
            Assert.Equal(new object[] { "A2-RF1", "A2-RF2" }, new[] { Scalar("select CardNo from CardInMoney where ID=" + id), Scalar("select CardNo from CardInMoney where ID=" + (id + 1)) });

            // Winding the number back to id makes the third refund collide with the first row.
            // Untread returns the database error text instead of throwing, and the card stays as
            // it was: not returned, balance 100, no history.
            Exec("update TableRunningNumber set RunningNumber=" + id + " where TableName='CardInMoney' and OID=1");
            string answer = cards.Untread("A2-RF3", "三", 100m, 0m);

            Assert.Contains("duplicate key", answer);
            Assert.False(cards.IsUntread("A2-RF3"));
            Assert.Equal(100m, cards.GetBalanceMoney("A2-RF3"));
            Assert.Empty(History("A2-RF3"));
        }

        [Fact]
        public void CardListsShowOtherBranchesOnlyToThoseAllowed()
        {
            // Cards and upgrade rows are seeded in branches 1 and 2 before any login.
            Card("A2-BR1");
            Card("A2-BR2", "OID=2");
            Exec("insert into CardUpgrade(CardNo,OID) values('A2-BR1',1); insert into CardUpgrade(CardNo,OID) values('A2-BR2',2)");
            Func<int> cardCount = () => cards.GetList("CardNo like 'A2-BR%'").Tables[0].Rows.Count;
            Func<int> upgradeCount = () => new CardUpgrade().GetList("CardNo like 'A2-BR%'").Tables[0].Rows.Count;

            Login("1");
            // A plain branch-1 login sees only its own rows. OperateAllShops, the 超级管理员 user group
            // and CustomerInfoPublicity=1 each widen the card list to both branches, and each is
            // tried after a fresh Login; the test ends with a fresh Login too.
            Assert.Equal(1, cardCount());
            Assert.Equal(1, upgradeCount());
            CommonFunction.OperateAllShops = true;
            Assert.Equal(2, cardCount());
            Assert.Equal(2, upgradeCount());
            Login("1");
            CommonFunction.UserGroup = "超级管理员";
            Assert.Equal(2, cardCount());
            Login("1");
            CommonFunction.CustomerInfoPublicity = 1;
            Assert.Equal(2, cardCount());
            Login("1");
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ChinaCityListsTheCitiesTheCallerAsksFor(string connectionType)
        {
            Login(connectionType);
            // The 97 range is cleared first, so the two inserts can run on every run.
            Exec("delete from ChinaCity where CityPostCode like '97%'; insert into ChinaCity(CityName,CityPostCode,CitySimple) values('测试省','970000',null); insert into ChinaCity(CityName,CityPostCode,CitySimple) values('测试市','970100','测试')");

            // The caller's filter keeps only rows ending in 00 with a non-null CitySimple, so only
            // 测试市 comes back.
            DataTable cities = new ChinaCity().GetList("select CityName from ChinaCity where CityPostCode like '97%' and right(CityPostCode,2)='00' and CitySimple is not null");

            Assert.Single(cities.Rows);
            Assert.Equal("测试市", cities.Rows[0]["CityName"]);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ForegroundLooksUpCardsByCode(string connectionType)
        {
            Login(connectionType);
            // The card row is deleted before the insert so the insert can run on every run.
            Exec("delete from CardInfo where CardNo='FG" + connectionType + "'; insert into CardInfo(CardNo,MemberID,ICCardID) values('FG" + connectionType + "',-42,'IC" + connectionType + "')");
            var foreground = new ucSAForeground();

            // CardNoSelByCode and MemberIDSelByCode return the first value as a string, or an
            // empty string when nothing matches. DataSel returns one table per statement in the
            // batch.
            Assert.Equal("FG" + connectionType, foreground.CardNoSelByCode("select CardNo from CardInfo where ICCardID='IC" + connectionType + "'"));
            Assert.Equal("-42", foreground.MemberIDSelByCode("select MemberID from CardInfo where CardNo='FG" + connectionType + "'"));
            Assert.Equal("", foreground.CardNoSelByCode("select CardNo from CardInfo where ICCardID='none'"));
            DataSet both = foreground.DataSel("select CardNo from CardInfo where CardNo='FG" + connectionType + "'; select MemberID from CardInfo where CardNo='FG" + connectionType + "'");
            Assert.Equal(2, both.Tables.Count);
            Assert.Equal(-42, both.Tables[1].Rows[0][0]);
        }
    }
}
