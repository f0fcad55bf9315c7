/*
 * Reads and writes service packages (Combo), their service items (ComboService) and the
 * per-card-type prices (CardTypeCombo). The read methods send two SELECTs in one batch: table 0
 * holds packages and table 1 holds every ComboService row, which callers relate through ComboID.
 * AddCombo and UpdateCombo call stored procedures with typed SqlParameters and return the first
 * cell of the procedure's last result table, or "" when it returns none. DataBaseConnectionType
 * "2" routes calls to DbHelper3 and any other value to DbHelper.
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
    /// 后台卡管理
    /// </summary>
    public class Combo
    {
        public DataSet GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            // Chk is a constant false bit column added to each package row. PeriodOfValidity is
            // returned as text joined with Unit, so a period of 12 with unit U reads 12U, while
            // Period and Unit keep the raw parts.
            strSql.Append("Select cast(0 as bit) as Chk,ID as ComboID,ComboName,CAST (PeriodOfValidity AS varchar(50))+ Unit AS PeriodOfValidity,");
            strSql.Append("PeriodOfValidity AS Period,Unit, Operator,OperateTime From Combo ");
            // Second statement of the batch: all service items for all packages, unfiltered.
            strSql.Append("Select ComboID,ID,ItemType,ItemName,Times From ComboService  ");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DataSet ds = new DataSet();
                DbHelper3.Query(strSql.ToString(), ds);
                return ds;
            }
            else
            {
                return DbHelper.Query(strSql.ToString());
            }
        }

        public DataSet GetComboToSale()
        {
            StringBuilder strSql = new StringBuilder();
            // Only packages with Status=1 that are linked to a card type appear. A package linked
            // to three card types gives three rows, each with that card type's Price, Integral,
            // validity and CardTypeCode.
            strSql.AppendLine("SELECT Chk=Cast(0 as bit),B.ID as ComboID,B.ComboName,A.Price,A.Integral,A.UsefullLife,A.UsefullLifeUnit,A.CardTypeCode");
            strSql.AppendLine("FROM dbo.CardTypeCombo A INNER JOIN dbo.Combo B");
            strSql.AppendLine("	ON A.ComboID=B.ID");
            strSql.AppendLine("WHERE B.[Status]=1");
            strSql.AppendLine("");
            strSql.AppendLine("SELECT A.ComboID,A.ID,A.ItemType,A.ItemName,A.Times");
            strSql.AppendLine("FROM ComboService A");
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }

        public int DelCombo(string comboId)
        {
            int rowsAffected = 0;
            StringBuilder strSql = new StringBuilder();
            // Removes the package and its service items in one batch without a transaction; the
            // returned number is whatever count the helper reports for the batch.
            strSql.Append("Delete From Combo Where ID = '" + EscapeSql(comboId) + "'");
            strSql.Append(" Delete From ComboService Where ComboID =  '" + EscapeSql(comboId) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                rowsAffected = DbHelper3.ExecuteNonQuery(strSql.ToString());
            }
            else
            {
                rowsAffected = DbHelper.ExecuteSql(strSql.ToString());
            }
            return rowsAffected;
        }

        /// <summary>
        /// 增加服务套餐
        /// </summary>
        /// <returns></returns>
        public string AddCombo(Member.MemberModel.Combo model)
        {
            // Parameters are filled by array position, so the array and the Value assignments
            // below must keep the same order.
            SqlParameter[] parameters = {
					new SqlParameter("@ComboName",System.Data.SqlDbType.Char,50),
					new SqlParameter("@PeriodOfValidity",System.Data.SqlDbType.Int),
					new SqlParameter("@Unit",System.Data.SqlDbType.Char,2),
					new SqlParameter("@Status",System.Data.SqlDbType.Int),
					new SqlParameter("@Operator",System.Data.SqlDbType.Char,50)};
            parameters[0].Value = model.ComboName;
            parameters[1].Value = model.PeriodOfValidity;
            parameters[2].Value = model.Unit;
            parameters[3].Value = model.Status;
            parameters[4].Value = model.Operator;
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("USP_Combo_ADD", parameters, ds);
            }
            else
            {
                ds = DbHelper.RunProcedureDataSet("USP_Combo_ADD", parameters, "USP_Combo_ADD");
            }
            // A procedure that returns no result set gives "". Otherwise the result is the first
            // cell of the last table, which must have at least one row.
            if (ds.Tables.Count == 0)
            {
                return "";
            }
            else
            {
                return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim();
            }
        }

        /// <summary>
        /// 修改服务套餐
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string UpdateCombo(Member.MemberModel.Combo model)
        {
            // Same pattern as AddCombo, keyed by @ID and without @Operator.
            SqlParameter[] parameters = {
					new SqlParameter("@ID",System.Data.SqlDbType.Char,50),
					new SqlParameter("@ComboName",System.Data.SqlDbType.Char,50),
					new SqlParameter("@PeriodOfValidity",System.Data.SqlDbType.Int),
					new SqlParameter("@Unit",System.Data.SqlDbType.Char,2),
					new SqlParameter("@Status",System.Data.SqlDbType.Int)};
            parameters[0].Value = model.ID;
            parameters[1].Value = model.ComboName;
            parameters[2].Value = model.PeriodOfValidity;
            parameters[3].Value = model.Unit;
            parameters[4].Value = model.Status;
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("USP_Combo_Update", parameters, ds);
            }
            else
            {
                ds = DbHelper.RunProcedureDataSet("USP_Combo_Update", parameters, "USP_Combo_Update");
            }
            if (ds.Tables.Count == 0)
            {
                return "";
            }
            else
            {
                return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim();
            }
        }

        public DataSet GetAllCardTypeComboes(int cardtypecode) {
            StringBuilder strSql = new StringBuilder();
             // Lists every package, left-joined only to the links for the given card type.
             // Selected is true where a link exists, and Price and Integral fall back to 0 where
             // none does. For card type 3, package A priced 100 gives Selected=1, Price=100, while
             // an unlinked package B gives Selected=0, Price=0. cardtypecode is an int, so only
             // digits reach the SQL.
             strSql.Append("Select Selected=(case when CardTypeCode is null then cast(0 as bit) else cast(1 as bit) end),Combo.ID as ComboID,ComboName,CAST (PeriodOfValidity AS varchar(50))+ Unit AS PeriodOfValidity,");
             strSql.Append("PeriodOfValidity AS Period,Unit,Price=(case when CardTypeCombo.Price is null then 0 else Price end),Integral=(case when Integral is null then 0 else Integral end ) From Combo ");
            strSql.Append(" left join (select ComboID,Price,Integral,CardTypeCode from CardTypeCombo where CardTypeCode=" + cardtypecode.ToString() + ") as CardTypeCombo on Combo.id=CardTypeCombo.ComboID "); 
            strSql.Append("Select ComboID,ID,ItemType,ItemName,Times From ComboService  ");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DataSet ds = new DataSet();
                DbHelper3.Query(strSql.ToString(), ds);
                return ds;
            }
            else
            {
                return DbHelper.Query(strSql.ToString());
            }
        }

        /// <summary>
        /// Doubles single quotes for values placed inside '...' literals; null passes through
        /// unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
