/*
 * Plain data holder with no logic; TrainingTime and EndTime are both DateTime values stored with
 * no check that one precedes the other.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 培训课程
    /// </summary>
    public class TrainingCourse
    {
        public string TrainingCourseID { get; set; }
        public string ItemCode { get; set; }
        public int OID { get; set; }
        public string Teacher { get; set; }
        public string Address { get; set; }
        public DateTime TrainingTime { get; set; }
        /// <summary>
        /// The price is a decimal with no range check, so zero or negative values are kept.
        /// </summary>
        public decimal TrainingCoursePrice { get; set; }
        public string TrainingCourseRemark { get; set; }
        public string TrainingCourseOperator { get; set; }
        public DateTime EndTime { get; set; }
        public string ActivityName { get; set; }
    }
}
