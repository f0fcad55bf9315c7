/*
 * Runs cashier-side database work for member cards: ad hoc queries, checks for mobile numbers and
 * card numbers already in use, card detail lookup, merged-card listing, and buying and cancelling
 * packages. Most methods build a SQL string, then choose a helper by
 * CommonFunction.DataBaseConnectionType. With "2", a new DataSet is passed to DbHelper3.Query and
 * returned; with any other value, the DataSet that DbHelper.Query returns is used. BuyCourse and
 * CancelCourse wrap their statements in a T-SQL transaction whose last SELECT yields either
 * 'SUCCESS' or the SQL Server error text, and callers read that value from the result. String
 * values spliced into SQL first pass through EscapeSql.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;

namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:Cashier
	/// </summary>
	public class Cashier
	{
		#region 根据SQL语句查询结果
        /// <summary>
        /// Runs the caller's SQL text unchanged and returns whatever tables the chosen helper
        /// produces; GetMemberInfo behaves the same way.
        /// </summary>
        public DataSet GetBaseData(string sql)
        {
            DataSet ds = new DataSet();
           if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);

            return ds;
        }
        #endregion
        /// <summary>
        /// 查询会员的特殊信息
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        #region 查询会员的特殊信息
        public DataSet GetMemberInfo(string sql)
        {
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }
        #endregion
        #region 添加会员卡消费信息
        /// <summary>
        /// Meant for batches that end by selecting a single status value. It returns the first cell
        /// of the last result table, trimmed. With BuyCourse's batch that is 'SUCCESS' or the error
        /// message from the CATCH block. The last table must hold at least one row.
        /// </summary>
        public string AddCardConsume(string sql)
        {
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim();
        }
        #endregion

        #region 查询手机号是否存在
        /// <summary>
        /// 查询该手机号是否存在
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool getmobileby(string str)
        {
            // Returns false as soon as the reader yields a row, meaning the mobile number is
            // already in Member, and true when no row matches, so true reads as "number is free".
            // This check goes through DbHelper3 only, whatever the connection type.
            string sql = "select Mobile from Member where Mobile='" + EscapeSql(str) + "'";
            using (SqlDataReader myreader = DbHelper3.ExecuteReader(sql))
            {
                while (myreader.Read())
                {
                    // Returning from inside the using block still disposes the reader, so the
                    // Close below is reached only when no row was found.
                    return false;
                }
                myreader.Close();
            }
            return true;
        }
        #endregion
        #region 查询卡号是否存在
        /// <summary>
        /// 查询该卡号是否存在
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public bool getcardNoby(string str)
        {
            // Same pattern as getmobileby against CardInfo.CardNo: true means no card with this
            // number exists yet.
            string sql = "select CardNo from CardInfo where CardNo='" + EscapeSql(str) + "'";
            using (SqlDataReader myreader = DbHelper3.ExecuteReader(sql))
            {
                while (myreader.Read())
                {
                    return false;
                }
                myreader.Close();
            }
            return true;
        }
        #endregion

         #region 会员相关信息
        /// <summary>
        /// 根据会员卡号获取会员的基本信息
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public DataTable GetCardInfo(string cardno)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Select CardInfo.*,CardType.CardTypeName,CardType.Cardlevel,Organization.OrganizationName,Member.Mobile,Member.MemberID");

            // When CompanyNature is 汽车4S店, the car columns are added here and the CarInfo join is
            // added below. Both checks must agree, or the selected CarInfo columns would have no
            // table. The LEFT JOIN keeps members without a car, whose CarNo and CarVinNo come back
            // null, and yields one row per car for members with several.
            if (Common.CommonFunction.CompanyNature == "汽车4S店")
                strSql.AppendLine(",CarInfo.CarNo,CarInfo.CarVinNo");
            strSql.AppendLine("from CardInfo inner join Member");
            strSql.AppendLine("    on CardInfo.MemberID=Member.MemberID inner join CardType");
            strSql.AppendLine("    on CardInfo.CardTypeCode=CardType.TypeCode inner join Organization");
            strSql.AppendLine("    on Member.OID=Organization.OrganizationID");
            if (Common.CommonFunction.CompanyNature == "汽车4S店")
                strSql.AppendLine("    LEFT JOIN CarInfo ON Member.MemberID=CarInfo.MemberID");
            strSql.AppendLine("where CardNo='" + EscapeSql(cardno) + "'");
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else
                dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }
        #endregion

         #region 实现合并卡
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select MainCard,JoinCard,IsLoss ");
            strSql.Append(" FROM CardInfoJoin ");
            // An empty or whitespace strWhere lists every CardInfoJoin row. Otherwise it is
            // appended as raw SQL after where, so the caller supplies a complete condition. A null
            // strWhere throws on Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }
        #endregion

        #region 修改会员相关信息
        /// <summary>
        /// 购买套餐时为会员添加计次服务相关信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string BuyCourse(Member.MemberModel.CardConsume model, string courseCode, string courseCount, string chargeID)
        {
            string returnValue = "";
            StringBuilder strSql = new StringBuilder();
            // One batch, so the consume record and the course record are committed or rolled back
            // together. UP_CardConsume_ADD runs with @OperateType=3 and @Cash=0.00. Booleans
            // become 1 or 0, a null NoduleNumber or IniGivenPart becomes the literal Null, and
            // CardConsumeTemporaryID is quoted, so 5 becomes '5'. USP_RecordSalesPackage_Course1
            // then gets the course count and code plus the current OrgID, UserID and machine name.
            strSql.AppendLine("BEGIN TRANSACTION");
            strSql.AppendLine("BEGIN TRY");
            strSql.AppendLine("    EXECUTE UP_CardConsume_ADD @CardNo='"+EscapeSql(model.CardNo)+"',@BillNo='"+EscapeSql(model.BillNo)+"',@IsIntegral="+(model.IsIntegral ? "1" : "0")+",@Integral="+model.Integral+",@SumFee="+model.SumFee+",@DiscountFee="+model.DiscountFee+",@Remark='"+EscapeSql(model.Remark)+"',@Creator='"+EscapeSql(model.Creator)+"',@OID="+model.OrgID+",@SaleMan='"+EscapeSql(chargeID)+"',@PayType='"+EscapeSql(model.PayType)+"',@GivenPart="+model.GivenPart+",@IsUndo="+(model.IsUndo ? "1" : "0")+",@ServiceType='"+EscapeSql(model.ServiceType)+"',@CurrentCourse="+model.CurrentCourse+",@BalanceMoney="+model.BalanceMoney+",@BalanceIntegral="+model.BalanceIntegral+",@MaintenanceBillNo='"+EscapeSql(model.MaintenanceBillNo)+"',@SourceDB='"+EscapeSql(model.SourceDB)+"',@CardTypeCode="+model.CardTypeCode+",@DiscountPrice="+model.DiscountPrice+",@NoduleNumber="+(model.NoduleNumber == null ? "Null" : model.NoduleNumber.ToString())+",@CardConsumeTemporaryID="+(model.CardConsumeTemporaryID == null ? "Null" : "'"+EscapeSql(model.CardConsumeTemporaryID.ToString())+"'")+",@IniGivenPart="+(model.IniGivenPart == null ? "Null" : model.IniGivenPart.ToString())+",@Cash=0.00,@MemberID="+model.MemberID+",@Subscription="+model.Subscription+",@SubscriptionPayType="+model.SubscriptionPayType+",@OperateType=3");
            strSql.AppendLine("");
            strSql.AppendLine("    EXECUTE USP_RecordSalesPackage_Course1 '" + EscapeSql(courseCount) + "','" + EscapeSql(courseCode) + "'," + CommonFunction.OrgID + ",'" + EscapeSql(model.BillNo) + "','" + EscapeSql(model.CardNo) + "','" + CommonFunction.UserID + "','" + Environment.MachineName + "'");
            // SUCCESS is selected before COMMIT so it is the final result set on success. In
            // CATCH, the error text is selected instead and the transaction rolled back;
            // AddCardConsume returns whichever of these came last.
            strSql.AppendLine("    SELECT 'SUCCESS'");
            strSql.AppendLine("    COMMIT;");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("    SELECT ERROR_MESSAGE()");
            strSql.AppendLine("    ROLLBACK;");
            strSql.AppendLine("END CATCH");
            Cashier cashier = new Cashier();
            returnValue = cashier.AddCardConsume(strSql.ToString());
            return returnValue;
        }
        #endregion

        #region 取消正在进行中的套餐
        public DataSet CancelCourse(string SalesPackageID,int CardInMoneyID, string BillNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Removes a running package in one transaction. It deletes the CardComboService rows
            // by SalesPackageID and the CardInMoney row by ID, then the CardConsumeItem lines
            // before their CardConsume header, both by BillNo. The returned DataSet carries
            // 'SUCCESS' or the error message in a single-cell table, the same convention as
            // BuyCourse.
            strSql.AppendLine("BEGIN TRANSACTION;");
            strSql.AppendLine(" BEGIN TRY ");
            strSql.AppendLine(" delete from CardComboService where SalesPackageID='"+EscapeSql(SalesPackageID)+"'");
            strSql.AppendLine(" delete from CardInMoney where ID='"+CardInMoneyID+"'");
            strSql.AppendLine(" delete from CardConsumeItem where BillNo='"+EscapeSql(BillNo)+"'");
            strSql.AppendLine(" delete from CardConsume where BillNo='" + EscapeSql(BillNo) + "'");
            strSql.AppendLine("    SELECT 'SUCCESS'");
            strSql.AppendLine("    COMMIT;");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            strSql.AppendLine("    SELECT ERROR_MESSAGE()");
            strSql.AppendLine("    ROLLBACK;");
            strSql.AppendLine("END CATCH");
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }
        #endregion

        /// <summary>
        /// Doubles each single quote, so a'b becomes a''b and stays inside its '...' literal. null
        /// is returned as null, and C# string concatenation turns it into an empty string, so a
        /// null card number searches for ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
