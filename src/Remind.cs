/*
 * Supplies the reminder features of the member system. Query methods run a reminder stored
 * procedure or a short SQL query and return its rows as a DataTable or DataSet. Write methods
 * record that a member has been reminded, or update the member's maintenance, insurance and annual
 * dates. Every call uses DbHelper3 when CommonFunction.DataBaseConnectionType is "2" and DbHelper
 * otherwise. Text arguments are placed into SQL text after EscapeSql doubles their single quotes,
 * and the current user name or id from CommonFunction is written into reminded records and
 * maintenance history.
 */
using System;
using System.Data;
using System.Text;
using Member.Common;
using System.Data.SqlClient;
namespace Member.MemberDAL
{
    #region 餐厅回访日期
    /// <summary>
    /// Holds no fields, so each method stands alone and can be called on any instance in any order.
    /// </summary>
    public class Remind
    {
        /// <summary>
        /// Same quote doubling as in ComboService: each ' becomes '' so the value stays inside its
        /// quoted literal, and null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 生日提醒
        public System.Data.DataTable BirthDayRemindSel()
        {
            // Birthday and reservation reminders share the Remind_Sel procedure and differ only in
            // @RemindType: 1 here and 2 in ReserveRemindSel.
            SqlParameter[] param = new SqlParameter[]{
                 new SqlParameter("@RemindType",SqlDbType.Int ), 
            }; param[0].Value = 1;
            DataTable dt = new DataTable();

            // DbHelper3 fills the local table, while DbHelper returns a DataSet whose first table
            // replaces it.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("Remind_Sel", param, dt);
            else
                dt = DbHelper.RunProcedureDaSet("Remind_Sel", param, "Remind").Tables[0];
            return dt;
        }
        #endregion

        #region 预订日提醒
        public System.Data.DataTable ReserveRemindSel()
        {
            SqlParameter[] param = new SqlParameter[]{
                 new SqlParameter("@RemindType",SqlDbType.Int ), 
            }; param[0].Value = 2;
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("Remind_Sel", param, dt);
            else
                dt = DbHelper.RunProcedureDaSet("Remind_Sel", param, "Remind").Tables[0];
            return dt;
        }
        #endregion

        #region 送菜日提醒
        /// <summary>
        /// Unlike the two Remind_Sel methods, this one and the reminder methods after it send
        /// literal execute text with no parameters.
        /// </summary>
        public System.Data.DataTable GivenRemindSel()
        {
            string sqlstring = "execute Remind_Sel2";
            DataTable dt = new DataTable();

            // Here and in each following reminder method, the DbHelper path keeps only Tables[0],
            // so any extra result sets from the procedure are dropped.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;
        }
        #endregion
        #region 到期订单提醒
        public System.Data.DataTable DueGuaranteeSlip()
        {
            string sqlstring = "execute Remind_DueGuaranteeSlip";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;
        }
        #endregion

        #region 年卡有效期限
        /// <summary>
        /// 年卡有效期限
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable DueWarranty()
        {
            string sqlstring = "execute DueWarranty";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;
        }
        #endregion

        #region 月签到怀客天数优惠提醒
        /// <summary>
        /// 月签到怀客天数优惠提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable Attendance()
        {
            string sqlstring = "execute Attendance";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }
        #endregion

        #region 车辆状态提醒
        /// <summary>
        /// 车辆状态提醒
        /// </summary>
        /// <returns></returns>
        public DataSet CarMaturity(string cardNo)
        {
            // The three statements are separated by semicolons and come back as three tables in
            // this order: next maintenance date, car insurance expiry and warranty date. Convert
            // style 120 cut to varchar(10) gives each date as yyyy-mm-dd. A card number that
            // matches no member yields empty tables, so row counts must be checked before reading.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"select Convert(varchar(10),NextMaintenanceDate,120) as  NextMaintenanceDate from Member 
                            inner join CardInfo on Member.MemberID=CardInfo.MemberID 
                            where CardNo='" + EscapeSql(cardNo) + @"'");
            sb.AppendLine(@";select CarInsureOverdue=convert(varchar(10),CarInsureOverdue,120) from Member 
                            inner join CardInfo on Member.MemberID=CardInfo.MemberID 
                            where CardNo='" + EscapeSql(cardNo) + @"'");
            sb.AppendLine(@";select Warranty=convert(varchar(10),Warranty,120) from Member 
                            inner join CardInfo on Member.MemberID=CardInfo.MemberID 
                            where CardNo='" + EscapeSql(cardNo) + @"'");
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sb.ToString(), ds);
            else
                ds = DbHelper.Query(sb.ToString());
            return ds;

        }
        #endregion

        #region 验车日期提醒
        /// <summary>
        /// 验车日期提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable VehicleSpection()
        {
            string sqlstring = "execute Remind_VehicleSpection";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;
        }

        #endregion

        #region 年费日期提醒
        /// <summary>
        /// 年费日期提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable DateOfPayment()
        {
            string sqlstring = "execute Remind_YearFee";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }

        #endregion

        #region 首保提醒
        /// <summary>
        /// 首保提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable FirstMaintenance()
        {
            string sqlstring = "execute FirsMaintenance";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }

        #endregion

        #region 客户维修后间隔 7日未返厂提醒
        /// <summary>
        /// 客户维修后间隔 7日未返厂提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable AfterReturn()
        {
            string sqlstring = "execute AfterRetrun";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }

        #endregion

        #region 客户三天未回访提醒
        /// <summary>
        /// 客户三天未回访提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable SalesReturn()
        {
            string sqlstring = "execute SalesRetrun";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }
        #endregion

        #region 客户回访日期提醒
        /// <summary>
        /// 客户回访日期提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable VisitbackDate()
        {
            // This query and the ones below follow the same pattern. Each takes no arguments and
            // returns whatever rows its procedure selects for the current database.
            string sqlstring = " execute VisitbackDateRemaind";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }
        #endregion

        #region 驾驶证年检提醒
        /// <summary>
        /// 驾驶证年检提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable DrivingLicenseAnnualDate()
        {
            string sqlstring = "execute Remind_DrivingLicenseAnnualDate";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;

        }
        #endregion

        #region 积分限制提醒
        /// <summary>
        /// 积分限制提醒
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable IntegralLimitDate()
        {
            string sqlstring = "execute Remind_IntegralLimitDate";
            DataTable dt = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlstring, dt);
            else
                dt = DbHelper.Query(sqlstring).Tables[0];
            return dt;
        }
        #endregion

        #region 设置提醒过后置为已提醒

        /// <summary>
        /// 已提醒记录
        /// </summary>
        /// <param name="model">记录产生模块</param>
        /// <param name="memberID"></param>
        /// <param name="isAutomatic">是否自动提醒</param>
        /// <param name="actualDate">产生提醒记录的日期</param>
        /// <returns></returns>
        public int SetRemindedRecord(string model, string memberID, string isAutomatic,
            string actualDate, bool isCall, bool isSms, string callDate, string smsDate, string callDate2, string callDate3)
        {
            // Builds a positional call to InsertRemindedRecord with twelve values: model, member
            // id, current user name, isAutomatic, actualDate, isCall and isSms as 1 or 0,
            // callDate, smsDate, a literal 0, callDate2 and callDate3. A date string that is empty
            // after trimming is sent as SQL Null, otherwise it is quoted; for example a callDate
            // of "  " becomes Null. Trim is called on all four date strings, so none may be null.
            string sqlstring = @"execute InsertRemindedRecord '" + EscapeSql(model) + "','" + EscapeSql(memberID) + "','" + EscapeSql(CommonFunction.UserName) + "','" + EscapeSql(isAutomatic) + "','" + EscapeSql(actualDate) + "'," +
                (isCall ? "1" : "0") + "," + (isSms ? "1" : "0") + "," + (callDate.Trim() == string.Empty ? "Null" : "'" + EscapeSql(callDate) + "'") + "," +
                (smsDate.Trim() == string.Empty ? "Null" : "'" + EscapeSql(smsDate) + "'") + @",0," + (callDate2.Trim() == string.Empty ? "Null" : "'" + EscapeSql(callDate2) + "'") + "," +
                (callDate3.Trim() == string.Empty ? "Null" : "'" + EscapeSql(callDate3) + "'") + "";

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sqlstring);
            else
                return DbHelper.ExecuteSql(sqlstring);
        }

        /// <summary>
        /// 删除已提醒记录
        /// </summary>
        /// <param name="model">记录产生模块</param>
        /// <param name="memberID"></param>      
        /// <returns></returns>
        public int DelRemindedRecord(string model, string memberID)
        {
            StringBuilder sbSql = new StringBuilder();
            // Removes the reminded records for this model and member through DelRemindedRecord and
            // returns the count reported by the helper.
            sbSql.AppendLine(@"execute DelRemindedRecord '" + EscapeSql(model) + "','" + EscapeSql(memberID) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sbSql.ToString());
            else
                return DbHelper.ExecuteSql(sbSql.ToString());
        }
        /// <summary>
        /// 生日类，回访类设置提醒完成情况
        /// </summary>
        /// <param name="model"></param>
        /// <param name="memberID"></param>
        /// <param name="isAutomatic"></param>
        /// <param name="code"></param>
        /// <param name="actualDate"></param>
        /// <returns></returns>
        public int SetRemindedRecord(string model, string memberID, string isAutomatic, string code,
            string actualDate)
        {
            #region 验证不通过
            // Any null argument returns -1 before any SQL is built or sent.
            if (model == null || memberID == null || isAutomatic == null || code == null || actualDate == null)
            {
                return -1;
            }
            #endregion

            #region 验证通过
            StringBuilder sbSql = new StringBuilder();
            // The reminder counts as done only if today's call log holds a call that lasted longer
            // than the TimeLong value in SysSeting, measured in seconds by datediff(ss), made by
            // the current user to this member with the given OutCode. Example: with TimeLong 30, a
            // 45-second call that ended today qualifies and a 20-second one does not.
            sbSql.AppendLine(@"if((select count(ID)");
            sbSql.AppendLine(@" from CallRecord");
            sbSql.AppendLine(@" where datediff(ss,CallTime,EndTime)>cast((select [Value] from SysSeting where [KeyWord]='TimeLong') as int) and CallManID='" + EscapeSql(CommonFunction.UserName) + "' and CalledManID='" + EscapeSql(memberID)
                + "' and OutCode='" + EscapeSql(code) + "' and Convert(varchar(10),EndTime,120)=Convert(varchar(10),getdate(),120)"
                + ")>0)");
            sbSql.AppendLine(@"begin");
            // When the condition holds, the record is inserted with isCall 1, isSms 0, today's
            // date as the call date (DateTime.Today formatted by the current culture), a null sms
            // date and 1 in the slot where the other overload sends 0. callDate2 and callDate3 are
            // not passed. If no call qualifies, nothing is inserted.
            sbSql.AppendLine(@"  execute InsertRemindedRecord '" + EscapeSql(model) + "','" + EscapeSql(memberID)
                + "','" + EscapeSql(CommonFunction.UserName) + "','" + EscapeSql(isAutomatic) + "','" + EscapeSql(actualDate) + "',1,0,'" + DateTime.Today + @"',null,1");
            sbSql.AppendLine(@"end");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sbSql.ToString());
            else
                return DbHelper.ExecuteSql(sbSql.ToString());
            #endregion
        }

        /// <summary>
        /// 修改会员下次保养日期
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="NextMaintenanceDate"></param>
        /// <returns></returns>
        public int AlterNextMaintenanceDate(string memberID, DateTime NextMaintenanceDate, decimal NextMaintenance
            , Object LastMaintenanceDate1, Object LastMaintenance1, Object LastMaintenanceDate2, Object LastMaintenance2, Object LastMaintenanceDate3, Object LastMaintenance3)
        {
            // The member update and the history insert run in one transaction. On any error the
            // CATCH block rolls back and THROW re-raises the error, so the caller gets an
            // exception and neither change is kept.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"BEGIN TRANSACTION;");
            sbSql.AppendLine(@"BEGIN TRY");
            // The date is written with ToShortDateString and NextMaintenance with the decimal's
            // ToString, both in the current culture's format, so SQL Server must be able to read
            // that form.
            sbSql.AppendLine(@"update Member set NextMaintenanceDate='" + NextMaintenanceDate.ToShortDateString()
                + @"',Nextmaintenance=" + NextMaintenance);
            // Each Object argument becomes SQL Null when it is null, otherwise its ToString in
            // quotes. Only the first two pairs of last-maintenance values are written to Member;
            // pair 3 is used only in the history row.
            sbSql.AppendLine(@",LastMaintenanceDate1=" + (LastMaintenanceDate1 == null ? "Null" : "'" + EscapeSql(LastMaintenanceDate1.ToString()) + "'")
                    + @",LastMaintenance1=" + (LastMaintenance1 == null ? "Null" : "'" + EscapeSql(LastMaintenance1.ToString()) + "'"));
            sbSql.AppendLine(@",LastMaintenanceDate2=" + (LastMaintenanceDate2 == null ? "Null" : "'" + EscapeSql(LastMaintenanceDate2.ToString()) + "'")
                    + @",LastMaintenance2=" + (LastMaintenance2 == null ? "Null" : "'" + EscapeSql(LastMaintenance2.ToString()) + "'"));
            sbSql.AppendLine(@"where MemberID='" + EscapeSql(memberID) + "'");

            sbSql.AppendLine(@"");
            sbSql.AppendLine(@"Insert into MaintenanceRecord([ID],MemberID,MaintenanceDate,Maintenance,LastMaintenanceDate1,");
            sbSql.AppendLine(@"    LastMaintenance1,LastMaintenanceDate2,LastMaintenance2,CreateDate,Creator)");
            // The insert is positional: pair 1 fills MaintenanceDate and Maintenance, pair 2 fills
            // LastMaintenanceDate1 and LastMaintenance1, and pair 3 fills LastMaintenanceDate2 and
            // LastMaintenance2. The row id comes from NewID(), and CreateDate and Creator come
            // from getdate() and the current user id.
            sbSql.AppendLine(@"values(NewID(),'" + EscapeSql(memberID) + "'"
                    + @"," + (LastMaintenanceDate1 == null ? "Null" : "'" + EscapeSql(LastMaintenanceDate1.ToString()) + "'") + @"," + (LastMaintenance1 == null ? "Null" : "'" + EscapeSql(LastMaintenance1.ToString()) + "'") + @","
                    + (LastMaintenanceDate2 == null ? "Null" : "'" + EscapeSql(LastMaintenanceDate2.ToString()) + "'") + @",");
            sbSql.AppendLine(@"    " + (LastMaintenance2 == null ? "Null" : "'" + EscapeSql(LastMaintenance2.ToString()) + "'") + @","
                                + (LastMaintenanceDate3 == null ? "Null" : "'" + EscapeSql(LastMaintenanceDate3.ToString()) + "'") + @"," + (LastMaintenance3 == null ? "Null" : "'" + EscapeSql(LastMaintenance3.ToString()) + "'") + @",getdate(),'"
                                + EscapeSql(CommonFunction.UserID) + "')");

            sbSql.AppendLine(@"COMMIT;");
            sbSql.AppendLine(@"END TRY");
            sbSql.AppendLine(@"BEGIN CATCH");
            sbSql.AppendLine(@"    ROLLBACK;");
            sbSql.AppendLine(@"    THROW;");
            sbSql.AppendLine(@"END CATCH");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sbSql.ToString());
            else
                return DbHelper.ExecuteSql(sbSql.ToString());
        }
        /// <summary>
        /// 修改会员车辆险到期日
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="CarInsureOverdue"></param>
        /// <returns></returns>
        public int AlterCarInsureOverdue(string memberID, DateTime CarInsureOverdue)
        {
            StringBuilder sbSql = new StringBuilder();
            // Only the date part is written, formatted by ToShortDateString in the current
            // culture.
            sbSql.AppendLine(@"update Member set CarInsureOverdue='" + CarInsureOverdue.ToShortDateString()
                + @"' where MemberID='" + EscapeSql(memberID) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sbSql.ToString());
            else
                return DbHelper.ExecuteSql(sbSql.ToString());
        }
        /// <summary>
        /// 修改会员年审/年检日期
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="AnnualDate"></param>
        /// <returns></returns>
        public int AlterAnnualDate(string memberID, DateTime AnnualDate)
        {
            StringBuilder sbSql = new StringBuilder();
            // Uses the same culture-formatted short date as AlterCarInsureOverdue, written to
            // AnnualDate.
            sbSql.AppendLine(@"update Member set AnnualDate='" + AnnualDate.ToShortDateString()
                + @"' where MemberID='" + EscapeSql(memberID) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sbSql.ToString());
            else
                return DbHelper.ExecuteSql(sbSql.ToString());
        }
        #endregion

        #region 生日已提醒

        /// <summary>
        /// 生日已提醒
        /// </summary>
        /// <returns></returns>
        public DataTable BirthDayReminded()
        {
            // Lists the reminded records of the birthday model joined to their member, with
            // Chinese aliases as column names.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"select FirstName+LastName as [客户姓名],Mobile as [手机号码],WorkTel as [座机],IsSms as [短信招揽],");
            sbSql.AppendLine(@"SmsDate as [短信招揽日期],IsCall as [电话招揽],CallDate as [电话招揽日期],IsAutomatic as [自动标识],");
            sbSql.AppendLine(@"Creator as [招揽人员]");
            sbSql.AppendLine(@"from RemindedRecord inner join Member");
            sbSql.AppendLine(@"on RemindedRecord.MemberID=Member.MemberID");
            // Both sides are cut to yyyy-mm-dd, so only records created on the database server's
            // current day are returned.
            sbSql.AppendLine(@"where Model='生日提醒' and Convert(varchar(10),RemindedRecord.CreateDate,120)=Convert(varchar(10),getdate(),120)");
            DataTable dataTable = new DataTable();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sbSql.ToString(), dataTable);
            else
                dataTable = DbHelper.Query(sbSql.ToString()).Tables[0];
            return dataTable;
        }
        #endregion

        #region 短信模板
        public string GetSMSContent(string SmsID)
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"select Smscontent from Smscontent where SmsId='" + EscapeSql(SmsID) + "'");
            // The DbHelper3 result is returned as it is, while the DbHelper result is converted
            // with ToString and trimmed.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sbSql.ToString());
            else
                return DbHelper.ExecuteScalar(sbSql.ToString()).ToString().Trim();
        }
        #endregion

        #region 根据会员信息及提醒信息获取会员的预约信息和意见信息
        /// <summary>
        /// 根据会员信息及提醒信息获取会员的预约信息和意见信息
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="model"></param>
        /// <param name="actualDate"></param>
        /// <returns></returns>
        public DataSet GetMemberReserveAndOpinionByRemind(string model, string memberID, string actualDate)
        {
            StringBuilder sbSql = new StringBuilder();
            // Both procedures run in one batch, so the DataSet holds the reservation result first
            // and the opinion result after it.
            sbSql.AppendLine(@"execute USP_GetMemberReserveByRemind '" + EscapeSql(model) + "','" + EscapeSql(memberID) + "','" + EscapeSql(actualDate) + "'");
            sbSql.AppendLine(@"execute USP_GetMemberOpinionByRemind '" + EscapeSql(model) + "','" + EscapeSql(memberID) + "','" + EscapeSql(actualDate) + "'");
            DataSet ds = new DataSet();

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sbSql.ToString(), ds);
            else
                ds = DbHelper.Query(sbSql.ToString());

            return ds;
        }
        #endregion

    }
    #endregion
}
