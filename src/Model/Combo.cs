/*
 * A plain combo record keyed by a string ID, with a numeric PeriodOfValidity beside a text Unit
 * and an int Status.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 套餐
    /// </summary>
    public class Combo
    {
        public string ID { get; set; }
        public string ComboName { get; set; }
        public int PeriodOfValidity { get; set; }
        public string Unit { get; set; }
        public int Status { get; set; }
        public string Operator { get; set; }
    }
}
