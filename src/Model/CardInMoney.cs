/*
 * A plain recharge record with no behaviour.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员卡充值记录
    /// </summary>
    public class CardInMoney
    {
        public int ID { get; set; }
        public string CardNo { get; set; }
        public int OID { get; set; }
        /// <summary>
        /// InMoney is an int while CardInfo.SumInMoney is a decimal, so one recharge carries only a
        /// whole amount, such as the example's 100.
        /// </summary>
        public int InMoney { get; set; }
        public string InType { get; set; }
        public DateTime CreateDate { get; set; }
        public string Creator { get; set; }
        public string Remark { get; set; }
        public decimal Given { get; set; }
        public int ProposalID { get; set; }
        /// <summary>
        /// Nullable, so an absent value is null rather than 0.
        /// </summary>
        public int? NoduleNumber { get; set; }
        public string TemporaryID { get; set; }
        public string BillNo { get; set; }
        public string InMoneyCardNo { get; set; }
        public int IsChargeClass { get; set; }
    }
}
