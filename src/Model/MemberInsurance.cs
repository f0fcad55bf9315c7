/*
 * Plain data holder with no logic: the amounts and dates are stored as given, with no check that
 * they agree.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员年度保险（刮刮卡保险）
    /// </summary>
    public class MemberInsurance
    {
        public string ID { get; set; }
        public string CardNo { get; set; }
        public decimal SumFee { get; set; }
        public decimal DiscountFee { get; set; }
        public bool IsNick { get; set; }
        public decimal InsuranceAmount { get; set; }
        /// <summary>
        /// BalanceAmount is stored, not computed from InsuranceAmount or the fees.
        /// </summary>
        public decimal BalanceAmount { get; set; }
        public DateTime Maturity { get; set; }
        public string Sales { get; set; }
        public string Creator { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime EffectiveDate { get; set; }
    }
}
