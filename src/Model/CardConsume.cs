/*
 * A plain consumption record with no behaviour. The example program fills CardNo, BillNo, SumFee,
 * DiscountFee, PayType, Creator, OrgID and Remark, and leaves the rest at their defaults.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员卡消费记录
    /// </summary>
    public class CardConsume
    {
        public int ID { get; set; }
        public string CardNo { get; set; }
        public string BillNo { get; set; }
        public bool IsIntegral { get; set; }
        public decimal Integral { get; set; }
        /// <summary>
        /// In the example, both SumFee and DiscountFee are 30 for a single consumption.
        /// </summary>
        public decimal SumFee { get; set; }
        public decimal DiscountFee { get; set; }
        public string Remark { get; set; }
        public string Creator { get; set; }
        public int OrgID { get; set; }
        public string SaleMan { get; set; }
        public string PayType { get; set; }
        public decimal GivenPart { get; set; }
        public bool IsUndo { get; set; }
        public string ServiceType { get; set; }
        public decimal CurrentCourse { get; set; }
        public decimal BalanceMoney { get; set; }
        public decimal BalanceIntegral { get; set; }
        public string MaintenanceBillNo { get; set; }
        public string SourceDB { get; set; }
        public int CardTypeCode { get; set; }
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// NoduleNumber, CardConsumeTemporaryID and IniGivenPart are nullable, so unlike the other
        /// numbers they can show that no value was given, instead of holding 0.
        /// </summary>
        public int? NoduleNumber { get; set; }
        public int? CardConsumeTemporaryID { get; set; }
        public decimal? IniGivenPart { get; set; }
        public DateTime CreateDate { get; set; }
        public int MemberID { get; set; }
        public decimal Subscription { get; set; }
        public int SubscriptionPayType { get; set; }
    }
}
