/*
 * Plain data holder with no logic; State is a bare int with no set of allowed values here.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 试驾记录
    /// </summary>
    public class TestDrive
    {
        public string ID { get; set; }
        public int MemberID { get; set; }
        public string CardNo { get; set; }
        public int State { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Modifier { get; set; }
        public DateTime ModifyTime { get; set; }
        /// <summary>
        /// BeginDate and EndDate are strings, while CreateTime and ModifyTime are DateTime values.
        /// </summary>
        public string BeginDate { get; set; }
        public string EndDate { get; set; }
        public string OldTDCardNo { get; set; }
    }
}
