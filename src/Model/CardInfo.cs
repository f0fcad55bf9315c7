/*
 * A plain card record with no behaviour. The example program reads BalanceMoney, SumInMoney and
 * BalanceIntegral after each write to show how the card's figures changed.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员卡
    /// </summary>
    public class CardInfo
    {
        public int MemberID { get; set; }
        public string CardNo { get; set; }
        public int CardTypeCode { get; set; }
        public int IniIntegral { get; set; }
        public decimal SumIntegral { get; set; }
        public decimal BalanceIntegral { get; set; }
        public decimal SumInMoney { get; set; }
        public decimal BalanceMoney { get; set; }
        public decimal TotalConsume { get; set; }
        /// <summary>
        /// Stored as text; the example writes it in yyyy-MM-dd form.
        /// </summary>
        public string StartDate { get; set; }
        /// <summary>
        /// EndDate and NoduleNumber are typed object, so they can hold null, DBNull or a value of
        /// any type; callers must check before casting.
        /// </summary>
        public object EndDate { get; set; }
        public bool IsVaild { get; set; }
        public bool IsLoss { get; set; }
        public string Remark { get; set; }
        public string InitiateMode { get; set; }
        /// <summary>
        /// The DateTime fields cannot be null and stay at DateTime.MinValue when unset.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public string Creator { get; set; }
        public string CustomerName { get; set; }
        public string SaleMan { get; set; }
        public decimal BalanceGiven { get; set; }
        public bool DiscountByYearFee { get; set; }
        public decimal YearFee { get; set; }
        public DateTime DateOfPayment { get; set; }
        public DateTime GivenPeriodOfValidity { get; set; }
        public string GroupNames { get; set; }
        public decimal BalanceNickInsurance { get; set; }
        public object NoduleNumber { get; set; }
        public decimal GivenMoneyByConsume { get; set; }
        public int OID { get; set; }
        public string ICCardID { get; set; }
        public string Password { get; set; }
        public string Password2 { get; set; }
        public decimal YaJin { get; set; }
    }
}
