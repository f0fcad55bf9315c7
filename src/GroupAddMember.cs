/*
 * Keeps the links between members and groups in the GroupAddMember table, where each row is the
 * pair GroupID and MemberID. Single-row methods call the GroupAddMember_* stored procedures with
 * typed parameters. AddDataSet and DeleteDataSet instead build one text batch that runs the add or
 * delete procedure once per DataRow. CommonFunction.DataBaseConnectionType equal to "2" sends
 * every call to DbHelper3, and any other value sends it to DbHelper. GetList builds one of two
 * query shapes, depending on whether the current user is limited to its own organisation.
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
	/// 数据访问类:GroupAddMember
	/// </summary>
	public class GroupAddMember
	{
        

		public GroupAddMember()
		{}
		#region  BasicMethod



		/// <summary>
		/// 获得最大ID
		/// </summary>
		public int GetMaxId()
		{
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // Both branches pass the first value from GroupAddMember_GetMaxId to int.Parse,
                // which throws unless it is integer text.
                return int.Parse(DbHelper3.ExecuteScalar(" execute GroupAddMember_GetMaxId"));
            }
            else return int.Parse(DbHelper.Query(" execute GroupAddMember_GetMaxId").Tables[0].Rows[0][0].ToString());
		}

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int GroupID,int MemberID)
		{
			int rowsAffected = 0;
			SqlParameter[] parameters = {
					new SqlParameter("@GroupID", SqlDbType.Int,4),
					new SqlParameter("@MemberID", SqlDbType.Int,4)			};
			parameters[0].Value = GroupID;
			parameters[1].Value = MemberID;
			int result=-1;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                result = DbHelper3.RunProcedure("GroupAddMember_Exists", parameters);
            }
            else result = DbHelper.RunProcedure("GroupAddMember_Exists", parameters, rowsAffected);
			// Only a result of exactly 1 counts as existing, and zero, a negative number or any
			// other value gives false.
			if(result==1)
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
		public int Add(Member.MemberModel.GroupAddMember model)
		{
			int rowsAffected = 0;
			SqlParameter[] parameters = {
					new SqlParameter("@GroupID", SqlDbType.Int,4),
					new SqlParameter("@MemberID", SqlDbType.Int,4)
                                        };
			parameters[0].Value = model.GroupID;
			parameters[1].Value = model.MemberID;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // The procedure's return value is written into model.MemberID, replacing the
                // member that was passed in, and it is also the value returned.
                model.MemberID = DbHelper3.RunProcedure("GroupAddMember_ADD", parameters);
            }
            else model.MemberID = DbHelper.RunProcedure("GroupAddMember_ADD", parameters, rowsAffected);
			return model.MemberID;
		}
         /// <summary>
        /// 批量GroupAddMember
        /// </summary>
        /// <param name="ds"></param>
        public void AddDataSet(DataSet ds)
        {
            StringBuilder strSql = new StringBuilder();
            // Only the first table is read, and each row appends one statement, so a row with
            // GroupID 5 and MemberID 7 adds ;execute GroupAddMember_ADD  5 , 7 to the batch.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {

                strSql.Append(";execute GroupAddMember_ADD ");              
                // Both values pass through Convert.ToInt32, so only integer text enters the batch,
                // and a DBNull or non-numeric cell throws before anything is sent.
                strSql.Append(" " + Convert.ToInt32(dr["GroupID"]) + " ,");
                strSql.Append(" " + Convert.ToInt32(dr["MemberID"]) + " ");
            }
            // An empty table leaves the builder empty, and then no SQL is sent at all.
            if (strSql.ToString().Length != 0)
            {
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery(strSql.ToString());
                    return;
                }
                else
                    DbHelper.Query(strSql.ToString());
                return;
            }

        }
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Member.MemberModel.GroupAddMember model)
		{
			int rowsAffected = 0;
			SqlParameter[] parameters = {
					new SqlParameter("@GroupID", SqlDbType.Int,4),
					new SqlParameter("@MemberID", SqlDbType.Int,4)};
			parameters[0].Value = model.GroupID;
			parameters[1].Value = model.MemberID;

            // Both keys are sent exactly as they are on the model, and which columns change is
            // left to GroupAddMember_Update.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("GroupAddMember_Update", parameters);
            }
            else DbHelper.RunProcedure("GroupAddMember_Update", parameters, rowsAffected);
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public void Delete(int GroupID,int MemberID)
		{
			int rowsAffected = 0;
			SqlParameter[] parameters = {
					new SqlParameter("@GroupID", SqlDbType.Int,4),
					new SqlParameter("@MemberID", SqlDbType.Int,4)			};
			parameters[0].Value = GroupID;
			parameters[1].Value = MemberID;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("GroupAddMember_Delete", parameters);
            }
            else DbHelper.RunProcedure("GroupAddMember_Delete", parameters, rowsAffected);
		}
                /// <summary>
        /// 批量GroupAddMember
        /// </summary>
        /// <param name="ds"></param>
        public void DeleteDataSet(DataSet ds)
        {
            StringBuilder strSql = new StringBuilder();
            // Builds the same one-statement-per-row batch as AddDataSet, but with
            // GroupAddMember_Delete, so the whole set of pairs reaches the database in a single
            // call.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                
                strSql.Append(";execute GroupAddMember_Delete ");
               
                strSql.Append(" " + Convert.ToInt32(dr["GroupID"]) + " ,");
                strSql.Append(" " + Convert.ToInt32(dr["MemberID"]) + " ");
            }
            if (strSql.ToString().Length != 0)
            {
                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery(strSql.ToString());
                    return;
                }
                else
                    DbHelper.Query(strSql.ToString());
                return;
            }

        }
        /// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.GroupAddMember GetModel(int MemberID)
		{
			SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.Int,4) 
                                        };
			parameters[0].Value = MemberID;

			Member.MemberModel.GroupAddMember model=new Member.MemberModel.GroupAddMember();
			DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("GroupAddMember_GetModel", parameters, ds);
            }
            else ds = DbHelper.RunProcedureDataSet("GroupAddMember_GetModel", parameters, "ds");
            // MemberID is copied from the argument before the row check, and only GroupID is read
            // from the result, from the first row, so any further rows for the member are ignored;
            // with no rows the method returns null.
            model.MemberID = MemberID;
			if(ds.Tables[0].Rows.Count>0)
			{
				if(ds.Tables[0].Rows[0]["GroupID"].ToString()!="")
				{
					model.GroupID=int.Parse(ds.Tables[0].Rows[0]["GroupID"].ToString());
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
            // Restricted users get a join to Member, filtered by OID equal to
            // CommonFunction.OrgID, with strWhere added after and; others query GroupAddMember
            // alone, with strWhere added after where. Member also has a MemberID column, so a
            // strWhere naming it should write GA.MemberID, which resolves in both shapes.
            if (!CommonFunction.OperateAllShops && CommonFunction.UserGroup != "超级管理员")
            {
                // This shape returns GroupID, MemberID and OID, while the unrestricted shape
                // returns only GroupID and MemberID, so callers that read OID get it only here.
                strSql.Append("select GroupID,GA.MemberID,OID ");
                strSql.Append(" FROM GroupAddMember GA ");
                strSql.Append(" inner join Member M on GA.MemberID=M.MemberID ");
                strSql.Append(" Where OID=" + CommonFunction.OrgID);
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }
            else
            {
                strSql.Append("select GroupID,MemberID ");
                strSql.Append(" FROM GroupAddMember GA ");
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" where " + strWhere);
                }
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
