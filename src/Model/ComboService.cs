/*
 * One service line of a combo, tied to it by the text ComboID, with a whole-number count in Times.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 套餐包含的服务项目
    /// </summary>
    public class ComboService
    {
        public string ComboID { get; set; }
        public string ItemType { get; set; }
        public string ItemName { get; set; }
        public int Times { get; set; }
        public string ItemCode { get; set; }
    }
}
