/*
 * Data access for ConditionOfGiven records, each tied to a Proposal by ProposalID. Each call uses
 * DbHelper3 or DbHelper depending on CommonFunction.DataBaseConnectionType. Every statement is
 * literal SQL text, with SqlText doubling quotes in the string fields. GetModel and GetList read
 * through an inner join to Proposal, so they see only conditions whose proposal exists and expose
 * its ProposalName as Proposal. The last three methods run whatever SQL text the caller supplies;
 * they return a scalar object, a table, or a scalar as a string.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using Member.Common;
namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:ConditionOfGiven
	/// </summary>
	public class ConditionOfGiven
	{
		public ConditionOfGiven()
		{}

        /// <summary>
        /// Same quote doubling as in CardType. Null gives null, which concatenates as the empty
        /// literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Member.MemberModel.ConditionOfGiven model)
		{
		    
            StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into ConditionOfGiven(");
			strSql.Append("ConditionType,ConditionalSentence,ProposalID,IfInvocation,Remark,OperateDate,Operator");
			strSql.Append(")");
			strSql.Append(" values (");
            strSql.Append("'" + SqlText(model.ConditionType) + "',");
            strSql.Append("'" + SqlText(model.ConditionalSentence) + "',");
            // ProposalID goes in unquoted and IfInvocation as 0 or 1, e.g. true becomes 1.
            strSql.Append("" + model.ProposalID + ",");
            strSql.Append("" + Convert.ToInt32(model.IfInvocation) + ",");
            strSql.Append("'" + SqlText(model.Remark) + "',");
            // OperateDate uses DateTime's default ToString, so its text follows the current
            // culture's date format and must be a form the database can read.
            strSql.Append("'" + model.OperateDate + "',");
            strSql.Append("'" + SqlText(model.Operator) + "'");
			strSql.Append(")");
            // select @@identity in the same batch returns the new row's identity through the
            // scalar call; a null result yields 0 below.
            strSql.Append(";select @@identity");
            object obj = null;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql.ToString());
            else obj = DbHelper.ExecuteScalar(strSql.ToString());
            if (obj != null)
            {
                return Convert.ToInt32(obj);
                
            }
            else
            {
                return 0;
            }
		}
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public void Update(Member.MemberModel.ConditionOfGiven model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update ConditionOfGiven set ");
			strSql.Append("ConditionType='"+SqlText(model.ConditionType)+"',");
			strSql.Append("ConditionalSentence='"+SqlText(model.ConditionalSentence)+"',");
			strSql.Append("ProposalID="+model.ProposalID+",");
			strSql.Append("IfInvocation="+Convert.ToInt32(model.IfInvocation)+",");
			strSql.Append("Remark='"+SqlText(model.Remark)+"',");
			strSql.Append("OperateDate='"+model.OperateDate+"',");
			strSql.Append("Operator='"+SqlText(model.Operator)+"'");
			// The row is found by model.ID alone, so the model must carry the ID that Add returned
			// or GetModel read.
			strSql.Append(" where ID="+model.ID);
			if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            else DbHelper.ExecuteSql(strSql.ToString());
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int  Delete(int ID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete ConditionOfGiven ");
			strSql.Append(" where ID="+ID);
           
            // The selected helper's result is returned as it stands.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else return DbHelper.ExecuteSql(strSql.ToString());
			
		}

		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.ConditionOfGiven GetModel(int ID)
		{
			
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select  ");
			strSql.Append(" ConditionOfGiven.[ID],[ConditionType],[ConditionalSentence],[ProposalID],[IfInvocation],ConditionOfGiven.[Remark],ConditionOfGiven.[OperateDate],ConditionOfGiven.[Operator],[ProposalName] as Proposal ");
			strSql.Append(" from ConditionOfGiven inner join Proposal on ConditionOfGiven.ProposalID=Proposal.ID ");
			// Because of the inner join, a condition whose ProposalID has no Proposal row comes
			// back as no row, and the method returns null.
			strSql.Append(" where ConditionOfGiven.ID="+ID);
          
			Member.MemberModel.ConditionOfGiven model=new Member.MemberModel.ConditionOfGiven();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else ds = DbHelper.Query(strSql.ToString());
			// ID is set before the row check, but a missing row still returns null rather than
			// this model.
			model.ID=ID;
			if(ds.Tables[0].Rows.Count>0)
			{
				model.ConditionType=ds.Tables[0].Rows[0]["ConditionType"].ToString();
				model.ConditionalSentence=ds.Tables[0].Rows[0]["ConditionalSentence"].ToString();
				if(ds.Tables[0].Rows[0]["ProposalID"].ToString()!="")
				{
					model.ProposalID=int.Parse(ds.Tables[0].Rows[0]["ProposalID"].ToString());
				}
				if(ds.Tables[0].Rows[0]["IfInvocation"].ToString()!="")
				{
					// "1" or any casing of "true" gives true, and any other non-empty text gives
					// false. An empty or null column leaves the default.
					if((ds.Tables[0].Rows[0]["IfInvocation"].ToString()=="1")||(ds.Tables[0].Rows[0]["IfInvocation"].ToString().ToLower()=="true"))
					{
						model.IfInvocation=true;
					}
					else
					{
						model.IfInvocation=false;
					}
				}
				model.Remark=ds.Tables[0].Rows[0]["Remark"].ToString();
				if(ds.Tables[0].Rows[0]["OperateDate"].ToString()!="")
				{
					// DateTime.Parse reads the text in the current culture.
					model.OperateDate=DateTime.Parse(ds.Tables[0].Rows[0]["OperateDate"].ToString());
				}
				model.Operator=ds.Tables[0].Rows[0]["Operator"].ToString();
                model.Proposal = ds.Tables[0].Rows[0]["Proposal"].ToString();
                   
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
            strSql.Append("select ConditionOfGiven.[ID],[ConditionType],[ConditionalSentence],[ProposalID],[IfInvocation],ConditionOfGiven.[Remark],ConditionOfGiven.[OperateDate],ConditionOfGiven.[Operator],[ProposalName] as Proposal ");
			strSql.Append(" FROM ConditionOfGiven inner join Proposal on ConditionOfGiven.ProposalID=Proposal.ID ");
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else ds = DbHelper.Query(strSql.ToString());
			return ds;
            

        }

        /// <summary>
        /// 判断未使用的ConditionType
        /// </summary>
        public object CheckSqlString(string SqlString)
        {
            StringBuilder strSql = new StringBuilder();
            // The caller's SQL runs unchanged, and the first column of the first row is returned
            // as an object.
            strSql.Append(SqlString);
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar2(strSql.ToString());
            else return DbHelper.ExecuteScalar(strSql.ToString());
        }

        /// <summary>
        /// conditiontype
        /// </summary>
        public DataTable ConditionType(string SqlString)
        {
            StringBuilder strSql = new StringBuilder();
            // The caller's SQL runs unchanged. DbHelper3 fills dt, while DbHelper returns a
            // DataSet whose first table replaces it.
            strSql.Append(SqlString);
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), dt);
            else dt = DbHelper.Query(strSql.ToString()).Tables[0];
            return dt;
        }

        public string Invocation(string SqlString)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append(SqlString);
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(strSql.ToString());
            else return DbHelper.ExecuteScalar(strSql.ToString())?.ToString();
        }
	}
}
