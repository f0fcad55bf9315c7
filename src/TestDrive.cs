/*
 * Maintains test-drive cards linked to members. It checks whether a card number exists, adds,
 * updates and deletes a card through stored procedures, loads one card into a model, and lists
 * cards joined with member data. Most methods use DbHelper3 when
 * CommonFunction.DataBaseConnectionType is "2" and DbHelper otherwise, reading the first table or
 * its first cell. Add and Update return the procedure's own text result. Dates travel as strings
 * in the model, and Add and Update convert them differently.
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
    /// Class TestDrive 试驾卡信息维护
    /// </summary>
    public class TestDrive
    {
        public TestDrive()
        { }

        /// <summary>
        /// 判断数据是否已经存在
        /// </summary>
        public bool Exists(string TestDriveCardNo)
        {
            // @CardNo is VarChar(30) here and in Update, Delete and GetModel, while Add declares
            // it as VarChar(90).
            SqlParameter[] Parameters = {
                        new SqlParameter("@CardNo", SqlDbType.VarChar,30)			};
            Parameters[0].Value = TestDriveCardNo;

            int i = -1;
            if (CommonFunction.DataBaseConnectionType == "2")
                i = int.Parse(DbHelper3.ExecuteScalar("USP_TestDrive_Exists", Parameters));
            else
                i = int.Parse(DbHelper.RunProcedureDataSet("USP_TestDrive_Exists", Parameters, "TestDrive").Tables[0].Rows[0][0].ToString());

            // Only a scalar of exactly 1 counts as existing; 0, 2 or any other number gives false,
            // and non-numeric text makes int.Parse throw.
            if (i == 1)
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
        public string Add(MemberModel.TestDrive model)
        {
            SqlParameter[] parameters = {
                        new SqlParameter("@MemberID", SqlDbType.VarChar,50),
						new SqlParameter("@CardNo", SqlDbType.VarChar,90),
						new SqlParameter("@State", SqlDbType.Int,4),
						new SqlParameter("@Creator", SqlDbType.VarChar,50),
                        new SqlParameter("@BeginDate", SqlDbType.VarChar,20),
                        new SqlParameter("@EndDate", SqlDbType.VarChar,20)};
            parameters[0].Value = model.MemberID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.State;
            parameters[3].Value = CommonFunction.UserID;
            // Dates are sent as text. The default-date forms 0001-01-01 and 0001-1-1 are rewritten
            // to the word null, so "0001-01-01" becomes "null". A null date string throws at
            // Replace.
            parameters[4].Value = model.BeginDate.Replace("0001-01-01", "null").Replace("0001-1-1", "null");
            parameters[5].Value = model.EndDate.Replace("0001-01-01", "null").Replace("0001-1-1", "null");

            string result = string.Empty;
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteScalar("USP_TestDrive_ADD", parameters);
            else
                result = DbHelper.RunProcedureDataSet("USP_TestDrive_ADD", parameters, "TestDrive").Tables[0].Rows[0][0].ToString();
            // A log entry is written only when the result contains the literal searched for. The
            // text is returned unchanged either way, so callers must inspect it themselves.
            if (result.IndexOf("成功") > -1)
            {
                CommonFunction.WriteLog("新增试驾卡信息," +
                        "客户编号:" + model.MemberID +
                        ",试驾卡号:" + model.CardNo +
                        ",开始日期:" + model.BeginDate +
                        ",结束日期:" + model.EndDate +
                        "新增人员:" + CommonFunction.UserID,
                        "新增试驾卡卡号资料"
                  );
            }
            return result;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public string Update(MemberModel.TestDrive model)
        {
            SqlParameter[] parameters = {
						new SqlParameter("@MemberID", SqlDbType.VarChar,50),
						new SqlParameter("@CardNo", SqlDbType.VarChar,30),
						new SqlParameter("@State", SqlDbType.Int,4),
						new SqlParameter("@Modifier", SqlDbType.VarChar,50),
                        new SqlParameter("@BeginDate", SqlDbType.DateTime),
						new SqlParameter("@EndDate", SqlDbType.DateTime),
                        new SqlParameter("@OldCardNo",SqlDbType.VarChar,30),
                        new SqlParameter("@Computer",SqlDbType.VarChar,50)};
            parameters[0].Value = model.MemberID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.State;
            parameters[3].Value = CommonFunction.UserID;
            // Unlike Add, an empty or null date becomes DBNull. Any other text goes through
            // Convert.ToDateTime, which throws FormatException on text it cannot parse.
            parameters[4].Value = string.IsNullOrEmpty(model.BeginDate) ? (object)DBNull.Value : Convert.ToDateTime(model.BeginDate);
            parameters[5].Value = string.IsNullOrEmpty(model.EndDate) ? (object)DBNull.Value : Convert.ToDateTime(model.EndDate);
            // @OldCardNo takes the model's OldTDCardNo alongside the new CardNo, and @Computer
            // records Environment.MachineName.
            parameters[6].Value = model.OldTDCardNo;
            parameters[7].Value = System.Environment.MachineName;

            string result = string.Empty;
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteScalar("USP_TestDrive_Update", parameters);
            else
                result = DbHelper.RunProcedureDataSet("USP_TestDrive_Update", parameters, "TestDrive").Tables[0].Rows[0][0].ToString();

            return result;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(MemberModel.TestDrive model)
        {
            int cnt = 0;

            SqlParameter[] Parameters = { 
                        new SqlParameter("@CardNo", SqlDbType.VarChar,30)			};
            Parameters[0].Value = model.CardNo;

            // This call always goes to DbHelper.RunProcedure, with cnt passed as 0. The deletion
            // is logged only when the returned value is 0.
            int executeResult = DbHelper.RunProcedure("USP_TestDrive_Delete", Parameters, cnt);
            if (executeResult == 0)
            {
                CommonFunction.WriteLog("删除试驾卡信息," +
                        "客户编号:" + model.MemberID +
                        ",试驾卡号:" + model.CardNo,
                        "删除试驾卡卡号资料"
                  );
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public MemberModel.TestDrive GetModel(string TestDriveCardNo)
        {

            SqlParameter[] Parameters ={
				new SqlParameter("@CardNo", SqlDbType.VarChar,30)			};
            Parameters[0].Value = TestDriveCardNo;

            MemberModel.TestDrive model = new MemberModel.TestDrive();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_TestDrive_GetModel", Parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("UP_TestDrive_GetModel", Parameters, "TestDrive");

            // An empty first table returns null, so callers must check for null before using the
            // model.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model.ID = ds.Tables[0].Rows[0]["ID"].ToString();
                // MemberID is parsed without a check, so an empty value makes int.Parse throw. The
                // later columns are tested against "" because DBNull.ToString() yields an empty
                // string, and skipped columns keep the model's defaults.
                model.MemberID = int.Parse(ds.Tables[0].Rows[0]["MemberID"].ToString());
                model.CardNo = ds.Tables[0].Rows[0]["CardNo"].ToString();
                if (ds.Tables[0].Rows[0]["State"].ToString() != "")
                {
                    model.State = int.Parse(ds.Tables[0].Rows[0]["State"].ToString());
                }
                model.Creator = ds.Tables[0].Rows[0]["Creator"].ToString();
                if (ds.Tables[0].Rows[0]["CreateTime"].ToString() != "")
                {
                    model.CreateTime = DateTime.Parse(ds.Tables[0].Rows[0]["CreateTime"].ToString());
                }
                model.Modifier = ds.Tables[0].Rows[0]["Modifier"].ToString();
                if (ds.Tables[0].Rows[0]["ModifyTime"].ToString() != "")
                {
                    model.ModifyTime = DateTime.Parse(ds.Tables[0].Rows[0]["ModifyTime"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BeginDate"].ToString() != "")
                {
                    // BeginDate and EndDate are copied as their ToString() text rather than
                    // parsed.
                    model.BeginDate = ds.Tables[0].Rows[0]["BeginDate"].ToString();
                }
                if (ds.Tables[0].Rows[0]["EndDate"].ToString() != "")
                {
                    model.EndDate = ds.Tables[0].Rows[0]["EndDate"].ToString();
                }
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
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // The right join keeps every CardInfo row that has a Member, even without a test-drive
            // card. For such rows the td columns are null, and isnull turns a missing State into
            // 0.
            strSql.Append("select td.ID,td.CardNo as TestDriveCardNo,isnull(td.State,0) as state,td.Creator,td.CreateTime,td.Modifier,td.ModifyTime,td.BeginDate,td.EndDate, ");
            strSql.Append(" m.FirstName+LastName as MemberName ,");
            strSql.Append("ci.MemberID,ci.CardNo ");
            strSql.Append(" FROM TestDrive td right join CardInfo ci on td.memberid=ci.memberid ");
            strSql.Append(" inner join Member m on ci.memberid=m.memberid ");
            // strWhere is appended after " where " as given. An empty or blank string lists all
            // rows, and null throws at Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }

    }
}
