/*
 * Pairs one group ID with one member ID, with no behaviour.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 客户群组的成员
    /// </summary>
    public class GroupAddMember
    {
        public int GroupID { get; set; }
        public int MemberID { get; set; }
    }
}
