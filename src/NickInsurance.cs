/*
 * Maps MemberModel.MemberInsurance entities onto the UP_NickInsurance_* stored procedures and
 * USP_Del_NickInsurance. Each method uses DbHelper3 when DataBaseConnectionType is "2" and
 * DbHelper otherwise. Add and Update bind the same eleven parameters in the same order. Add,
 * Update and Delete each write a log entry through CommonFunction.WriteLog after the database call
 * returns. GetModel rebuilds an entity from the first row of the first result table, and GetList
 * runs the same GetModel procedure through an exec string.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    public class NickInsurance
    {
        public NickInsurance()
        { }

        #region  BasicMethod
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string ID)
        {
            // The timeout is passed only on the DbHelper path, because the DbHelper3 overload
            // takes no timeout.
            int cmdTimeout = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.VarChar)
			};
            // ID is bound here as VarChar with no length, whereas the other methods in this class
            // use NVarChar(50).
            parameters[0].Value = ID;

            int result = -1;
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                result = Common.DbHelper3.RunProcedure("UP_NickInsurance_Exists", parameters);
            else
                result = Common.DbHelper.RunProcedure("UP_NickInsurance_Exists", parameters, cmdTimeout);
            // Only a procedure result of exactly 1 counts as existing. The initial -1, a 0 or any
            // other value gives false.
            if (result == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public string Add(MemberModel.MemberInsurance model)
        {
            int cmdTimeout = 0;
            // The indices assigned below (0 to 10) must match the order of this array. Inserting a
            // parameter without shifting those indices would bind values to the wrong names.
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.NVarChar,50),
					new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
					new SqlParameter("@SumFee", SqlDbType.Decimal,9),
					new SqlParameter("@DiscountFee", SqlDbType.Decimal,9),
					new SqlParameter("@IsNick", SqlDbType.Bit,1),
					new SqlParameter("@InsuranceAmount", SqlDbType.Decimal,9),
					new SqlParameter("@BalanceAmount", SqlDbType.Decimal,9),
					new SqlParameter("@Maturity", SqlDbType.DateTime),
					new SqlParameter("@Sales", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@CreateDate", SqlDbType.DateTime)};
            parameters[0].Value = model.ID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.SumFee;
            parameters[3].Value = model.DiscountFee;
            parameters[4].Value = model.IsNick;
            parameters[5].Value = model.InsuranceAmount;
            parameters[6].Value = model.BalanceAmount;
            parameters[7].Value = model.Maturity;
            parameters[8].Value = model.Sales;
            parameters[9].Value = model.Creator;
            parameters[10].Value = model.CreateDate;
            // Neither path uses the procedure's result. The ID returned is the one the caller put
            // on the model, not a database-generated key.
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.ExecuteNonQuery("UP_NickInsurance_ADD", parameters);
            else
                Common.DbHelper.RunProcedure("UP_NickInsurance_ADD", parameters, cmdTimeout);
            // The log entry is written only after the database call returns, so a call that throws
            // leaves no log line.
            CommonFunction.WriteLog("增加车辆保险,类型代码:" + model.ID, "车辆刮保险");
            return model.ID;
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(MemberModel.MemberInsurance model)
        {
            int cmdTimeout = 0;
            // The parameter list and the index mapping below are identical to Add's, so a change
            // to one must be copied to the other.
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.NVarChar,50),
					new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
					new SqlParameter("@SumFee", SqlDbType.Decimal,9),
					new SqlParameter("@DiscountFee", SqlDbType.Decimal,9),
					new SqlParameter("@IsNick", SqlDbType.Bit,1),
					new SqlParameter("@InsuranceAmount", SqlDbType.Decimal,9),
					new SqlParameter("@BalanceAmount", SqlDbType.Decimal,9),
					new SqlParameter("@Maturity", SqlDbType.DateTime),
					new SqlParameter("@Sales", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@CreateDate", SqlDbType.DateTime)};
            parameters[0].Value = model.ID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.SumFee;
            parameters[3].Value = model.DiscountFee;
            parameters[4].Value = model.IsNick;
            parameters[5].Value = model.InsuranceAmount;
            parameters[6].Value = model.BalanceAmount;
            parameters[7].Value = model.Maturity;
            parameters[8].Value = model.Sales;
            parameters[9].Value = model.Creator;
            parameters[10].Value = model.CreateDate;
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.ExecuteNonQuery("UP_NickInsurance_Update", parameters);
            else
                Common.DbHelper.RunProcedure("UP_NickInsurance_Update", parameters, cmdTimeout);
            // The log records only the model's ID, not the changed values.
            CommonFunction.WriteLog("更新车辆保险,类型代码:" + model.ID, "车辆保险");
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public string Delete(string ID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.NVarChar,50)};
            parameters[0].Value = ID;
            string result = string.Empty;
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                result = Common.DbHelper3.ExecuteScalar("USP_Del_NickInsurance", parameters);
            else
                result = Common.DbHelper.RunProcedureDataSet("USP_Del_NickInsurance", parameters, "USP_Del_NickInsurance").Tables[0].Rows[0][0].ToString();
            CommonFunction.WriteLog("删除车辆保险,类型代码:" + ID, "车辆保险");
            return result;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public MemberModel.MemberInsurance GetModel(string ID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.NVarChar,50)};
            parameters[0].Value = ID;
            // The entity is created up front, but it is returned only when a row is found.
            MemberModel.MemberInsurance model = new MemberModel.MemberInsurance();
            DataSet ds = new DataSet();
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.RunProcedure("UP_NickInsurance_GetModel", parameters, ds);
            else
                ds = Common.DbHelper.RunProcedureDaSet("UP_NickInsurance_GetModel", parameters, "ds");
            // Only the first row is read, and any further rows are ignored.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model.ID = ds.Tables[0].Rows[0]["ID"].ToString();
                model.CardNo = ds.Tables[0].Rows[0]["CardNo"].ToString();
                // A DBNull column converts to "", so each empty-string check skips null values and
                // leaves the entity's default in place instead of calling a Parse method on empty
                // text.
                if (ds.Tables[0].Rows[0]["SumFee"].ToString() != "")
                {
                    model.SumFee = decimal.Parse(ds.Tables[0].Rows[0]["SumFee"].ToString());
                }
                if (ds.Tables[0].Rows[0]["DiscountFee"].ToString() != "")
                {
                    model.DiscountFee = decimal.Parse(ds.Tables[0].Rows[0]["DiscountFee"].ToString());
                }
                if (ds.Tables[0].Rows[0]["IsNick"].ToString() != "")
                {
                    // A bit column read as bool prints as "True", which lowercases to "true". The
                    // text "1" is also accepted, and any other non-empty text sets false.
                    if ((ds.Tables[0].Rows[0]["IsNick"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsNick"].ToString().ToLower() == "true"))
                    {
                        model.IsNick = true;
                    }
                    else
                    {
                        model.IsNick = false;
                    }
                }
                if (ds.Tables[0].Rows[0]["InsuranceAmount"].ToString() != "")
                {
                    model.InsuranceAmount = decimal.Parse(ds.Tables[0].Rows[0]["InsuranceAmount"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BalanceAmount"].ToString() != "")
                {
                    model.BalanceAmount = decimal.Parse(ds.Tables[0].Rows[0]["BalanceAmount"].ToString());
                }
                if (ds.Tables[0].Rows[0]["Maturity"].ToString() != "")
                {
                    // DateTime.Parse reads the text form of the column using the current culture.
                    model.Maturity = DateTime.Parse(ds.Tables[0].Rows[0]["Maturity"].ToString());
                }
                // Null Sales or Creator values become empty strings rather than null.
                model.Sales = ds.Tables[0].Rows[0]["Sales"].ToString();
                model.Creator = ds.Tables[0].Rows[0]["Creator"].ToString();
                if (ds.Tables[0].Rows[0]["CreateDate"].ToString() != "")
                {
                    model.CreateDate = DateTime.Parse(ds.Tables[0].Rows[0]["CreateDate"].ToString());
                }
                return model;
            }
            else
            {
                // Callers must handle null when no record matches the ID.
                return null;
            }
        }
        /// <summary>
        /// 查询保险信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // The filter text is passed as one quoted argument to UP_NickInsurance_GetModel.
            // Quotes are doubled, so a'b becomes 'a''b', and a null filter sends ''.
            strSql.Append("exec UP_NickInsurance_GetModel " + "'" + (strWhere ?? string.Empty).Replace("'", "''") + "'");

            DataSet ds = new DataSet();
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = Common.DbHelper.Query(strSql.ToString());
            return ds;
        }
        #endregion  BasicMethod
    }
}
