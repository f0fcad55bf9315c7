/*
 * Reads and writes member records that hold personal, contact and vehicle fields. Insert and
 * update stored procedures receive the model as long, ordered SqlParameter arrays, and a returned
 * row is mapped back onto a new model. Other methods check for duplicates and build member lists,
 * region tables, card and insurance data, and Excel import tables. Most methods test
 * CommonFunction.DataBaseConnectionType: when it equals "2" they call DbHelper3, which fills a
 * DataSet or DataTable passed in; otherwise they call DbHelper, whose result replaces the local
 * variable. The class keeps no state of its own, and values such as organisation ID, user ID and
 * user group come from the static CommonFunction settings at call time. The Add, Update and
 * GetModel methods and their _baobao variants set values by array index, so parameter order, model
 * mapping and procedure column names must change together.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using Member.MemberModel;
using Member.Common;

namespace Member.MemberDAL
{
	/// <summary>
	/// 客户信息
	/// </summary>
	public class CustomerInfo
	{
		/// <summary>
		/// The constructor does nothing, so a new instance costs nothing and any instance behaves
		/// the same. All per-call context comes from CommonFunction's static settings, which are
		/// read inside each method, not from this object.
		/// </summary>
		public CustomerInfo()
		{}

		#region  BasicMethod

        /// <summary>
        /// Doubles every single quote so the value can sit between the single quotes of a SQL
        /// literal that the text-built queries below concatenate. For example, O'Brien becomes
        /// O''Brien and yields FirstName='O''Brien'. A null input comes back as null, and C# string
        /// concatenation then inserts nothing, so the literal becomes ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a caller's ID text into something that can follow an operator in text-built SQL.
        /// Null or empty input is returned unchanged. Any other input is trimmed and parsed as an
        /// int: success gives the plain invariant-culture digits, and failure gives the SQL keyword
        /// NULL.
        /// </summary>
        private static string SqlNumber(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Receives the parsed value from int.TryParse. Its value is only used when TryParse
            // returns true.
            int number;
            // Worked cases: " 42 " trims to "42", parses, and returns "42". "4a" and "99999999999"
            // both fail to parse, the first because of the letter and the second because it
            // overflows Int32, so both return "NULL". The invariant culture keeps the output as
            // bare digits whatever the machine's regional settings are.
            return int.TryParse(value.Trim(), out number) ? number.ToString(System.Globalization.CultureInfo.InvariantCulture) : "NULL";
        }

        /// <summary>
        /// Returns the largest MemberID in the Member table, or 0 when the table is empty. The
        /// query wraps Max in IsNull so that an empty table yields 0 instead of a database NULL,
        /// which int.Parse could not read.
        /// </summary>
        public int GetMaxMemberID()
        {
            // Max over zero rows yields NULL, and IsNull(…,0) replaces it with 0. The result is
            // therefore always a single number that can be parsed as an int.
            string sql = "Select IsNull(Max(MemberID),0) as MaxID from Member";

            // The DbHelper3 result goes to int.Parse directly. The DbHelper result is first
            // converted with ToString, so both branches parse the same textual form.
            if(CommonFunction.DataBaseConnectionType == "2")
                return int.Parse(DbHelper3.ExecuteScalar(sql));
            else
                return int.Parse((DbHelper.ExecuteScalar(sql)).ToString());
        }
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public string Add(Member.MemberModel.CustomerInfo model, string primaryKey)
		{
			// The array holds 81 parameters, and each one is filled by its index below, so its
			// order is the contract with UP_Member_ADD. Inserting or removing an entry shifts
			// every later index, and a mismatch would silently send a value to the wrong
			// parameter. Compared with Add_baobao, this list has no @Password but adds @Company
			// and @IsCompany at the end. Every name after @BirthDate therefore sits one index
			// lower here than in Add_baobao.
			SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@FirstName", SqlDbType.NVarChar,50),
					new SqlParameter("@LastName", SqlDbType.NVarChar,50),
					new SqlParameter("@NickName", SqlDbType.NVarChar,50),
					new SqlParameter("@IDCard", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@BirthDate", SqlDbType.SmallDateTime),
                    new SqlParameter("@MemberType", SqlDbType.NVarChar,50),
					new SqlParameter("@Address", SqlDbType.NVarChar,500),
					new SqlParameter("@City", SqlDbType.NVarChar,50),
					new SqlParameter("@Province", SqlDbType.NVarChar,50),
					new SqlParameter("@LinkMan", SqlDbType.NVarChar,50),
					new SqlParameter("@PostalCode", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Position", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTel", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTelExt", SqlDbType.NVarChar,50),
					new SqlParameter("@HomeTel", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,500),
					new SqlParameter("@SaleMan", SqlDbType.NVarChar,50),
					new SqlParameter("@CarType", SqlDbType.NVarChar,50),
					new SqlParameter("@CarNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarVinNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarColor", SqlDbType.NVarChar,50),
					new SqlParameter("@CarTakeDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarFirstDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarInsureOverdue", SqlDbType.SmallDateTime),
					new SqlParameter("@FileCode", SqlDbType.VarChar,50),
					new SqlParameter("@QQ", SqlDbType.VarChar,50),
					new SqlParameter("@TypeOfCar", SqlDbType.VarChar,50),
					new SqlParameter("@Design", SqlDbType.VarChar,50),
					new SqlParameter("@Engine", SqlDbType.VarChar,50),
					new SqlParameter("@TransmissionCase", SqlDbType.VarChar,50),
					new SqlParameter("@TrimColor", SqlDbType.VarChar,50),
                    new SqlParameter("@KeyType", SqlDbType.VarChar,50),
					new SqlParameter("@Insure", SqlDbType.VarChar,100),
					new SqlParameter("@InspectionMonth", SqlDbType.VarChar,50),
					new SqlParameter("@RegistrationDate", SqlDbType.DateTime),
					new SqlParameter("@LinkManTel", SqlDbType.VarChar,50),
					new SqlParameter("@LinkManMobile", SqlDbType.VarChar,50),
					new SqlParameter("@Introducer", SqlDbType.VarChar,50),
					new SqlParameter("@Fax", SqlDbType.VarChar,50),
					new SqlParameter("@AutoMatic", SqlDbType.VarChar,50),
					new SqlParameter("@SaleShop", SqlDbType.VarChar,50),
					new SqlParameter("@NextMaintenanceDate", SqlDbType.VarChar,50),
					new SqlParameter("@ComeFrom", SqlDbType.VarChar,50),
					new SqlParameter("@Interest", SqlDbType.VarChar,100),
					new SqlParameter("@NextMaintenance", SqlDbType.Decimal),
                    new SqlParameter("@PrimaryKey", SqlDbType.VarChar),
                    new SqlParameter("@Warranty",SqlDbType.DateTime),
                    new SqlParameter("@WarrantyCourse", SqlDbType.Int),
                    new SqlParameter("@AnnualDate",SqlDbType.DateTime),
                    new SqlParameter("@ToFactoryDate",SqlDbType.DateTime),
                    new SqlParameter("@Photo", SqlDbType.Image),
                    new SqlParameter("@Displacement",SqlDbType.Decimal),
                    new SqlParameter("@Application",SqlDbType.VarChar,50),
                    new SqlParameter("@Level",SqlDbType.VarChar,50),
                    new SqlParameter("@CarRemark",SqlDbType.VarChar,500),
                    new SqlParameter("@LastCourse",SqlDbType.Decimal),
                    new SqlParameter("@LinkManFax",SqlDbType.VarChar,50),
                    new SqlParameter("@LinkManAddress",SqlDbType.VarChar,500),
                    new SqlParameter("@TransmissionCaseType",SqlDbType.VarChar,50),
                    new SqlParameter("@DayOfDelivery",SqlDbType.DateTime),
                    new SqlParameter("@Mobile2",SqlDbType.VarChar,50),
                    new SqlParameter("@LastMaintenanceDate1",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance1",SqlDbType.Decimal),
                    new SqlParameter("@LastMaintenanceDate2",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance2",SqlDbType.Decimal),
                    new SqlParameter("@ForeBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@ForeQuarterBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@RearFlankBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@BackBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@Creator",SqlDbType.VarChar,50),
                    new SqlParameter("@Computer",SqlDbType.VarChar,50),
                    new SqlParameter("@DrivingLicense", SqlDbType.VarChar,10),
                    new SqlParameter("@NextDLAnnualDate",SqlDbType.DateTime),
                    new SqlParameter("@Company",SqlDbType.VarChar,100),
                    new SqlParameter("@IsCompany",SqlDbType.Bit)

                                         };
            // @MemberID is marked Output, and the model's current MemberID is still set as its
            // starting value. The method never reads this parameter back afterwards; the result it
            // returns comes from the last result table instead.
            parameters[0].Direction = ParameterDirection.Output;
			parameters[0].Value = model.MemberID;
            // The organisation comes from CommonFunction.OrgID, the logged-in context, not from
            // model.OID. A new member is therefore stored under the current organisation whatever
            // the model carries. Add_baobao takes model.OID instead.
            parameters[1].Value = CommonFunction.OrgID;
			parameters[2].Value = model.FirstName;
			parameters[3].Value = model.LastName;
			// These conditional lines replace a null string field with string.Empty, so the
			// procedure receives empty text for that field rather than a null Value. Fields
			// assigned directly, such as FirstName, LastName and Mobile, are passed exactly as the
			// model holds them, null included.
			parameters[4].Value = (model.NickName==null ? string.Empty : model.NickName);
            parameters[5].Value = (model.IDCard == null ? string.Empty : model.IDCard);
            parameters[6].Value = (model.Sex==null ? string.Empty : model.Sex);
			parameters[7].Value = model.BirthDate;
            parameters[8].Value = (model.MemberType == null ? string.Empty : model.MemberType);
            parameters[9].Value = (model.Address == null ? string.Empty : model.Address);
            parameters[10].Value = (model.City == null ? string.Empty : model.City);
            parameters[11].Value = (model.Province == null ? string.Empty : model.Province);
            parameters[12].Value = (model.LinkMan == null ? string.Empty : model.LinkMan);
            parameters[13].Value = (model.PostalCode == null ? string.Empty : model.PostalCode);
            parameters[14].Value = (model.Department == null ? string.Empty : model.Department);
            parameters[15].Value = (model.Position == null ? string.Empty : model.Position);
			parameters[16].Value = model.Mobile;
            parameters[17].Value = (model.WorkTel == null ? string.Empty : model.WorkTel);
            parameters[18].Value = (model.WorkTelExt == null ? string.Empty : model.WorkTelExt);
            parameters[19].Value = (model.HomeTel == null ? string.Empty : model.HomeTel);
            parameters[20].Value = (model.Email == null ? string.Empty : model.Email);
            parameters[21].Value = (model.Remark == null ? string.Empty : model.Remark);
            parameters[22].Value = (model.SaleMan == null ? string.Empty : model.SaleMan);
            parameters[23].Value = (model.CarType == null ? string.Empty : model.CarType);
            parameters[24].Value = (model.CarNo == null ? string.Empty : model.CarNo);
            parameters[25].Value = (model.CarVinNo == null ? string.Empty : model.CarVinNo);
            parameters[26].Value = (model.CarColor == null ? string.Empty : model.CarColor);
			// The three car dates go to SmallDateTime parameters. SmallDateTime holds a narrower
			// range and coarser precision than DateTime, so a model value outside that range would
			// be rejected when the command runs.
			parameters[27].Value = model.CarTakeDate;
			parameters[28].Value = model.CarFirstDate;
			parameters[29].Value = model.CarInsureOverdue;
            parameters[30].Value = (model.FileCode == null ? string.Empty : model.FileCode);
            parameters[31].Value = (model.QQ == null ? string.Empty : model.QQ);
            parameters[32].Value = (model.TypeOfCar == null ? string.Empty : model.TypeOfCar);
            parameters[33].Value = (model.Design == null ? string.Empty : model.Design);
            parameters[34].Value = (model.Engine == null ? string.Empty : model.Engine);
            parameters[35].Value = (model.TransmissionCase == null ? string.Empty : model.TransmissionCase);
            parameters[36].Value = (model.TrimColor == null ? string.Empty : model.TrimColor);
            parameters[37].Value = (model.KeyType == null ? string.Empty : model.KeyType);
            parameters[38].Value = (model.Insure == null ? string.Empty : model.Insure);
            parameters[39].Value = (model.InspectionMonth == null ? string.Empty : model.InspectionMonth);
			parameters[40].Value = model.RegistrationDate;
            parameters[41].Value = (model.LinkManTel == null ? string.Empty : model.LinkManTel);
            parameters[42].Value = (model.LinkManMobile == null ? string.Empty : model.LinkManMobile);
            parameters[43].Value = (model.Introducer == null ? string.Empty : model.Introducer);
            parameters[44].Value = (model.Fax == null ? string.Empty : model.Fax);
            parameters[45].Value = (model.AutoMatic == null ? string.Empty : model.AutoMatic);
            parameters[46].Value = (model.SaleShop == null ? string.Empty : model.SaleShop);
			// @NextMaintenanceDate is declared as VarChar(50), not as a date type like the
			// neighbouring date parameters. Whatever the model holds is therefore sent as a text
			// parameter.
			parameters[47].Value = model.NextMaintenanceDate;
            parameters[48].Value = (model.ComeFrom == null ? string.Empty : model.ComeFrom);
            parameters[49].Value = (model.Interest == null ? string.Empty : model.Interest);
			parameters[50].Value = model.NextMaintenance;
            // The caller's primaryKey goes to @PrimaryKey, a VarChar declared without a size, so
            // the key text is sent at its full length.
            parameters[51].Value = primaryKey;
            // Model names and parameter names differ here: WarrantyDate feeds @Warranty and
            // WarrantyCource feeds @WarrantyCourse. When a model was loaded by GetModel from a row
            // with no WarrantyCourse, it holds -1, and that -1 is what gets sent.
            parameters[52].Value = model.WarrantyDate;
            parameters[53].Value = model.WarrantyCource;
            parameters[54].Value = model.AnnualDate;
            parameters[55].Value = model.ToFactoryDate;            
            parameters[56].Value = model.Photo;
            parameters[57].Value = model.Displacement;
            parameters[58].Value = model.CarApplication;
            // CustomerLevel is sent as @Level and CarApplication as @Application. GetModel reads
            // the same pairs back from the Level and Application columns, so these name pairings
            // must stay in step on both sides.
            parameters[59].Value = model.CustomerLevel;
            parameters[60].Value = model.CarRemark;
            parameters[61].Value = model.LastCourse;
            parameters[62].Value = model.LinkManFax;
            parameters[63].Value = model.LinkManAddress;
            parameters[64].Value = model.TransmissionCaseType;
            parameters[65].Value = model.DayOfDelivery;
            parameters[66].Value = model.Mobile2;
            // Four model fields map onto numbered procedure parameters. MaintenanceDate and
            // CurrentCourse feed @LastMaintenanceDate1 and @LastMaintenance1, and
            // LastMaintenanceDate and LastMaintenance feed @LastMaintenanceDate2 and
            // @LastMaintenance2. This mirrors how GetModel reads the LastMaintenance…1 and …2
            // columns.
            parameters[67].Value = model.MaintenanceDate;
            // A zero course is sent as a null Value instead of 0. The (object) cast gives both
            // branches of the conditional a common type. GetModel turns a database NULL into
            // 0.00M, so a record loaded with no course value is saved with none: for example,
            // DBNull becomes 0.00M, which becomes null, while 1500 stays 1500.
            parameters[68].Value = (model.CurrentCourse==0 ? null : (object)model.CurrentCourse);
            parameters[69].Value = model.LastMaintenanceDate;
            parameters[70].Value = (model.LastMaintenance == 0 ? null : (object)model.LastMaintenance);
            parameters[71].Value = model.ForeBaffleType;
            parameters[72].Value = model.ForeQuarterBaffleType;
            parameters[73].Value = model.RearFlankBaffleType;
            parameters[74].Value = model.BackBaffleType;
            // The creator is the current user from CommonFunction.UserID. The computer is
            // Environment.MachineName, the NetBIOS name of the machine running this code, not the
            // name of the database server.
            parameters[75].Value = CommonFunction.UserID;
            parameters[76].Value = System.Environment.MachineName;
            parameters[77].Value = model.DrivingLicense;
            parameters[78].Value = model.NextDLAnnualDate;            
            parameters[79].Value = model.Company;
            // IsCompany goes to a Bit parameter. GetModel reads this column back as false when it
            // is NULL.
            parameters[80].Value = model.IsCompany;

            // This DataSet is filled in place by DbHelper3. On the DbHelper branch it is replaced
            // by the DataSet that RunProcedureDataSet returns, with its table named after the
            // procedure.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_Member_ADD", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("UP_Member_ADD", parameters, "UP_Member_ADD");

            // No result table yields the literal "失败". Otherwise the first cell of the first row
            // of the last table is returned, trimmed. The last table is used because the procedure
            // may emit more than one result set before the value this method reports. A last table
            // with no rows would make Rows[0] throw.
            if (ds.Tables.Count == 0)
                return "失败";
            else
                return ds.Tables[ds.Tables.Count-1].Rows[0][0].ToString().Trim();
		}
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public string Add_baobao(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            // The array holds 80 parameters for UP_Member_ADD_old. It matches Add's list except
            // that @Password is inserted at index 8 and @Company and @IsCompany are absent. Every
            // index from @MemberType onward is therefore one higher than in Add, and the
            // assignments below depend on exactly this order.
            SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@FirstName", SqlDbType.NVarChar,50),
					new SqlParameter("@LastName", SqlDbType.NVarChar,50),
					new SqlParameter("@NickName", SqlDbType.NVarChar,50),
					new SqlParameter("@IDCard", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@BirthDate", SqlDbType.SmallDateTime),
					new SqlParameter("@Password", SqlDbType.NVarChar,100),
                    new SqlParameter("@MemberType", SqlDbType.NVarChar,50),
					new SqlParameter("@Address", SqlDbType.NVarChar,500),
					new SqlParameter("@City", SqlDbType.NVarChar,50),
					new SqlParameter("@Province", SqlDbType.NVarChar,50),
					new SqlParameter("@LinkMan", SqlDbType.NVarChar,50),
					new SqlParameter("@PostalCode", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Position", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTel", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTelExt", SqlDbType.NVarChar,50),
					new SqlParameter("@HomeTel", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,500),
					new SqlParameter("@SaleMan", SqlDbType.NVarChar,50),
					new SqlParameter("@CarType", SqlDbType.NVarChar,50),
					new SqlParameter("@CarNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarVinNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarColor", SqlDbType.NVarChar,50),
					new SqlParameter("@CarTakeDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarFirstDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarInsureOverdue", SqlDbType.SmallDateTime),
					new SqlParameter("@FileCode", SqlDbType.VarChar,50),
					new SqlParameter("@QQ", SqlDbType.VarChar,50),
					new SqlParameter("@TypeOfCar", SqlDbType.VarChar,50),
					new SqlParameter("@Design", SqlDbType.VarChar,50),
					new SqlParameter("@Engine", SqlDbType.VarChar,50),
					new SqlParameter("@TransmissionCase", SqlDbType.VarChar,50),
					new SqlParameter("@TrimColor", SqlDbType.VarChar,50),
                    new SqlParameter("@KeyType", SqlDbType.VarChar,50),
					new SqlParameter("@Insure", SqlDbType.VarChar,100),
					new SqlParameter("@InspectionMonth", SqlDbType.VarChar,50),
					new SqlParameter("@RegistrationDate", SqlDbType.DateTime),
					new SqlParameter("@LinkManTel", SqlDbType.VarChar,50),
					new SqlParameter("@LinkManMobile", SqlDbType.VarChar,50),
					new SqlParameter("@Introducer", SqlDbType.VarChar,50),
					new SqlParameter("@Fax", SqlDbType.VarChar,50),
					new SqlParameter("@AutoMatic", SqlDbType.VarChar,50),
					new SqlParameter("@SaleShop", SqlDbType.VarChar,50),
					new SqlParameter("@NextMaintenanceDate", SqlDbType.VarChar,50),
					new SqlParameter("@ComeFrom", SqlDbType.VarChar,50),
					new SqlParameter("@Interest", SqlDbType.VarChar,100),
					new SqlParameter("@NextMaintenance", SqlDbType.Decimal),
                    new SqlParameter("@PrimaryKey", SqlDbType.VarChar),
                    new SqlParameter("@Warranty",SqlDbType.DateTime),
                    new SqlParameter("@WarrantyCourse", SqlDbType.Int),
                    new SqlParameter("@AnnualDate",SqlDbType.DateTime),
                    new SqlParameter("@ToFactoryDate",SqlDbType.DateTime),
                    new SqlParameter("@Photo", SqlDbType.Image),
                    new SqlParameter("@Displacement",SqlDbType.Decimal),
                    new SqlParameter("@Application",SqlDbType.VarChar,50),
                    new SqlParameter("@Level",SqlDbType.VarChar,50),
                    new SqlParameter("@CarRemark",SqlDbType.VarChar,500),
                    new SqlParameter("@LastCourse",SqlDbType.Decimal),
                    new SqlParameter("@LinkManFax",SqlDbType.VarChar,50),
                    new SqlParameter("@LinkManAddress",SqlDbType.VarChar,500),
                    new SqlParameter("@TransmissionCaseType",SqlDbType.VarChar,50),
                    new SqlParameter("@DayOfDelivery",SqlDbType.DateTime),
                    new SqlParameter("@Mobile2",SqlDbType.VarChar,50),
                    new SqlParameter("@LastMaintenanceDate1",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance1",SqlDbType.Decimal),
                    new SqlParameter("@LastMaintenanceDate2",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance2",SqlDbType.Decimal),
                    new SqlParameter("@ForeBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@ForeQuarterBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@RearFlankBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@BackBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@Creator",SqlDbType.VarChar,50),
                    new SqlParameter("@Computer",SqlDbType.VarChar,50),
                    new SqlParameter("@DrivingLicense", SqlDbType.VarChar,10),
                    new SqlParameter("@NextDLAnnualDate",SqlDbType.DateTime)
                                                      };
            // As in Add, @MemberID is an Output parameter seeded with the model's ID, and its
            // value is not read back after the call.
            parameters[0].Direction = ParameterDirection.Output;
            parameters[0].Value = model.MemberID;
            // Unlike Add, the organisation ID comes from the model itself (model.OID), not from
            // CommonFunction.OrgID.
            parameters[1].Value = model.OID;
            parameters[2].Value = model.FirstName;
            parameters[3].Value = model.LastName;
            parameters[4].Value = (model.NickName == null ? string.Empty : model.NickName);
            parameters[5].Value = (model.IDCard == null ? string.Empty : model.IDCard);
            parameters[6].Value = (model.Sex == null ? string.Empty : model.Sex);
            parameters[7].Value = model.BirthDate;
            // The password is passed exactly as the model holds it. There is no null-to-empty
            // substitution, unlike the neighbouring text fields.
            parameters[8].Value = model.Password;
            parameters[9].Value = (model.MemberType == null ? string.Empty : model.MemberType);
            parameters[10].Value = (model.Address == null ? string.Empty : model.Address);
            parameters[11].Value = (model.City == null ? string.Empty : model.City);
            parameters[12].Value = (model.Province == null ? string.Empty : model.Province);
            parameters[13].Value = (model.LinkMan == null ? string.Empty : model.LinkMan);
            parameters[14].Value = (model.PostalCode == null ? string.Empty : model.PostalCode);
            parameters[15].Value = (model.Department == null ? string.Empty : model.Department);
            parameters[16].Value = (model.Position == null ? string.Empty : model.Position);
            parameters[17].Value = model.Mobile;
            parameters[18].Value = (model.WorkTel == null ? string.Empty : model.WorkTel);
            parameters[19].Value = (model.WorkTelExt == null ? string.Empty : model.WorkTelExt);
            parameters[20].Value = (model.HomeTel == null ? string.Empty : model.HomeTel);
            parameters[21].Value = (model.Email == null ? string.Empty : model.Email);
            parameters[22].Value = (model.Remark == null ? string.Empty : model.Remark);
            parameters[23].Value = (model.SaleMan == null ? string.Empty : model.SaleMan);
            parameters[24].Value = (model.CarType == null ? string.Empty : model.CarType);
            parameters[25].Value = (model.CarNo == null ? string.Empty : model.CarNo);
            parameters[26].Value = (model.CarVinNo == null ? string.Empty : model.CarVinNo);
            parameters[27].Value = (model.CarColor == null ? string.Empty : model.CarColor);
            parameters[28].Value = model.CarTakeDate;
            parameters[29].Value = model.CarFirstDate;
            parameters[30].Value = model.CarInsureOverdue;
            parameters[31].Value = (model.FileCode == null ? string.Empty : model.FileCode);
            parameters[32].Value = (model.QQ == null ? string.Empty : model.QQ);
            parameters[33].Value = (model.TypeOfCar == null ? string.Empty : model.TypeOfCar);
            parameters[34].Value = (model.Design == null ? string.Empty : model.Design);
            parameters[35].Value = (model.Engine == null ? string.Empty : model.Engine);
            parameters[36].Value = (model.TransmissionCase == null ? string.Empty : model.TransmissionCase);
            parameters[37].Value = (model.TrimColor == null ? string.Empty : model.TrimColor);
            parameters[38].Value = (model.KeyType == null ? string.Empty : model.KeyType);
            parameters[39].Value = (model.Insure == null ? string.Empty : model.Insure);
            parameters[40].Value = (model.InspectionMonth == null ? string.Empty : model.InspectionMonth);
            parameters[41].Value = model.RegistrationDate;
            parameters[42].Value = (model.LinkManTel == null ? string.Empty : model.LinkManTel);
            parameters[43].Value = (model.LinkManMobile == null ? string.Empty : model.LinkManMobile);
            parameters[44].Value = (model.Introducer == null ? string.Empty : model.Introducer);
            parameters[45].Value = (model.Fax == null ? string.Empty : model.Fax);
            parameters[46].Value = (model.AutoMatic == null ? string.Empty : model.AutoMatic);
            parameters[47].Value = (model.SaleShop == null ? string.Empty : model.SaleShop);
            parameters[48].Value = model.NextMaintenanceDate;
            parameters[49].Value = (model.ComeFrom == null ? string.Empty : model.ComeFrom);
            parameters[50].Value = (model.Interest == null ? string.Empty : model.Interest);
            parameters[51].Value = model.NextMaintenance;
            parameters[52].Value = primaryKey;
            parameters[53].Value = model.WarrantyDate;
            parameters[54].Value = model.WarrantyCource;
            parameters[55].Value = model.AnnualDate;
            parameters[56].Value = model.ToFactoryDate;            
            parameters[57].Value = model.Photo;
            parameters[58].Value = model.Displacement;
            parameters[59].Value = model.CarApplication;
            parameters[60].Value = model.CustomerLevel;
            parameters[61].Value = model.CarRemark;
            parameters[62].Value = model.LastCourse;
            parameters[63].Value = model.LinkManFax;
            parameters[64].Value = model.LinkManAddress;
            parameters[65].Value = model.TransmissionCaseType;
            parameters[66].Value = model.DayOfDelivery;
            parameters[67].Value = model.Mobile2;
            parameters[68].Value = model.MaintenanceDate;
            // The literal 0.00M compares equal to the plain 0 used in Add, so a zero course is
            // again sent as a null Value. For example, 0.00M gives null, and 2500.5M is passed
            // through boxed.
            parameters[69].Value = (model.CurrentCourse == 0.00M ? null : (object)model.CurrentCourse);
            parameters[70].Value = model.LastMaintenanceDate;
            parameters[71].Value = (model.LastMaintenance == 0.00M ? null : (object)model.LastMaintenance);
            parameters[72].Value = model.ForeBaffleType;
            parameters[73].Value = model.ForeQuarterBaffleType;
            parameters[74].Value = model.RearFlankBaffleType;
            parameters[75].Value = model.BackBaffleType;
            // Creator and Computer are filled the same way as in Add: the session's user ID and
            // this machine's name.
            parameters[76].Value = CommonFunction.UserID;
            parameters[77].Value = System.Environment.MachineName;
            parameters[78].Value = model.DrivingLicense;
            parameters[79].Value = model.NextDLAnnualDate;

            DataSet ds = new DataSet();
            // This method calls UP_Member_ADD_old rather than UP_Member_ADD. On the DbHelper
            // branch the result table is given the name "UP_Member_ADD", the same table name Add
            // uses.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_Member_ADD_old", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("UP_Member_ADD_old", parameters, "UP_Member_ADD");

            // The result is read the same way as in Add: "失败" when no table comes back, otherwise
            // the trimmed first cell of the last table.
            if (ds.Tables.Count == 0)
                return "失败";
            else
                return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim();
        }               
        /// <summary>
        /// 判断系统中是否已有相同名字手机号和工作电话
        /// </summary>
        public bool getcustomInfoby(string firstname ,string lastName, string workTel)
        {
            // Builds a text query that matches FirstName, LastName and WorkTel exactly, each value
            // passed through SqlText. Example: "Li", "Wei", "123" gives "... where FirstName='Li'
            // and LastName='Wei' and WorkTel='123'". The method returns true when no such row
            // exists, so true means the combination is free and false means a match was found. A
            // null argument becomes '', which matches only rows holding empty text.
            string sql = string.Format("select * from Member where FirstName='" + SqlText(firstname)
                + "' and LastName='" + SqlText(lastName) + "' and WorkTel='" +
                SqlText(workTel)+"'");
            // This method always uses DbHelper3, with no check of DataBaseConnectionType. The
            // using block disposes the reader on both return paths, including the early return
            // inside the loop.
            using (SqlDataReader rdr = DbHelper3.ExecuteReader(sql))
            {
                // The loop runs at most once, because its body returns on the first row. It
                // therefore acts as a test of whether any row exists.
                while (rdr.Read())
                {
                   // At least one matching row exists, so the combination is already present and
                   // the result is false.
                   return false;
                }

                // Close runs only on the no-row path. It releases the reader before the using
                // block disposes it.
                rdr.Close();
                return true;
            }
        }
                
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public string Update(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            // The array holds 81 parameters for UP_Member_Update, in the same order as Add's list
            // except that @Modifier replaces @Creator. @MemberID keeps the default Input direction
            // here, because it identifies the row to change rather than receiving a new ID.
            SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@FirstName", SqlDbType.NVarChar,50),
					new SqlParameter("@LastName", SqlDbType.NVarChar,50),
					new SqlParameter("@NickName", SqlDbType.NVarChar,50),
					new SqlParameter("@IDCard", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@BirthDate", SqlDbType.SmallDateTime),
                    new SqlParameter("@MemberType", SqlDbType.NVarChar,50),
					new SqlParameter("@Address", SqlDbType.NVarChar,500),
					new SqlParameter("@City", SqlDbType.NVarChar,50),
					new SqlParameter("@Province", SqlDbType.NVarChar,50),
					new SqlParameter("@LinkMan", SqlDbType.NVarChar,50),
					new SqlParameter("@PostalCode", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Position", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTel", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTelExt", SqlDbType.NVarChar,50),
					new SqlParameter("@HomeTel", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,500),
					new SqlParameter("@SaleMan", SqlDbType.NVarChar,50),
					new SqlParameter("@CarType", SqlDbType.NVarChar,50),
					new SqlParameter("@CarNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarVinNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarColor", SqlDbType.NVarChar,50),
					new SqlParameter("@CarTakeDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarFirstDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarInsureOverdue", SqlDbType.SmallDateTime),
					new SqlParameter("@FileCode", SqlDbType.VarChar,50),
					new SqlParameter("@QQ", SqlDbType.VarChar,50),
					new SqlParameter("@TypeOfCar", SqlDbType.VarChar,50),
					new SqlParameter("@Design", SqlDbType.VarChar,50),
					new SqlParameter("@Engine", SqlDbType.VarChar,50),
					new SqlParameter("@TransmissionCase", SqlDbType.VarChar,50),
					new SqlParameter("@TrimColor", SqlDbType.VarChar,50),
                    new SqlParameter("@KeyType", SqlDbType.VarChar,50),
					new SqlParameter("@Insure", SqlDbType.VarChar,100),
					new SqlParameter("@InspectionMonth", SqlDbType.VarChar,50),
					new SqlParameter("@RegistrationDate", SqlDbType.DateTime),
					new SqlParameter("@LinkManTel", SqlDbType.VarChar,50),
					new SqlParameter("@LinkManMobile", SqlDbType.VarChar,50),
					new SqlParameter("@Introducer", SqlDbType.VarChar,50),
					new SqlParameter("@Fax", SqlDbType.VarChar,50),
					new SqlParameter("@AutoMatic", SqlDbType.VarChar,50),
					new SqlParameter("@SaleShop", SqlDbType.VarChar,50),
					new SqlParameter("@NextMaintenanceDate", SqlDbType.VarChar,50),
					new SqlParameter("@ComeFrom", SqlDbType.VarChar,50),
					new SqlParameter("@Interest", SqlDbType.VarChar,100),
					new SqlParameter("@NextMaintenance", SqlDbType.Decimal),
                    new SqlParameter("@PrimaryKey", SqlDbType.VarChar),
                    new SqlParameter("@Warranty",SqlDbType.DateTime),
                    new SqlParameter("@WarrantyCourse", SqlDbType.Int),
                    new SqlParameter("@AnnualDate",SqlDbType.DateTime),
                    new SqlParameter("@ToFactoryDate",SqlDbType.DateTime),
                    new SqlParameter("@Photo",SqlDbType.Image),
                    new SqlParameter("@Displacement",SqlDbType.Decimal),
                    new SqlParameter("@Application",SqlDbType.VarChar,50),
                    new SqlParameter("@Level",SqlDbType.VarChar,50),
                    new SqlParameter("@CarRemark",SqlDbType.VarChar,500),
                    new SqlParameter("@LastCourse",SqlDbType.Decimal),
                    new SqlParameter("@LinkManFax",SqlDbType.VarChar,50),
                    new SqlParameter("@LinkManAddress",SqlDbType.VarChar,500),
                    new SqlParameter("@TransmissionCaseType",SqlDbType.VarChar,50),
                    new SqlParameter("@DayOfDelivery",SqlDbType.DateTime),
                    new SqlParameter("@Mobile2",SqlDbType.VarChar,50),
                    new SqlParameter("@LastMaintenanceDate1",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance1",SqlDbType.Decimal),
                    new SqlParameter("@LastMaintenanceDate2",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance2",SqlDbType.Decimal),
                    new SqlParameter("@ForeBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@ForeQuarterBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@RearFlankBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@BackBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@Modifier",SqlDbType.VarChar,50),
                    new SqlParameter("@Computer",SqlDbType.VarChar,50),
                     new SqlParameter("@DrivingLicense", SqlDbType.VarChar,10),
                    new SqlParameter("@NextDLAnnualDate",SqlDbType.DateTime),
                                          new SqlParameter("@Company",SqlDbType.VarChar,100),
                    new SqlParameter("@IsCompany",SqlDbType.Bit)
                                                      };
            // The MemberID selects the row to update. A model that was never loaded would still
            // carry the MemberID default.
            parameters[0].Value = model.MemberID;
            // The organisation comes from the model, unlike Add (CommonFunction.OrgID) and
            // Update_baobao (also CommonFunction.OrgID).
            parameters[1].Value = model.OID;
            parameters[2].Value = model.FirstName;
            parameters[3].Value = model.LastName;
            // Many text fields in this method, including NickName, IDCard, Sex, MemberType,
            // Address, City, Province, LinkMan, PostalCode, Email, Remark, FileCode, QQ,
            // LinkManTel, LinkManMobile, Fax, ComeFrom and Interest, are passed as the model holds
            // them, null included. Only the fields written with the conditional get string.Empty
            // in place of null. A model filled by GetModel has these text fields set from
            // ToString, so they are empty rather than null.
            parameters[4].Value = model.NickName;
            parameters[5].Value = model.IDCard;
            parameters[6].Value = model.Sex;
            parameters[7].Value = model.BirthDate;
            parameters[8].Value = model.MemberType;
            parameters[9].Value = model.Address;
            parameters[10].Value = model.City;
            parameters[11].Value = model.Province;
            parameters[12].Value = model.LinkMan;
            parameters[13].Value = model.PostalCode;
            // From Department onward, several fields again use the null-to-empty substitution,
            // matching Add for these fields only.
            parameters[14].Value = (model.Department == null ? string.Empty : model.Department);
            parameters[15].Value = (model.Position == null ? string.Empty : model.Position);
            parameters[16].Value = model.Mobile;
            parameters[17].Value = (model.WorkTel == null ? string.Empty : model.WorkTel);
            parameters[18].Value = (model.WorkTelExt == null ? string.Empty : model.WorkTelExt);
            parameters[19].Value = (model.HomeTel == null ? string.Empty : model.HomeTel);
            parameters[20].Value = model.Email;
            parameters[21].Value = model.Remark;
            parameters[22].Value = (model.SaleMan == null ? string.Empty : model.SaleMan);
            parameters[23].Value = (model.CarType == null ? string.Empty : model.CarType);
            parameters[24].Value = (model.CarNo == null ? string.Empty : model.CarNo);
            parameters[25].Value = (model.CarVinNo == null ? string.Empty : model.CarVinNo);
            parameters[26].Value = (model.CarColor == null ? string.Empty : model.CarColor);
            parameters[27].Value = model.CarTakeDate;
            parameters[28].Value = model.CarFirstDate;
            parameters[29].Value = model.CarInsureOverdue;
            parameters[30].Value = model.FileCode;
            parameters[31].Value =model.QQ;
            parameters[32].Value = (model.TypeOfCar==null ? string.Empty : model.TypeOfCar);
            parameters[33].Value = (model.Design == null ? string.Empty : model.Design);
            parameters[34].Value = (model.Engine == null ? string.Empty : model.Engine);
            parameters[35].Value = (model.TransmissionCase == null ? string.Empty : model.TransmissionCase);
            parameters[36].Value = (model.TrimColor == null ? string.Empty : model.TrimColor);
            parameters[37].Value = (model.KeyType == null ? string.Empty : model.KeyType);
            parameters[38].Value = (model.Insure == null ? string.Empty : model.Insure);
            parameters[39].Value = (model.InspectionMonth == null ? string.Empty : model.InspectionMonth);
            parameters[40].Value = model.RegistrationDate;
            parameters[41].Value = model.LinkManTel;
            parameters[42].Value = model.LinkManMobile;
            parameters[43].Value = (model.Introducer == null ? string.Empty : model.Introducer);
            parameters[44].Value = model.Fax;
            parameters[45].Value = (model.AutoMatic == null ? string.Empty : model.AutoMatic);
            parameters[46].Value = (model.SaleShop == null ? string.Empty : model.SaleShop);
            parameters[47].Value = model.NextMaintenanceDate;
            parameters[48].Value = model.ComeFrom;
            parameters[49].Value = model.Interest;
            parameters[50].Value = model.NextMaintenance;
            parameters[51].Value = primaryKey;
            parameters[52].Value = model.WarrantyDate;
            parameters[53].Value = model.WarrantyCource;
            parameters[54].Value = model.AnnualDate;
            parameters[55].Value = model.ToFactoryDate;            
            parameters[56].Value = model.Photo;
            parameters[57].Value = model.Displacement;
            parameters[58].Value = model.CarApplication;
            parameters[59].Value = model.CustomerLevel;
            parameters[60].Value = model.CarRemark;
            parameters[61].Value = model.LastCourse;
            parameters[62].Value = model.LinkManFax;
            parameters[63].Value = model.LinkManAddress;
            parameters[64].Value = model.TransmissionCaseType;
            parameters[65].Value = model.DayOfDelivery;
            parameters[66].Value = model.Mobile2;
            parameters[67].Value = model.MaintenanceDate;
            // A zero CurrentCourse or LastMaintenance becomes a null Value, exactly as in Add, so
            // the procedure does not receive 0 for them. This matches the 0.00M that GetModel
            // assigns when the column is NULL.
            parameters[68].Value = (model.CurrentCourse == 0 ? null : (object)model.CurrentCourse);
            parameters[69].Value = model.LastMaintenanceDate;
            parameters[70].Value = (model.LastMaintenance == 0 ? null : (object)model.LastMaintenance);
            parameters[71].Value = model.ForeBaffleType;
            parameters[72].Value = model.ForeQuarterBaffleType;
            parameters[73].Value = model.RearFlankBaffleType;
            parameters[74].Value = model.BackBaffleType;
            // @Modifier receives the current user ID. The machine name goes to @Computer, as in
            // Add.
            parameters[75].Value = CommonFunction.UserID;
            parameters[76].Value = System.Environment.MachineName;
            parameters[77].Value = model.DrivingLicense;
            parameters[78].Value = model.NextDLAnnualDate;
            parameters[79].Value = model.Company;
            parameters[80].Value = model.IsCompany;
            // With DbHelper3 the procedure's scalar result is returned directly. On the DbHelper
            // branch the first cell of the first result table is returned via ToString, without
            // the Trim that Add and Delete apply. On that branch an empty result set would make
            // Tables[0] or Rows[0] throw.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("UP_Member_Update", parameters);
            else
                return DbHelper.RunProcedureDataSet("UP_Member_Update", parameters, "UP_Member_Update").Tables[0].Rows[0][0].ToString();
		}
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public string Update_baobao(Member.MemberModel.CustomerInfo model, string primaryKey)
        {
            // The array holds 80 parameters and also calls UP_Member_Update. It has @Password at
            // index 8 and no @Company or @IsCompany, so the same procedure name receives a
            // different parameter list from Update's 81. Every assignment index below from
            // @MemberType onward is one higher than in Update.
            SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@FirstName", SqlDbType.NVarChar,50),
					new SqlParameter("@LastName", SqlDbType.NVarChar,50),
					new SqlParameter("@NickName", SqlDbType.NVarChar,50),
					new SqlParameter("@IDCard", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@BirthDate", SqlDbType.SmallDateTime),
                    new SqlParameter("@Password", SqlDbType.NVarChar,100),
                    new SqlParameter("@MemberType", SqlDbType.NVarChar,50),
					new SqlParameter("@Address", SqlDbType.NVarChar,500),
					new SqlParameter("@City", SqlDbType.NVarChar,50),
					new SqlParameter("@Province", SqlDbType.NVarChar,50),
					new SqlParameter("@LinkMan", SqlDbType.NVarChar,50),
					new SqlParameter("@PostalCode", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Position", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTel", SqlDbType.NVarChar,50),
					new SqlParameter("@WorkTelExt", SqlDbType.NVarChar,50),
					new SqlParameter("@HomeTel", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,500),
					new SqlParameter("@SaleMan", SqlDbType.NVarChar,50),
					new SqlParameter("@CarType", SqlDbType.NVarChar,50),
					new SqlParameter("@CarNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarVinNo", SqlDbType.NVarChar,50),
					new SqlParameter("@CarColor", SqlDbType.NVarChar,50),
					new SqlParameter("@CarTakeDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarFirstDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CarInsureOverdue", SqlDbType.SmallDateTime),
					new SqlParameter("@FileCode", SqlDbType.VarChar,50),
					new SqlParameter("@QQ", SqlDbType.VarChar,50),
					new SqlParameter("@TypeOfCar", SqlDbType.VarChar,50),
					new SqlParameter("@Design", SqlDbType.VarChar,50),
					new SqlParameter("@Engine", SqlDbType.VarChar,50),
					new SqlParameter("@TransmissionCase", SqlDbType.VarChar,50),
					new SqlParameter("@TrimColor", SqlDbType.VarChar,50),
                    new SqlParameter("@KeyType", SqlDbType.VarChar,50),
					new SqlParameter("@Insure", SqlDbType.VarChar,100),
					new SqlParameter("@InspectionMonth", SqlDbType.VarChar,50),
					new SqlParameter("@RegistrationDate", SqlDbType.DateTime),
					new SqlParameter("@LinkManTel", SqlDbType.VarChar,50),
					new SqlParameter("@LinkManMobile", SqlDbType.VarChar,50),
					new SqlParameter("@Introducer", SqlDbType.VarChar,50),
					new SqlParameter("@Fax", SqlDbType.VarChar,50),
					new SqlParameter("@AutoMatic", SqlDbType.VarChar,50),
					new SqlParameter("@SaleShop", SqlDbType.VarChar,50),
					new SqlParameter("@NextMaintenanceDate", SqlDbType.VarChar,50),
					new SqlParameter("@ComeFrom", SqlDbType.VarChar,50),
					new SqlParameter("@Interest", SqlDbType.VarChar,100),
					new SqlParameter("@NextMaintenance", SqlDbType.Decimal),
                    new SqlParameter("@PrimaryKey", SqlDbType.VarChar),
                    new SqlParameter("@Warranty",SqlDbType.DateTime),
                    new SqlParameter("@WarrantyCourse", SqlDbType.Int),
                    new SqlParameter("@AnnualDate",SqlDbType.DateTime),
                    new SqlParameter("@ToFactoryDate",SqlDbType.DateTime),
                    new SqlParameter("@Photo",SqlDbType.Image),
                    new SqlParameter("@Displacement",SqlDbType.Decimal),
                    new SqlParameter("@Application",SqlDbType.VarChar,50),
                    new SqlParameter("@Level",SqlDbType.VarChar,50),
                    new SqlParameter("@CarRemark",SqlDbType.VarChar,500),
                    new SqlParameter("@LastCourse",SqlDbType.Decimal),
                    new SqlParameter("@LinkManFax",SqlDbType.VarChar,50),
                    new SqlParameter("@LinkManAddress",SqlDbType.VarChar,500),
                    new SqlParameter("@TransmissionCaseType",SqlDbType.VarChar,50),
                    new SqlParameter("@DayOfDelivery",SqlDbType.DateTime),
                    new SqlParameter("@Mobile2",SqlDbType.VarChar,50),
                    new SqlParameter("@LastMaintenanceDate1",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance1",SqlDbType.Decimal),
                    new SqlParameter("@LastMaintenanceDate2",SqlDbType.DateTime),
                    new SqlParameter("@LastMaintenance2",SqlDbType.Decimal),
                    new SqlParameter("@ForeBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@ForeQuarterBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@RearFlankBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@BackBaffleType",SqlDbType.VarChar,50),
                    new SqlParameter("@Modifier",SqlDbType.VarChar,50),
                    new SqlParameter("@Computer",SqlDbType.VarChar,50),
                     new SqlParameter("@DrivingLicense", SqlDbType.VarChar,10),
                    new SqlParameter("@NextDLAnnualDate",SqlDbType.DateTime)
                                                      };
            parameters[0].Value = model.MemberID;
            // Unlike Update, which keeps model.OID, this variant overrides the organisation with
            // the session's OrgID.
            parameters[1].Value = CommonFunction.OrgID; //改成当前门店的OID
            parameters[2].Value = model.FirstName;
            parameters[3].Value = model.LastName;
            // Unlike Update, this variant applies the null-to-empty substitution to NickName
            // through PostalCode and the other text fields, as Add_baobao does.
            parameters[4].Value = (model.NickName == null ? string.Empty : model.NickName);
            parameters[5].Value = (model.IDCard == null ? string.Empty : model.IDCard);
            parameters[6].Value = (model.Sex == null ? string.Empty : model.Sex);
            parameters[7].Value = model.BirthDate;
            // The password is sent unchanged from the model. GetModel_baobao is the only reader
            // shown here that fills model.Password.
            parameters[8].Value = model.Password;
            parameters[9].Value = (model.MemberType == null ? string.Empty : model.MemberType);
            parameters[10].Value = (model.Address == null ? string.Empty : model.Address);
            parameters[11].Value = (model.City == null ? string.Empty : model.City);
            parameters[12].Value = (model.Province == null ? string.Empty : model.Province);
            parameters[13].Value = (model.LinkMan == null ? string.Empty : model.LinkMan);
            parameters[14].Value = (model.PostalCode == null ? string.Empty : model.PostalCode);
            parameters[15].Value = (model.Department == null ? string.Empty : model.Department);
            parameters[16].Value = (model.Position == null ? string.Empty : model.Position);
            parameters[17].Value = model.Mobile;
            parameters[18].Value = (model.WorkTel == null ? string.Empty : model.WorkTel);
            parameters[19].Value = (model.WorkTelExt == null ? string.Empty : model.WorkTelExt);
            parameters[20].Value = (model.HomeTel == null ? string.Empty : model.HomeTel);
            parameters[21].Value = (model.Email == null ? string.Empty : model.Email);
            parameters[22].Value = (model.Remark == null ? string.Empty : model.Remark);
            parameters[23].Value = (model.SaleMan == null ? string.Empty : model.SaleMan);
            parameters[24].Value = (model.CarType == null ? string.Empty : model.CarType);
            parameters[25].Value = (model.CarNo == null ? string.Empty : model.CarNo);
            parameters[26].Value = (model.CarVinNo == null ? string.Empty : model.CarVinNo);
            parameters[27].Value = (model.CarColor == null ? string.Empty : model.CarColor);
            parameters[28].Value = model.CarTakeDate;
            parameters[29].Value = model.CarFirstDate;
            parameters[30].Value = model.CarInsureOverdue;
            parameters[31].Value = (model.FileCode == null ? string.Empty : model.FileCode);
            parameters[32].Value = (model.QQ == null ? string.Empty : model.QQ);
            parameters[33].Value = (model.TypeOfCar == null ? string.Empty : model.TypeOfCar);
            parameters[34].Value = (model.Design == null ? string.Empty : model.Design);
            parameters[35].Value = (model.Engine == null ? string.Empty : model.Engine);
            parameters[36].Value = (model.TransmissionCase == null ? string.Empty : model.TransmissionCase);
            parameters[37].Value = (model.TrimColor == null ? string.Empty : model.TrimColor);
            parameters[38].Value = (model.KeyType == null ? string.Empty : model.KeyType);
            parameters[39].Value = (model.Insure == null ? string.Empty : model.Insure);
            parameters[40].Value = (model.InspectionMonth == null ? string.Empty : model.InspectionMonth);
            parameters[41].Value = model.RegistrationDate;
            parameters[42].Value = (model.LinkManTel == null ? string.Empty : model.LinkManTel);
            parameters[43].Value = (model.LinkManMobile == null ? string.Empty : model.LinkManMobile);
            parameters[44].Value = (model.Introducer == null ? string.Empty : model.Introducer);
            parameters[45].Value = (model.Fax == null ? string.Empty : model.Fax);
            parameters[46].Value = (model.AutoMatic == null ? string.Empty : model.AutoMatic);
            parameters[47].Value = (model.SaleShop == null ? string.Empty : model.SaleShop);
            parameters[48].Value = model.NextMaintenanceDate;
            parameters[49].Value = (model.ComeFrom == null ? string.Empty : model.ComeFrom);
            parameters[50].Value = (model.Interest == null ? string.Empty : model.Interest);
            parameters[51].Value = model.NextMaintenance;
            parameters[52].Value = primaryKey;
            parameters[53].Value = model.WarrantyDate;
            parameters[54].Value = model.WarrantyCource;
            parameters[55].Value = model.AnnualDate;
            parameters[56].Value = model.ToFactoryDate;            
            parameters[57].Value = model.Photo;
            parameters[58].Value = model.Displacement;
            parameters[59].Value = model.CarApplication;
            parameters[60].Value = model.CustomerLevel;
            parameters[61].Value = model.CarRemark;
            parameters[62].Value = model.LastCourse;
            parameters[63].Value = model.LinkManFax;
            parameters[64].Value = model.LinkManAddress;
            parameters[65].Value = model.TransmissionCaseType;
            parameters[66].Value = model.DayOfDelivery;
            parameters[67].Value = model.Mobile2;
            parameters[68].Value = model.MaintenanceDate;
            // A zero CurrentCourse or LastMaintenance becomes a null Value, as in the other save
            // methods. The 0.00M literal compares equal to 0.
            parameters[69].Value = (model.CurrentCourse == 0.00M ? null : (object)model.CurrentCourse);
            parameters[70].Value = model.LastMaintenanceDate;
            parameters[71].Value = (model.LastMaintenance == 0.00M ? null : (object)model.LastMaintenance);
            parameters[72].Value = model.ForeBaffleType;
            parameters[73].Value = model.ForeQuarterBaffleType;
            parameters[74].Value = model.RearFlankBaffleType;
            parameters[75].Value = model.BackBaffleType;
            parameters[76].Value = CommonFunction.UserID;
            parameters[77].Value = System.Environment.MachineName;
            parameters[78].Value = model.DrivingLicense;
            parameters[79].Value = model.NextDLAnnualDate;
            
            // The return path is identical to Update's: DbHelper3's scalar result, or the
            // untrimmed first cell of the first table.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("UP_Member_Update", parameters);
            else
                return DbHelper.RunProcedureDataSet("UP_Member_Update", parameters, "UP_Member_Update").Tables[0].Rows[0][0].ToString();
        }
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public string Delete(int MemberID)
		{
			// A single Int parameter carries the member ID to UP_Member_Delete. Whatever the
			// procedure reports is returned as a string.
			SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4)			};
			parameters[0].Value = MemberID;
            // Starts empty, but both branches below overwrite it, so the empty value is never what
            // the method returns.
            string MemberIDstr = string.Empty;

            // DbHelper3 returns the procedure's scalar result. The DbHelper branch reads the first
            // cell of a table named "dt" and trims it. An empty result set on that branch would
            // make Tables[0] or Rows[0] throw.
            if (CommonFunction.DataBaseConnectionType == "2")
                MemberIDstr = DbHelper3.ExecuteScalar("UP_Member_Delete", parameters);
            else
                MemberIDstr = DbHelper.RunProcedureDataSet("UP_Member_Delete", parameters, "dt").Tables[0].Rows[0][0].ToString().Trim();
            // The text is returned as the procedure produced it, and callers must interpret it
            // themselves. This method gives it no meaning.
            return MemberIDstr;
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.CustomerInfo GetModel(int MemberID)
		{
			// Loads one member through UP_Member_GetModel and copies the first row of the first
			// result table onto a new model. It returns null when that table has no rows. The
			// column names read below must exist in the procedure's result, or the indexer throws.
			SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4)			};
			parameters[0].Value = MemberID;

			// The model is created before the query runs. It is discarded when no row comes back
			// and the method returns null.
			Member.MemberModel.CustomerInfo model=new Member.MemberModel.CustomerInfo();
			DataSet ds=new DataSet();

            // With DbHelper3 the DataSet above is filled in place. With DbHelper the variable is
            // replaced by the DataSet that RunProcedureDaSet returns.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_Member_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_Member_GetModel", parameters, "ds");
			// This assumes at least one table came back. Only the first row is used, even if the
			// procedure returns several.
			if(ds.Tables[0].Rows.Count>0)
			{
                // DBNull.ToString() returns an empty string, so this test skips NULL as well as
                // empty text and leaves MemberID at the model's default. Any other text must parse
                // as an int or int.Parse throws.
                if (ds.Tables[0].Rows[0]["MemberID"].ToString() != "")
                {
                    model.MemberID = int.Parse(ds.Tables[0].Rows[0]["MemberID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["OID"].ToString() != "")
                {
                    model.OID = int.Parse(ds.Tables[0].Rows[0]["OID"].ToString());
                }
				// Text columns are read with ToString, so a NULL column becomes "" rather than
				// null. A model loaded here therefore carries empty strings in these fields.
				model.FirstName=ds.Tables[0].Rows[0]["FirstName"].ToString();
				model.LastName=ds.Tables[0].Rows[0]["LastName"].ToString();
				model.NickName=ds.Tables[0].Rows[0]["NickName"].ToString();
				model.IDCard=ds.Tables[0].Rows[0]["IDCard"].ToString();
				model.Sex=ds.Tables[0].Rows[0]["Sex"].ToString();
				// The date goes through ToString and then DateTime.Parse, both using the current
				// culture, so the round trip uses one format. For example, a stored 1990-05-01
				// prints in the local format and parses back to the same date. NULL gives "", the
				// block is skipped, and BirthDate keeps its default.
				if(ds.Tables[0].Rows[0]["BirthDate"].ToString()!="")
				{
					model.BirthDate=DateTime.Parse(ds.Tables[0].Rows[0]["BirthDate"].ToString());
				}
                model.MemberType = ds.Tables[0].Rows[0]["MemberType"].ToString();
                model.Address = ds.Tables[0].Rows[0]["Address"].ToString();
                model.City = ds.Tables[0].Rows[0]["City"].ToString();
                model.Province = ds.Tables[0].Rows[0]["Province"].ToString();
                model.LinkMan = ds.Tables[0].Rows[0]["LinkMan"].ToString();
                model.PostalCode = ds.Tables[0].Rows[0]["PostalCode"].ToString();
                model.Department = ds.Tables[0].Rows[0]["Department"].ToString();
                model.Position = ds.Tables[0].Rows[0]["Position"].ToString();
				model.Mobile=ds.Tables[0].Rows[0]["Mobile"].ToString();
                // An explicit DBNull check gives string.Empty for a NULL Mobile2; otherwise the
                // value is trimmed. For a NULL column this is the same result ToString().Trim()
                // would give.
                model.Mobile2 =Convert.IsDBNull(ds.Tables[0].Rows[0]["Mobile2"])?string.Empty:ds.Tables[0].Rows[0]["Mobile2"].ToString().Trim();
                model.WorkTel = ds.Tables[0].Rows[0]["WorkTel"].ToString();
                model.WorkTelExt = ds.Tables[0].Rows[0]["WorkTelExt"].ToString();
                model.HomeTel = ds.Tables[0].Rows[0]["HomeTel"].ToString();
                model.Email = ds.Tables[0].Rows[0]["Email"].ToString();
				model.Remark=ds.Tables[0].Rows[0]["Remark"].ToString();
                // The model's CustomerLevel is read from the column named Level. The save methods
                // send it back as @Level.
                model.CustomerLevel = ds.Tables[0].Rows[0]["Level"].ToString();
                model.LinkManFax = ds.Tables[0].Rows[0]["LinkManFax"].ToString();
                model.LinkManAddress = ds.Tables[0].Rows[0]["LinkManAddress"].ToString();
                model.SaleMan = ds.Tables[0].Rows[0]["SaleMan"].ToString();
                model.CarType = ds.Tables[0].Rows[0]["CarType"].ToString();
                model.CarNo = ds.Tables[0].Rows[0]["CarNo"].ToString();
                model.CarVinNo = ds.Tables[0].Rows[0]["CarVinNo"].ToString();
                model.CarColor = ds.Tables[0].Rows[0]["CarColor"].ToString();
				// The three car dates follow the BirthDate pattern: a NULL or empty cell skips the
				// assignment, and anything else is parsed from its current-culture text.
				if(ds.Tables[0].Rows[0]["CarTakeDate"].ToString()!="")
				{
					model.CarTakeDate=DateTime.Parse(ds.Tables[0].Rows[0]["CarTakeDate"].ToString());
				}
				if(ds.Tables[0].Rows[0]["CarFirstDate"].ToString()!="")
				{
					model.CarFirstDate=DateTime.Parse(ds.Tables[0].Rows[0]["CarFirstDate"].ToString());
				}
				if(ds.Tables[0].Rows[0]["CarInsureOverdue"].ToString()!="")
				{
					model.CarInsureOverdue=DateTime.Parse(ds.Tables[0].Rows[0]["CarInsureOverdue"].ToString());
				}
                // From FileCode onward the text values are trimmed. This matters for fixed-width
                // char columns, whose values would otherwise carry trailing spaces into the model.
                model.FileCode = ds.Tables[0].Rows[0]["FileCode"].ToString().Trim();
                model.QQ = ds.Tables[0].Rows[0]["QQ"].ToString().Trim();
                model.TypeOfCar = ds.Tables[0].Rows[0]["TypeOfCar"].ToString().Trim();
                model.Design = ds.Tables[0].Rows[0]["Design"].ToString().Trim();
                model.Engine = ds.Tables[0].Rows[0]["Engine"].ToString().Trim();
                model.TransmissionCase = ds.Tables[0].Rows[0]["TransmissionCase"].ToString().Trim();
                model.TrimColor = ds.Tables[0].Rows[0]["TrimColor"].ToString().Trim();
                model.KeyType = ds.Tables[0].Rows[0]["KeyType"].ToString().Trim();
                model.Insure = ds.Tables[0].Rows[0]["Insure"].ToString().Trim();
                model.InspectionMonth = ds.Tables[0].Rows[0]["InspectionMonth"].ToString().Trim();
                // NULL prints as "" and fails the test, so RegistrationDate stays at its default.
                // Otherwise Convert.ToDateTime converts the raw cell value rather than its text.
                if(ds.Tables[0].Rows[0]["RegistrationDate"].ToString().Trim()!=string.Empty)
                    model.RegistrationDate=Convert.ToDateTime(ds.Tables[0].Rows[0]["RegistrationDate"]);
                model.LinkManTel = ds.Tables[0].Rows[0]["LinkManTel"].ToString().Trim();
                model.LinkManMobile = ds.Tables[0].Rows[0]["LinkManMobile"].ToString().Trim();
                model.Introducer = ds.Tables[0].Rows[0]["Introducer"].ToString().Trim();
                model.Fax = ds.Tables[0].Rows[0]["Fax"].ToString().Trim();
                model.AutoMatic = ds.Tables[0].Rows[0]["AutoMatic"].ToString().Trim();
                model.SaleShop = ds.Tables[0].Rows[0]["SaleShop"].ToString().Trim();
                if (ds.Tables[0].Rows[0]["NextMaintenanceDate"].ToString().Trim() != string.Empty)
                    model.NextMaintenanceDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["NextMaintenanceDate"]);
                model.ComeFrom = ds.Tables[0].Rows[0]["ComeFrom"].ToString().Trim();
                model.Interest = ds.Tables[0].Rows[0]["Interest"].ToString().Trim();
                // Unlike Displacement, LastCourse and the maintenance amounts, this column has no
                // DBNull check. Convert.ToDecimal on DBNull throws InvalidCastException, so the
                // procedure must return a value here.
                model.NextMaintenance = Convert.ToDecimal(ds.Tables[0].Rows[0]["NextMaintenance"]);
                // The raw cell object is assigned without conversion. A NULL cell leaves
                // WarrantyDate at its default instead of copying DBNull in.
                if(!Convert.IsDBNull(ds.Tables[0].Rows[0]["Warranty"]))
                    model.WarrantyDate= ds.Tables[0].Rows[0]["Warranty"];
                // A NULL WarrantyCourse becomes -1, which keeps "no value" apart from a real
                // course of 0. The save methods send that -1 back unchanged as @WarrantyCourse.
                if (Convert.IsDBNull(ds.Tables[0].Rows[0]["WarrantyCourse"]))
                    model.WarrantyCource = -1;
                else
                    model.WarrantyCource = Convert.ToInt32(ds.Tables[0].Rows[0]["WarrantyCourse"]);
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["AnnualDate"]))
                    model.AnnualDate = ds.Tables[0].Rows[0]["AnnualDate"];
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["ToFactoryDate"]))
                    model.ToFactoryDate = ds.Tables[0].Rows[0]["ToFactoryDate"];
                // A non-NULL Photo cell is cast to a byte array, the form in which an Image
                // column's data reaches a DataTable. NULL leaves Photo unset.
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["Photo"]))
                {
                    Byte[] photo = (Byte[])ds.Tables[0].Rows[0]["Photo"];
                    model.Photo = photo;
                }
                model.TransmissionCaseType = ds.Tables[0].Rows[0]["TransmissionCaseType"].ToString();
                // A NULL Displacement becomes 0.00M; otherwise the cell is converted to decimal.
                // The save methods send 0.00M as a real zero, without the null substitution used
                // for the course fields.
                model.Displacement = Convert.IsDBNull(ds.Tables[0].Rows[0]["Displacement"])?0.00M:Convert.ToDecimal(ds.Tables[0].Rows[0]["Displacement"]);
                model.CarApplication = ds.Tables[0].Rows[0]["Application"].ToString();
                model.CarRemark = ds.Tables[0].Rows[0]["CarRemark"].ToString();
                model.LastCourse = Convert.IsDBNull(ds.Tables[0].Rows[0]["LastCourse"]) ? 0.00M :Convert.ToDecimal(ds.Tables[0].Rows[0]["LastCourse"]);
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["DayOfDelivery"]))
                    model.DayOfDelivery = ds.Tables[0].Rows[0]["DayOfDelivery"];

                // Column LastMaintenanceDate1 is loaded into MaintenanceDate. The save methods
                // write MaintenanceDate back to @LastMaintenanceDate1, so the pairing holds both
                // ways.
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenanceDate1"]))                
                {                    
                    model.MaintenanceDate = ds.Tables[0].Rows[0]["LastMaintenanceDate1"];
                }
                // A NULL LastMaintenance1 becomes 0.00M in CurrentCourse. Saving then turns that 0
                // back into a null Value: NULL becomes 0.00M, which becomes null.
                model.CurrentCourse = Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenance1"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["LastMaintenance1"]);

                // The second maintenance pair maps LastMaintenanceDate2 and LastMaintenance2 onto
                // LastMaintenanceDate and LastMaintenance, with the same NULL handling as the
                // first pair.
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenanceDate2"]))
                {
                    model.LastMaintenanceDate = ds.Tables[0].Rows[0]["LastMaintenanceDate2"];
                }
                model.LastMaintenance = Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenance2"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["LastMaintenance2"]);
                // The four baffle-type columns are assigned as raw cell objects with no DBNull
                // check. A NULL column puts DBNull.Value itself into the model, and the save
                // methods then pass that object back as the parameter value.
                model.ForeBaffleType = ds.Tables[0].Rows[0]["ForeBaffleType"];
                model.ForeQuarterBaffleType = ds.Tables[0].Rows[0]["ForeQuarterBaffleType"];
                model.RearFlankBaffleType = ds.Tables[0].Rows[0]["RearFlankBaffleType"];
                model.BackBaffleType = ds.Tables[0].Rows[0]["BackBaffleType"];
                // DrivingLicense and NextDLAnnualDate are copied as raw objects only when not
                // NULL, leaving the model defaults otherwise.
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["DrivingLicense"]))
                    model.DrivingLicense = ds.Tables[0].Rows[0]["DrivingLicense"];
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["NextDLAnnualDate"]))
                    model.NextDLAnnualDate = ds.Tables[0].Rows[0]["NextDLAnnualDate"];
                // Company is read with ToString().Trim(), so NULL becomes "".
                model.Company = ds.Tables[0].Rows[0]["Company"].ToString().Trim();
                // The && short-circuits, so a NULL cell yields false without ever calling
                // Convert.ToBoolean on DBNull, which would throw.
                model.IsCompany = !Convert.IsDBNull(ds.Tables[0].Rows[0]["IsCompany"]) && Convert.ToBoolean(ds.Tables[0].Rows[0]["IsCompany"]);                

				return model;
			}
			else
			{
				// No row for this MemberID: callers get null, never a half-filled model.
				return null;
			}
		}
        /// <summary>
        /// Copies a member row onto a model the same way GetModel does, and additionally fills
        /// Password from the row. It does not read Company or IsCompany, so those keep the model
        /// defaults. Like GetModel, it returns null when the first table has no rows.
        /// </summary>
        public Member.MemberModel.CustomerInfo GetModel_baobao(int MemberID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4)			};
            parameters[0].Value = MemberID;

            Member.MemberModel.CustomerInfo model = new Member.MemberModel.CustomerInfo();
            DataSet ds = new DataSet();

            // The dispatch matches GetModel: DbHelper3 fills the DataSet in place, while
            // DbHelper's RunProcedureDaSet replaces it.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_Member_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_Member_GetModel", parameters, "ds");
            if (ds.Tables[0].Rows.Count > 0)
            {
                // NULL or empty IDs are skipped because DBNull prints as "". Any other text must
                // parse as an int.
                if (ds.Tables[0].Rows[0]["MemberID"].ToString() != "")
                {
                    model.MemberID = int.Parse(ds.Tables[0].Rows[0]["MemberID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["OID"].ToString() != "")
                {
                    model.OID = int.Parse(ds.Tables[0].Rows[0]["OID"].ToString());
                }
                model.FirstName = ds.Tables[0].Rows[0]["FirstName"].ToString();
                model.LastName = ds.Tables[0].Rows[0]["LastName"].ToString();
                model.NickName = ds.Tables[0].Rows[0]["NickName"].ToString();
                model.IDCard = ds.Tables[0].Rows[0]["IDCard"].ToString();
                model.Sex = ds.Tables[0].Rows[0]["Sex"].ToString();
                if (ds.Tables[0].Rows[0]["BirthDate"].ToString() != "")
                {
                    model.BirthDate = DateTime.Parse(ds.Tables[0].Rows[0]["BirthDate"].ToString());
                }
                model.MemberType = ds.Tables[0].Rows[0]["MemberType"].ToString();
                model.Address = ds.Tables[0].Rows[0]["Address"].ToString();
                model.City = ds.Tables[0].Rows[0]["City"].ToString();
                model.Province = ds.Tables[0].Rows[0]["Province"].ToString();
                model.LinkMan = ds.Tables[0].Rows[0]["LinkMan"].ToString();
                model.PostalCode = ds.Tables[0].Rows[0]["PostalCode"].ToString();
                model.Department = ds.Tables[0].Rows[0]["Department"].ToString();
                model.Position = ds.Tables[0].Rows[0]["Position"].ToString();
                model.Mobile = ds.Tables[0].Rows[0]["Mobile"].ToString();
                model.Mobile2 = Convert.IsDBNull(ds.Tables[0].Rows[0]["Mobile2"]) ? string.Empty : ds.Tables[0].Rows[0]["Mobile2"].ToString().Trim();
                model.WorkTel = ds.Tables[0].Rows[0]["WorkTel"].ToString();
                model.WorkTelExt = ds.Tables[0].Rows[0]["WorkTelExt"].ToString();
                model.HomeTel = ds.Tables[0].Rows[0]["HomeTel"].ToString();
                model.Email = ds.Tables[0].Rows[0]["Email"].ToString();
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                model.CustomerLevel = ds.Tables[0].Rows[0]["Level"].ToString();
                model.LinkManFax = ds.Tables[0].Rows[0]["LinkManFax"].ToString();
                model.LinkManAddress = ds.Tables[0].Rows[0]["LinkManAddress"].ToString();
                model.SaleMan = ds.Tables[0].Rows[0]["SaleMan"].ToString();
                model.CarType = ds.Tables[0].Rows[0]["CarType"].ToString();
                model.CarNo = ds.Tables[0].Rows[0]["CarNo"].ToString();
                model.CarVinNo = ds.Tables[0].Rows[0]["CarVinNo"].ToString();
                model.CarColor = ds.Tables[0].Rows[0]["CarColor"].ToString();
                if (ds.Tables[0].Rows[0]["CarTakeDate"].ToString() != "")
                {
                    model.CarTakeDate = DateTime.Parse(ds.Tables[0].Rows[0]["CarTakeDate"].ToString());
                }
                if (ds.Tables[0].Rows[0]["CarFirstDate"].ToString() != "")
                {
                    model.CarFirstDate = DateTime.Parse(ds.Tables[0].Rows[0]["CarFirstDate"].ToString());
                }
                if (ds.Tables[0].Rows[0]["CarInsureOverdue"].ToString() != "")
                {
                    model.CarInsureOverdue = DateTime.Parse(ds.Tables[0].Rows[0]["CarInsureOverdue"].ToString());
                }
                model.FileCode = ds.Tables[0].Rows[0]["FileCode"].ToString().Trim();
                model.QQ = ds.Tables[0].Rows[0]["QQ"].ToString().Trim();
                model.TypeOfCar = ds.Tables[0].Rows[0]["TypeOfCar"].ToString().Trim();
                model.Design = ds.Tables[0].Rows[0]["Design"].ToString().Trim();
                model.Engine = ds.Tables[0].Rows[0]["Engine"].ToString().Trim();
                model.TransmissionCase = ds.Tables[0].Rows[0]["TransmissionCase"].ToString().Trim();
                model.TrimColor = ds.Tables[0].Rows[0]["TrimColor"].ToString().Trim();
                model.KeyType = ds.Tables[0].Rows[0]["KeyType"].ToString().Trim();
                model.Insure = ds.Tables[0].Rows[0]["Insure"].ToString().Trim();
                model.InspectionMonth = ds.Tables[0].Rows[0]["InspectionMonth"].ToString().Trim();
                // Date columns without DBNull checks rely on ToString giving "" for NULL, so the
                // empty test is what prevents Convert.ToDateTime from throwing on DBNull.
                if (ds.Tables[0].Rows[0]["RegistrationDate"].ToString().Trim() != string.Empty)
                    model.RegistrationDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["RegistrationDate"]);
                model.LinkManTel = ds.Tables[0].Rows[0]["LinkManTel"].ToString().Trim();
                model.LinkManMobile = ds.Tables[0].Rows[0]["LinkManMobile"].ToString().Trim();
                model.Introducer = ds.Tables[0].Rows[0]["Introducer"].ToString().Trim();
                model.Fax = ds.Tables[0].Rows[0]["Fax"].ToString().Trim();
                model.AutoMatic = ds.Tables[0].Rows[0]["AutoMatic"].ToString().Trim();
                model.SaleShop = ds.Tables[0].Rows[0]["SaleShop"].ToString().Trim();
                if (ds.Tables[0].Rows[0]["NextMaintenanceDate"].ToString().Trim() != string.Empty)
                    model.NextMaintenanceDate = Convert.ToDateTime(ds.Tables[0].Rows[0]["NextMaintenanceDate"]);
                model.ComeFrom = ds.Tables[0].Rows[0]["ComeFrom"].ToString().Trim();
                model.Interest = ds.Tables[0].Rows[0]["Interest"].ToString().Trim();
                // As in GetModel, NextMaintenance is converted without a DBNull check, so a NULL
                // here would throw.
                model.NextMaintenance = Convert.ToDecimal(ds.Tables[0].Rows[0]["NextMaintenance"]);
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["Warranty"]))
                    model.WarrantyDate = ds.Tables[0].Rows[0]["Warranty"];
                // A NULL WarrantyCourse is stored as -1, as in GetModel, so both loaders use the
                // same sentinel.
                if (Convert.IsDBNull(ds.Tables[0].Rows[0]["WarrantyCourse"]))
                    model.WarrantyCource = -1;
                else
                    model.WarrantyCource = Convert.ToInt32(ds.Tables[0].Rows[0]["WarrantyCourse"]);
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["AnnualDate"]))
                    model.AnnualDate = ds.Tables[0].Rows[0]["AnnualDate"];
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["ToFactoryDate"]))
                    model.ToFactoryDate = ds.Tables[0].Rows[0]["ToFactoryDate"];
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["Photo"]))
                {
                    Byte[] photo = (Byte[])ds.Tables[0].Rows[0]["Photo"];
                    model.Photo = photo;
                }
                model.TransmissionCaseType = ds.Tables[0].Rows[0]["TransmissionCaseType"].ToString();
                model.Displacement = Convert.IsDBNull(ds.Tables[0].Rows[0]["Displacement"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["Displacement"]);
                model.CarApplication = ds.Tables[0].Rows[0]["Application"].ToString();
                model.CarRemark = ds.Tables[0].Rows[0]["CarRemark"].ToString();
                model.LastCourse = Convert.IsDBNull(ds.Tables[0].Rows[0]["LastCourse"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["LastCourse"]);
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["DayOfDelivery"]))
                    model.DayOfDelivery = ds.Tables[0].Rows[0]["DayOfDelivery"];

                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenanceDate1"]))
                {
                    model.MaintenanceDate = ds.Tables[0].Rows[0]["LastMaintenanceDate1"];
                }
                // The same NULL-to-0.00M rule as GetModel feeds CurrentCourse, which Update_baobao
                // and Add_baobao then send as a null Value.
                model.CurrentCourse = Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenance1"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["LastMaintenance1"]);

                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenanceDate2"]))
                {
                    model.LastMaintenanceDate = ds.Tables[0].Rows[0]["LastMaintenanceDate2"];
                }
                model.LastMaintenance = Convert.IsDBNull(ds.Tables[0].Rows[0]["LastMaintenance2"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["LastMaintenance2"]);
                // The baffle types again take the raw cell, including DBNull.Value for a NULL
                // column.
                model.ForeBaffleType = ds.Tables[0].Rows[0]["ForeBaffleType"];
                model.ForeQuarterBaffleType = ds.Tables[0].Rows[0]["ForeQuarterBaffleType"];
                model.RearFlankBaffleType = ds.Tables[0].Rows[0]["RearFlankBaffleType"];
                model.BackBaffleType = ds.Tables[0].Rows[0]["BackBaffleType"];
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["DrivingLicense"]))
                    model.DrivingLicense = ds.Tables[0].Rows[0]["DrivingLicense"];
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["NextDLAnnualDate"]))
                    model.NextDLAnnualDate = ds.Tables[0].Rows[0]["NextDLAnnualDate"];
                // Password is read with ToString, so a NULL password becomes "". Only this loader
                // sets it, which is why the _baobao save methods, which send @Password, pair with
                // it.
                model.Password = ds.Tables[0].Rows[0]["Password"].ToString();

                return model;
            }
            else
            {
                return null;
            }
        }


		/// <summary>
		/// 获得数据列表
		/// </summary>
		/// <param name="strWhere">查询条件</param>
		/// <returns>返回数据集</returns>
        public DataSet GetActivityList(string strWhere)
        {
            // Joins the two views on the bracketed columns [卡号] and [会员卡号] and returns every
            // column of both. A non-empty strWhere is appended verbatim after " where ", so the
            // caller supplies finished SQL text.
            DataSet ds = new DataSet();
            string strSql = "Select * from View_ActivityDetail inner join View_CardInfo on [卡号]=[会员卡号]";

            // Null or empty strWhere leaves the query unfiltered. For example, strWhere "A=1"
            // produces "... on [卡号]=[会员卡号] where A=1".
            if (!string.IsNullOrEmpty(strWhere))
            {
                strSql = strSql + " where " + strWhere;
            }

            // DbHelper3 fills the local DataSet. DbHelper returns a new one that replaces it.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql, ds);
            else
                ds = DbHelper.Query(strSql);
            return ds;
        }
        /// <summary>
		/// 获得数据列表
		/// </summary>
		/// <param name="strWhere">查询条件</param>
		/// <returns>返回数据集</returns>
		public DataSet GetList(string strWhere)
		{
            // The list comes from USP_GetView_Member, which receives the caller's filter together
            // with session settings from CommonFunction. The procedure therefore does the scoping
            // by organisation, user group, publicity setting and whether all shops may be
            // operated.
            DataSet ds = new DataSet();
            SqlParameter[] parameters = {
					new SqlParameter("@OID", SqlDbType.Int),                                        
                    new SqlParameter("@Where", SqlDbType.VarChar),
                    new SqlParameter("@UserGroup", SqlDbType.VarChar),
                    new SqlParameter("@Publicity", SqlDbType.Int),
                    new SqlParameter("@ViewName", SqlDbType.VarChar),
                    new SqlParameter("@OperateAllShops", SqlDbType.Bit)
                                        };
            parameters[0].Value = CommonFunction.OrgID;    //从系统记录中取OID
            // strWhere goes into a VarChar parameter with no declared size, so filter text of any
            // length is passed whole to the procedure.
            parameters[1].Value = strWhere;
            parameters[2].Value = CommonFunction.UserGroup;
            parameters[3].Value = CommonFunction.CustomerInfoPublicity;
            // @ViewName picks the source view: "View_Member" only when CompanyNature equals the
            // exact string "汽车4S店", and "View_MemberCateringIndustry" for any other value, empty
            // or null included.
            if (CommonFunction.CompanyNature == "汽车4S店")
                parameters[4].Value = "View_Member";
            else
                parameters[4].Value = "View_MemberCateringIndustry";
            // OperateAllShops is sent as a Bit, alongside the OID above, so the procedure can
            // decide how far beyond the current organisation the list may reach.
            parameters[5].Value = CommonFunction.OperateAllShops;

            // On the DbHelper branch the result table is named "View_Member" even when the
            // catering view was chosen; only the table's name is affected, not its content.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_GetView_Member", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_GetView_Member", parameters, "View_Member");
            return ds;
		}
        /// <summary>
        /// 获得导入数据列表
        /// </summary>
        /// <returns>返回数据集</returns>
        public DataTable GetImportList(string filename, string strCom)
        {
            // Builds a Jet 4.0 OLE DB connection with Excel 8.0 extended properties, so filename
            // must point to a workbook that this provider can open. Because the Jet 4.0 provider
            // exists only for 32-bit processes, the reader works only in a 32-bit host.
            string strConn = "Provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties=Excel 8.0;";
            OleDbConnection oleConn = new OleDbConnection(strConn);
            // The connection is opened before the try block. If Open throws, the finally is never
            // reached, and there is nothing open to close.
            oleConn.Open();
            // strCom is the command text run against the workbook. Its sheet or range name decides
            // which rows come back.
            OleDbDataAdapter cmd = new OleDbDataAdapter(strCom, oleConn);
            DataTable dt = new DataTable();
            // Fill runs inside try, so the connection is closed even when reading the sheet fails
            // and the exception propagates. On success the table holds the sheet's rows with
            // columns taken from the query's result.
            try { cmd.Fill(dt); }
            finally { oleConn.Close(); }
            return dt;
        }

        /// <summary>
        /// Asks UP_Member_Exists whether the given code is already used and returns true only when
        /// the helper reports exactly 1. Any other result, such as 0, -1 or 2, gives false.
        /// </summary>
        public bool IfExistCustomerInfo(string code)
        {
            // state is passed only to DbHelper.RunProcedure as its third argument. The DbHelper3
            // branch does not use it.
            int state = 1;
            SqlParameter[] parameters ={
                new SqlParameter("@Code", SqlDbType.VarChar, 30)};
            // The code goes to a VarChar(30) parameter, sized to 30 characters.
            parameters[0].Value = code;

            // -1 is only a starting value. Both branches overwrite it with the helper's result
            // before the comparison.
            int iResult = -1;
            if (CommonFunction.DataBaseConnectionType == "2")
                iResult = DbHelper3.RunProcedure("UP_Member_Exists", parameters);
            else
                iResult = DbHelper.RunProcedure("UP_Member_Exists", parameters, state);
            if (iResult == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the region rows whose CityPostCode ends in "0000", ordered by name. Each row
        /// carries only the first two characters of the code. For example, a row with code "110000"
        /// is kept and its CityPostCode comes back as "11".
        /// </summary>
        public DataTable Province()
        {
            string sql = "Select CityName,Left(CityPostCode,2) as CityPostCode from ChinaCity where RIGHT(CityPostCode, 4) = '0000' order by CityName";
            DataTable dt = new DataTable();

            // DbHelper3 fills the local table. DbHelper's result replaces it with the first table
            // of the returned DataSet.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, dt);
            else           
                dt = DbHelper.Query(sql).Tables[0];           
            return dt;
        }

        /// <summary>
        /// Returns rows whose code does not end in "0000" but does end in "00" and whose CitySimple
        /// is not NULL. Like Province, it returns only the first two characters of the code. For
        /// example, "110100" is kept and returns "11", the same value Province returns for
        /// "110000", so the two tables can be matched on CityPostCode.
        /// </summary>
        public DataTable City()
        {
            string sql = "Select CityName,Left(CityPostCode,2) as CityPostCode from ChinaCity where (RIGHT(CityPostCode, 4) <> '0000') and right(CityPostCode,2)='00' and CitySimple is not null order by CityName";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, dt);
            else
                dt = DbHelper.Query(sql).Tables[0];
            return dt;
        }

        /// <summary>
        /// Returns true when a Member row other than memberID already holds this car number, so a
        /// record can keep its own number on save. For example, carNo "A123" and memberID "15" give
        /// "where CarNo='A123' and MemberID&lt;&gt;15". Another member with A123 makes the result
        /// true; the member itself does not.
        /// </summary>
        public bool IsExistCarNo(string carNo,string memberID)
        {
            // A memberID that is not numeric becomes NULL through SqlNumber. Under SQL's
            // comparison rules, MemberID<>NULL is not true for any row, so the query finds nothing
            // and the method returns false.
            string sql = "select CarNo from Member where CarNo='" + SqlText(carNo) + "' and MemberID<>" + SqlNumber(memberID);
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, dt);
            else
                dt = DbHelper.Query(sql).Tables[0];
            // Only the row count matters; the CarNo values returned are never read.
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The same check as IsExistCarNo, applied to the VIN column. It returns true when another
        /// member already uses carVinNo.
        /// </summary>
        public bool IsExistCarVinNo(string carVinNo, string memberID)
        {
            // The VIN text is quoted through SqlText and the member ID passed through SqlNumber,
            // so a non-numeric ID again yields a filter that matches no row.
            string sql = "select CarVinNo from Member where CarVinNo='" + SqlText(carVinNo) + "' and MemberID<>" + SqlNumber(memberID);
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, dt);
            else
                dt = DbHelper.Query(sql).Tables[0];
            if (dt.Rows.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Runs the GetMatchEthnicGroup procedure as a text command with the member ID as its only
        /// argument, for example "execute GetMatchEthnicGroup 15". The DbHelper branch trims the
        /// scalar result; the DbHelper3 branch returns it as received.
        /// </summary>
        public string GetMatchEthnicGroup(string memberID)
        {
            // SqlNumber reduces the ID to digits or to NULL before it is spliced after the
            // procedure name.
            string sql = "execute GetMatchEthnicGroup " + SqlNumber(memberID);
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sql);
            else
                return DbHelper.ExecuteScalar(sql).ToString().Trim();
        }

        /// <summary>
        /// Returns the first table produced by UP_CardInfo_Insurance, which is called without
        /// parameters.
        /// </summary>
        public DataTable GetCardInfo()
        {
            DataTable dt = new DataTable();
            // The cast gives the null argument a type, so the call binds to the RunProcedure
            // overload that takes a SqlParameter[] and a DataTable.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardInfo_Insurance", (SqlParameter[])null, dt);
            else
                dt = DbHelper.GetDatatable("UP_CardInfo_Insurance").Tables[0];
            return dt;

        }

        /// <summary>
        /// 保存年度险到数据库
        /// </summary>
        /// <param name="model"></param>
        public string AddMemberInsurance(Member.MemberModel.MemberInsurance model)
        {
            // Ten parameters carry one insurance record to UP_NickInsurance_ADD, filled by index
            // below, so their order must match the procedure's parameter list. Unlike the member
            // save methods, every value comes straight from the model with no null substitution or
            // session defaults. Even Creator and CreateDate come from the model rather than from
            // CommonFunction.
            SqlParameter[] parameters ={
                    new SqlParameter("@CardNo",SqlDbType.NVarChar,50),
                    new SqlParameter("@SumFee",SqlDbType.Decimal),                                        
                    new SqlParameter("@DiscountFee",SqlDbType.Decimal),
                    new SqlParameter("@IsNick",SqlDbType.Bit),
                    new SqlParameter("InSuranceAmount",SqlDbType.Decimal),
                    new SqlParameter("@Maturity",SqlDbType.DateTime),
                    new SqlParameter("@Sales",SqlDbType.NVarChar,50),                    
                    new SqlParameter("@Creator",SqlDbType.NVarChar,50),
                    new SqlParameter("@CreateDate",SqlDbType.DateTime),                    
                    new SqlParameter("@EffectiveDate",SqlDbType.DateTime)
                                      };

            // Each index corresponds to the parameter in the same position above. For example,
            // index 4 is InsuranceAmount and index 9 is EffectiveDate.
            parameters[0].Value = model.CardNo;
            parameters[1].Value = model.SumFee;
            parameters[2].Value = model.DiscountFee;
            parameters[3].Value = model.IsNick;
            parameters[4].Value = model.InsuranceAmount;
            parameters[5].Value = model.Maturity;
            parameters[6].Value =  model.Sales;            
            parameters[7].Value = model.Creator;
            parameters[8].Value = model.CreateDate;
            parameters[9].Value = model.EffectiveDate;

            // The procedure name is held in one variable because the DbHelper branch uses it both
            // as the procedure to run and as the name of its result table.
            string sqlProc = "UP_NickInsurance_ADD";

            // The DbHelper3 branch returns the scalar result. The DbHelper branch returns the
            // trimmed first cell of the first table, which assumes the procedure returns at least
            // one row.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sqlProc, parameters);
            else
                return DbHelper.RunProcedureDataSet(sqlProc, parameters, sqlProc).Tables[0].Rows[0][0].ToString().Trim();
        }
        /// <summary>
        /// Runs the caller's SQL text exactly as given and returns the resulting DataSet. The
        /// method builds and filters nothing itself.
        /// </summary>
        public DataSet GetBaseData(string sql)
        {
            DataSet ds = new DataSet();
            // DbHelper3 fills the local DataSet. DbHelper's Query returns a new DataSet that
            // replaces it.
            if(CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql,ds);
            else
                ds=DbHelper.Query(sql);
            return ds;
        }

		#endregion  BasicMethod
	}
}
