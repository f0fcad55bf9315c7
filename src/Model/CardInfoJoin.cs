/*
 * Pairs a main card number with one joined card number, with no behaviour.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 主卡与附属卡的关联
    /// </summary>
    public class CardInfoJoin
    {
        public string MainCard { get; set; }
        public string JoinCard { get; set; }
    }
}
