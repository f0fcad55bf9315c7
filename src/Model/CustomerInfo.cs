/*
 * A plain customer record with no behaviour that keeps personal, contact and vehicle details in
 * one flat class. The example program sets only a few fields, but it does set all six DateTime
 * fields, since unset ones stay at DateTime.MinValue.
 */
using System;

namespace Member.MemberModel
{
    /// <summary>
    /// 客户（会员）资料
    /// </summary>
    public class CustomerInfo
    {
        public int MemberID { get; set; }
        public int OID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
        public string IDCard { get; set; }
        public string Sex { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// BirthDate and the DateTime car and maintenance dates cannot be null, so an unknown date
        /// has to be written as some value or left at DateTime.MinValue.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public string MemberType { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string LinkMan { get; set; }
        public string PostalCode { get; set; }
        public string Department { get; set; }
        public string Position { get; set; }
        public string Mobile { get; set; }
        public string Mobile2 { get; set; }
        public string WorkTel { get; set; }
        public string WorkTelExt { get; set; }
        public string HomeTel { get; set; }
        public string Email { get; set; }
        public string Remark { get; set; }
        public string CustomerLevel { get; set; }
        public string LinkManFax { get; set; }
        public string LinkManAddress { get; set; }
        public string SaleMan { get; set; }
        public string CarType { get; set; }
        public string CarNo { get; set; }
        public string CarVinNo { get; set; }
        public string CarColor { get; set; }
        public DateTime CarTakeDate { get; set; }
        public DateTime CarFirstDate { get; set; }
        public DateTime CarInsureOverdue { get; set; }
        public string FileCode { get; set; }
        public string QQ { get; set; }
        public string TypeOfCar { get; set; }
        public string Design { get; set; }
        public string Engine { get; set; }
        public string TransmissionCase { get; set; }
        public string TrimColor { get; set; }
        public string KeyType { get; set; }
        public string Insure { get; set; }
        public string InspectionMonth { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string LinkManTel { get; set; }
        public string LinkManMobile { get; set; }
        public string Introducer { get; set; }
        public string Fax { get; set; }
        public string AutoMatic { get; set; }
        public string SaleShop { get; set; }
        public DateTime NextMaintenanceDate { get; set; }
        public string ComeFrom { get; set; }
        public string Interest { get; set; }
        public decimal NextMaintenance { get; set; }
        /// <summary>
        /// WarrantyDate, AnnualDate, ToFactoryDate and the other object-typed fields can hold null,
        /// DBNull or a value of any type, so callers must test them before casting.
        /// </summary>
        public object WarrantyDate { get; set; }
        /// <summary>
        /// An int, so it holds whole numbers only, unlike the decimal LastCourse and CurrentCourse.
        /// </summary>
        public int WarrantyCource { get; set; }
        public object AnnualDate { get; set; }
        public object ToFactoryDate { get; set; }
        /// <summary>
        /// Raw bytes; the array may be null.
        /// </summary>
        public byte[] Photo { get; set; }
        public string TransmissionCaseType { get; set; }
        public decimal Displacement { get; set; }
        public string CarApplication { get; set; }
        public string CarRemark { get; set; }
        public decimal LastCourse { get; set; }
        public object DayOfDelivery { get; set; }
        public object MaintenanceDate { get; set; }
        public decimal CurrentCourse { get; set; }
        public object LastMaintenanceDate { get; set; }
        public decimal LastMaintenance { get; set; }
        public object ForeBaffleType { get; set; }
        public object ForeQuarterBaffleType { get; set; }
        public object RearFlankBaffleType { get; set; }
        public object BackBaffleType { get; set; }
        public object DrivingLicense { get; set; }
        public object NextDLAnnualDate { get; set; }
        public string Company { get; set; }
        /// <summary>
        /// A separate flag from Company, so a non-empty Company does not by itself set IsCompany.
        /// </summary>
        public bool IsCompany { get; set; }
    }
}
