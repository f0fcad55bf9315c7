/*
 * Reads and writes promotion proposals in the Proposal table and related card-recharge data by
 * building SQL text inline and running it through DbHelper3 when
 * CommonFunction.DataBaseConnectionType is "2", else through DbHelper. Text values pass through
 * SafeSql, which doubles single quotes before they are wrapped in quotes; numbers, booleans and
 * dates are concatenated from their ToString forms. The _baobao variants also write OID and
 * IsValid and list proposals joined to Organization. Caller-supplied where clauses are appended
 * verbatim. Other members count a proposal's uses, list eligible members, add given amounts to
 * CardInfo, and read or set the GivenPrincipal setting.
 */
using System;
using System.Data;
using System.Text;
using System.Data.OleDb;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:PrestoreGiven
	/// </summary>
	public class PrestoreGiven
	{
		public PrestoreGiven()
		{}
		#region  BasicMethod
		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		private static string SafeSql(string value)
		{
			// Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
			// becomes O''Neil; null stays null, and since concatenating null gives an empty
			// string, a null text field is written as '' rather than SQL NULL.
			return value == null ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Member.MemberModel.PrestoreGivenProposal model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into Proposal(");
			strSql.Append("ProposalName,Prestore,Given,PeriodOfValidity,IfSMS,DeferredDays,ProposalEndDate,Remark,OperateDate,Operator,IsMerge");
			strSql.Append(")");
			strSql.Append(" values (");
			// Values must follow the column list above in the same order; a missing or extra comma
			// shifts every later value.
			strSql.Append("'"+SafeSql(model.ProposalName)+"',");
			strSql.Append(model.Prestore+",");
			strSql.Append(model.Given+",");
            // A null PeriodOfValidity is written as SQL NULL; any other value, including an empty
            // string, is quoted.
            if (model.PeriodOfValidity == null)
            {
                strSql.Append("null,");
            }
            else
            {
                strSql.Append("'" + SafeSql(model.PeriodOfValidity) + "',");
            }
			// Convert.ToInt32 turns true into 1 and false into 0.
			strSql.Append(Convert.ToInt32(model.IfSMS)+",");
			strSql.Append("'"+SafeSql(model.DeferredDays)+"',");
			            if (model.ProposalEndDate==null)
            {
                strSql.Append("null,");
            }
            else
            {
                // The date is inserted with DateTime's default ToString text, so its format
                // follows the current culture.
                strSql.Append("'" + model.ProposalEndDate + "',");
            }
			strSql.Append("'"+SafeSql(model.Remark)+"',");
			strSql.Append("'"+model.OperateDate+"',");
			strSql.Append("'"+SafeSql(model.Operator)+"',");
			strSql.Append(model.IsMerge?"1":"0");
			strSql.Append(");");
			// Running SELECT @@identity in the same batch makes the scalar result the identity
			// generated by this insert.
			strSql.Append("select @@identity");

            object returnObjs = null;

            if (CommonFunction.DataBaseConnectionType == "2")
                returnObjs = DbHelper3.ExecuteScalar(strSql.ToString());
            else
                returnObjs = DbHelper.ExecuteScalar(strSql.ToString());
	
            // A null scalar yields 0; otherwise the identity is converted to int.
            if (returnObjs == null)
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(returnObjs);
            }
		}

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add_baobao(Member.MemberModel.PrestoreGivenProposal model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into Proposal(");
            strSql.Append("ProposalName,Prestore,Given,PeriodOfValidity,IfSMS,DeferredDays,ProposalEndDate,Remark,OperateDate,Operator,IsMerge,OID,IsValid");
            strSql.Append(")");
            strSql.Append(" values (");
            strSql.Append("'" + SafeSql(model.ProposalName) + "',");
            strSql.Append(model.Prestore + ",");
            strSql.Append(model.Given + ",");
            if (model.PeriodOfValidity == null)
            {
                strSql.Append("null,");
            }
            else
            {
                strSql.Append("'" + SafeSql(model.PeriodOfValidity) + "',");
            }
            strSql.Append(Convert.ToInt32(model.IfSMS) + ",");
            strSql.Append("'" + SafeSql(model.DeferredDays) + "',");
            if (model.ProposalEndDate == null)
            {
                strSql.Append("null,");
            }
            else
            {
                strSql.Append("'" + model.ProposalEndDate + "',");
            }
            strSql.Append("'" + SafeSql(model.Remark) + "',");
            strSql.Append("'" + model.OperateDate + "',");
            strSql.Append("'" + SafeSql(model.Operator) + "',");
            // IsMerge carries a trailing comma here because OID and IsValid follow it, matching
            // the longer column list.
            strSql.Append(model.IsMerge ? "1," : "0,");
            strSql.Append(model.OID + ",");
            // IsValid is appended from its ToString form without quotes.
            strSql.Append(model.IsValid);
            strSql.Append(");");
            strSql.Append("select @@identity");

            object returnObjs = null;

            if (CommonFunction.DataBaseConnectionType == "2")
                returnObjs = DbHelper3.ExecuteScalar(strSql.ToString());
            else
                returnObjs = DbHelper.ExecuteScalar(strSql.ToString());

            // Unlike Add, an empty-string scalar is also treated as no identity and returns 0.
            if (returnObjs==null||returnObjs.ToString() == "")
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(returnObjs);
            }
        }
		/// <summary>
		/// 更新一条数据
		/// </summary>
		public int Update(Member.MemberModel.PrestoreGivenProposal model)
		{
			StringBuilder strSql=new StringBuilder();
			// Rewrites every listed column of the row whose ID equals model.ID, appended at the
			// end; the helper's return value is passed back unchanged.
			strSql.Append("update Proposal set ");
			strSql.Append("ProposalName='"+SafeSql(model.ProposalName)+"',");
			strSql.Append("Prestore="+model.Prestore+",");
			strSql.Append("Given="+model.Given+",");
            if (model.PeriodOfValidity == null)
            {
                strSql.Append("PeriodOfValidity=null,");
            }
            else
            {
                strSql.Append("PeriodOfValidity='" + SafeSql(model.PeriodOfValidity) + "',");
            }
			strSql.Append("IfSMS="+Convert.ToInt32(model.IfSMS)+",");
			strSql.Append("DeferredDays='"+SafeSql(model.DeferredDays)+"',");
			            if (model.ProposalEndDate==null)
            {
                strSql.Append("ProposalEndDate=null,");
            }
            else
            {
                strSql.Append("ProposalEndDate='" + model.ProposalEndDate + "',");
            }
			strSql.Append("Remark='"+SafeSql(model.Remark)+"',");
			strSql.Append("OperateDate='"+model.OperateDate+"',");
			strSql.Append("Operator='"+SafeSql(model.Operator)+"',");
			strSql.Append("IsMerge="+(model.IsMerge?"1":"0"));
			strSql.Append(" where ID="+model.ID+"");

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
		}

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public int Update_baobao(Member.MemberModel.PrestoreGivenProposal model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Proposal set ");
            strSql.Append("ProposalName='" + SafeSql(model.ProposalName) + "',");
            strSql.Append("Prestore=" + model.Prestore + ",");
            strSql.Append("Given=" + model.Given + ",");
            if (model.PeriodOfValidity == null)
            {
                strSql.Append("PeriodOfValidity=null,");
            }
            else
            {
                strSql.Append("PeriodOfValidity='" + SafeSql(model.PeriodOfValidity) + "',");
            }
            strSql.Append("IfSMS=" + Convert.ToInt32(model.IfSMS) + ",");
            strSql.Append("DeferredDays='" + SafeSql(model.DeferredDays) + "',");
            if (model.ProposalEndDate == null)
            {
                strSql.Append("ProposalEndDate=null,");
            }
            else
            {
                strSql.Append("ProposalEndDate='" + model.ProposalEndDate + "',");
            }
            strSql.Append("Remark='" + SafeSql(model.Remark) + "',");
            strSql.Append("OperateDate='" + model.OperateDate + "',");
            // Besides the columns Update sets, this also writes IsValid and OID.
            strSql.Append("IsValid=" + model.IsValid+",");
            strSql.Append("OID=" + model.OID + ",");
            strSql.Append("Operator='" + SafeSql(model.Operator) + "',");
            strSql.Append("IsMerge=" + (model.IsMerge ? "1" : "0"));
            strSql.Append(" where ID=" + model.ID + "");

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
        }


		/// <summary>
		/// 删除一条数据
		/// </summary>
		public int Delete(int ID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from Proposal ");
			// Removes only the Proposal row with this ID; CardInMoney rows that reference it are
			// not touched by this statement.
			strSql.Append(" where ID="+ID+"" );

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.PrestoreGivenProposal GetModel(int ID)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select  ");
			strSql.Append(" [ID],[ProposalName],[Prestore],[Given],[IfStepByStep],[NumberOfPeriods],[CollectedBalancesDate],[PeriodOfValidity],[Condition],[IfSMS],[DeferredCondition],[IfDefer],[DeferredDays],[ProposalEndDate],[Remark],[OperateDate],[Operator] ");
			strSql.Append(" from Proposal ");
			strSql.Append(" where ID="+ID+"" );
			Member.MemberModel.PrestoreGivenProposal model=new Member.MemberModel.PrestoreGivenProposal();


            // Under DbHelper3 the new data set is passed to Query and then read; otherwise it is
            // replaced by the returned set.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
			// ID is set before the row check, but when no row matches the method returns null, so
			// callers must test for null.
			model.ID=ID;
			if(ds.Tables[0].Rows.Count>0)
			{
				model.ProposalName=ds.Tables[0].Rows[0]["ProposalName"].ToString();
				// DBNull.ToString() gives an empty string, so each != "" test skips NULL columns
				// and leaves the model's default; e.g. Prestore "100.00" is parsed to 100.00m.
				if(ds.Tables[0].Rows[0]["Prestore"].ToString()!="")
				{
					model.Prestore=decimal.Parse(ds.Tables[0].Rows[0]["Prestore"].ToString());
				}
				if(ds.Tables[0].Rows[0]["Given"].ToString()!="")
				{
					model.Given=decimal.Parse(ds.Tables[0].Rows[0]["Given"].ToString());
				}
				if (ds.Tables[0].Rows[0]["PeriodOfValidity"].ToString() != "")
				{
					model.PeriodOfValidity=ds.Tables[0].Rows[0]["PeriodOfValidity"].ToString();
				}

				if(ds.Tables[0].Rows[0]["IfSMS"].ToString()!="")
				{
					// A bit column read as bool prints "True", which lowercases to "true"; "1"
					// covers integer storage; any other non-empty text sets false.
					if((ds.Tables[0].Rows[0]["IfSMS"].ToString()=="1")||(ds.Tables[0].Rows[0]["IfSMS"].ToString().ToLower()=="true"))
					{
						model.IfSMS=true;
					}
					else
					{
						model.IfSMS=false;
					}
				}
				if(ds.Tables[0].Rows[0]["DeferredDays"].ToString()!="")
				{
					model.DeferredDays=ds.Tables[0].Rows[0]["DeferredDays"].ToString();
				}
				if(ds.Tables[0].Rows[0]["ProposalEndDate"].ToString()!="")
				{
					model.ProposalEndDate=DateTime.Parse(ds.Tables[0].Rows[0]["ProposalEndDate"].ToString());
				}
				// Remark and Operator are copied without a check, so NULL becomes an empty string.
				model.Remark=ds.Tables[0].Rows[0]["Remark"].ToString();
				if(ds.Tables[0].Rows[0]["OperateDate"].ToString()!="")
				{
					model.OperateDate=DateTime.Parse(ds.Tables[0].Rows[0]["OperateDate"].ToString());
				}
				model.Operator=ds.Tables[0].Rows[0]["Operator"].ToString();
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
            strSql.Append("select [ID],[ProposalName],[Prestore],[Given],[PeriodOfValidity],[IfSMS],[DeferredDays],[ProposalEndDate],[Remark],[OperateDate],[Operator],[IsMerge] ");
			strSql.Append(" FROM Proposal ");
			// strWhere is appended verbatim after WHERE; empty or whitespace means no filter, and
			// null throws NullReferenceException at Trim.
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
        /// 获得数据列表
        /// </summary>
        public DataSet GetList_baobao(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT     Proposal.ID, Proposal.ProposalName, Proposal.Prestore, Proposal.Given, Proposal.PeriodOfValidity, Proposal.IfSMS, Proposal.DeferredDays, Proposal.ProposalEndDate, Proposal.Remark, Proposal.OperateDate, Proposal.Operator, Proposal.IsMerge, Organization.OrganizationName,Proposal.IsValid,Proposal.EffectedTime,dbo.Proposal.OID ");
            // The inner join drops proposals whose OID has no matching Organization row, and the
            // where clause may name columns of either table.
            strSql.Append(" FROM         Proposal INNER JOIN   Organization ON Proposal.OID = Organization.OrganizationID  ");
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

        /// <summary>
        /// 根据卡号获得充值活动
        /// </summary>
        public DataTable GetProposalByCardNo(string cardNo)
        {
            // Runs the procedure through an EXECUTE statement with the card number as a quoted
            // literal, e.g. A'1 becomes 'A''1'.
            string sql = "execute GetProposalByCardNo '" + SafeSql(cardNo) + "'";

            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, dt);
            else
                dt = DbHelper.Query(sql).Tables[0];

            return dt;
        }

        /// <summary>
        /// 判断该促销方案是否被使用过
        /// </summary>
        public bool IsUsed(int proposalID)
        {
            // Counts CardInMoney rows that reference the proposal; any count above zero means
            // used, and a null scalar means unused.
            string strSql = "select count(ID) from CardInMoney where ProposalID=" + proposalID.ToString();
            object obj = null;

            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql);
            else
                obj = DbHelper.ExecuteScalar(strSql);

            if (obj != null && Convert.ToInt32(obj) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获得指定地区符合赠送条件的顾客
        /// </summary>
        public DataSet GetEligibleList(string whereString, string prestore, string given)
        {
            // prestore and given are spliced in as SQL expressions, so every row carries the same
            // two amounts, and the first column is a bit 0 on every row. Rows with null or empty
            // CardNo are excluded before the extra filter is joined with "and".
            string sql = "select 选择=cast(0 as bit),所属分店,会员姓名,卡号,OID,CardNo,预存储金额=" + prestore + ",赠送金额=" + given + ",Mobile,MemberID from View_RestoreGiven where CardNo is not null and CardNo<>''";

            if (whereString.Trim() != string.Empty)
            {
                sql += " and " + whereString;
            }

            // Grouping by every non-constant column collapses duplicate view rows to one per
            // member and card combination.
            sql += " group by 所属分店,会员姓名,卡号,OID,CardNo,Mobile,MemberID";

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql.ToString());

            return ds;
        }

        /// <summary>
        /// 更新cardinfo中累计赠送金额和赠送余额
        /// </summary>
        /// <param name="cardNo">卡号</param>
        /// <param name="given">赠送金额</param>
        /// <returns>大于0代表执行成功</returns>
        public int UpdateCardInfo(string cardNo, decimal given)
        {
            // Adds given to both the running total and the remaining balance of the card; e.g.
            // given 50 with SumGiven 200 and BalanceGiven 30 leaves 250 and 80. A negative amount
            // lowers both.
            string sql = "update CardInfo set SumGiven=SumGiven+" + given.ToString() + ",BalanceGiven=BalanceGiven+" + given.ToString() + " where CardNo='" + SafeSql(cardNo) + "'";

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sql);
            else
                return DbHelper.ExecuteSql(sql.ToString());
        }

        /// <summary>
        /// 得到会员预存款赠送信息
        /// </summary>
        /// <returns>计算账户有效期限的条件(Condition)，账户有效期(PeroidOfValidity)</returns>
        public DataSet GetCardPrestoreGivenInfo(string cardNo)
        {
            // The batch yields two result sets: the PeriodOfValidity and Condition of the proposal
            // on the card's highest-ID 预存款赠送 recharge with ProposalID above 0, and the
            // PeriodOfValidity of the highest-ID ExtandDays row linked to any of the card's
            // recharges through RechargeID.
            string strSql4HYQ = "select PeriodOfValidity,Condition from Proposal ";
            // If the card has no such recharge the subquery gives NULL, ID=NULL matches nothing,
            // and the first result set is empty.
            strSql4HYQ += "where ID=(select top 1 ProposalID from CardInMoney where InType='预存款赠送' and CardNo='" + SafeSql(cardNo) + "' and ProposalID>0 order by ID desc);";
            strSql4HYQ += "select top 1 PeriodOfValidity from ExtandDays inner join CardInMoney";
            strSql4HYQ += " on ExtandDays.RechargeID=CardInMoney.ID";
            strSql4HYQ += " where CardNo='" + SafeSql(cardNo) + "' order by ExtandDays.ID desc";

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql4HYQ, ds);
            else
                ds = DbHelper.Query(strSql4HYQ);

            return ds;
        }

        /// <summary>
        /// 得到会员预存款赠送信息日期设置，返回条件(Condition)
        /// </summary>
        public string GetGivenPrincipal()
        {
            // Reads the GivenPrincipal value from the SysSeting key-value table; the DbHelper
            // branch trims it.
            string strSql = "select Value from SysSeting where KeyWord='GivenPrincipal'";

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(strSql);
            else
                return DbHelper.ExecuteScalar(strSql).ToString().Trim();
        }

        /// <summary>
        /// 更改会员预存款赠送信息日期设置
        /// </summary>
        public void SetGivenPrincipal(string givenPrincipal)
        {
            // Only updates an existing GivenPrincipal row; if none exists the statement changes
            // nothing and no row is inserted.
            string strSql = "Update SysSeting set Value='" + SafeSql(givenPrincipal) + "' where KeyWord='GivenPrincipal'";

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql);
            else
                DbHelper.ExecuteSql(strSql);
        }

		#endregion  BasicMethod
	}
}
