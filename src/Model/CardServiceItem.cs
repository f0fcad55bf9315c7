/*
 * Links a card type code to a service item code, with a count of Times and an Overdue date. The
 * name fields carry display text beside the codes.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 卡类型的计次服务项目
    /// </summary>
    public class CardServiceItem
    {
        public int TypeCode { get; set; }
        public int ServiceItem { get; set; }
        public int Times { get; set; }
        public DateTime Overdue { get; set; }
        public string typecodename { get; set; }
        public string serviceitemName { get; set; }
        public string CardLevel { get; set; }
    }
}
