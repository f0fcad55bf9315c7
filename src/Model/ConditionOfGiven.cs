/*
 * A plain record of one giving condition. ConditionalSentence holds the condition as text and
 * IfInvocation is a flag; ProposalID is a number and Proposal text beside it.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 赠送条件
    /// </summary>
    public class ConditionOfGiven
    {
        public int ID { get; set; }
        public string ConditionType { get; set; }
        public string ConditionalSentence { get; set; }
        public int ProposalID { get; set; }
        public bool IfInvocation { get; set; }
        public string Remark { get; set; }
        public DateTime OperateDate { get; set; }
        public string Operator { get; set; }
        public string Proposal { get; set; }
    }
}
