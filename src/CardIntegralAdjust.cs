/*
 * Reads and writes card point-adjustment records through the UP_CardIntegralAdjust_* stored
 * procedures and lists them from the VIEW_CardIntegralAdjust view. Every method checks
 * CommonFunction.DataBaseConnectionType. It sends the same parameters or SQL text to DbHelper3
 * when that equals "2" and to DbHelper otherwise, so a changed parameter or procedure name has to
 * be changed in both branches. Add and Delete write a line through CommonFunction.WriteLog after
 * the database call, and Update writes none. GetList limits its rows to the current organisation
 * unless all-shop rights are set or the user is in the super-administrator group.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:CardIntegralAdjust
	/// </summary>
	public class CardIntegralAdjust
	{
        

		public CardIntegralAdjust()
		{}
		#region  BasicMethod
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Member.MemberModel.CardIntegralAdjust model)
		{
			int rowsAffected = 0;
			// The assignments below index this array by position, so a new parameter has to go
			// both into the array and to the matching index; OID sits last, at index 8.
			SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int,4),
					new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
					new SqlParameter("@Integral", SqlDbType.Decimal),
					new SqlParameter("@AdjustType", SqlDbType.NVarChar,50),
					new SqlParameter("@Reason", SqlDbType.NVarChar,50),
					new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CreatorId", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,50),
                    new SqlParameter("@OID",SqlDbType.Int)};
			parameters[0].Value = model.ID;
			parameters[1].Value = model.CardNo;
			parameters[2].Value = model.Integral;
			parameters[3].Value = model.AdjustType;
			parameters[4].Value = model.Reason;
			parameters[5].Value = model.CreateDate;
			parameters[6].Value = model.CreatorId;
			parameters[7].Value = model.Remark;
            parameters[8].Value = model.OID;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // The value returned by the procedure call is written into model.ID, so the
                // caller's model carries it, and the same number is the method's result.
                model.ID = DbHelper3.RunProcedure("UP_CardIntegralAdjust_ADD", parameters);
            }
            else model.ID = DbHelper.RunProcedure("UP_CardIntegralAdjust_ADD", parameters, rowsAffected);
            // The log line is written only after the insert call returns, so if that call throws,
            // no entry is made.
            CommonFunction.WriteLog("新增调整积分信息,会员卡号:" + model.CardNo + ",调整类型:" + model.AdjustType + ",调整积分:" + model.Integral + ",原因:" + model.Reason, "会员卡管理");

			return model.ID;
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Member.MemberModel.CardIntegralAdjust model)
		{
			int rowsAffected = 0;
			// This array has eight entries and no @OID, unlike Add, so the model's OID is not sent
			// on update.
			SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int,4),
					new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
					new SqlParameter("@Integral", SqlDbType.Int,4),
					new SqlParameter("@AdjustType", SqlDbType.NVarChar,50),
					new SqlParameter("@Reason", SqlDbType.NVarChar,50),
					new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
					new SqlParameter("@CreatorId", SqlDbType.NVarChar,50),
					new SqlParameter("@Remark", SqlDbType.NVarChar,50)};
			parameters[0].Value = model.ID;
			parameters[1].Value = model.CardNo;
			parameters[2].Value = model.Integral;
			parameters[3].Value = model.AdjustType;
			parameters[4].Value = model.Reason;
			parameters[5].Value = model.CreateDate;
			parameters[6].Value = model.CreatorId;
			parameters[7].Value = model.Remark;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_CardIntegralAdjust_Update", parameters);
            }
            else DbHelper.RunProcedure("UP_CardIntegralAdjust_Update", parameters, rowsAffected);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int ID)
		{
			int rowsAffected = 0;
			SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int,4)			};
			parameters[0].Value = ID;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_CardIntegralAdjust_Delete", parameters);
            }
            else DbHelper.RunProcedure("UP_CardIntegralAdjust_Delete", parameters, rowsAffected);
            CommonFunction.WriteLog("删除调整积分记录,记录ID:" + ID, "会员卡管理");
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.CardIntegralAdjust GetModel(int ID)
		{
			
			SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int)			};
			parameters[0].Value = ID;

			Member.MemberModel.CardIntegralAdjust model=new Member.MemberModel.CardIntegralAdjust();
			DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("UP_CardIntegralAdjust_GetModel", parameters, ds);
            }
            else ds = DbHelper.RunProcedureDaSet("UP_CardIntegralAdjust_GetModel", parameters, "ds");
			// Only the first row of the first table is read, and with no rows the method returns
			// null rather than an empty model.
			if(ds.Tables[0].Rows.Count>0)
			{
				model.CardNo=ds.Tables[0].Rows[0]["CardNo"].ToString();
				// A database NULL becomes an empty string through ToString, so this check leaves
				// Integral at its default instead of handing empty text to int.Parse; CreateDate
				// is guarded the same way below.
				if(ds.Tables[0].Rows[0]["Integral"].ToString()!="")
				{
                    model.Integral = int.Parse(ds.Tables[0].Rows[0]["Integral"].ToString());
				}
				model.AdjustType=ds.Tables[0].Rows[0]["AdjustType"].ToString();
				model.Reason=ds.Tables[0].Rows[0]["Reason"].ToString();
				model.Remark=ds.Tables[0].Rows[0]["Remark"].ToString();
				if(ds.Tables[0].Rows[0]["CreateDate"].ToString()!="")
				{
					model.CreateDate=DateTime.Parse(ds.Tables[0].Rows[0]["CreateDate"].ToString());
				}
				model.CreatorId=ds.Tables[0].Rows[0]["CreatorId"].ToString();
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
			// The 1=1 condition lets each later filter be appended with a leading and, whether or
			// not strWhere is empty.
			strSql.Append("\tSELECT * from VIEW_CardIntegralAdjust where 1=1");
			// strWhere is raw SQL text added as is and must not be null, since Trim would throw;
			// for example CardNo='A1' with OrgID 3 and no all-shop rights yields a query ending in
			// where 1=1 and CardNo='A1' and OID=3.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" and "+strWhere);
			}
            if (!CommonFunction.OperateAllShops && CommonFunction.UserGroup != "超级管理员")
            {
                strSql.Append(" and OID=" + CommonFunction.OrgID.ToString());
            }
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(strSql.ToString(), ds);
            }
            else ds = DbHelper.Query(strSql.ToString());
            return ds;
		}





		#endregion  BasicMethod
	}
}
