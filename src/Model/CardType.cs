/*
 * A plain card-type record with no behaviour.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 会员卡类型
    /// </summary>
    public class CardType
    {
        public int TypeCode { get; set; }
        public string CardTypeName { get; set; }
        public string CardLevel { get; set; }
        public decimal CardMoney { get; set; }
        public decimal CardUpMoney { get; set; }
        public decimal CardUpOweIntegral { get; set; }
        public decimal CardUpConsuMoney { get; set; }
        public decimal OneTimeConsumeIntegral { get; set; }
        public decimal YearFee { get; set; }
        public bool DiscountByYearFee { get; set; }
        public int PeriodOfValidity { get; set; }
        public string POVUnit { get; set; }
        /// <summary>
        /// Money amounts are decimals, but YearFeeIntegral, CardUpDeductIntegral, CardUpInMoney and
        /// CardUpInMoney2 are ints, so those four hold whole numbers only.
        /// </summary>
        public int YearFeeIntegral { get; set; }
        public int CardUpDeductIntegral { get; set; }
        public int CardUpInMoney { get; set; }
        public int CardUpInMoney2 { get; set; }
    }
}
