/*
 * Plain data holder of settable strings plus an int key and one bool, with no logic or validation.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 机构（门店）
    /// </summary>
    public class Organization
    {
        public int OrganizationID { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationType { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string Country { get; set; }
        public string ContactPerson { get; set; }
        public string Position { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string PostalCode { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// IsHomeOffice is a per-instance bool, so nothing here stops several instances from being
        /// true.
        /// </summary>
        public bool IsHomeOffice { get; set; }
        /// <summary>
        /// BeginTime and EndTime are free strings, so nothing here checks their format or order.
        /// </summary>
        public string BeginTime { get; set; }
        public string EndTime { get; set; }
        public string Area { get; set; }
    }
}
