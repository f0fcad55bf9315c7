/*
 * Plain data holder with auto-properties only: it runs no logic and keeps no rule between fields,
 * so a flag and its matching time or operator can disagree.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 会员意见（投诉）
    /// </summary>
    public class MemberOpinion
    {
        public string OpinionID { get; set; }
        public int MemberID { get; set; }
        public string ContactNumber { get; set; }
        /// <summary>
        /// Every date here except MaintenanceDate is nullable, so an unset one reads as null rather
        /// than DateTime.MinValue.
        /// </summary>
        public DateTime? OpinionTime { get; set; }
        public string OpinionType { get; set; }
        public string OpinionTheme { get; set; }
        public string OpinionContent { get; set; }
        public string OpinionOperator { get; set; }
        public bool IsHandle { get; set; }
        public string HandleOpinion { get; set; }
        public DateTime? HandleTime { get; set; }
        public string HandleOperator { get; set; }
        public bool IsReturnVisit { get; set; }
        public string ReturnVisitOpinion { get; set; }
        public DateTime? ReturnVisitTime { get; set; }
        public string ReturnVisitOperator { get; set; }
        public string DestClerk { get; set; }
        public string SolvePersonnel { get; set; }
        public string ImportantDegree { get; set; }
        public string Hope { get; set; }
        public string Handling { get; set; }
        /// <summary>
        /// Reason1 to Reason3 and Analyst1 to Analyst3 are separate free strings, with no count or
        /// order enforced.
        /// </summary>
        public string Reason1 { get; set; }
        public string Reason2 { get; set; }
        public string Reason3 { get; set; }
        public string Analyst1 { get; set; }
        public string Analyst2 { get; set; }
        public string Analyst3 { get; set; }
        public string Evaluation { get; set; }
        public string OpinionToEmployee { get; set; }
        public string DecisionMaker { get; set; }
        /// <summary>
        /// Fields ending in 2 form a second set beside IsReturnVisit, ReturnVisitTime,
        /// ReturnVisitOpinion, ReturnVisitOperator, Evaluation, OpinionToEmployee and
        /// DecisionMaker, stored independently of the first.
        /// </summary>
        public bool IsReturnVisit2 { get; set; }
        public string Evaluation2 { get; set; }
        public DateTime? ReturnVisitTime2 { get; set; }
        public string ReturnVisitOpinion2 { get; set; }
        public string ReturnVisitOperator2 { get; set; }
        public string OpinionToEmployee2 { get; set; }
        public string DecisionMaker2 { get; set; }
        public DateTime? VisitbackDate1 { get; set; }
        public DateTime? VisitbackDate2 { get; set; }
        public DateTime MaintenanceDate { get; set; }
        /// <summary>
        /// Maintenance is a decimal with no range check, and zero is also its unset value.
        /// </summary>
        public decimal Maintenance { get; set; }
    }
}
