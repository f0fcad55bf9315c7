/*
 * Holds four settable values with no logic; an unset instance has zero numbers and null strings.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 积分调整类型
    /// </summary>
    public class IntegralAdjustType
    {
        public int TypeID { get; set; }
        public string TypeName { get; set; }
        public int Integral { get; set; }
        public string Remark { get; set; }
    }
}
