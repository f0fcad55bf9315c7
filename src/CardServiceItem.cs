/*
 * Reads and writes the links between card types and service items, each carrying a count of times
 * and an expiry date. Stored procedures handle add, update, delete, single-record lookup and the
 * service-times lookup, while the list query, the delete check and the two extension writes run
 * SQL text supplied or built here. Every method branches on CommonFunction.DataBaseConnectionType:
 * for "2" it calls DbHelper3 with a container to fill, otherwise DbHelper, whose returned result
 * is used instead. Each write then records a log line.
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
	/// 数据访问类:CardServiceItem
	/// </summary>
	public class CardServiceItem
	{
		public CardServiceItem()
		{}

		#region  BasicMethod

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int  Add(Member.MemberModel.CardServiceItem model)
		{
            // Receives the out value of the DbHelper.RunProcedure overload; Add returns rb, not
            // this value.
            int iMaxID = 0;
            
			// Values are assigned by array index below, so the order TypeCode, ServiceItem, Times,
			// Overdue must stay in step with those assignments.
			SqlParameter[] parameters = {
					new SqlParameter("@TypeCode", SqlDbType.Int,4),
					new SqlParameter("@ServiceItem", SqlDbType.Int,4),
					new SqlParameter("@Times", SqlDbType.Int,4),
					new SqlParameter("@Overdue", SqlDbType.SmallDateTime)			};
			parameters[0].Value = model.TypeCode;
			parameters[1].Value = model.ServiceItem;
			parameters[2].Value = model.Times;
			parameters[3].Value = model.Overdue;

            // rb is whatever the chosen helper returns for the add procedure and goes straight
            // back to the caller, so its meaning depends on that helper.
            int rb = 0;

            if (CommonFunction.DataBaseConnectionType == "2")
                rb = DbHelper3.RunProcedure("UP_CardServiceItem_ADD", parameters);
            else
                rb = DbHelper.RunProcedure("UP_CardServiceItem_ADD", parameters, out iMaxID);

            //写入日志
            CommonFunction.WriteLog("新增服务项目,项目名称:" + model.ServiceItem + ",次数:" + model.Times.ToString() + ",过期日期:" + model.Overdue.ToString(), "会员卡管理");            
            return rb;
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Member.MemberModel.CardServiceItem model)
		{
            int iMaxID = 0;
			// Update sends the same four parameters as Add, so the procedure receives the full
			// record.
			SqlParameter[] parameters = {
					new SqlParameter("@TypeCode", SqlDbType.Int,4),
					new SqlParameter("@ServiceItem", SqlDbType.Int,4),
					new SqlParameter("@Times", SqlDbType.Int,4),
					new SqlParameter("@Overdue", SqlDbType.SmallDateTime)};
			parameters[0].Value = model.TypeCode;
			parameters[1].Value = model.ServiceItem;
			parameters[2].Value = model.Times;
			parameters[3].Value = model.Overdue;
            // Under type "2" the update runs through ExecuteNonQuery rather than RunProcedure, and
            // no result is passed back to the caller.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_CardServiceItem_Update", parameters);
            else
                DbHelper.RunProcedure("UP_CardServiceItem_Update", parameters, out iMaxID);

            //写入日志
            CommonFunction.WriteLog("修改服务项目,项目名称:" + model.ServiceItem + ",次数:" + model.Times.ToString() + ",过期日期:" + model.Overdue.ToString(), "会员卡管理");
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int TypeCode,int ServiceItem)
		{
            int iMaxID = 0;
			// Only TypeCode and ServiceItem are sent to the delete procedure.
			SqlParameter[] parameters = {
					new SqlParameter("@TypeCode", SqlDbType.Int,4),
					new SqlParameter("@ServiceItem", SqlDbType.Int,4)			};
			parameters[0].Value = TypeCode;
			parameters[1].Value = ServiceItem;
            // The log entry written afterwards names only TypeCode; ServiceItem is not recorded.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_CardServiceItem_Delete", parameters);
            else
                DbHelper.RunProcedure("UP_CardServiceItem_Delete", parameters, out iMaxID);

            //写入日志
            CommonFunction.WriteLog("删除服务项目,项目代码:" + TypeCode, "会员卡管理");
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.CardServiceItem GetModel(int TypeCode)
		{
			
			// The lookup is by TypeCode alone; only the first returned row is read, so any further
			// rows for the same type are ignored.
			SqlParameter[] parameters = {
					new SqlParameter("@TypeCode", SqlDbType.Int,4)			};
			parameters[0].Value = TypeCode;
					
			// The model is created up front but returned only when a row exists; with no rows the
			// method returns null.
			Member.MemberModel.CardServiceItem model=new Member.MemberModel.CardServiceItem();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardServiceItem_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_CardServiceItem_GetModel", parameters, "ds");
			// Tables[0] is indexed without checking the table count, so the procedure must return
			// at least one result set.
			if(ds.Tables[0].Rows.Count>0)
			{
				// Each column is copied only when its text is non-empty; DBNull gives "" from
				// ToString, so null columns leave the model's default value.
				if(ds.Tables[0].Rows[0]["TypeCode"].ToString()!="")
				{
					model.TypeCode=int.Parse(ds.Tables[0].Rows[0]["TypeCode"].ToString());
                }
				if(ds.Tables[0].Rows[0]["ServiceItem"].ToString()!="")
				{
					model.ServiceItem=int.Parse(ds.Tables[0].Rows[0]["ServiceItem"].ToString());
                }
				if(ds.Tables[0].Rows[0]["Times"].ToString()!="")
				{
					model.Times=int.Parse(ds.Tables[0].Rows[0]["Times"].ToString());
				}
				if(ds.Tables[0].Rows[0]["Overdue"].ToString()!="")
				{
					// Overdue is parsed from the column's string form with DateTime.Parse, which
					// follows the current culture.
					model.Overdue= DateTime.Parse(ds.Tables[0].Rows[0]["Overdue"].ToString());
                }
                // CardTypeName, ItemName and CardLevel must be present in the result, or the
                // column indexer throws.
                if (ds.Tables[0].Rows[0]["CardTypeName"].ToString() != "")
                {
                    model.typecodename = ds.Tables[0].Rows[0]["CardTypeName"].ToString();
                }
                if (ds.Tables[0].Rows[0]["ItemName"].ToString() != "")
                {
                    model.serviceitemName = ds.Tables[0].Rows[0]["ItemName"].ToString();
                }
                if (ds.Tables[0].Rows[0]["CardLevel"].ToString() != "")
                {
                    model.CardLevel = ds.Tables[0].Rows[0]["CardLevel"].ToString();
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
			StringBuilder strSql=new StringBuilder();
            // Left joins keep every CardServiceItem row even when its card type or service item
            // has no match; the joined name columns are then null.
            strSql.Append("select a.TypeCode,b.CardTypeName,CardLevel,ServiceItem,c.ItemName,c.ItemCode,Times,a.Overdue ");
            strSql.Append(" from CardServiceItem a left join CardType b on a.TypeCode=b.TypeCode left join  ServiceItem c on  c.ItemCode=a.ServiceItem ");
            // strWhere is appended verbatim after "where"; a blank or whitespace-only string
            // returns all rows, and null throws on Trim.
            if(strWhere.Trim()!="")
			{
                strSql.Append(" where "+strWhere);
			}
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
			return ds;
		}

        /// <summary>
        /// 根据卡类型和项目编号查找 指定的服务次数
        /// </summary>
        /// <param name="serviceItemID"></param>
        /// <param name="typeCode"></param>
        /// <returns></returns>
        public DataSet GetCardServiceTimes(string serviceItemID, int typeCode)
        {
            // The service item id is sent as an NVarChar string, while the type code is sent as an
            // int.
            SqlParameter[] parameters = {
					new SqlParameter("@ServiceItemId", SqlDbType.NVarChar, 50),
					new SqlParameter("@TypeCode", SqlDbType.Int)           
                                        };
            parameters[0].Value = serviceItemID;
            parameters[1].Value = typeCode;

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("CardServiceTimes_Sel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("CardServiceTimes_Sel", parameters, "CardServiceTimes");
            return ds;
        }
		#endregion  BasicMethod
        #region ExtensionMethod

        /// <summary>
        /// 判断是否可以删除
        /// </summary>
        /// <returns></returns>
        public bool IfCanDelete(string sqlString)
        {
            // The caller's SQL is expected to return a count in the first column of the first row.
            DataTable result = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlString, result);
            else
                result = DbHelper.Query(sqlString).Tables[0];
            // A count above zero gives false, zero or below gives true, and an empty result also
            // gives false. For example, a count of 3 gives false and a count of 0 gives true.
            if (result.Rows.Count > 0)
            {
                if (Convert.ToInt32(result.Rows[0][0]) > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 新增卡的服务
        /// </summary>
        /// <param name="sqlString"></param>
        /// <param name="typeCode"></param>
        /// <param name="serviceItem"></param>
        public void AddCardServiceTimes(string sqlString, string typeCode, string serviceItem)
        {
            // The given SQL runs as-is; typeCode and serviceItem only feed the log message, not
            // the statement.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(sqlString);
            else
                DbHelper.ExecuteSql(sqlString);
            CommonFunction.WriteLog("新增卡服务,卡级别代码:" + typeCode + ",服务项代码:" + serviceItem, "会员管理");
        }

        /// <summary>
        /// 修改服务次数
        /// </summary>
        /// <param name="sqlString"></param>
        /// <param name="typeCode"></param>
        /// <param name="serviceItem"></param>
        public void AlterServiceTime(string sqlString, string typeCode, string serviceItem)
        {
            // As in AddCardServiceTimes, the statement comes entirely from sqlString, and the two
            // codes appear only in the log entry.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(sqlString);
            else
                DbHelper.ExecuteSql(sqlString);
            CommonFunction.WriteLog("修改服务次数,卡级别代码:" + typeCode + ",服务项代码:" + serviceItem, "会员管理");
        }
        #endregion  ExtensionMethod
	}
}
