/*
 * A plain employee record keyed by a string EmployeeID with an int OID. WorkState and
 * WorkStateString are separate fields, and nothing here keeps them in step.
 */
namespace Member.MemberModel
{
    /// <summary>
    /// 员工资料
    /// </summary>
    public class EmployeeInfo
    {
        public string EmployeeID { get; set; }
        public int OID { get; set; }
        public string EmployeeName { get; set; }
        public string Sex { get; set; }
        public string Phone { get; set; }
        public string Department { get; set; }
        public string Headship { get; set; }
        public string Email { get; set; }
        public string line { get; set; }
        public string Mobile { get; set; }
        public string Remark { get; set; }
        public string WorkState { get; set; }
        public string WorkStateString { get; set; }
        public string EmployeeCardNo { get; set; }
    }
}
