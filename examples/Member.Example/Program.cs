/*
 * Drives one member through the data-access layer from start to finish. It fills the shared
 * session fields in CommonFunction, registers a customer and opens a card whose number comes from
 * the new member ID. It then adds a recharge and a consumption, prints the card's figures after
 * each write, and lists the card's recharge rows at the end. Each later step finds the card by its
 * card number, so the steps must run in this order.
 */
using System;
using System.Data;
using Member.Common;
using Member.MemberDAL;

namespace Member.Example
{
    /// <summary>
    /// A caller of the data-access layer: registers a member, opens a card, recharges it, records a consumption
    /// and prints the card's balances after each step. Usage: dotnet run --project examples/Member.Example -- "connection string"
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // args[0] must be present: with no argument this throws IndexOutOfRangeException
            // before any database work. DbHelper reads ConnectionString each time it opens a
            // connection, so it is set first.
            CommonFunction.ConnectionString = args[0];
            CommonFunction.OrgID = 1;
            CommonFunction.UserID = "admin";
            CommonFunction.UserName = "管理员";

            DateTime today = DateTime.Today;
            var member = new MemberModel.CustomerInfo
            {
                OID = 1, FirstName = "王", LastName = "小明", Mobile = "13800000000", BirthDate = new DateTime(1990, 5, 17),
                CarTakeDate = today, CarFirstDate = today, CarInsureOverdue = today.AddYears(1), RegistrationDate = today, NextMaintenanceDate = today.AddMonths(6),
            };
            // int.Parse expects Add to return the new member ID as numeric text, and throws
            // FormatException otherwise.
            int memberID = int.Parse(new CustomerInfo().Add(member, ""));
            Console.WriteLine("member " + memberID + " registered");

            // ToString("00000") pads to at least five digits: member 42 gives EX00042, and member
            // 123456 gives EX123456.
            string cardNo = "EX" + memberID.ToString("00000");
            var cards = new CardInfo();
            cards.Add_baobao(new MemberModel.CardInfo { MemberID = memberID, CardNo = cardNo, StartDate = today.ToString("yyyy-MM-dd"), CustomerName = "王小明", OID = 1 }, "");
            Print("card opened", cards.GetModel(cardNo));

            new CardInMoney().Add(new MemberModel.CardInMoney { CardNo = cardNo, OID = 1, InMoney = 100, InType = "现金", CreateDate = DateTime.Now, Creator = "admin", Remark = "" });
            Print("recharged 100", cards.GetModel(cardNo));

            new CardConsume().Add(new MemberModel.CardConsume
            {
                CardNo = cardNo, BillNo = new CardConsume().GetMaxBillNo(), SumFee = 30, DiscountFee = 30, PayType = "卡付", Creator = "admin", OrgID = 1, Remark = "",
            });
            Print("consumed 30", cards.GetModel(cardNo));

            Console.WriteLine("history:");
            foreach (DataRow row in new CardInMoney().GetList("CardNo='" + cardNo + "'").Tables[0].Rows)
                Console.WriteLine("  " + row["类型"] + " " + row["InMoney"] + " " + row["InType"]);
        }

        static void Print(string step, MemberModel.CardInfo card)
        {
            Console.WriteLine(step + ": card " + card.CardNo + " balance " + card.BalanceMoney + ", recharged in all " + card.SumInMoney + ", points " + card.BalanceIntegral);
        }
    }
}
