/*
 * Manages employee records. It reads rows from an Excel sheet for bulk import, checks whether an
 * ID exists, and adds, updates and deletes through UP_EmployeeInfo_* stored procedures. It also
 * loads one employee into a model and lists employees from VIEW_EmployeeInfo. Each write picks
 * DbHelper3 when DataBaseConnectionType is "2" and DbHelper otherwise, then records a log entry
 * through CommonFunction.WriteLog under the 客户管理 category. Add and Add_baobao call Exists first
 * and return false without inserting when the ID is already present.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Data.OleDb;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:EmployeeInfo
	/// </summary>
	public class EmployeeInfo
	{
		public EmployeeInfo()
        {}

        #region Excel
        /// <summary>
        /// 批量导入EXCEL
        /// </summary>
        /// <returns></returns>
        public DataTable GetImportList(string filename)
        {
            DataTable dt = new DataTable();
            // The Jet 4.0 provider with Excel 8.0 properties reads .xls workbooks. The file path
            // goes straight into the connection string, and rows come from the worksheet named
            // 员工资料.
            string strConn = "Provider = Microsoft.Jet.OLEDB.4.0;Data Source=" + filename + ";Extended Properties=Excel 8.0;";
            OleDbConnection myConn = new OleDbConnection(strConn);

            string sql = "Select * FROM [员工资料$]";            
            try
            {

                // finally closes the connection whether the fill succeeds or throws. An
                // OleDbException is passed on to the caller and no table is returned.
                myConn.Open();
                OleDbDataAdapter myCmd = new OleDbDataAdapter(sql, myConn);
                myCmd.Fill(dt);
            }
            catch (OleDbException ex) { throw ex; }
            finally
            {
                myConn.Close();
            }
            return dt;
        }
        #endregion

        #region 是否存在该记录
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string EmployeeID)
        {
            int iRowsAffected = 0;
            SqlParameter[] parameters = { new SqlParameter("@EmployeeID",SqlDbType.VarChar,50) };
            parameters[0].Value = EmployeeID;
            int n = -1;
            // Exists is true only when the helper returns exactly 1 for UP_EmployeeInfo_Exists; 0,
            // -1 or any other value reads as absent. On the DbHelper path the returned value is
            // compared, not iRowsAffected.
            if (CommonFunction.DataBaseConnectionType == "2")
                n = DbHelper3.RunProcedure("UP_EmployeeInfo_Exists", parameters);//调用存储过程返回记录
            else
                n = DbHelper.RunProcedure("UP_EmployeeInfo_Exists", parameters, out iRowsAffected);
            if (n == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region  增加一条数据
        public bool Add(Member.MemberModel.EmployeeInfo model)
        {
            int iRowsAffected = 0;
            // The twelve parameters are matched by position with the assignments below. Adding or
            // reordering one means changing both lists; Update repeats the same layout.
            SqlParameter[] parameters = {
					new SqlParameter("@EmployeeID", SqlDbType.NVarChar,50),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@EmployeeName", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@Phone", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Headship", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@line", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                    new SqlParameter("@WorkState", SqlDbType.VarChar,50)
                    };
            parameters[0].Value = model.EmployeeID;
            parameters[1].Value = model.OID;
            parameters[2].Value = model.EmployeeName;
            parameters[3].Value = model.Sex;
            parameters[4].Value = model.Phone;
            parameters[5].Value = model.Department;
            parameters[6].Value = model.Headship;
            parameters[7].Value = model.Email;
            parameters[8].Value = model.line;
            parameters[9].Value = model.Mobile;
            parameters[10].Value = model.Remark;
            parameters[11].Value = model.WorkState;
            // The insert runs only for a new EmployeeID; an existing one returns false with
            // nothing written or logged. True is returned once the call completes without an
            // exception, and the affected row count is not checked.
            if (!Exists(model.EmployeeID))
            {
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery("UP_EmployeeInfo_ADD", parameters);
                }
                else
                {
                    DbHelper.RunProcedure("UP_EmployeeInfo_ADD", parameters, out iRowsAffected);
                }
                #region 记录日志
                // The log line records name, sex, phone, department, email, mobile, the work
                // state's display text and remark. EmployeeID, Headship and line are not included.
                Common.CommonFunction.WriteLog("新增员工资料,员工姓名:" + model.EmployeeName + ",性别:" + model.Sex + ",电话:" + model.Phone + ",部门:" + model.Department + ",Email:" + model.Email + ",手机号码:" + model.Mobile + ",工作状态:" + model.WorkStateString + ",备注:" + model.Remark, "客户管理");
                #endregion
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region  增加一条数据
        public bool Add_baobao(Member.MemberModel.EmployeeInfo model)
        {
            int iRowsAffected = 0;
            // Same as Add plus a thirteenth parameter, @EmployeeCard, taken from EmployeeCardNo
            // and sent to the same UP_EmployeeInfo_ADD procedure.
            SqlParameter[] parameters = {
					new SqlParameter("@EmployeeID", SqlDbType.NVarChar,50),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@EmployeeName", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@Phone", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Headship", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@line", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                    new SqlParameter("@WorkState", SqlDbType.VarChar,50),
                    new SqlParameter("@EmployeeCard", SqlDbType.VarChar,50),};
            parameters[0].Value = model.EmployeeID;
            parameters[1].Value = model.OID;
            parameters[2].Value = model.EmployeeName;
            parameters[3].Value = model.Sex;
            parameters[4].Value = model.Phone;
            parameters[5].Value = model.Department;
            parameters[6].Value = model.Headship;
            parameters[7].Value = model.Email;
            parameters[8].Value = model.line;
            parameters[9].Value = model.Mobile;
            parameters[10].Value = model.Remark;
            parameters[11].Value = model.WorkState;
            parameters[12].Value = model.EmployeeCardNo;
            // The duplicate check, return values and log text match Add; the card number does not
            // appear in the log.
            if (!Exists(model.EmployeeID))
            {
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery("UP_EmployeeInfo_ADD", parameters);
                }
                else
                {
                    DbHelper.RunProcedure("UP_EmployeeInfo_ADD", parameters, out iRowsAffected);
                }
                #region 记录日志
                Common.CommonFunction.WriteLog("新增员工资料,员工姓名:" + model.EmployeeName + ",性别:" + model.Sex + ",电话:" + model.Phone + ",部门:" + model.Department + ",Email:" + model.Email + ",手机号码:" + model.Mobile + ",工作状态:" + model.WorkStateString + ",备注:" + model.Remark, "客户管理");
                #endregion
                return true;
            }
            else
            {
                return false;
            }

        }
        #endregion

        #region 更新数据
        public void Update(Member.MemberModel.EmployeeInfo model)
        {
            int iRowsAffected = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@EmployeeID", SqlDbType.NVarChar,50),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@EmployeeName", SqlDbType.NVarChar,50),
					new SqlParameter("@Sex", SqlDbType.NVarChar,1),
					new SqlParameter("@Phone", SqlDbType.NVarChar,50),
					new SqlParameter("@Department", SqlDbType.NVarChar,50),
					new SqlParameter("@Headship", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@line", SqlDbType.NVarChar,50),
					new SqlParameter("@Mobile", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                    new SqlParameter("@WorkState", SqlDbType.VarChar,50)
                    };
            parameters[0].Value = model.EmployeeID;
            parameters[1].Value = model.OID;
            parameters[2].Value = model.EmployeeName;
            parameters[3].Value = model.Sex;
            parameters[4].Value = model.Phone;
            parameters[5].Value = model.Department;
            parameters[6].Value = model.Headship;
            parameters[7].Value = model.Email;
            parameters[8].Value = model.line;
            parameters[9].Value = model.Mobile;
            parameters[10].Value = model.Remark;
            parameters[11].Value = model.WorkState;
            // No existence check is made here; the same log text as Add is written after the call.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_EmployeeInfo_Update", parameters);
            }
            else
            {
                DbHelper.RunProcedure("UP_EmployeeInfo_Update", parameters, out iRowsAffected);
            }
            #region 记录日志
            Common.CommonFunction.WriteLog("新增员工资料,员工姓名:" + model.EmployeeName + ",性别:" + model.Sex + ",电话:" + model.Phone + ",部门:" + model.Department + ",Email:" + model.Email + ",手机号码:" + model.Mobile + ",工作状态:" + model.WorkStateString + ",备注:" + model.Remark, "客户管理");
            #endregion
        }
        #endregion

        #region 删除数据一条数据
        public void Delete(string EmployeeID, int OID)
        {
            int iRowsAffected = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@EmployeeID", SqlDbType.VarChar,50),
					new SqlParameter("@OID", SqlDbType.Int)};
            parameters[0].Value = EmployeeID;
            parameters[1].Value = OID;

            // The log entry is written after the call whatever it affected; an exception from the
            // helper skips it.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_EmployeeInfo_Delete", parameters);
            else
                DbHelper.RunProcedure("UP_EmployeeInfo_Delete", parameters, out iRowsAffected);
            #region 记录日志
            Common.CommonFunction.WriteLog("删除员工资料记录,员工编号:" + EmployeeID + "员工所属分店编号:" + OID.ToString(), "客户管理");
            #endregion
        }
        #endregion

        #region 获取数据实体类
        /// <summary>
        /// 获得数据实体
        /// </summary>
        public Member.MemberModel.EmployeeInfo GetModel(string EmployeeID, int OID)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@EmployeeID", SqlDbType.NVarChar,50),
					new SqlParameter("@OID", SqlDbType.Int)};
            parameters[0].Value = EmployeeID;
            parameters[1].Value = OID;
            Member.MemberModel.EmployeeInfo model = new Member.MemberModel.EmployeeInfo();
            DataSet ds = new DataSet();
            // The DbHelper branch calls RunProcedureDaSet with the table name "ds", while
            // DbHelper3 fills the DataSet passed in.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_EmployeeInfo_GetModel", parameters, ds);//调用存储过程返回记录
            else
                ds = DbHelper.RunProcedureDaSet("UP_EmployeeInfo_GetModel", parameters, "ds");
            // Only the first returned row is read; with no rows the method returns null rather
            // than an empty model.
            if (ds.Tables[0].Rows.Count > 0)
            {

                model.EmployeeID = ds.Tables[0].Rows[0]["EmployeeID"].ToString();
                // OID is parsed only when non-empty, so a NULL OID leaves the model's initial
                // value, and a non-numeric value makes int.Parse throw. Other columns are copied
                // as strings, with NULL becoming an empty string. EmployeeCardNo is not set here.
                if (ds.Tables[0].Rows[0]["OID"].ToString() != "")
                {
                    model.OID = int.Parse(ds.Tables[0].Rows[0]["OID"].ToString());
                }
                model.EmployeeName = ds.Tables[0].Rows[0]["EmployeeName"].ToString();
                model.Sex = ds.Tables[0].Rows[0]["Sex"].ToString();
                model.Phone = ds.Tables[0].Rows[0]["Phone"].ToString();
                model.Department = ds.Tables[0].Rows[0]["Department"].ToString();
                model.Headship = ds.Tables[0].Rows[0]["Headship"].ToString();
                model.Email = ds.Tables[0].Rows[0]["Email"].ToString();
                model.line = ds.Tables[0].Rows[0]["line"].ToString();
                model.Mobile = ds.Tables[0].Rows[0]["Mobile"].ToString();
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                model.WorkState = ds.Tables[0].Rows[0]["WorkState"].ToString();
                return model;
            }
            else
            {
                return null;
            }
         }
        #endregion

        #region 获得数据列表
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from VIEW_EmployeeInfo ");
            // Users limited to their own shop get Where OID=<current OrgID>, with strWhere joined
            // by and; others get strWhere alone after where. With OrgID 5 and strWhere
            // Department='A', the limited form is select * from VIEW_EmployeeInfo  Where OID=5 and
            // Department='A'. An empty strWhere adds nothing beyond the shop filter, and a null
            // one throws on Trim.
            if (CommonFunction.OperateAllShops == false && CommonFunction.UserGroup != "超级管理员")
            {
                strSql.Append(" Where OID=" + CommonFunction.OrgID);
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }
            else
            {
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" where " + strWhere);
                }
            }
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }
        #endregion
    }
}
