/*
 * Plain data holder with no logic; the six object-typed properties accept any value, so their
 * actual type is known only to the code that sets them.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 服务项目（商品）
    /// </summary>
    public class ServiceItem
    {
        public string ItemType { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public string Unit { get; set; }
        public decimal ItemPrice { get; set; }
        public int ItemNumber { get; set; }
        public decimal IntegralRate { get; set; }
        public string Remark { get; set; }
        public int OID { get; set; }
        public object VIPSpecialOffer { get; set; }
        public object BarCode { get; set; }
        public object GroupPrice { get; set; }
        public object StyleID { get; set; }
        public object SizeID { get; set; }
        public object ColorID { get; set; }
        /// <summary>
        /// The three percentages are bare decimals with no range check, so nothing here keeps them
        /// within 0 to 100 or 0 to 1.
        /// </summary>
        public decimal IniGivenUsedPercent { get; set; }
        public decimal InMoneyGivenUsedPercent { get; set; }
        public decimal ConsumeGivenUsedPercent { get; set; }
        public DateTime PeriodOfValidity { get; set; }
        public DateTime GenerateTime { get; set; }
    }
}
