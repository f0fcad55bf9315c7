/*
 * A plain record of one vehicle violation. Every field is a string, including the date and Money,
 * so no parsing or checking happens here and callers must convert values themselves.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 车辆违章记录
    /// </summary>
    public class BreakTheRules
    {
        public string ID { get; set; }
        public string CarNo { get; set; }
        public string CarType { get; set; }
        public string IllegalDate { get; set; }
        public string IllegalCode { get; set; }
        public string injuria { get; set; }
        public string IllegalAddress { get; set; }
        public string HandlingSites { get; set; }
        public string Hotline { get; set; }
        public string DocumentCategories { get; set; }
        public string DocumentNo { get; set; }
        public string Money { get; set; }
    }
}
