/*
 * Handles data access for member reservations: it loads one reservation or the unfinished ones,
 * inserts and updates through stored procedures, deletes by ID, checks whether a card has an open
 * reservation today, and queues a reminder. Each method branches on
 * CommonFunction.DataBaseConnectionType. "2" selects DbHelper3, which fills a table passed in, and
 * any other value selects DbHelper, whose returned DataSet supplies Tables[0]. Insert, update and
 * delete also write an operation log through CommonFunction.WriteLog under one module name. Text
 * embedded in literal SQL passes through EscapeSql first.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// Class MemberReserve 预约管理数据层
    /// </summary>
    public class MemberReserve
    {
        /// <summary>
        /// 数据加载
        /// </summary>
        public DataTable ReserveSel(int reserveID)
        {
            // The procedure depends on CompanyNature. The literal compared here selects
            // MemberReserve_Sel, and any other value selects the catering variant; both receive
            // the same two parameters.
            string storedProcName = string.Empty;
            if (CommonFunction.CompanyNature == "汽车4S店")
                storedProcName = "MemberReserve_Sel";
            else
                storedProcName = "MemberReserveCateringIndustry_Sel";
            SqlParameter[] parameter ={
                                      new SqlParameter("@ReserveID",SqlDbType.Int),
                                      new SqlParameter("@OID",SqlDbType.Int)
                                  };
            parameter[0].Value = reserveID;
            // @OID is 0 when the user may operate all shops or belongs to the group named here,
            // and the user's own OrgID otherwise. For example, OperateAllShops false, another
            // group and OrgID 5 send 5.
            if (CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员")
            {
                parameter[1].Value = 0;
            }
            else
            {
                parameter[1].Value = CommonFunction.OrgID;
            }
            DataTable reserve = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure(storedProcName, parameter, reserve);
            else
                reserve = DbHelper.RunProcedureDaSet(storedProcName, parameter, "MemberReserve").Tables[0];
            return reserve;
        }

        /// <summary>
        /// 加载未处理数据
        /// </summary>
        public DataTable ReserveUndoSel()
        {
            DataTable reserve = new DataTable();
            // Null is passed as the parameter list on both paths, so this method sends no
            // organization value to the procedure.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("MemberReserve_UndoSel", null, reserve);
            else
                reserve = DbHelper.RunProcedureDaSet("MemberReserve_UndoSel", null, "MemberReserve").Tables[0];
            return reserve;
        }

        /// <summary>
        /// 新增预约信息
        /// </summary>
        public int ReserveInsert(MemberModel.MemberReserve memberReserve)
        {
            // The Value assignments below address this array by index 0 to 8, so adding or
            // reordering a parameter means renumbering every later assignment.
            SqlParameter[] parameter ={
                                      new SqlParameter("@MemberID",SqlDbType.Int),
                                      new SqlParameter("@ContactNumber",SqlDbType.VarChar,50),
                                      new SqlParameter("@ServiceItemID",SqlDbType.VarChar,50),
                                      new SqlParameter("@ReserveTime",SqlDbType.DateTime),
                                      new SqlParameter("@IsFinished",SqlDbType.Bit),
                                      new SqlParameter("@OperatorID",SqlDbType.VarChar,50),
                                      new SqlParameter("@OperateTime",SqlDbType.DateTime),
                                      new SqlParameter("@Remark",SqlDbType.VarChar,100),
                                      new SqlParameter("@ServiceItem",SqlDbType.VarChar,100)
                                  };
            parameter[0].Value = memberReserve.MemberID;
            parameter[1].Value = memberReserve.ContactNumber;
            parameter[2].Value = memberReserve.ServiceItemID;
            parameter[3].Value = memberReserve.ReserveTime;
            parameter[4].Value = memberReserve.IsFinished;
            parameter[5].Value = memberReserve.OperatorID;
            parameter[6].Value = memberReserve.OperateTime;
            parameter[7].Value = memberReserve.Remark;
            parameter[8].Value = memberReserve.ServiceItem;

            // The first cell of the first returned row is taken as the new ReserveID; it is logged
            // and returned.
            DataTable reserve = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("MemberReserve_Insert", parameter, reserve);
            else
                reserve = DbHelper.RunProcedureDaSet("MemberReserve_Insert", parameter, "MemberReserve").Tables[0];
            // An empty result returns 0 without logging. The log line calls ServiceItem.Trim(), so
            // a null ServiceItem throws NullReferenceException after the procedure has already
            // run.
            if (reserve.Rows.Count > 0)
            {
                CommonFunction.WriteLog("新增会员预约," +
                                                            "预约记录ID:" + reserve.Rows[0][0].ToString() +
                                                            ",预约项:" + memberReserve.ServiceItem.Trim() +
                                                            ",会员编号:" + memberReserve.MemberID.ToString() +
                                                            ",联系电话:" + memberReserve.ContactNumber +
                                                            ",预约时间:" + memberReserve.ReserveTime.ToShortDateString() +
                                                            ",是否完成:" + (memberReserve.IsFinished ? "是" : "否") +
                                                            ",备注:" + memberReserve.Remark,
                                                            "会员关系管理");

                // Convert.ToInt32 accepts an integer cell or numeric text, while a DBNull cell
                // throws InvalidCastException.
                return Convert.ToInt32(reserve.Rows[0][0]);
            }
            return 0;
        }

        /// <summary>
        /// 预约项目加载
        /// </summary>
        public DataTable ReserveItem()
        {
            // Grouping by code and name collapses duplicate code/name pairs from ServiceItem, and
            // the result is ordered by name.
            string sql = "select ItemCode, ItemName from ServiceItem group by ItemCode, ItemName order by ItemName";
            DataTable reserveItem = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, reserveItem);
            else
                reserveItem = DbHelper.Query(sql).Tables[0];
            return reserveItem;
        }

        /// <summary>
        /// 更新预约信息
        /// </summary>
        public int ReserveUpdate(MemberModel.MemberReserve memberReserve)
        {
            // The layout matches the insert, plus @ReserveID at index 8 to identify the row;
            // ServiceItem moves to index 9.
            SqlParameter[] parameter ={
                                      new SqlParameter("@MemberID",SqlDbType.Int),
                                      new SqlParameter("@ContactNumber",SqlDbType.VarChar,50),
                                      new SqlParameter("@ServiceItemID",SqlDbType.VarChar,50),
                                      new SqlParameter("@ReserveTime",SqlDbType.DateTime),
                                      new SqlParameter("@IsFinished",SqlDbType.Bit),
                                      new SqlParameter("@OperatorID",SqlDbType.VarChar,50),
                                      new SqlParameter("@OperateTime",SqlDbType.DateTime),
                                      new SqlParameter("@Remark",SqlDbType.VarChar,100),
                                      new SqlParameter("@ReserveID",SqlDbType.Int),
                                      new SqlParameter("@ServiceItem",SqlDbType.VarChar,100)
                                  };
            parameter[0].Value = memberReserve.MemberID;
            parameter[1].Value = memberReserve.ContactNumber;
            parameter[2].Value = memberReserve.ServiceItemID;
            parameter[3].Value = memberReserve.ReserveTime;
            parameter[4].Value = memberReserve.IsFinished;
            parameter[5].Value = memberReserve.OperatorID;
            parameter[6].Value = memberReserve.OperateTime;
            parameter[7].Value = memberReserve.Remark;
            parameter[8].Value = memberReserve.ReserveID;
            parameter[9].Value = memberReserve.ServiceItem;

            DataTable reserve = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("MemberReserve_Update", parameter, reserve);
            else
                reserve = DbHelper.RunProcedureDaSet("MemberReserve_Update", parameter, "MemberReserve_Update").Tables[0];
            // When the procedure returns a row, the first cell is parsed with int.Parse and
            // returned; otherwise 0 is returned without logging. Unlike the insert, the logged ID
            // comes from the model rather than from the result.
            if (reserve.Rows.Count > 0)
            {
                CommonFunction.WriteLog("修改会员预约信息," +
                                                            "预约记录ID:" + memberReserve.ReserveID.ToString() +
                                                            ",预约项:" + memberReserve.ServiceItem.Trim() +
                                                            ",会员编号:" + memberReserve.MemberID.ToString() +
                                                            ",联系电话:" + memberReserve.ContactNumber +
                                                            ",预约时间:" + memberReserve.ReserveTime.ToShortDateString() +
                                                            ",是否完成:" + (memberReserve.IsFinished ? "是" : "否") +
                                                            ",备注:" + memberReserve.Remark,
                                                            "会员关系管理");
                return int.Parse(reserve.Rows[0][0].ToString());
            }
            else
                return 0;
        }

        /// <summary>
        /// 删除信息
        /// </summary>
        public int ReserveDelete(int reserveID)
        {
            // reserveID is an int, so its text holds only digits and a sign and needs no escaping.
            string sql = "delete from MemberReserve where ReserveID=" + reserveID;
            int result = 0;
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteNonQuery(sql);
            else
                result = DbHelper.ExecuteSql(sql);
            // The log is written whatever value result holds.
            CommonFunction.WriteLog("删除会员预约信息," +
                                                        "预约记录ID:" + reserveID.ToString(),
                                                        "会员关系管理");
            return result;
        }

        /// <summary>
        /// 是否有提醒信息
        /// </summary>
        public bool IsReserve(string cardNo)
        {
            StringBuilder sb = new StringBuilder();
            // The inner join makes A.MemberID non-null in any returned row, so the CASE always
            // yields 1. The answer therefore depends only on whether a row exists.
            sb.AppendLine("select IsReserve=cast((case when A.MemberID is null then 0 else 1 end) as bit) ");
            sb.AppendLine("from MemberReserve A inner join CardInfo B");
            sb.AppendLine("on A.MemberID=B.MemberID");
            // Style 120 formats a datetime as yyyy-mm-dd hh:mi:ss, and varchar(10) keeps only the
            // yyyy-mm-dd part. As a result, a reservation at any time of the current day matches.
            sb.AppendLine("where Convert(varchar(10),ReserveTime,120)=Convert(varchar(10),getdate(),120)");
            // Only unfinished reservations count, and cardNo is quote-escaped before it is
            // embedded.
            sb.AppendLine("and CardNo='" + EscapeSql(cardNo) + "' and IsFinished=0");
            object result = null;
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteScalar2(sb.ToString());
            else
                result = DbHelper.ExecuteScalar(sb.ToString());
            // No matching row yields a null scalar, which is read as false; a matching row
            // converts its bit to true.
            if (result == null)
                return false;
            return Convert.ToBoolean(result);
        }

        /// <summary>
        /// 添加预约提醒
        /// </summary>
        public void RemindReserve(string modelName, string memberID, string actualDate, string reserveID)
        {
            StringBuilder sb = new StringBuilder();
            // Arguments are positional, in this order: model name, member ID, actual date, current
            // UserID and reservation ID. Each is escaped and passed as a quoted string literal.
            sb.AppendLine("execute AddRemindReserve '" + EscapeSql(modelName) + "','" + EscapeSql(memberID) + "','" + EscapeSql(actualDate) + "'" + ",'" + EscapeSql(CommonFunction.UserID) + "','" + EscapeSql(reserveID) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(sb.ToString());
            else
                DbHelper.ExecuteSql(sb.ToString());
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles every single quote so the value stays inside one SQL string literal; for
            // example, a'b becomes a''b. Null becomes an empty string instead of throwing.
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
