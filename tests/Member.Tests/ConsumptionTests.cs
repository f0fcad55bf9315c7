/*
 * Integration tests that run the MemberDAL classes against a live database and check the results
 * with raw SQL through the fixture's Exec, Scalar and Sql helpers. Every test first calls Login,
 * and theories do this once for each connection type "1" and "2". Each test then seeds its own
 * rows, mostly under keys starting with A4, and deletes any leftovers first so that reruns start
 * from a known state. It calls the DAL and compares card balances, which Balances renders as
 * money|given|points. NewCard and Consumption build the starting card and a card-paid consumption,
 * and most tests then change that consumption field by field.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    /// <summary>
    /// xUnit runs tests that share the "db" collection one after another, so these tests never
    /// touch the shared tables at the same time.
    /// </summary>
    [Collection("db")]
    public class ConsumptionTests
    {
        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void AConsumptionIsRecordedAndTakenFromTheCard(string connectionType)
        {
            Login(connectionType);
            // The card starts with 100 money, 20 given and 0 points. The update on the next line
            // gives it 10 nodules to draw on.
            string card = NewCard("A4-ADD-" + connectionType, 100, 20, 0);
            Exec("update CardInfo set NoduleNumber=10 where CardNo='" + card + "'");
            var consume = new CardConsume();

            string billNo = consume.GetMaxBillNo();
            // The generated bill number is expected to be 18 digits long and to start with 1.
            Assert.Matches("^1[0-9]{17}$", billNo);
            var model = Consumption(card, billNo, 70);
            model.IsIntegral = true;
            model.Integral = 10;
            model.GivenPart = 5;
            model.IniGivenPart = 5;
            model.NoduleNumber = 2;
            Assert.Equal(1, consume.Add(model));

            // The 70 fee is expected to come out as 60 from BalanceMoney and 10 from BalanceGiven,
            // which matches GivenPart plus IniGivenPart, 5 + 5. IsIntegral adds the 10 points, so
            // 100|20|0 becomes 40|10|10.
            Assert.Equal("40.00|10.00|10.00", Balances(card));
            // SumIntegral gains the 10 points, and NoduleNumber drops from 10 by the model's 2,
            // leaving 8.
            Assert.Equal("10.00|8", Scalar("select cast(SumIntegral as varchar(20))+'|'+cast(NoduleNumber as varchar(20)) from CardInfo where CardNo='" + card + "'"));
            Assert.Equal("S1", Scalar("select SaleMan from CardConsume where BillNo='" + billNo + "'"));

            // The suffix gives the pending copy its own bill number, so it does not clash with the
            // bill just posted.
            model.BillNo = billNo + "T";
            Assert.Equal(1, consume.AddTemporary(model));
            // The temporary table stores the salesman in column SA. A pending row has
            // ApprovalState 0.
            Assert.Equal("S1", Scalar("select SA from CardConsumeTemporary where BillNo='" + billNo + "T' and ApprovalState=0"));
            // Balances are unchanged after AddTemporary, so a pending consumption does not charge
            // the card.
            Assert.Equal("40.00|10.00|10.00", Balances(card));
        }

        [Fact]
        public void ServiceUsesAreCounted()
        {
            Login("1");
            string card = "A4-SVC";
            // Three service rows start with ServiceTimes of null, 1 and 0, which covers the null
            // case.
            Exec("delete from CardServiceTimes where CardNo='" + card + "'; insert into CardServiceTimes(CardNo,ServiceItemId,Times,ServiceTimes) values('" + card + "','1',5,null),('" + card + "','2',5,1),('" + card + "','3',5,0)");

            new CardConsume().SubServiceTimes(card, "1,2");

            // Each id in the comma list gains one use, with null counted as 0: item 1 goes from
            // null to 1 and item 2 from 1 to 2. Item 3 is not in the list and stays at 0.
            Assert.Equal("1|1,2|2,3|0", string.Join(",", Sql("select ServiceItemId,ServiceTimes from CardServiceTimes where CardNo='" + card + "' order by ServiceItemId").Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1])));
        }

        [Fact]
        public void AConsumptionIsUndoneFullyOrPartly()
        {
            Login("1");
            // After the first Add (30 fee, 6 points, 1 nodule) the card reads 70|0|6 with 4
            // nodules. The second Add (40 fee, 8 points, NoduleNumber null) brings it to 30|0|14
            // and leaves the nodules at 4.
            string card = NewCard("A4-UNDO", 100, 0, 0);
            Exec("update CardInfo set NoduleNumber=5 where CardNo='" + card + "'");
            var consume = new CardConsume();
            var first = Consumption(card, "A4-U1", 30);
            first.IsIntegral = true;
            first.Integral = 6;
            first.NoduleNumber = 1;
            consume.Add(first);
            // The same model object is reused for the second bill, so every field not reset here
            // carries over from the first bill.
            first.BillNo = "A4-U2";
            first.SumFee = first.DiscountFee = 40;
            first.Integral = 8;
            first.NoduleNumber = null;
            consume.Add(first);
            int id = Convert.ToInt32(Scalar("select ID from CardConsume where BillNo='A4-U1'"));

            // Delete reverses a posted consumption by id. It returns the bill number of a new
            // reversal row, which carries the given remark.
            string undoBill = consume.Delete(id, "客户退单");

            Assert.StartsWith("1", undoBill);
            // Undoing A4-U1 gives back its 30 money and takes back its 6 points: 30 + 30 = 60 and
            // 14 - 6 = 8.
            Assert.Equal("60.00|0.00|8.00", Balances(card));
            // The nodule used by A4-U1 is returned, bringing 4 back to 5.
            Assert.Equal(5, Scalar("select NoduleNumber from CardInfo where CardNo='" + card + "'"));
            Assert.Equal(true, Scalar("select IsUndo from CardConsume where ID=" + id));
            DataRow reversal = Sql("select DiscountFee,Remark,IsUndo from CardConsume where BillNo='" + undoBill + "'").Rows[0];
            Assert.Equal(-30m, reversal["DiscountFee"]);
            Assert.Equal("客户退单", reversal["Remark"]);

            // This is a partial undo of A4-U2 into the new bill A4-U3. The status table reports
            // SUCCESS in its first cell.
            DataTable status = consume.CardConsumePartUndo("A4-U2", "A4-U3", 3, 10, 0, 10, 0, 0, 0, "退一项", card);

            Assert.Equal("SUCCESS", status.Rows[0][0]);
            // The partial undo returns 10 money and removes 3 points: 60 + 10 = 70 and 8 - 3 = 5.
            // A4-U3 records the refund as a DiscountFee of -10.
            Assert.Equal("70.00|0.00|5.00", Balances(card));
            Assert.Equal(-10m, Scalar("select DiscountFee from CardConsume where BillNo='A4-U3'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ConsumptionsAndTheirItemsAreRead(string connectionType)
        {
            Login(connectionType);
            // Removing the card's consumptions first makes the row counts below depend only on the
            // four bills added in the loop.
            string card = NewCard("A4-READ-" + connectionType, 500, 0, 0), bill = "A4-R-" + connectionType;
            Exec("delete from CardConsume where CardNo='" + card + "'");
            var consume = new CardConsume();
            for (int i = 1; i <= 4; i++)
            {
                var m = Consumption(card, bill + i, 10);
                // CurrentCourse grows with each bill (1000, 2000, 3000, 4000), so the ordering of
                // GetLastConsumeRecord can be checked. Only the fourth bill belongs to OrgID 2.
                m.CurrentCourse = 1000 * i;
                m.MaintenanceBillNo = "A4-WO-" + connectionType + i;
                m.OrgID = i == 4 ? 2 : 1;
                consume.Add(m);
            }
            int id = Convert.ToInt32(Scalar("select ID from CardConsume where BillNo='" + bill + "1'"));
            // The seeded rows give GetComboItem a presented item to match by name against
            // ServiceItem, which supplies the price and unit. They also give GetPresentItem a
            // present record for bill 1.
            Exec("delete from CardPresentedItem where ConsumeBillNo='" + bill + "1'; insert into CardPresentedItem(ConsumeBillNo,ItemName,ItemType,Times) values('" + bill + "1','A4洗车','A4类',2)" +
                 "; delete from ServiceItem where ItemCode='A4-SI'; insert into ServiceItem(ItemCode,ItemName,ItemType,ItemPrice,Unit) values('A4-SI','A4洗车','A4类',25,'次')" +
                 "; delete from PresntServiceRecord where BillNo='" + bill + "1'; insert into PresntServiceRecord(BillNo,PresentType,PresentProject,PresentAmount,BalanceAmount) values('" + bill + "1','赠送','A4洗车',3,1)");

            var model = consume.GetModel(id);
            Assert.Equal(bill + "1", model.BillNo);
            Assert.Equal("S1", model.SaleMan);
            Assert.Equal("卡付", model.PayType);
            // An id with no row makes GetModel return null rather than throw.
            Assert.Null(consume.GetModel(-1));
            // Before OperateAllShops is turned on, both list methods return only the three OrgID 1
            // bills.
            Assert.Equal(3, consume.GetList("CardNo='" + card + "'").Tables[0].Rows.Count);
            Assert.Equal(3, consume.GetList_baobao("CardNo='" + card + "'").Tables[0].Rows.Count);
            // OperateAllShops is a static setting. It stays true after this line for the rest of
            // this test run.
            Common.CommonFunction.OperateAllShops = true;
            // With all shops allowed, the OrgID 2 bill is listed too.
            Assert.Equal(4, consume.GetList("CardNo='" + card + "'").Tables[0].Rows.Count);
            DataRow item = consume.GetComboItem(bill + "1").Tables[0].Rows[0];
            Assert.Equal(25m, item["ItemPrice"]);
            Assert.Equal("次", item["Unit"]);
            Assert.Equal(3m, consume.GetPresentItem(bill + "1").Rows[0]["PresentAmount"]);
            // The test expects three rows, ordered by CurrentCourse from highest down.
            Assert.Equal(new[] { 4000m, 3000m, 2000m }, consume.GetLastConsumeRecord(card).Rows.Cast<DataRow>().Select(r => (decimal)r["CurrentCourse"]));
            // A live consumption on the work order counts as a hit. Once the consumption is
            // deleted (undone), it no longer does.
            Assert.True(consume.IsHasConsume("A4-WO-" + connectionType + "1", ""));
            consume.Delete(id, "r");
            Assert.False(consume.IsHasConsume("A4-WO-" + connectionType + "1", ""));
            // Passing "other" as the second argument makes the lookup for a work order that does
            // have a live bill return false.
            Assert.False(consume.IsHasConsume("A4-WO-" + connectionType + "2", "other"));
            Assert.False(consume.IsHasConsume(" ", ""));
        }

        [Fact]
        public void APendingConsumptionIsPostedAfterMaintenance()
        {
            Login("1");
            string card = NewCard("A4-SS", 100, 0, 0);
            var consume = new CardConsume();
            // Two pending consumptions of 30 and 20 are staged against a card holding 100.
            consume.AddTemporary(Consumption(card, "A4-SS1", 30));
            consume.AddTemporary(Consumption(card, "A4-SS2", 20));

            // ConsumeSS posts the pending bill it is named by and ties it to work order A4-SSWO1.
            consume.ConsumeSS(2, card, "A4-SS1", "A4-SSWO1");
            // When the bill number is empty, ConsumeSS2 picks the card's remaining pending bill
            // and returns its number.
            Assert.Equal("A4-SS2", consume.ConsumeSS2(1, card, "", "A4-SSWO2"));

            // Posting both pending bills charges the card: 100 - 30 - 20 = 50.
            Assert.Equal("50.00|0.00|0.00", Balances(card));
            Assert.True(consume.IsHasConsume("A4-SSWO1", ""));
            // Each posted row links back to its pending row, and both pending rows are now
            // approved (ApprovalState 1).
            Assert.Equal(2, Scalar("select count(*) from CardConsume C inner join CardConsumeTemporary T on T.ID=C.CardConsumeTemporaryID where T.ApprovalState=1 and C.CardNo='" + card + "'"));
            // With nothing left pending, ConsumeSS2 fails with a SqlException instead of returning
            // an empty result.
            Assert.Throws<SqlException>(() => consume.ConsumeSS2(1, card, "", "A4-SSWO3"));
        }

        [Fact]
        public void CallerQueriesRunAsWritten()
        {
            Login("1");
            var consume = new CardConsume();
            Exec("delete from CardConsumeItem where BillNo='A4-Q'");

            // SaveServiceItem runs the caller's SQL and returns the number of rows it affected:
            // two rows here.
            Assert.Equal(2, consume.SaveServiceItem("insert into CardConsumeItem(BillNo,ItemName,Times) values('A4-Q','A4项',1),('A4-Q','A4项',2)"));
            // GetConsumeItem returns the query's result set: 1 + 2 = 3.
            Assert.Equal(3L, Convert.ToInt64(consume.GetConsumeItem("select sum(Times) from CardConsumeItem where BillNo='A4-Q'").Tables[0].Rows[0][0]));
            Assert.Equal(2, consume.GetUndoBillInfo("select * from CardConsumeItem where BillNo='A4-Q'").Tables[0].Rows.Count);
        }

        [Fact]
        public void PendingConsumptionsAreListedAndCancelled()
        {
            Login("1");
            string card = NewCard("A4-TMP", 0, 0, 0);
            new CardConsume().AddTemporary(Consumption(card, "A4-T", 10));
            var pending = new CardConsumeTemporary();
            string list = "select * from CardConsumeTemporary where CardNo='" + card + "' and ApprovalState=0";

            // The same query text serves both the plain list and the detail list, and it keeps
            // only unapproved rows.
            int id = (int)pending.GetCardConsumeTemporaryList(list).Rows[0]["ID"];
            Assert.Single(pending.GetCardConsumeTemporaryDetailList(list).Tables[0].Rows);
            // Cancelling marks the row as handled, so it drops out of the ApprovalState=0 list and
            // records the logged-in user as ApprovalMan.
            Assert.Equal("SUCCESS", pending.CancelCardConsumteTemporary(id));

            Assert.Empty(pending.GetCardConsumeTemporaryList(list).Rows);
            Assert.Equal("admin", Scalar("select ApprovalMan from CardConsumeTemporary where ID=" + id));
            // Cancelling an already cancelled row does not return SUCCESS.
            Assert.NotEqual("SUCCESS", pending.CancelCardConsumteTemporary(id));
        }

        [Fact]
        public void CashierLooksUpNumbersCardsAndJoinedCards()
        {
            Login("1");
            string card = NewCard("A4-CSH", 0, 0, 0), mobile = "1394444000";
            Exec("delete from Member where Mobile='" + mobile + "'; delete from CardType where TypeCode=9404; insert into CardType(TypeCode,CardTypeName,CardLevel) values(9404,'A4金卡','2')" +
                 "; delete from Organization where OrganizationID=944; insert into Organization(OrganizationID,OrganizationName) values(944,'A4店')" +
                 "; delete from CardInfoJoin where MainCard='" + card + "'; insert into CardInfoJoin(JoinCard,MainCard) values('" + card + "J','" + card + "')");
            // @@identity returns the MemberID generated by the insert in the same batch.
            object memberId = Scalar("insert into Member(OID,Mobile) values(944,'" + mobile + "'); select @@identity");
            Exec("update CardInfo set MemberID=" + memberId + ",CardTypeCode=9404 where CardNo='" + card + "'; insert into CarInfo(MemberID,CarNo) values(" + memberId + ",'粤A4444')");
            var cashier = new Cashier();

            // getmobileby returns false for a mobile already on file and true for an unused one.
            // getcardNoby below behaves the same way for card numbers.
            Assert.False(cashier.getmobileby(mobile));
            Assert.True(cashier.getmobileby("1394444999"));
            Assert.False(cashier.getcardNoby(card));
            Assert.True(cashier.getcardNoby(card + "X"));
            // GetCardInfo joins the card to its card type, its member's organization and the
            // member's car, so one row carries all three names.
            DataRow info = cashier.GetCardInfo(card).Rows[0];
            Assert.Equal("A4金卡", info["CardTypeName"]);
            Assert.Equal("A4店", info["OrganizationName"]);
            Assert.Equal("粤A4444", info["CarNo"]);
            Assert.Equal(card + "J", cashier.GetList("MainCard='" + card + "'").Tables[0].Rows[0]["JoinCard"]);
            Assert.Equal(mobile, cashier.GetBaseData("select Mobile from Member where MemberID=" + memberId).Tables[0].Rows[0][0]);
            Assert.Single(cashier.GetMemberInfo("select * from CardInfo where MemberID=" + memberId).Tables[0].Rows);
            // The expected "OK" comes from the batch's second statement with its spaces trimmed.
            // The result of the first select is not what is returned.
            Assert.Equal("OK", cashier.AddCardConsume("select 1; select ' OK '"));
        }

        [Fact]
        public void APackageIsBoughtAndCancelled()
        {
            Login("1");
            string card = NewCard("A4-PKG", 0, 0, 0), bill = "A4-P";
            // The package has two services, used 2 and 5 times per unit bought.
            Exec("delete from Combo where ID='A4-COMBO'; insert into Combo(ID,ComboName) values('A4-COMBO','A4保养套餐')" +
                 "; delete from ComboService where ComboID='A4-COMBO'; insert into ComboService(ComboID,ItemCode,ItemName,Times) values('A4-COMBO','A4-I1','A4保养',2),('A4-COMBO','A4-I2','A4洗车',5)");
            var model = Consumption(card, bill, 300);
            model.PayType = "现金";
            var cashier = new Cashier();

            // Buying a quantity of "2" with salesman "S2" overrides the model's S1. The sale is
            // recorded at the model's 300 fee.
            Assert.Equal("SUCCESS", cashier.BuyCourse(model, "A4-COMBO", "2", "S2"));

            Assert.Equal("S2", Scalar("select SaleMan from CardConsume where BillNo='" + bill + "'"));
            Assert.Equal(300m, Scalar("select SalesMoney from RecordSalesPackage where ID='" + bill + "'"));
            // Each service's times are multiplied by the quantity: 2 × 2 = 4 and 5 × 2 = 10.
            Assert.Equal("4,10", string.Join(",", Sql("select Times from CardComboService where SalesPackageID='" + bill + "' order by ItemCode").Rows.Cast<DataRow>().Select(r => r[0])));

            DataSet cancelled = cashier.CancelCourse(bill, 0, bill);
            // CancelCourse returns a DataSet whose last table holds the status. The sale's service
            // rows and its consumption row are both removed.
            Assert.Equal("SUCCESS", cancelled.Tables[cancelled.Tables.Count - 1].Rows[0][0]);
            Assert.Equal(0, Scalar("select count(*) from CardComboService where SalesPackageID='" + bill + "'"));
            Assert.Equal(0, Scalar("select count(*) from CardConsume where BillNo='" + bill + "'"));

            model.BillNo = bill + "X";
            // An unknown package id returns a message string instead of SUCCESS, and no
            // consumption row is written for the new bill.
            Assert.Equal("套餐不存在", cashier.BuyCourse(model, "A4-NONE", "1", "S2"));
            Assert.Equal(0, Scalar("select count(*) from CardConsume where BillNo='" + bill + "X'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void PointAdjustmentsChangeTheCardsPoints(string connectionType)
        {
            Login(connectionType);
            // The card starts with 10 points.
            string card = NewCard("A4-ADJ-" + connectionType, 0, 0, 10);
            var adjust = new CardIntegralAdjust();
            var model = new MemberModel.CardIntegralAdjust { CardNo = card, Integral = 20, AdjustType = "赠送", Reason = "活动", CreateDate = DateTime.Today, CreatorId = "admin", OID = 1 };

            int id = adjust.Add(model);

            // Adding a 20-point adjustment credits the card at once: 10 + 20 = 30.
            Assert.Equal("0.00|0.00|30.00", Balances(card));
            Assert.Equal(20m, adjust.GetModel(id).Integral);
            model.Integral = 5;
            adjust.Update(model);
            // Update applies only the difference from the stored adjustment: 30 - 20 + 5 = 15.
            Assert.Equal("0.00|0.00|15.00", Balances(card));
            Assert.Equal(5, adjust.GetList("CardNo='" + card + "'").Tables[0].Rows[0]["Integral"]);
            adjust.Delete(id);
            // Deleting the adjustment takes its current 5 points back out: 15 - 5 = 10.
            Assert.Equal("0.00|0.00|10.00", Balances(card));
            Assert.Null(adjust.GetModel(id));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void PointsAreClearedToADateAndRolledBack(string connectionType)
        {
            Login(connectionType);
            // The first card holds 70 old points (CreateDate set to 2020). The second holds 100
            // points that equal its IniIntegral.
            string card = NewCard("A4-CLR-" + connectionType, 0, 0, 70), opened = NewCard("A4-CLN-" + connectionType, 0, 0, 100), run = "A4-RUN-" + connectionType;
            Exec("update CardInfo set CreateDate='2020-01-01' where CardNo='" + card + "'; update CardInfo set IniIntegral=100 where CardNo='" + opened + "'");
            // An adjustment of 30 points dated two days ahead and a 7-point consumption bring the
            // first card to 107. Both fall after the cutoff used below.
            new CardIntegralAdjust().Add(new MemberModel.CardIntegralAdjust { CardNo = card, Integral = 30, CreateDate = DateTime.Today.AddDays(2), OID = 1 });
            var earning = Consumption(card, "A4-CLR-B" + connectionType, 0);
            earning.IsIntegral = true;
            earning.Integral = 7;
            new CardConsume().Add(earning);
            var clearing = new IntegralClearedRecord();

            // Clearing points up to yesterday removes the 70 earned before the cutoff and keeps 30
            // + 7 = 37.
            Assert.Equal("SUCCESS", clearing.IntegralCleared(run, DateTime.Today.AddDays(-1)));

            Assert.Equal("0.00|0.00|37.00", Balances(card));
            // The card with only IniIntegral points is expected to be left at 100.
            Assert.Equal("0.00|0.00|100.00", Balances(opened));
            DataRow backup = clearing.GetIntegralClearedBackupList(run).Rows.Cast<DataRow>().Single(r => (string)r["CardNo"] == card);
            // The backup row keeps, for each card, the balance before clearing (107), the amount
            // cleared (70) and what remains (37). Rollback works from this row.
            Assert.Equal("107.00|70.00|37.00", backup["BalanceIntegral"] + "|" + backup["ClearedIntegral"] + "|" + backup["Integral"]);
            Assert.Equal("积分清零操作", StatusName(clearing, run));
            // A run id that has already been used cannot be cleared again.
            Assert.NotEqual("SUCCESS", clearing.IntegralCleared(run, DateTime.Today));

            Assert.Equal("SUCCESS", clearing.IntegralClearedRollback(run));

            // Rollback restores the pre-clearing balance of 107 and marks the run with a rollback
            // status. A second rollback of the same run is refused.
            Assert.Equal("0.00|0.00|107.00", Balances(card));
            Assert.Equal("回滚", StatusName(clearing, run));
            Assert.NotEqual("SUCCESS", clearing.IntegralClearedRollback(run));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void AShiftIsTotalledAndHandedOver(string connectionType)
        {
            Login(connectionType);
            // The time window reaches one hour on each side of now, so rows inserted just below
            // fall inside it.
            string cashier = "A4-cashier-" + connectionType, from = DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), to = DateTime.Now.AddHours(1).ToString("yyyy-MM-dd HH:mm:ss");
            // The seed has three consumptions (cash 30, card 20, cash 5) and one cash top-up of
            // 100. The ID is built by string concatenation, 944001 or 944002, so each connection
            // type inserts a distinct key.
            Exec("delete from CardConsume where Creator='" + cashier + "'; delete from CardInMoney where Creator='" + cashier + "'" +
                 "; insert into CardConsume(CardNo,BillNo,PayType,DiscountFee,Creator) values('c1','b1','现金',30,'" + cashier + "'),('c1','b2','卡付',20,'" + cashier + "'),('c1','b3','现金',5,'" + cashier + "')" +
                 "; insert into CardInMoney(ID,CardNo,InType,InMoney,Creator) values(94400" + connectionType + ",'c1','现金',100,'" + cashier + "')");
            var handOver = new HandOver();

            DataSet shift = handOver.GetCashierDetail(cashier, from, to);

            // GetCashierDetail returns nine result sets. Table 0 lists the three consumptions plus
            // the top-up.
            Assert.Equal(9, shift.Tables.Count);
            Assert.Equal(4, shift.Tables[0].Rows.Count);
            // Table 1 totals the cash consumptions: 30 + 5 = 35.
            Assert.Equal(35m, shift.Tables[1].Rows[0]["SumFee"]);
            // Table 4 reports the card-paid 20 under a different PayType label than the stored 卡付.
            Assert.Equal("储值卡", shift.Tables[4].Rows[0]["PayType"]);
            Assert.Equal(20m, shift.Tables[4].Rows[0]["SumFee"]);
            Assert.Equal(100m, Convert.ToDecimal(shift.Tables[5].Rows[0]["SumFee"]));
            Assert.Equal(3, shift.Tables[8].Rows.Count);

            // The fourth amount passed to AddHandOver (20) is stored as TotalConsumeCard.
            Assert.Equal(1, handOver.AddHandOver(cashier, from, to, 35, 0, 0, 20, 100, 0, 0));
            Assert.Equal(20m, Scalar("select TotalConsumeCard from HandOver where Cashier='" + cashier + "'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ViolationsAreListedCountedAndCopied(string connectionType)
        {
            Login(connectionType);
            string id = "A4-BR-" + connectionType;
            Exec("delete from BreakTheRules where ID='" + id + "'; insert into BreakTheRules(ID,CarNo) values('" + id + "','粤A4')" +
                 "; delete from DealwithBreRules where ID='" + id + "'; delete from Smscontent where SmsId=944");
            var rules = new BreakTheRules();

            DataTable list = rules.GetBreakTheRulesList("ID='" + id + "'");
            Assert.Single(list.Rows);
            // Each call adds one to SendMessagesAmount for the given rows, starting from an unset
            // column, so two calls leave it at 2.
            rules.SetSendMessageRemark(list.Select());
            rules.SetSendMessageRemark(list.Select());
            Assert.Equal(2, Scalar("select SendMessagesAmount from BreakTheRules where ID='" + id + "'"));

            // While the BreakTheRulesMessages setting is empty, GetMessageContent returns an empty
            // string.
            Assert.Equal("", rules.GetMessageContent());
            Exec("insert into Smscontent(SmsId,Smscontent) values(944,'您有违章'); update SysSeting set [Value]='944' where KeyWord='BreakTheRulesMessages'");
            try
            {
                Assert.Equal("您有违章", rules.GetMessageContent());
            }
            finally
            {
                // The setting is shared, so it is cleared again even if the assertion fails.
                Exec("update SysSeting set [Value]='' where KeyWord='BreakTheRulesMessages'");
            }

            var copy = new List<MemberModel.BreakTheRules> { new MemberModel.BreakTheRules { ID = id, CarNo = "粤A4", IllegalDate = "2024-05-01", Money = "200", injuria = "超速" } };
            // The copy is keyed on ID. The second call with a changed injuria leaves the first row
            // as it was, and no duplicate is inserted.
            rules.AddBreRulesToFoShan(copy);
            copy[0].injuria = "changed";
            rules.AddBreRulesToFoShan(copy);
            DataTable copied = Sql("select injuria,[Money],OID from DealwithBreRules where ID='" + id + "'");
            Assert.Single(copied.Rows);
            // Money is stored as a decimal, so "200" reads back as 200.00. OID is set to 1.
            Assert.Equal("超速|200.00|1", copied.Rows[0][0] + "|" + copied.Rows[0][1] + "|" + copied.Rows[0][2]);
        }

        [Fact]
        public void AConsumptionTheCardCannotPayOrOneAlreadyUndoneIsRefused()
        {
            Login("1");
            // The card holds 50 money and 5 given, with no nodules set.
            string card = NewCard("A4-RULE", 50, 5, 0);
            var consume = new CardConsume();
            var tooMuch = Consumption(card, "A4-RULE-1", 60);

            // A card payment of 60 against 50 money is refused, and the SqlException message names
            // the shortfall.
            Assert.Contains("余额不足", Assert.Throws<SqlException>(() => consume.Add(tooMuch)).Message);
            tooMuch.PayType = "现金";
            // Even for a cash payment, asking for 10 given against a balance of 5 is refused.
            tooMuch.GivenPart = 10;
            Assert.Throws<SqlException>(() => consume.Add(tooMuch));
            tooMuch.GivenPart = 0;
            // Asking for a nodule when the card has none set is also refused.
            tooMuch.NoduleNumber = 1;
            Assert.Throws<SqlException>(() => consume.Add(tooMuch));
            // None of the three refusals changed the balances or left a consumption row behind.
            Assert.Equal("50.00|5.00|0.00", Balances(card));
            Assert.Equal(0, Scalar("select count(*) from CardConsume where CardNo='" + card + "'"));

            consume.Add(Consumption(card, "A4-RULE-2", 50));
            int id = Convert.ToInt32(Scalar("select ID from CardConsume where BillNo='A4-RULE-2'"));
            consume.Delete(id, "r");
            // Deleting a consumption that has already been undone throws.
            Assert.Throws<SqlException>(() => consume.Delete(id, "r"));
            Assert.Equal("50.00|5.00|0.00", Balances(card));
            // A partial undo of an already undone bill reports a status other than SUCCESS and
            // leaves the balances alone.
            Assert.NotEqual("SUCCESS", consume.CardConsumePartUndo("A4-RULE-2", "A4-RULE-3", 0, 10, 0, 10, 0, 0, 0, "", card).Rows[0][0]);
            Assert.Equal("50.00|5.00|0.00", Balances(card));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void IntegralAdjustTypesAreAddedChangedAndDeleted(string connectionType)
        {
            Login(connectionType);
            var types = new IntegralAdjustType();
            var model = new MemberModel.IntegralAdjustType { TypeName = "生日积分" + connectionType, Integral = 0, Remark = "r" };

            // AddAdjustType writes the new TypeID back into the model through ref.
            types.AddAdjustType(ref model);

            Assert.True(model.TypeID > 0);
            DataRow added = types.GetAdjustType().Rows.Cast<DataRow>().Single(r => (int)r["TypeID"] == model.TypeID);
            Assert.Equal("生日积分" + connectionType, added["TypeName"]);
            // An Integral of 0 is stored as NULL.
            Assert.Equal(System.DBNull.Value, added["Integral"]);

            model.Integral = 50;
            // UpdateAdjustType and DeleteAdjustType return "0" on success.
            Assert.Equal("0", types.UpdateAdjustType(model));
            Assert.Equal(50, Scalar("select Integral from IntegralAdjustType where TypeID=" + model.TypeID));

            Assert.Equal("0", types.DeleteAdjustType(model.TypeID));
            Assert.Null(Scalar("select TypeID from IntegralAdjustType where TypeID=" + model.TypeID));
        }

        static string NewCard(string cardNo, decimal money, decimal given, decimal points)
        {
            // The card is deleted and inserted again, so each test starts from the balances it
            // passes in. MemberID is 0 and OID is 1.
            Exec("delete from CardInfo where CardNo='" + cardNo + "'; insert into CardInfo(CardNo,MemberID,BalanceMoney,BalanceGiven,BalanceIntegral,OID) values('" + cardNo + "',0," + money + "," + given + "," + points + ",1)");
            return cardNo;
        }

        static string Balances(string cardNo)
        {
            DataRow r = Sql("select BalanceMoney,BalanceGiven,BalanceIntegral from CardInfo where CardNo='" + cardNo + "'").Rows[0];
            // The three decimal balance columns are joined with "|", and each prints with two
            // places, such as "40.00|10.00|10.00".
            return r[0] + "|" + r[1] + "|" + r[2];
        }

        static MemberModel.CardConsume Consumption(string cardNo, string billNo, decimal fee)
        {
            // SumFee and DiscountFee are both set to the fee. The payment is by card with salesman
            // S1 and OrgID 1, which the tests then override where needed.
            return new MemberModel.CardConsume { CardNo = cardNo, BillNo = billNo, SumFee = fee, DiscountFee = fee, PayType = "卡付", SaleMan = "S1", Creator = "A4", OrgID = 1, ServiceType = "保养", Remark = "" };
        }

        static string StatusName(IntegralClearedRecord clearing, string run)
        {
            // Single throws unless exactly one record row has this run id.
            return (string)clearing.GetIntegralClearedRecordList().Rows.Cast<DataRow>().Single(r => (string)r["ID"] == run)["StatusName"];
        }
    }
}
