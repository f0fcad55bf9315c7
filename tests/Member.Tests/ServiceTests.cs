/*
 * Integration tests that drive the ServiceItem, CardServiceItem, Combo, ComboService, CardType,
 * ClothingDiscountSetting, DiscountActivity and GroupPrice data-access classes against a real
 * database and check what they wrote by querying the tables directly. Each test calls Login, seeds
 * or clears its own rows with raw SQL through Exec, calls the data-access methods, and reads the
 * results back through Scalar, Sql or the class's own getters. Keys carry an A5- prefix or a
 * 95x/96x type code, and theories append the connection type so the "1" and "2" runs touch
 * different rows. Several tests assign static CommonFunction settings such as CompanyNature,
 * UserGroup, OperateAllShops and OrgID, and later calls in the same test depend on them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Member.Common;
using Member.MemberDAL;
using Xunit;
using static Member.Tests.DatabaseFixture;

namespace Member.Tests
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, which matters here because they change
    /// static CommonFunction fields and shared tables.
    /// </summary>
    [Collection("db")]
    public class ServiceTests
    {
        /// <summary>
        /// Fills every field with a fixed value so read-backs can be compared with known numbers,
        /// such as ItemNumber 3 and VIPSpecialOffer 70; only the code, BarCode, ItemName suffix and
        /// OID vary.
        /// </summary>
        static MemberModel.ServiceItem Item(string code, int oid)
        {
            return new MemberModel.ServiceItem
            {
                ItemType = "洗车", ItemCode = code, ItemName = "精洗" + code, ItemPrice = 80.5m, ItemNumber = 3, IntegralRate = 1.5m, Unit = "次", Remark = "r",
                VIPSpecialOffer = 70m, BarCode = "B" + code, OID = oid, GroupPrice = 60m, IniGivenUsedPercent = 0.5m, InMoneyGivenUsedPercent = 0.2m,
                ConsumeGivenUsedPercent = 0.1m, PeriodOfValidity = new DateTime(2030, 1, 1),
            };
        }

        /// <summary>
        /// Arguments come in code/OID pairs, so ("A5-L1","1","A5-L2","95") seeds two rows. For each
        /// pair it deletes any row with that code and inserts a fresh one priced 10, named after
        /// the code. An odd argument count throws IndexOutOfRangeException on the last code.
        /// </summary>
        static void Items(params string[] codesAndOids)
        {
            for (int i = 0; i < codesAndOids.Length; i += 2)
                Exec("delete from ServiceItem where ItemCode='" + codesAndOids[i] + "'; insert into ServiceItem(ItemCode,OID,ItemType,ItemName,ItemPrice) values('"
                    + codesAndOids[i] + "'," + codesAndOids[i + 1] + ",'洗车','名" + codesAndOids[i] + "',10)");
        }

        /// <summary>
        /// Keeps only ItemCode values that start with the prefix and sorts them. Assertions then
        /// ignore other rows in the table and do not depend on query order.
        /// </summary>
        static string[] Codes(DataSet ds, string prefix)
        {
            return ds.Tables[0].Rows.Cast<DataRow>().Select(r => r["ItemCode"].ToString()).Where(c => c.StartsWith(prefix)).OrderBy(c => c).ToArray();
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ServiceItemsAreAddedChangedReadAndDeleted(string connectionType)
        {
            Login(connectionType);
            string code = "A5-SI" + connectionType, baby = "A5-SB" + connectionType;
            // Both codes are removed first so the adds start with no existing row for either code.
            Exec("delete from ServiceItem where ItemCode in ('" + code + "','" + baby + "')");
            var items = new ServiceItem();

            Assert.Equal("SUCCESS", items.Add(Item(code, 1)));
            Assert.Equal("SUCCESS", items.Add_baobao(Item(baby, 1)));
            // The model from Item sets no creator, so Add fills Creator itself; it is expected to
            // be admin after Login.
            Assert.Equal("admin", Scalar("select Creator from ServiceItem where ItemCode='" + code + "'"));
            // Item sets PeriodOfValidity to 2030-01-01, yet Add_baobao is expected to leave the
            // column NULL.
            Assert.Equal(DBNull.Value, Sql("select PeriodOfValidity from ServiceItem where ItemCode='" + baby + "'").Rows[0][0]);

            // Update and GetModel run with this CompanyNature value in effect; the StyleID
            // round-trip below is checked under it.
            CommonFunction.CompanyNature = "服装行业";
            var changed = Item(code, 1);
            changed.ItemName = "改名";
            changed.ItemPrice = 99m;
            changed.StyleID = "S1";
            Assert.Equal("SUCCESS", items.Update(changed));
            var read = items.GetModel(code, 1);
            Assert.Equal("改名", read.ItemName);
            Assert.Equal(99m, read.ItemPrice);
            // ItemNumber 3 and VIPSpecialOffer 70 come unchanged from Item, so Update followed by
            // GetModel must keep fields this test did not alter.
            Assert.Equal(3, read.ItemNumber);
            Assert.Equal(70m, Convert.ToDecimal(read.VIPSpecialOffer));
            Assert.Equal("S1", read.StyleID);
            // GetModel matches on both code and OID; the same code under OID 2 yields null.
            Assert.Null(items.GetModel(code, 2));

            var babyChange = Item(baby, 1);
            babyChange.ItemName = "宝宝";
            // The column is set to 0.3 behind the class's back while the model carries 0.5. The
            // later check expects 0.3, showing Update_baobao does not write this column.
            Exec("update ServiceItem set IniGivenUsedPercent=0.3 where ItemCode='" + baby + "'");
            Assert.Equal("SUCCESS", items.Update_baobao(babyChange));
            var babyRead = items.GetModel_baobao(baby, 1);
            Assert.Equal("宝宝", babyRead.ItemName);
            // The model never sets GenerateTime, so a value within five minutes of now means it is
            // filled in when the row is written.
            Assert.True((DateTime.Now - babyRead.GenerateTime).TotalMinutes < 5);
            Assert.Equal(0.3m, Scalar("select IniGivenUsedPercent from ServiceItem where ItemCode='" + baby + "'"));

            items.Delete(code);
            Assert.Null(Scalar("select ItemCode from ServiceItem where ItemCode='" + code + "'"));
            // Delete is expected to leave exactly one SysLog row whose text names the deleted
            // code.
            Assert.Equal(1, Scalar("select count(*) from SysLog where Infomation='删除服务项目,项目代码:" + code + "'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ServiceItemListsTimesSettingsAndConsumeItemsAreRead(string connectionType)
        {
            Login(connectionType);
            // With OperateAllShops set, the list queries below are expected to include the shop 95
            // row as well.
            CommonFunction.OperateAllShops = true;
            // 95301 is numeric because the CardServiceItem.ServiceItem insert below stores it as a
            // number.
            Items("A5-L1", "1", "A5-L2", "95", "95301", "1");
            Exec("delete from CardServiceTimes where CardNo='A5-C" + connectionType + "'; insert into CardServiceTimes(CardNo,ServiceItemId,Times) values('A5-C" + connectionType + "','A5-L2',4)");
            // Links item 95301 to card type 953. GetConsumeServiceItems must then include 95301
            // and leave out A5-L1, which has no such link.
            Exec("delete from CardServiceItem where TypeCode=953; insert into CardServiceItem(TypeCode,ServiceItem,Times) values(953,95301,2)");
            var items = new ServiceItem();

            Assert.Equal(new[] { "A5-L1", "A5-L2" }, Codes(items.GetList("ItemCode like 'A5-L%'"), "A5-L"));
            // GetList_baobao takes a filter that begins with " and ", while GetList takes a bare
            // condition; here the 分店编号=95 filter keeps only A5-L2.
            Assert.Equal(new[] { "A5-L2" }, Codes(items.GetList_baobao(" and ItemCode like 'A5-L%' and 分店编号=95"), "A5-L"));
            DataTable times = items.GetListCardServiceTimes("A5-C" + connectionType).Tables[0];
            Assert.Equal(4, times.Rows.Cast<DataRow>().Single()["Times"]);
            // ItemName comes from the ServiceItem row seeded by Items, so GetListCardServiceTimes
            // joins the card's times to the item table.
            Assert.Equal("名A5-L2", times.Rows[0]["ItemName"]);
            // The parameterless GetList overload returns a table with a Value column; only its
            // first row is checked.
            Assert.Equal("1", items.GetList().Tables[0].Rows[0]["Value"]);
            // ExistItemCode runs whatever SQL the caller passes.
            Assert.True(items.ExistItemCode("select count(*) from ServiceItem where ItemCode='A5-L1'"));
            Assert.Contains("95301", items.GetConsumeServiceItems().Tables[0].Rows.Cast<DataRow>().Select(r => r["ItemCode"].ToString()));
            Assert.DoesNotContain("A5-L1", items.GetConsumeServiceItems().Tables[0].Rows.Cast<DataRow>().Select(r => r["ItemCode"].ToString()));
        }

        [Fact]
        public void ServiceItemListsKeepAShopUserToTheShop()
        {
            // This test sets neither OperateAllShops nor UserGroup before the lists. It expects a
            // shop user to see only the OID 1 item, while the OID 95 item stays hidden.
            Login("1");
            Items("A5-P1", "1", "A5-P2", "95");
            var items = new ServiceItem();

            Assert.Equal(new[] { "A5-P1" }, Codes(items.GetList("ItemCode like 'A5-P%'"), "A5-P"));
            // Even with an empty criteria string the shop restriction is still applied.
            Assert.Equal(new[] { "A5-P1" }, Codes(items.GetList(""), "A5-P"));
            Assert.Equal(new[] { "A5-P1" }, Codes(items.GetList_baobao(" and ItemCode like 'A5-P%'"), "A5-P"));
            // A different CompanyNature value does not widen the list.
            CommonFunction.CompanyNature = "培训业";
            Assert.Equal(new[] { "A5-P1" }, Codes(items.GetList("ItemCode like 'A5-P%'"), "A5-P"));
            CommonFunction.CompanyNature = "服装行业";
            // Setting UserGroup to this value lifts the shop restriction for both GetList and
            // GetList_baobao.
            CommonFunction.UserGroup = "超级管理员";
            Assert.Equal(new[] { "A5-P1", "A5-P2" }, Codes(items.GetList("ItemCode like 'A5-P%'"), "A5-P"));
            Assert.Equal(new[] { "A5-P1", "A5-P2" }, Codes(items.GetList_baobao(" and ItemCode like 'A5-P%'"), "A5-P"));
        }

        [Fact]
        public void CallerCountChecksAnswerBothWays()
        {
            Login("1");
            Items("A5-E1", "1");
            var items = new ServiceItem();
            var cardItems = new CardServiceItem();

            // ExistItemCode answers true when a count query returns a non-zero value, and also
            // when a plain select finds a row.
            Assert.True(items.ExistItemCode("select count(*) from ServiceItem where ItemCode='A5-E1'"));
            Assert.False(items.ExistItemCode("select count(*) from ServiceItem where ItemCode='A5-none'"));
            // When the query returns no row at all, ExistItemCode answers false.
            Assert.False(items.ExistItemCode("select ItemCode from ServiceItem where ItemCode='A5-none'"));
            Assert.True(items.ExistItemCode("select ItemName from ServiceItem where ItemCode='A5-E1'"));
            // IfCanDelete is the reverse of ExistItemCode for count queries: a count of 1 gives
            // false and 0 gives true. A query that returns no row still gives false.
            Assert.False(cardItems.IfCanDelete("select count(*) from ServiceItem where ItemCode='A5-E1'"));
            Assert.True(cardItems.IfCanDelete("select count(*) from ServiceItem where ItemCode='A5-none'"));
            Assert.False(cardItems.IfCanDelete("select ItemCode from ServiceItem where ItemCode='A5-none'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardTypeServiceItemsAreGrantedChangedReadAndRemoved(string connectionType)
        {
            Login(connectionType);
            // The type code is 951 or 952, and the item code 95101 or 95102 is used both as a
            // string and parsed into the int ServiceItem field.
            int type = 950 + int.Parse(connectionType);
            Items("9510" + connectionType, "1");
            // Any card service items and the card type are cleared first, then the type is
            // recreated. GetModel below reads its name and level through that row.
            Exec("delete from CardServiceItem where TypeCode=" + type + "; delete from CardType where TypeCode=" + type + "; insert into CardType(TypeCode,CardTypeName,CardLevel) values(" + type + ",'金卡','一级')");
            var cardItems = new CardServiceItem();
            var model = new MemberModel.CardServiceItem { TypeCode = type, ServiceItem = int.Parse("9510" + connectionType), Times = 5, Overdue = new DateTime(2030, 6, 1) };

            // Add returns 1 for this single insert.
            Assert.Equal(1, cardItems.Add(model));
            model.Times = 8;
            cardItems.Update(model);
            // GetModel looks up by type code alone and is expected to return the joined card type
            // name, card level and service item name alongside Times and Overdue.
            var read = cardItems.GetModel(type);
            Assert.Equal(8, read.Times);
            Assert.Equal(new DateTime(2030, 6, 1), read.Overdue);
            Assert.Equal("金卡", read.typecodename);
            Assert.Equal("一级", read.CardLevel);
            Assert.Equal("名9510" + connectionType, read.serviceitemName);
            // The filter refers to alias a, which the list query gives to CardServiceItem.
            DataRow listed = cardItems.GetList("a.TypeCode=" + type).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal("名9510" + connectionType, listed["ItemName"]);
            Assert.Equal(8, cardItems.GetCardServiceTimes("9510" + connectionType, type).Tables[0].Rows[0]["Times"]);

            // AlterServiceTime runs the SQL it is given; the type and item codes are passed as
            // separate strings.
            cardItems.AlterServiceTime("update CardServiceItem set Times=9 where TypeCode=" + type, type.ToString(), "9510" + connectionType);
            Assert.Equal(9, Scalar("select Times from CardServiceItem where TypeCode=" + type));
            // Delete takes both the type and the item code; afterwards GetModel for the type finds
            // nothing.
            cardItems.Delete(type, model.ServiceItem);
            Assert.Null(cardItems.GetModel(type));
            // AddCardServiceTimes runs the given insert and is expected to log one SysLog entry
            // naming the type and item codes.
            cardItems.AddCardServiceTimes("insert into CardServiceItem(TypeCode,ServiceItem,Times) values(" + type + ",1,2)", type.ToString(), "1");
            Assert.Equal(2, Scalar("select Times from CardServiceItem where TypeCode=" + type));
            Assert.Equal(1, Scalar("select count(*) from SysLog where Infomation='新增卡服务,卡级别代码:" + type + ",服务项代码:1'"));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CombosAreAddedChangedListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            var combos = new Combo();

            // AddCombo returns the new ID as a string. The test then inserts the ComboService and
            // CardTypeCombo rows itself, giving card type 959 a price of 888.5.
            string id = combos.AddCombo(new MemberModel.Combo { ComboName = "A5-套餐" + connectionType, PeriodOfValidity = 3, Unit = "月", Status = 0, Operator = "admin" });
            Assert.Equal("A5-套餐" + connectionType, Scalar("select ComboName from Combo where ID='" + id + "'"));
            Exec("insert into ComboService(ComboID,ItemCode,ItemType,ItemName,Times) values('" + id + "','A5-X','洗车','精洗',2)");
            Exec("insert into CardTypeCombo(ComboID,CardTypeCode,Price,Integral) values('" + id + "',959,888.5,10)");
            // At Status 0 the combo is absent from GetComboToSale. After UpdateCombo sets Status 1
            // it appears with the 888.5 price.
            Assert.DoesNotContain(id, combos.GetComboToSale().Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["ComboID"]));
            Assert.Equal("SUCCESS", combos.UpdateCombo(new MemberModel.Combo { ID = id, ComboName = "A5-改" + connectionType, PeriodOfValidity = 6, Unit = "月", Status = 1 }));

            DataSet all = combos.GetAllList();
            // GetAllList returns two tables: the combos, and their service rows keyed by ComboID.
            Assert.Equal(2, all.Tables.Count);
            DataRow combo = all.Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["ComboID"] == id);
            // PeriodOfValidity is returned as text joining the number and unit, so 6 with 月 reads
            // "6月". Chk is always false here.
            Assert.Equal("6月", combo["PeriodOfValidity"]);
            Assert.Equal(false, combo["Chk"]);
            Assert.Equal(2, all.Tables[1].Rows.Cast<DataRow>().Single(r => (string)r["ComboID"] == id)["Times"]);
            Assert.Equal(888.5m, combos.GetComboToSale().Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["ComboID"] == id)["Price"]);
            DataSet forType = combos.GetAllCardTypeComboes(959);
            DataRow forCombo = forType.Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["ComboID"] == id);
            // For card type 959, which has a CardTypeCombo row, the combo is marked Selected with
            // its price. For 958, which has none, the price converts to 0.
            Assert.Equal(new object[] { true, 888.5m }, new[] { forCombo["Selected"], forCombo["Price"] });
            Assert.Equal(0m, Convert.ToDecimal(combos.GetAllCardTypeComboes(958).Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["ComboID"] == id)["Price"]));

            // DelCombo returns 2 for this combo, which has one ComboService row. The CardTypeCombo
            // row is removed by hand afterwards.
            Assert.Equal(2, combos.DelCombo(id));
            Assert.Null(Scalar("select ID from Combo where ID='" + id + "'"));
            Exec("delete from CardTypeCombo where ComboID='" + id + "'");
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ComboItemsAreReplacedAndListed(string connectionType)
        {
            Login(connectionType);
            string combo = "A5-CB" + connectionType;
            Items("A5-CS1", "1", "A5-CS2", "1");
            var service = new ComboService();
            // Clears rows left by an earlier run so the single add below is the only one.
            service.DelServiceItems(combo);

            service.AddComboService(new List<MemberModel.ComboService> { new MemberModel.ComboService { ComboID = combo, ItemCode = "A5-CS1", ItemType = "洗车", ItemName = "名A5-CS1", Times = 4 } });

            Assert.Equal(4, service.GetServiceItems(combo).Tables[0].Rows.Cast<DataRow>().Single()["Times"]);
            // GetSelItemByComboID lists every service item and marks with Sel and Times those in
            // the combo. A5-CS1 gives true/4 and A5-CS2 gives false/0.
            var marked = service.GetSelItemByComboID(combo).Tables[0].Rows.Cast<DataRow>().Where(r => r["ItemCode"].ToString().StartsWith("A5-CS")).OrderBy(r => r["ItemCode"]).ToList();
            Assert.Equal(new object[] { true, false }, marked.Select(r => r["Sel"]));
            Assert.Equal(new object[] { 4, 0 }, marked.Select(r => r["Times"]));
            // An empty combo ID leaves no row selected.
            Assert.DoesNotContain(service.GetSelItemByComboID("").Tables[0].Rows.Cast<DataRow>(), r => (bool)r["Sel"]);
            // DelServiceItems returns the number removed, 1 for the one row added.
            Assert.Equal(1, service.DelServiceItems(combo));
            Assert.Empty(service.GetServiceItems(combo).Tables[0].Rows);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void CardTypesAndTheirConsumeItemsAreKept(string connectionType)
        {
            Login(connectionType);
            int code = 960 + int.Parse(connectionType);
            // The CardInfo row created next uses this type code, so that UpdateDiscountYearFee has
            // a card to change.
            Exec("delete from CardType where TypeCode=" + code + "; delete from ConsumeItem where CardType=" + code + "; delete from CardInfo where CardNo='A5-T" + connectionType + "'");
            Exec("insert into CardInfo(CardNo,MemberID,CardTypeCode) values('A5-T" + connectionType + "',-5," + code + ")");
            var types = new CardType();
            var model = new MemberModel.CardType { TypeCode = code, CardTypeName = "A5-银卡", CardLevel = "二级", CardMoney = 500, CardUpMoney = 1000, YearFee = 12.5m, DiscountByYearFee = true, PeriodOfValidity = 1, POVUnit = "年", YearFeeIntegral = 5, CardUpDeductIntegral = 2 };

            Assert.Equal(1, types.Add(model));
            model.CardMoney = 800;
            model.CardUpInMoney2 = 3000;
            types.Update(model);
            var read = types.GetModel(code);
            Assert.Equal(800m, read.CardMoney);
            Assert.Equal(3000, read.CardUpInMoney2);
            Assert.True(read.DiscountByYearFee);
            Assert.Equal(12.5m, read.YearFee);
            // The GetList column named 卡升级需累计积分 carries the CardUpMoney value of 1000.
            Assert.Equal(1000, types.GetList("TypeCode=" + code).Tables[0].Rows[0]["卡升级需累计积分"]);

            // Columns hold text such as "0.8"; the stored Discount is read back as a decimal.
            var consume = new DataTable();
            consume.Columns.Add("ConsumeItem");
            consume.Columns.Add("Discount");
            consume.Columns.Add("Integral");
            consume.Rows.Add("洗车", "0.8", "1");
            consume.Rows.Add("保养", "0.9", "2");
            types.AddConsumeItem(consume, code.ToString());
            consume.Rows[1]["Discount"] = "0.7";
            // Only the second row's Discount changed. UpdateConsumeItem must write 0.7 while
            // Integral stays 2.
            types.UpdateConsumeItem(consume, code.ToString());
            Assert.Equal(0.7m, Scalar("select Discount from ConsumeItem where CardType=" + code + " and ConsumeItem='保养'"));
            Assert.Equal(2m, Scalar("select Integral from ConsumeItem where CardType=" + code + " and ConsumeItem='保养'"));

            // Passing 1 and 12.5 is expected to set DiscountByYearFee true and YearFee 12.5 on the
            // card of this type.
            types.UpdateDiscountYearFee(code.ToString(), 1, 12.5m);
            DataRow card = Sql("select DiscountByYearFee,YearFee from CardInfo where CardNo='A5-T" + connectionType + "'").Rows[0];
            Assert.Equal(true, card["DiscountByYearFee"]);
            Assert.Equal(12.5m, card["YearFee"]);
            types.Delete(code);
            Assert.Null(types.GetModel(code));
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void ClothingDiscountActivitiesAreAddedChangedListedAndDeleted(string connectionType)
        {
            Login(connectionType);
            string id = "A5-CD" + connectionType;
            Exec("delete from DiscountActivity2 where ID='" + id + "'");
            var settings = new ClothingDiscountSetting();
            var model = new MemberModel.ClothingDiscountSetting { ID = id, OID = 1, ActivityName = "春装", ActivityDiscount = 0.8m, VIPDiscount = 0.9m, IsFoldTheDiscount = true, BeginTime = new DateTime(2030, 3, 1), EndTime = new DateTime(2030, 3, 31), State = 1 };

            Assert.Equal("SUCCESS", settings.AddClothingDiscountSettings(model));
            model.ActivityDiscount = 0.75m;
            Assert.Equal("SUCCESS", settings.UpdateClothingDiscountSettings(model));
            // The list takes a bare condition and returns a DataTable rather than a DataSet.
            DataRow listed = settings.GetClotingDiscountSettingList("ID='" + id + "'").Rows.Cast<DataRow>().Single();
            Assert.Equal(0.75m, listed["ActivityDiscount"]);
            // Operator is never set on the model, so Add or Update fills it with admin.
            Assert.Equal("admin", listed["Operator"]);
            Assert.Equal(new DateTime(2030, 3, 31), listed["EndTime"]);
            // GetClotingDiscountSettingIniData runs the caller's SQL and returns its result set.
            Assert.Equal(1, settings.GetClotingDiscountSettingIniData("select count(*) from DiscountActivity2 where ID='" + id + "'").Tables[0].Rows[0][0]);

            Assert.Equal("SUCCESS", settings.DeleteClothingDiscountSettings(id));
            Assert.Empty(settings.GetClotingDiscountSettingList("ID='" + id + "'").Rows);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void DiscountActivitiesOfTheShopAreRunAndListed(string connectionType)
        {
            Login(connectionType);
            string id = "A5-DA" + connectionType;
            Exec("delete from DiscountActivity where ID='" + id + "'; delete from DiscountActivityPrice where DiscountActivityID='" + id + "'");
            var activities = new DiscountActivity();

            // AddDiscountActivity runs the given batch and returns the value its final select
            // produces, here the ID.
            Assert.Equal(id, activities.AddDiscountActivity("insert into DiscountActivity(ID,OID,ActivityName) values('" + id + "',1,'周末'); insert into DiscountActivityPrice(DiscountActivityID,OID,ItemCode,Price) values('" + id + "',1,'A5-X',50); select '" + id + "'"));
            Assert.Equal("SUCCESS", activities.UpdateDiscountActivity("update DiscountActivity set ActivityName='周日' where ID='" + id + "'; select 'SUCCESS'"));

            Assert.Equal("周日", activities.GetDiscountActivityList().Rows.Cast<DataRow>().Single(r => (string)r["ID"] == id)["ActivityName"]);
            Assert.Equal(50m, activities.GetDiscountActivityPrice(id).Rows.Cast<DataRow>().Single()["Price"]);
            // With OrgID switched to 2, both the activity list and its price lookup must hide the
            // activity stored under OID 1.
            CommonFunction.OrgID = 2;
            Assert.DoesNotContain(activities.GetDiscountActivityList().Rows.Cast<DataRow>(), r => (string)r["ID"] == id);
            Assert.Empty(activities.GetDiscountActivityPrice(id).Rows);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        public void GroupPriceBillsAreListedAndApprovedOnce(string connectionType)
        {
            Login(connectionType);
            string bill = "A5-GP" + connectionType;
            // The insert sets no ApprovalState; the filtered query below finding the row shows it
            // starts at 0.
            Exec("delete from CardConsumeTemporary where BillNo='" + bill + "'; insert into CardConsumeTemporary(CardNo,BillNo,SumFee) values('A5-C','" + bill + "',100)");
            var prices = new GroupPrice();

            Assert.Equal(100m, prices.GetGroupPriceApplyList("select SumFee from CardConsumeTemporary where BillNo='" + bill + "' and ApprovalState=0").Tables[0].Rows[0][0]);
            // Approving with state 2 records the state, admin as ApprovalMan, and a non-null
            // ApprovalDate.
            Assert.Equal("SUCCESS", prices.GroupPriceApprove(bill, 2));
            DataRow row = Sql("select ApprovalState,ApprovalMan,ApprovalDate from CardConsumeTemporary where BillNo='" + bill + "'").Rows[0];
            Assert.Equal(2, row["ApprovalState"]);
            Assert.Equal("admin", row["ApprovalMan"]);
            Assert.NotEqual(DBNull.Value, row["ApprovalDate"]);
            // A second approval of the same bill returns the message instead of SUCCESS, and so
            // does an unknown bill; the stored state stays 2.
            Assert.Equal("单据不存在或已审批", prices.GroupPriceApprove(bill, 1));
            Assert.Equal("单据不存在或已审批", prices.GroupPriceApprove("A5-none", 1));
            Assert.Equal(2, Scalar("select ApprovalState from CardConsumeTemporary where BillNo='" + bill + "'"));
        }
    }
}
