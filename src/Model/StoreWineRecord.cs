/*
 * Plain data holder; IsStore and StorageCapacity are stored as given, and EndDate reads
 * DateTime.MinValue when unset.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 存酒（取酒）记录
    /// </summary>
    public class StoreWineRecord
    {
        public string StoreWineID { get; set; }
        public bool IsStore { get; set; }
        public int StorageCapacity { get; set; }
        public DateTime EndDate { get; set; }
        public string RoomNum { get; set; }
        public string Remark { get; set; }
        public string Operator { get; set; }
    }
}
