/*
 * A plain card-opening gift request. StartDate, EndDate and OperateTime are strings, so no date
 * checking happens here. BalanceGivenMoney is nullable and can be absent, while GivenMoney always
 * has a value, defaulting to 0.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 开卡赠送申请
    /// </summary>
    public class IniPresent
    {
        public int MemberID { get; set; }
        public decimal GivenMoney { get; set; }
        public string PeriodOfValidity { get; set; }
        public string ComboID { get; set; }
        public string Proposer { get; set; }
        public string Status { get; set; }
        public int CardTypeCode { get; set; }
        public int IniIntegral { get; set; }
        public string InitiateMode { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string MemberGroupID { get; set; }
        public string IntroCardNo { get; set; }
        public string Remark { get; set; }
        public string SaleMan { get; set; }
        public string Operator { get; set; }
        public string OperateTime { get; set; }
        public decimal? BalanceGivenMoney { get; set; }
    }
}
