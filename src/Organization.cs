/*
 * Stores and reads branch records through the UP_Organization_* procedures, and runs ad-hoc SQL
 * for lists, monthly statistics and work-state rows. Each method uses DbHelper3 when
 * DataBaseConnectionType is "2" and DbHelper otherwise. Add, Update and Delete log under "分店管理"
 * after the database call returns. GetModel turns the first returned row into a
 * MemberModel.Organization, or returns null. GetStatisticalData sends four SELECT statements in
 * one batch, so its DataSet holds four monthly tables for one organization.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace Member.MemberDAL
{
    /// <summary>
    /// 机构管理数据访问类
    /// </summary>
    public class Organization
    {
        public Organization()
        { }

        #region  BasicMethod
        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="OrganizationID">机构编号</param>
        /// <returns>true表示已经存在</returns>
        public bool Exists(int OrganizationID)
        {
            // The timeout is passed only on the DbHelper path, because the DbHelper3 overload
            // takes none.
            int cmdTimeout = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@OrganizationID", SqlDbType.Int,4)
					};
            parameters[0].Value = OrganizationID;

            int result = -1;


            if (Common.CommonFunction.DataBaseConnectionType == "2")
                result = Common.DbHelper3.RunProcedure("UP_Organization_Exists", parameters);
            else
                result = Common.DbHelper.RunProcedure("UP_Organization_Exists", parameters, cmdTimeout);

            // Only a result of exactly 1 means the organization exists. The initial -1 or any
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
        public int Add(MemberModel.Organization model)
        {
            int cmdTimeout = 0;
            // There are eighteen parameters, and the assignments below use indices 0 to 17 in this
            // exact order. Add and Update share this list, so both must change together.
            SqlParameter[] parameters = {
					new SqlParameter("@OrganizationID", SqlDbType.Int,4),
                    new SqlParameter("@OrganizationName", SqlDbType.NVarChar,50),
					new SqlParameter("@OrganizationType", SqlDbType.NVarChar,50),
					new SqlParameter("@Address", SqlDbType.NVarChar,50),
					new SqlParameter("@City", SqlDbType.NVarChar,50),
                    new SqlParameter("@Province", SqlDbType.NVarChar,50),
                     new SqlParameter("@Country", SqlDbType.NVarChar,50),
					new SqlParameter("@ContactPerson", SqlDbType.NVarChar,50),
					new SqlParameter("@Position", SqlDbType.NVarChar,50),
					new SqlParameter("@Phone", SqlDbType.NVarChar,50),
					new SqlParameter("@Fax", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@PostalCode", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,150),
                    new SqlParameter("@IsHomeOffice",SqlDbType.Bit),
                    new SqlParameter("@BeginTime", SqlDbType.VarChar,50),
                    new SqlParameter("@EndTime", SqlDbType.VarChar,50),
                    new SqlParameter("@Area",SqlDbType.NVarChar,50)
            };

            // The caller's OrganizationID is sent even on add, but it is overwritten by the
            // procedure's return value afterwards.
            parameters[0].Value = model.OrganizationID;
            parameters[1].Value = model.OrganizationName;
            parameters[2].Value = model.OrganizationType;
            parameters[3].Value = model.Address;
            parameters[4].Value = model.City;
            parameters[5].Value = model.Province;
            // On add, a null Country is sent as "中国". Update sends Country as it is, null
            // included.
            parameters[6].Value = model.Country==null?"中国":model.Country;
            parameters[7].Value = model.ContactPerson;
            parameters[8].Value = model.Position;
            parameters[9].Value = model.Phone;
            parameters[10].Value = model.Fax;
            parameters[11].Value = model.Email;
            parameters[12].Value = model.PostalCode;
            parameters[13].Value = model.Remark;
            parameters[14].Value = model.IsHomeOffice;
            parameters[15].Value = model.BeginTime;
            parameters[16].Value = model.EndTime;
            parameters[17].Value = model.Area;

            // The procedure's integer result becomes the model's OrganizationID. The caller's
            // object therefore carries the new key, and the same value is returned.
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                model.OrganizationID = Common.DbHelper3.RunProcedure("UP_Organization_ADD", parameters);
            else
                model.OrganizationID = Common.DbHelper.RunProcedure("UP_Organization_ADD", parameters, cmdTimeout);

            // The log reads model.Country, which stays null when the default was applied only to
            // the parameter. In that case it concatenates as empty text. Area appears in the log,
            // but OrganizationType and Position do not.
            Common.CommonFunction.WriteLog("新增分店,分店名称:" + model.OrganizationName + ",地址:" + model.Address + ",城市:" + model.City + ",省份:" + model.Province + ",所属城区：" + model.Area + ",国家:" + model.Country + ",联系人:" + model.ContactPerson + ",电话:" + model.Phone + ",传真机:" + model.Fax + ",Email:" + model.Email + ",邮政编码:" + model.PostalCode + ",备注:" + model.Remark + ",是否总店:" + ((model.IsHomeOffice) ? "是" : "否") + ",开始时间:" + model.BeginTime + ",结束时间:" + model.EndTime, "分店管理");
            return model.OrganizationID;
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(MemberModel.Organization model)
        {
            int cmdTimeout = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@OrganizationID", SqlDbType.Int,4),
                    new SqlParameter("@OrganizationName", SqlDbType.NVarChar,50),
					new SqlParameter("@OrganizationType", SqlDbType.NVarChar,50),
					new SqlParameter("@Address", SqlDbType.NVarChar,50),
					new SqlParameter("@City", SqlDbType.NVarChar,50),
                    new SqlParameter("@Province", SqlDbType.NVarChar,50),
                     new SqlParameter("@Country", SqlDbType.NVarChar,50),
					new SqlParameter("@ContactPerson", SqlDbType.NVarChar,50),
					new SqlParameter("@Position", SqlDbType.NVarChar,50),
					new SqlParameter("@Phone", SqlDbType.NVarChar,50),
					new SqlParameter("@Fax", SqlDbType.NVarChar,50),
					new SqlParameter("@Email", SqlDbType.NVarChar,50),
					new SqlParameter("@PostalCode", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,150),
                    new SqlParameter("@IsHomeOffice",SqlDbType.Bit),
                    new SqlParameter("@BeginTime", SqlDbType.VarChar,50),
                    new SqlParameter("@EndTime", SqlDbType.VarChar,50),
                    new SqlParameter("@Area",SqlDbType.NVarChar,50)
            };
            parameters[0].Value = model.OrganizationID;
            parameters[1].Value = model.OrganizationName;
            parameters[2].Value = model.OrganizationType;
            parameters[3].Value = model.Address;
            parameters[4].Value = model.City;
            parameters[5].Value = model.Province;
            // Unlike Add, no default replaces a null Country here.
            parameters[6].Value = model.Country;
            parameters[7].Value = model.ContactPerson;
            parameters[8].Value = model.Position;
            parameters[9].Value = model.Phone;
            parameters[10].Value = model.Fax;
            parameters[11].Value = model.Email;
            parameters[12].Value = model.PostalCode;
            parameters[13].Value = model.Remark;
            parameters[14].Value = model.IsHomeOffice;
            parameters[15].Value = model.BeginTime;
            parameters[16].Value = model.EndTime;
            parameters[17].Value = model.Area;
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.ExecuteNonQuery("UP_Organization_Update", parameters);
            else
                Common.DbHelper.RunProcedure("UP_Organization_Update", parameters, cmdTimeout);
            // The same field summary as Add is logged, after the update call returns.
            Common.CommonFunction.WriteLog("修改分店,分店名称:" + model.OrganizationName + ",地址:" + model.Address + ",城市:" + model.City + ",省份:" + model.Province + ",所属城区:" + model.Area + ",国家:" + model.Country + ",联系人:" + model.ContactPerson + ",电话:" + model.Phone + ",传真机:" + model.Fax + ",Email:" + model.Email + ",邮政编码:" + model.PostalCode + ",备注:" + model.Remark + ",是否总店:" + ((model.IsHomeOffice) ? "是" : "否") + ",开始时间:" + model.BeginTime + ",结束时间:" + model.EndTime, "分店管理");
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int OrganizationID)
        {
            int cmdTimeout = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@OrganizationID", SqlDbType.Int,4)
			};
            parameters[0].Value = OrganizationID;

            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.ExecuteNonQuery("UP_Organization_Delete", parameters);
            else
                Common.DbHelper.RunProcedure("UP_Organization_Delete", parameters, cmdTimeout);
            // A delete logs only the numeric ID, because no other details are loaded before the
            // row is removed.
            Common.CommonFunction.WriteLog("删除分店,分店编号:" + OrganizationID, "分店管理");
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public MemberModel.Organization GetModel(int OrganizationID)
        {

            SqlParameter[] parameters = {
					new SqlParameter("@OrganizationID", SqlDbType.Int,4)
			};
            parameters[0].Value = OrganizationID;

            MemberModel.Organization model = new Member.MemberModel.Organization();
            DataSet ds = new DataSet();
            // DbHelper3 fills the DataSet passed in, while DbHelper returns a new DataSet with a
            // table named "ds".
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.RunProcedure("UP_Organization_GetModel", parameters, ds);
            else
                ds = Common.DbHelper.RunProcedureDaSet("UP_Organization_GetModel", parameters, "ds");
            // Only the first row of the first table is mapped. With no rows the method returns
            // null, and the empty model created above is discarded.
            if (ds.Tables[0].Rows.Count > 0)
            {

                // An empty OrganizationID column leaves the model's default value instead of
                // calling int.Parse on empty text.
                if (ds.Tables[0].Rows[0]["OrganizationID"].ToString() != "")
                {
                    model.OrganizationID = int.Parse(ds.Tables[0].Rows[0]["OrganizationID"].ToString());
                }
                // Columns are read by name, so their order here need not follow the parameter
                // order used by Add and Update. A DBNull text column becomes an empty string.
                model.OrganizationName = ds.Tables[0].Rows[0]["OrganizationName"].ToString();
                model.OrganizationType = ds.Tables[0].Rows[0]["OrganizationType"].ToString();
                model.Address = ds.Tables[0].Rows[0]["Address"].ToString();
                model.City = ds.Tables[0].Rows[0]["City"].ToString();
                model.Province = ds.Tables[0].Rows[0]["Province"].ToString();
                model.Area = ds.Tables[0].Rows[0]["Area"].ToString();
                model.Country = ds.Tables[0].Rows[0]["Country"].ToString();
                model.ContactPerson = ds.Tables[0].Rows[0]["ContactPerson"].ToString();
                model.Position = ds.Tables[0].Rows[0]["Position"].ToString();
                model.Phone = ds.Tables[0].Rows[0]["Phone"].ToString();
                model.Fax = ds.Tables[0].Rows[0]["Fax"].ToString();
                model.Email = ds.Tables[0].Rows[0]["Email"].ToString();
                model.PostalCode = ds.Tables[0].Rows[0]["PostalCode"].ToString();
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                // Only the exact text "True" gives true, which is the text form of a bool read
                // from a bit column. "1" or "true" would give false, unlike the looser IsNick
                // check in NickInsurance.
                model.IsHomeOffice = ds.Tables[0].Rows[0]["IsHomeOffice"].ToString() == "True";
                model.BeginTime = ds.Tables[0].Rows[0]["BeginTime"].ToString();
                model.EndTime = ds.Tables[0].Rows[0]["EndTime"].ToString();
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
        public DataSet GetList(string sql)
        {
            // The caller supplies the complete SQL text, and every table it returns is passed
            // back.
            DataSet ds = new DataSet();
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(sql, ds);
            else
                ds = Common.DbHelper.Query(sql);
            return ds;
        }
        #endregion  BasicMethod
        #region 获取月统计数据
        public DataSet GetStatisticalData(string OID)
        {
            #region SQl
            // OID must parse as an integer, or int.Parse throws FormatException. The SQL below
            // embeds the parsed number, not OID's raw text.
            int orgId = int.Parse(OID);
            StringBuilder sb = new StringBuilder();
            // Convert style 120 yields text that starts with yyyy-mm-dd, so varchar(7) keeps only
            // yyyy-mm as the month key. The first table sums DiscountFee from CardConsume for each
            // month.
            sb.AppendLine("select sum(DiscountFee) as DiscountFee,Convert(varchar(7),CreateDate,120) as YearMonth");
            sb.AppendLine("from CardConsume");
            sb.AppendLine("where OID=" + orgId);
            // Year and month are added to the grouping so the order by can sort by them. Each
            // table therefore runs from the oldest month to the newest.
            sb.AppendLine("group by Convert(varchar(7),CreateDate,120),year(CreateDate),Month(CreateDate)");
            sb.AppendLine("order by year(CreateDate),Month(CreateDate)");
            sb.AppendLine("");
            // The second table sums InMoney from CardInMoney per month for the same organization.
            sb.AppendLine("select sum(InMoney) as InMoney,Convert(varchar(7),CreateDate,120) as YearMonth");
            sb.AppendLine("from CardInMoney");
            sb.AppendLine("where OID=" + orgId);
            sb.AppendLine("group by Convert(varchar(7),CreateDate,120),year(CreateDate),Month(CreateDate)");
            sb.AppendLine("order by year(CreateDate),Month(CreateDate)");
            sb.AppendLine("");
            // The third table adds consumption points and adjustment points. Because UNION drops
            // duplicate (Integral, CreateDate) pairs before summing, two 10-point rows with the
            // same timestamp count as 10, not 20.
            sb.AppendLine("select sum(Integral) as Integral,Convert(varchar(7),CreateDate,120) as YearMonth");
            sb.AppendLine("from(select Integral,CreateDate");
            sb.AppendLine("from CardConsume");
            sb.AppendLine("where OID=" + orgId);
            sb.AppendLine("union");
            sb.AppendLine("select Integral,CardIntegralAdjust.CreateDate");
            // The inner joins keep only adjustments whose card links to a CardInfo row and,
            // through it, to a Member row.
            sb.AppendLine("from CardIntegralAdjust inner join CardInfo");
            sb.AppendLine("on CardIntegralAdjust.CardNo=CardInfo.CardNo inner join Member");
            sb.AppendLine("on CardInfo.MemberID=Member.MemberID");
            sb.AppendLine("where CardIntegralAdjust.OID=" + orgId + ") as A");
            sb.AppendLine("group by Convert(varchar(7),CreateDate,120),year(CreateDate),Month(CreateDate)");
            sb.AppendLine("order by year(CreateDate),Month(CreateDate)");
            sb.AppendLine("");
            // The fourth table sums package SalesMoney, matched to this organization's consumption
            // by BillNo and grouped by the package's own CreateDate. A bill that matches several
            // CardConsume rows adds its SalesMoney once per match.
            sb.AppendLine("select sum(SalesMoney) as SalesMoney,Convert(varchar(7),RecordSalesPackage.CreateDate,120) as YearMonth");
            sb.AppendLine("from RecordSalesPackage inner join CardConsume");
            sb.AppendLine("on RecordSalesPackage.BillNo=CardConsume.BillNo");
            sb.AppendLine("where CardConsume.OID=" + orgId);
            sb.AppendLine("group by Convert(varchar(7),RecordSalesPackage.CreateDate,120),year(RecordSalesPackage.CreateDate),Month(RecordSalesPackage.CreateDate)");
            sb.AppendLine("order by year(RecordSalesPackage.CreateDate),Month(RecordSalesPackage.CreateDate)");
            #endregion
            DataSet ds = new DataSet();
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(sb.ToString(), ds);
            else
                ds = Common.DbHelper.Query(sb.ToString());
            return ds;
        }
        #endregion
        #region 工作动态
        public DataTable GetWorkState(string whereString)
        {
            // A non-empty filter is prefixed with " and " so it extends the organization
            // condition. An empty string adds nothing.
            if (whereString != string.Empty)
                whereString = " and " + whereString;
            // A row matches when its ID, minus its last three characters, equals the current
            // OrgID. For example, ID 12005 gives left('12005', 2) = '12', which equals OrgID 12.
            string sql = "select * from WorkStateOperate where left([ID],len([ID])-3)=" + Common.CommonFunction.OrgID + whereString;
            DataTable dt = new DataTable();
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(sql, dt);
            else
                dt = Common.DbHelper.Query(sql).Tables[0];
            return dt;
        }
        /// <summary>
        /// This overload behaves like the one above, but compares against the OID argument instead
        /// of CommonFunction.OrgID.
        /// </summary>
        public DataTable GetWorkState(string whereString, int OID)
        {
            if (whereString != string.Empty)
                whereString = " and " + whereString;
            string sql = "select * from WorkStateOperate where left([ID],len([ID])-3)=" + OID + whereString;
            DataTable dt = new DataTable();
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(sql, dt);
            else
                dt = Common.DbHelper.Query(sql).Tables[0];
            return dt;
        }
        #endregion
    }
}
