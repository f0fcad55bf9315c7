/*
 * Plain data holder with no logic; values are stored as given, with no check between Prestore and
 * Given.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 预存赠送方案
    /// </summary>
    public class PrestoreGivenProposal
    {
        public int ID { get; set; }
        public string ProposalName { get; set; }
        public decimal Prestore { get; set; }
        public decimal Given { get; set; }
        public string PeriodOfValidity { get; set; }
        public bool IfSMS { get; set; }
        public string DeferredDays { get; set; }
        public DateTime? ProposalEndDate { get; set; }
        public string Remark { get; set; }
        public DateTime OperateDate { get; set; }
        public string Operator { get; set; }
        public bool IsMerge { get; set; }
        public int OID { get; set; }
        /// <summary>
        /// IsValid is an int, not a bool like IfSMS and IsMerge, so it can hold values other than 0
        /// and 1.
        /// </summary>
        public int IsValid { get; set; }
    }
}
