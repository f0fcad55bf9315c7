/*
 * Plain data holder of auto-properties with no logic or checks; an unset DateTime reads as
 * DateTime.MinValue.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员活动
    /// </summary>
    public class MemberActivity
    {
        public int ActivityID { get; set; }
        public string ActivityTheme { get; set; }
        public string ActivityContent { get; set; }
        public string ActivityType { get; set; }
        public DateTime ActivityDate { get; set; }
        public string ActivityPlace { get; set; }
        /// <summary>
        /// BeginTime and EndTime are free strings, unchecked for format or for order against each
        /// other.
        /// </summary>
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public string Principal { get; set; }
        public string Remark { get; set; }
        public DateTime OperateTime { get; set; }
        public string OperatorID { get; set; }
        /// <summary>
        /// Integral is a decimal here, while IntegralAdjustType keeps an int.
        /// </summary>
        public decimal Integral { get; set; }
        public int OID { get; set; }
    }
}
