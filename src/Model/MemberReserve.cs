/*
 * Plain data holder with no logic; IsFinished and ReserveTime are stored as given, with no rule
 * between them.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员预约
    /// </summary>
    public class MemberReserve
    {
        public int ReserveID { get; set; }
        public int MemberID { get; set; }
        public string ContactNumber { get; set; }
        /// <summary>
        /// ServiceItemID and ServiceItem are both strings set independently, so they can disagree.
        /// </summary>
        public string ServiceItemID { get; set; }
        public DateTime ReserveTime { get; set; }
        public bool IsFinished { get; set; }
        public string OperatorID { get; set; }
        public DateTime OperateTime { get; set; }
        public string Remark { get; set; }
        public string ServiceItem { get; set; }
    }
}
