/*
 * A plain discount-activity setting. The activity and VIP discounts are decimals, and nothing here
 * checks that BeginTime comes before EndTime.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 服装折扣活动设置
    /// </summary>
    public class ClothingDiscountSetting
    {
        public string ID { get; set; }
        public int OID { get; set; }
        public string ActivityName { get; set; }
        public decimal ActivityDiscount { get; set; }
        public decimal VIPDiscount { get; set; }
        public bool IsFoldTheDiscount { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public int State { get; set; }
    }
}
