/*
 * Reads and changes member card records in a SQL Server database: existence and status checks,
 * creating and updating cards, reporting loss, pausing and re-enabling, changing card numbers,
 * refunds and list queries. Most database calls branch on CommonFunction.DataBaseConnectionType,
 * sending the same SQL or stored procedure to DbHelper3 when it is "2" and to DbHelper otherwise.
 * Card numbers and reasons are placed into hand-built SQL text through EscapeSql, while create,
 * update and model reads go through stored procedures with SqlParameter arrays. The status
 * operations add a CardRevisionHistory row in the same batch as the CardInfo change, and values
 * such as OrgID, UserID and UserGroup are read from CommonFunction at call time.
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
    /// 数据访问类:CardInfo
	/// </summary>
    public class CardInfo
	{        
		/// <summary>
		/// 是否存在
		/// </summary>
		public bool Exists(string CardNo)
		{
            // Checks only the main-card table CardInfo, so a number listed only in CardInfoJoin
            // returns false here; that is why ExistsCard needs a second lookup. The card number is
            // quoted after EscapeSql doubles any single quote.
            string strSql = "Select CardNo from CardInfo where CardNo='" + EscapeSql(CardNo) + "'";
            object obj;
            // Type "2" routes to DbHelper3.ExecuteScalar2 and any other value to
            // DbHelper.ExecuteScalar; both get the same query text, so the rest of the method does
            // not depend on which helper ran it.
            if (CommonFunction.DataBaseConnectionType == "2")
				obj=DbHelper3.ExecuteScalar2(strSql);
            else
                obj = DbHelper.ExecuteScalar(strSql);
			// A null scalar is the no-row case; any returned value counts as present.
			if (obj == null)
			{
				return false;
			}
			else
			{
				return true;
			}
        }
        /// <summary>
        /// 管理员卡是否存在
        /// </summary>
        /// <param name="CardNo"></param>
        /// <returns></returns>
        public bool Exists_AdminCard(string CardNo)
        {
            // Same existence test as Exists(string), but against CRM_T_AdminCard, so a number can
            // be an admin card without being a member card, and the reverse.
            string strSql = "Select CardNo from CRM_T_AdminCard where CardNo='" + EscapeSql(CardNo) + "'";
            object obj;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql);
            else
                obj = DbHelper.ExecuteScalar(strSql);
            if (obj == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 读取返回DataSet
        /// </summary>
        public DataSet GetMemberInfoby(string sql)
        {
            // The DataSet is created first because the DbHelper3 branch fills the instance passed
            // in, while the DbHelper branch replaces it with the one Query returns. The sql text
            // runs exactly as given, so the caller builds the whole statement.
            DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }
        /// <summary>
        /// 是否主卡
        /// </summary>
        /// <param name="CardNo">会员卡号</param>
        /// <returns></returns>
        public string ExistsCard(string CardNo)
        {
            // Resolves any card number to its main card. Example: if "A1" is in CardInfo it
            // returns "A1"; if "J7" is only in CardInfoJoin with MainCard "A1" it returns "A1"; if
            // neither table has the number it returns string.Empty, which callers can test to
            // reject an unknown card.
            string cardNo = string.Empty;
            string strSql = "Select CardNo from CardInfo where CardNo='" + EscapeSql(CardNo) + "'";
            object obj;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql);
            else
                obj = DbHelper.ExecuteScalar(strSql);
            if (obj == null)
            {
                // Only reached when the number is not a main card; the second query reuses strSql
                // and obj, so the same null test decides whether a join card exists.
                strSql = "Select MainCard from CardInfoJoin where JoinCard='" + EscapeSql(CardNo) + "'";
                if (CommonFunction.DataBaseConnectionType == "2")
                    obj = DbHelper3.ExecuteScalar2(strSql);
                else
                    obj = DbHelper.ExecuteScalar(strSql);
                if (obj != null)
                {
                    cardNo = obj.ToString();
                }
                else
                {
                    return cardNo;
                }
            }
            else
            {
                cardNo = obj.ToString();
            }
            return cardNo;
        }
        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exists(int memberid)
        {
            // memberid is an int, so it is concatenated without quotes or escaping; for memberid
            // 42 the query ends in "MemberID=42". Returns true when any CardInfo row belongs to
            // that member.
            string strSql = "Select MemberID from CardInfo where MemberID=" + memberid;
            object obj;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql);
            else
                obj = DbHelper.ExecuteScalar(strSql);
            if (obj == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 是否挂失
        /// </summary>
        public bool IsLoss(string CardNo)
        {
            // A card counts as lost when IsLoss is 1 or IsVaild is 0, so a card paused by SetPause
            // also reports true here; an unknown card number reports false.
            object obj;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2("Select CardNo from CardInfo where CardNo='" + EscapeSql(CardNo) + "' and (IsLoss=1 or IsVaild =0)");
            else
                obj = DbHelper.ExecuteScalar("Select CardNo from CardInfo where CardNo='" + EscapeSql(CardNo) + "' and (IsLoss=1 or IsVaild =0)");
            if (obj == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 判断是否已退卡
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public bool IsUntread(string cardNo)
        {
            // True only when the card exists and its IsUntread flag is 1, the flag that Untread
            // sets; an unknown card returns false.
            string sql = "select CardNo from CardInfo where CardNo='" + EscapeSql(cardNo) + "' and IsUntread=1";
            object obj;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(sql);
            else
                obj = DbHelper.ExecuteScalar(sql);
            if (obj == null) return false;
            return true;
        }
		/// <summary>
		/// 获取卡有效期
		/// </summary>
		public string CardEndDate(string CardNo)
		{
            // Returns EndDate as text through ToString, so its format depends on the column type
            // and the current culture; a missing card gives string.Empty.
            object obj;
            if (CommonFunction.DataBaseConnectionType == "2")
				obj=DbHelper3.ExecuteScalar2("Select EndDate from CardInfo where CardNo='"+EscapeSql(CardNo)+"'");
            else
                obj = DbHelper.ExecuteScalar("Select EndDate from CardInfo where CardNo='" + EscapeSql(CardNo) + "'");
			if (obj == null)
			{
				return string.Empty;
			}
			else
			{
				return obj.ToString();
			}
		}		
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Member.MemberModel.CardInfo model, string comboID)
		{
            // Returns -1 when the card number check fails, otherwise whatever UP_CardInfo_ADD
            // reports through the chosen helper.
            int result = 0;
            // The order of this array matters because values are assigned below by index, so
            // adding or moving a parameter means renumbering every parameters[i] line. @OID and
            // @Computer are filled from CommonFunction.OrgID and the machine name rather than from
            // the model.
            SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.VarChar,50),
					new SqlParameter("@CardNo", SqlDbType.Char,16),
					new SqlParameter("@CardTypeCode", SqlDbType.Int),
					new SqlParameter("@IniIntegral", SqlDbType.Int,4),
					new SqlParameter("@SumIntegral", SqlDbType.Decimal),
					new SqlParameter("@BalanceIntegral", SqlDbType.Decimal),
					new SqlParameter("@SumInMoney", SqlDbType.Int,4),
					new SqlParameter("@BalanceMoney", SqlDbType.Int,4),
					new SqlParameter("@StartDate", SqlDbType.VarChar,50),
					new SqlParameter("@EndDate", SqlDbType.VarChar,50),
					new SqlParameter("@Remark", SqlDbType.VarChar,50),
					new SqlParameter("@InitiateMode", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@CustomerName", SqlDbType.VarChar,50),
					new SqlParameter("@SaleMan", SqlDbType.VarChar,50),
					new SqlParameter("@ComboID", SqlDbType.VarChar,50),
					new SqlParameter("@OID", SqlDbType.Int),
					new SqlParameter("@Computer", SqlDbType.VarChar,50),
					new SqlParameter("@ICCardID", SqlDbType.VarChar,50),
					new SqlParameter("@Password", SqlDbType.VarChar,100),
					new SqlParameter("@Password2", SqlDbType.VarChar,100)
					};
            parameters[0].Value = model.MemberID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.CardTypeCode;
            parameters[3].Value = model.IniIntegral;
            parameters[4].Value = model.SumIntegral;
            parameters[5].Value = model.BalanceIntegral;
            parameters[6].Value = model.SumInMoney;
            parameters[7].Value = model.BalanceMoney;
            parameters[8].Value = model.StartDate;
            parameters[9].Value = model.EndDate == null ? CommonFunction.DataBaseConnectionType == "2" ? model.EndDate : "System.Byte[]" : model.EndDate;
            parameters[10].Value = model.Remark;
            parameters[11].Value = model.InitiateMode;
            parameters[12].Value = model.Creator;
            parameters[13].Value = model.CustomerName;
            parameters[14].Value = model.SaleMan;
            // comboID is a separate argument to the method, not a field of the model.
            parameters[15].Value = comboID;
            parameters[16].Value = CommonFunction.OrgID;
            parameters[17].Value = Environment.MachineName;
            parameters[18].Value = model.ICCardID;
            parameters[19].Value = model.Password;
            parameters[20].Value = model.Password2;
            int resultint = 0;

            //判断卡号有效性
            string sql1 = string.Format(" SELECT DecryptionCardNo FROM CardNoList WHERE right(DecryptionCardNo,7)='{0}'", EscapeSql(model.CardNo));
            // The number is accepted only if some CardNoList row's DecryptionCardNo ends in the
            // same seven characters; for a CardNo of "1234567", a row holding "XY01234567"
            // matches. This check always goes to DbHelper3, whatever the connection type, and any
            // exception during it is treated like no match, returning -1 before the procedure
            // runs.
            try
            {
                if (!DbHelper3.Exists(sql1))
                {
                    resultint = -1;
                    return resultint;
                }
            }
            catch (Exception)
            {
                resultint = -1;
                return resultint;
            }
            // Only reached after the number check passes; the insert itself happens inside
            // UP_CardInfo_ADD.
            if (CommonFunction.DataBaseConnectionType == "2")
                resultint = DbHelper3.RunProcedure("UP_CardInfo_ADD", parameters);
            else
                resultint = DbHelper.RunProcedure("UP_CardInfo_ADD", parameters, result);
            return resultint;
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add_baobao(Member.MemberModel.CardInfo model, string comboID)
        {
            // Same insert as Add, but without the CardNoList check and without the two password
            // parameters. Instead the twentieth parameter, @Deposit, carries model.YaJin. Both
            // methods call the same UP_CardInfo_ADD procedure, each with its own parameter set.
            int result = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@MemberID", SqlDbType.VarChar,50),
					new SqlParameter("@CardNo", SqlDbType.Char,16),
					new SqlParameter("@CardTypeCode", SqlDbType.Int),
					new SqlParameter("@IniIntegral", SqlDbType.Int,4),
					new SqlParameter("@SumIntegral", SqlDbType.Decimal),
					new SqlParameter("@BalanceIntegral", SqlDbType.Decimal),
					new SqlParameter("@SumInMoney", SqlDbType.Int,4),
					new SqlParameter("@BalanceMoney", SqlDbType.Int,4),
					new SqlParameter("@StartDate", SqlDbType.VarChar,50),
					new SqlParameter("@EndDate", SqlDbType.VarChar,50),
					new SqlParameter("@Remark", SqlDbType.VarChar,50),
					new SqlParameter("@InitiateMode", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@CustomerName", SqlDbType.VarChar,50),
					new SqlParameter("@SaleMan", SqlDbType.VarChar,50),
					new SqlParameter("@ComboID", SqlDbType.VarChar,50),
					new SqlParameter("@OID", SqlDbType.Int),
					new SqlParameter("@Computer", SqlDbType.VarChar,50),
					new SqlParameter("@ICCardID", SqlDbType.VarChar,50),
                    new SqlParameter("@Deposit", SqlDbType.Decimal)};
            parameters[0].Value = model.MemberID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.CardTypeCode;
            parameters[3].Value = model.IniIntegral;
            parameters[4].Value = model.SumIntegral;
            parameters[5].Value = model.BalanceIntegral;
            parameters[6].Value = model.SumInMoney;
            parameters[7].Value = model.BalanceMoney;
            parameters[8].Value = model.StartDate;
            parameters[9].Value = model.EndDate == null ? CommonFunction.DataBaseConnectionType == "2" ? model.EndDate : "System.Byte[]" : model.EndDate;
            parameters[10].Value = model.Remark;
            parameters[11].Value = model.InitiateMode;
            parameters[12].Value = model.Creator;
            parameters[13].Value = model.CustomerName;
            parameters[14].Value = model.SaleMan;
            parameters[15].Value = comboID;
            parameters[16].Value = CommonFunction.OrgID;
            parameters[17].Value = Environment.MachineName;
            parameters[18].Value = model.ICCardID;
            // The deposit goes in the last slot, matching @Deposit at the end of the array above.
            parameters[19].Value = model.YaJin;
            int resultint=0;
            if (CommonFunction.DataBaseConnectionType == "2")
                resultint= DbHelper3.RunProcedure("UP_CardInfo_ADD", parameters);
            else
                resultint=DbHelper.RunProcedure("UP_CardInfo_ADD", parameters, result);
            return resultint;
        }
		/// <summary>
		/// 更新数据
		/// </summary>
		public void Update(Member.MemberModel.CardInfo model)
		{
            // Sends only the descriptive fields of the card. Balances, integral totals and the
            // loss and validity flags are not passed, so Update gives no way to set them.
            int result = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.Char,16),
					new SqlParameter("@CardTypeCode", SqlDbType.Int),
					new SqlParameter("@StartDate", SqlDbType.VarChar,50),
					new SqlParameter("@EndDate", SqlDbType.VarChar,50),
					new SqlParameter("@Remark", SqlDbType.VarChar,50),
					new SqlParameter("@InitiateMode", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@CustomerName", SqlDbType.VarChar,50),
					new SqlParameter("@SaleMan", SqlDbType.VarChar,50)};
            parameters[0].Value = model.CardNo;
            parameters[1].Value = model.CardTypeCode;
            parameters[2].Value = model.StartDate;
            parameters[3].Value = model.EndDate == null ? CommonFunction.DataBaseConnectionType == "2" ? model.EndDate : "System.Byte[]" : model.EndDate;
            parameters[4].Value = model.Remark;
            parameters[5].Value = model.InitiateMode;
            parameters[6].Value = model.Creator;
            parameters[7].Value = model.CustomerName;
            parameters[8].Value = model.SaleMan;
            // On the DbHelper branch the procedure runs through RunProcedureDataSet and its result
            // set is discarded; neither branch returns anything to the caller.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_CardInfo_Update", parameters);
            else
                DbHelper.RunProcedureDataSet("UP_CardInfo_Update", parameters, "DT1");
            // The log call comes after the database call, so an exception from either helper skips
            // it.
            CommonFunction.WriteLog("修改会员信息,会员卡号:" + model.CardNo, "会员卡管理");
		}
        public void Update_baobao(Member.MemberModel.CardInfo model)
        {
            int result = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.Char,16),
					new SqlParameter("@CardTypeCode", SqlDbType.Int),
					new SqlParameter("@StartDate", SqlDbType.VarChar,50),
					new SqlParameter("@EndDate", SqlDbType.VarChar,50),
					new SqlParameter("@Remark", SqlDbType.VarChar,50),
					new SqlParameter("@InitiateMode", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@CustomerName", SqlDbType.VarChar,50),
					new SqlParameter("@SaleMan", SqlDbType.VarChar,50),        
                    new SqlParameter("@Deposit",SqlDbType.Decimal)};
            parameters[0].Value = model.CardNo;
            parameters[1].Value = model.CardTypeCode;
            parameters[2].Value = model.StartDate;
            parameters[3].Value = model.EndDate == null ? CommonFunction.DataBaseConnectionType == "2" ? model.EndDate : "System.Byte[]" : model.EndDate;
            parameters[4].Value = model.Remark;
            parameters[5].Value = model.InitiateMode;
            parameters[6].Value = model.Creator;
            parameters[7].Value = model.CustomerName;
            parameters[8].Value = model.SaleMan;
            parameters[9].Value = model.YaJin;
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_CardInfo_Update", parameters);
            else
                DbHelper.RunProcedureDataSet("UP_CardInfo_Update", parameters, "DT1");
            CommonFunction.WriteLog("修改会员信息,会员卡号:" + model.CardNo, "会员卡管理");
        }
		/// <summary>
		/// 删除一条数据
		/// </summary>
		public string Delete(string CardNo)
		{
			// Returns the procedure's message text, and the caller decides success by comparing it
			// with "SUCCESS". The DbHelper branch reads the first cell of the first returned table
			// and trims it.
			SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.Char,50)};
			parameters[0].Value = CardNo;
			string returnStr = string.Empty;
            if (CommonFunction.DataBaseConnectionType == "2")
				returnStr=DbHelper3.ExecuteScalar("UP_CardInfo_Delete",parameters);
            else
                returnStr=DbHelper.RunProcedureDataSet("UP_CardInfo_Delete",parameters,"dt1").Tables[0].Rows[0][0].ToString().Trim();
            // A log entry is written only for the exact text "SUCCESS"; any other message leaves
            // no log entry.
            if (returnStr == "SUCCESS")
				CommonFunction.WriteLog("删除会员信息,会员卡号:" + CardNo, "会员卡管理");
			return returnStr;
		}
		/// <summary>
		/// 挂失
		/// </summary>
		public int SetLoss(string CardNo, string why)
		{
			// Builds one batch of two statements, sent in a single call. The reason is appended to
			// Remark: with Remark "VIP" and why "lost" it becomes "VIP,主卡挂失:lost", and with an
			// empty Remark just "主卡挂失:lost".
			StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Update CardInfo set IsLoss=1,Remark=Remark+(case when len(Remark)=0 then '' else ',' end)+'主卡挂失:'+'" + EscapeSql(why) + "' where CardNo='" + EscapeSql(CardNo) + "'");
            strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
            // The history ID is the OrgID text joined with the value fn_GetMaxNum gives for this
            // table and organisation, so for OrgID 3 the ID begins with "3". IsMainCard is 1 here,
            // and the Creator is CommonFunction.UserID.
            strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'挂失','" + EscapeSql(CardNo) + "',1,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
			// Unlike SetLoss2, the log is written before the batch runs, so it is recorded even
			// when the database call then fails.
			CommonFunction.WriteLog("挂失会员卡，会员卡号:" + CardNo + ",原因:" + why, "会员卡管理");
            int result = 0;
            if (CommonFunction.DataBaseConnectionType == "2")
				result=DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                result=DbHelper.ExecuteSql(strSql.ToString());
            // Returns the helper's result for the whole batch.
            return result;
		}
        /// <summary>
        /// 挂失
        /// </summary>
        public int SetLoss_baobao(string CardNo, string why)
        {
            // Extends SetLoss: the first SELECT copies BalanceGiven, BalanceIntegral, BalanceMoney
            // and Deposit into variables before the update, and the last INSERT stores that
            // snapshot in CardRevisionHistoryOfResetCard. If no CardInfo row matches, the
            // variables stay NULL and the snapshot row carries NULLs.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@" DECLARE @BalanceGiven DECIMAL(18,2) ");
            strSql.AppendLine(@" DECLARE @BalanceIntegral DECIMAL(18,2) ");
            strSql.AppendLine(@" DECLARE @BalanceMoney DECIMAL(18,2) ");
            strSql.AppendLine(@" DECLARE @Deposit DECIMAL(18,2) ");
            strSql.AppendLine(@" SELECT @BalanceGiven=BalanceGiven,@BalanceIntegral=BalanceIntegral,@BalanceMoney=BalanceMoney,@Deposit=Deposit FROM dbo.CardInfo WHERE CardNo='" + EscapeSql(CardNo) + "' ");
            strSql.AppendLine(@"  ");
            strSql.AppendLine(@"  ");
            strSql.AppendLine("Update CardInfo set IsLoss=1,Remark=Remark+(case when len(Remark)=0 then '' else ',' end)+'主卡挂失:'+'" + EscapeSql(why) + "' where CardNo='" + EscapeSql(CardNo) + "'");
            strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
            strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'挂失','" + EscapeSql(CardNo) + "',1,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            // OldCardNo and NewCardNo both get the same card number. OperateType is '挂失' and
            // Remark is left empty; the reason is stored only in CardRevisionHistory.
            strSql.AppendLine("INSERT INTO [CardRevisionHistoryOfResetCard]([OldCardNo] " +
                                                                            ",[OperateType] "+
                                                                            ",[Remark] "+
                                                                            ",[Deposite] "+
                                                                            ",[CreateDate]"+
                                                                            ",[Creator] "+
                                                                            ",[OID]"+
                                                                            ",NewCardNo"+
                                                                            ",BalanceGiven"+
                                                                            ",BalanceIntegral"+
                                                                            ",BalanceMoney"+
                                                                          ") VALUES ( '" + EscapeSql(CardNo) + "'," +
                                                                                     "'挂失'," +
                                                                                     "''," +
                                                                                     "@Deposit," +
                                                                                     "getdate()," +
                                                                                     "'" + CommonFunction.UserID + "'," +
                                                                                     CommonFunction.OrgID + "," +
                                                                                     "'" + EscapeSql(CardNo) + "'," +
                                                                                     "@BalanceGiven," +
                                                                                     "@BalanceIntegral,"+
                                                                                     "@BalanceMoney)");  
            CommonFunction.WriteLog("挂失会员卡，会员卡号:" + CardNo + ",原因:" + why, "会员卡管理");
            int result = 0;
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                result = DbHelper.ExecuteSql(strSql.ToString());
            return result;
        }
        /// <summary>
        /// 附属卡挂失
        /// </summary>
        public int SetLoss2(string joinCardNo,string why)
        {
            // Flags the join card in CardInfoJoin rather than CardInfo and writes IsMainCard 0 in
            // the history row; this batch does not touch the main card.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Update CardInfoJoin set IsLoss=1 where JoinCard='" + EscapeSql(joinCardNo) + "'");
            strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
            strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'挂失','" + EscapeSql(joinCardNo) + "',0,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            int result = 0;
            if (CommonFunction.DataBaseConnectionType == "2")
                result = DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                result = DbHelper.ExecuteSql(strSql.ToString());
            // Logged after the batch runs, so a call that throws leaves no log entry.
            CommonFunction.WriteLog("挂失会员卡附属卡,附属卡号:" + joinCardNo + ",原因:" + why, "会员卡管理");
            return result;
        }
        /// <summary>
        /// 暂停
        /// </summary>
        public int SetPause(string cardno)
        {
            // Sets IsVaild to 0 and adds a CardPause row whose date is the text of DateTime.Today
            // in the current culture. ReUesCard later reads the latest CardPause row to work out
            // how long the card was paused. A paused card also reports true from IsLoss(string).
            string sql = "Update CardInfo set IsVaild=0 where CardNo='" + EscapeSql(cardno)
                       + "';Insert into CardPause(CardNo,PauseDate) values ('" + EscapeSql(cardno) + "','" + DateTime.Today + "')";
            // The log entry is written before the update runs.
            CommonFunction.WriteLog("暂停会员卡,会员卡号:" + cardno, "会员卡管理");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sql);
            else
                return DbHelper.ExecuteSql(sql);
        }
        /// <summary>
        /// 重新启用
        /// </summary>
        public int ReUesCard(string cardno,bool isLoss,string why)
        {
            // isLoss picks which state is undone. True clears IsLoss and records '解除挂失'; false
            // restores IsVaild, moves EndDate forward by the time spent paused and records '重新启用'.
            // Each call clears only one of the two flags, so a card that is both lost and paused
            // needs one call of each kind.
            StringBuilder strSql = new StringBuilder();
            if (isLoss)
            {
                strSql.AppendLine("Update CardInfo set IsLoss=0 where CardNo='" + EscapeSql(cardno) + "'");
                strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
                strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'解除挂失','" + EscapeSql(cardno) + "',1,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            }
            else
            {
                strSql.AppendLine("Update CardInfo set IsVaild=1 where CardNo='" + EscapeSql(cardno) + "'");
                // Takes the PauseDate of the highest-ID CardPause row for this card, which is the
                // latest row SetPause added. This query runs at once, before the batch being built
                // is executed.
                string sql = "Select PauseDate from CardPause where ID=(Select Max(ID) as MaxID from CardPause where CardNo='" + EscapeSql(cardno) + "')";
                double pauseDays = 0;
                object obj;
                if (CommonFunction.DataBaseConnectionType == "2")
                    obj = DbHelper3.ExecuteScalar2(sql);
                else
                    obj = DbHelper.ExecuteScalar(sql);
                // With no pause row, pauseDays stays 0 and EndDate is left where it was. Example:
                // a card paused on the 1st and re-enabled on the 11th gives a TimeSpan of 10 days,
                // so EndDate moves 10 days later.
                if (obj != null)
                {
                    DateTime pauseDate = DateTime.Parse(obj.ToString());
                    TimeSpan timeSpan = DateTime.Today - pauseDate;
                    // TotalDays is a double; it is a whole number when the stored PauseDate has a
                    // midnight time, as DateTime.Today does.
                    pauseDays = timeSpan.TotalDays;
                }
                // The leading semicolon ends the previous update. pauseDays is written as text, so
                // 10 gives DateAdd(dd,10,EndDate), shifting the stored end date in place.
                strSql.AppendLine(";Update CardInfo set EndDate=DateAdd(dd," + pauseDays + ",EndDate) where CardNo='" + EscapeSql(cardno) + "'");
                strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
                strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'重新启用','" + EscapeSql(cardno) + "',1,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            }
            // Logged before the batch runs.
            CommonFunction.WriteLog("会员卡重新启用，会员卡号：" + cardno + ",原因:" + why, "会员卡管理");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
        }
        /// <summary>
        /// 附属卡重启
        /// </summary>
        public int ReUseCard2(string joinCardNo,string why)
        {
            // Reverses SetLoss2 for a join card: clears IsLoss in CardInfoJoin and records '解除挂失'
            // with IsMainCard 0.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Update CardInfoJoin set IsLoss=0 where JoinCard='" + EscapeSql(joinCardNo) + "'");
            strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
            strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'解除挂失','" + EscapeSql(joinCardNo) + "',0,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
                CommonFunction.WriteLog("附属卡重新启用，会员卡号：" + joinCardNo + ",原因:" + why, "会员卡管理");
                if (CommonFunction.DataBaseConnectionType == "2")
                    return DbHelper3.ExecuteNonQuery(strSql.ToString());
                else
                    return DbHelper.ExecuteSql(strSql.ToString());
        }
        /// <summary>
        /// 补卡
        /// </summary>
        public int SetToReplenishCard(string oldCardNo, string newCardNo)
        {
            // Renames the existing CardInfo row in place and clears IsLoss, so every balance on
            // that row stays with the new number; this batch updates only CardInfo. The history
            // row is keyed by the new number with IsMainCard 0, and its remark holds both numbers,
            // for example "原卡号:A1,新卡号:B2".
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Update CardInfo set IsLoss=0,CardNo='" + EscapeSql(newCardNo) + "' where CardNo='" + EscapeSql(oldCardNo) + "';");
            strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
            strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'补卡','" + EscapeSql(newCardNo) + "',0,'原卡号:" + EscapeSql(oldCardNo) + ",新卡号:" + EscapeSql(newCardNo) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            CommonFunction.WriteLog("补办会员卡,会员卡号:" + oldCardNo + ",新卡号:" + newCardNo, "会员卡管理");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
        }
        /// <summary>
        /// 转新卡号
        /// </summary>
        public int SetToReplaceCard(string oldCardNo, string newCardNo)
        {
            // Same batch as SetToReplenishCard; only the history Variable differs, '转新卡号' instead
            // of '补卡'.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine("Update CardInfo set IsLoss=0,CardNo='" + EscapeSql(newCardNo) + "' where CardNo='" + EscapeSql(oldCardNo) + "';");
            strSql.AppendLine("Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID) ");
            strSql.AppendLine("values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'转新卡号','" + EscapeSql(newCardNo) + "',0,'原卡号:" + EscapeSql(oldCardNo) + ",新卡号:" + EscapeSql(newCardNo) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            CommonFunction.WriteLog("转新卡号,会员卡号:" + oldCardNo + ",新卡号:" + newCardNo, "会员卡管理");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
        }
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.CardInfo GetModel(string CardNo)
		{
			// The model is filled only when the procedure returns at least one row. Otherwise the
			// method returns null, so callers must test for null before reading the result.
			SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.Char,50)};
			parameters[0].Value = CardNo;
            Member.MemberModel.CardInfo model = new Member.MemberModel.CardInfo();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
				DbHelper3.RunProcedure("UP_CardInfo_GetModel",parameters,ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_CardInfo_GetModel", parameters, "ds");
			// Only the first row is read, even if more come back.
			if(ds.Tables[0].Rows.Count>0)
			{
                model.CardNo = ds.Tables[0].Rows[0]["CardNo"].ToString();
                // CardTypeCode is parsed without an empty check, unlike the optional columns
                // below, so it must hold a number.
                model.CardTypeCode = int.Parse(ds.Tables[0].Rows[0]["CardTypeCode"].ToString());
				// For most numeric and date columns, an empty ToString result, which is how DBNull
				// prints, keeps the model's default instead of parsing.
				if(ds.Tables[0].Rows[0]["MemberID"].ToString()!="")
				{
					model.MemberID=int.Parse(ds.Tables[0].Rows[0]["MemberID"].ToString());
				}
				if(ds.Tables[0].Rows[0]["IniIntegral"].ToString()!="")
				{
					model.IniIntegral=int.Parse(ds.Tables[0].Rows[0]["IniIntegral"].ToString());
				}
				if(ds.Tables[0].Rows[0]["SumIntegral"].ToString()!="")
				{
					model.SumIntegral=decimal.Parse(ds.Tables[0].Rows[0]["SumIntegral"].ToString());
				}
				if(ds.Tables[0].Rows[0]["BalanceIntegral"].ToString()!="")
				{
					model.BalanceIntegral=decimal.Parse(ds.Tables[0].Rows[0]["BalanceIntegral"].ToString());
				}
				if(ds.Tables[0].Rows[0]["SumInMoney"].ToString()!="")
				{
					model.SumInMoney=decimal.Parse(ds.Tables[0].Rows[0]["SumInMoney"].ToString());
				}
				if(ds.Tables[0].Rows[0]["BalanceMoney"].ToString()!="")
				{
					model.BalanceMoney=decimal.Parse(ds.Tables[0].Rows[0]["BalanceMoney"].ToString());
				}
                if (ds.Tables[0].Rows[0]["TotalConsume"].ToString().Length!=0)
                {
                    model.TotalConsume=decimal.Parse(ds.Tables[0].Rows[0]["TotalConsume"].ToString());
                }
				if(ds.Tables[0].Rows[0]["StartDate"].ToString()!="")
				{
					model.StartDate=ds.Tables[0].Rows[0]["StartDate"].ToString();
				}
				// EndDate is copied as the raw column object without conversion, and only when it
				// is not DBNull.
				if(!Convert.IsDBNull(ds.Tables[0].Rows[0]["EndDate"]))
				{
					model.EndDate = ds.Tables[0].Rows[0]["EndDate"];
				}
				if(ds.Tables[0].Rows[0]["IsVaild"].ToString()!="")
				{
					// A flag is true for "1" or a case-insensitive "true", so both an int column
					// and a bit column (which prints as "True") map correctly. Any other non-empty
					// text gives false.
					if((ds.Tables[0].Rows[0]["IsVaild"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsVaild"].ToString().ToLower()=="true"))
					{
						model.IsVaild=true;
					}
					else
					{
						model.IsVaild=false;
					}
				}
				if(ds.Tables[0].Rows[0]["IsLoss"].ToString()!="")
				{
					if((ds.Tables[0].Rows[0]["IsLoss"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsLoss"].ToString().ToLower()=="true"))
					{
						model.IsLoss=true;
					}
					else
					{
						model.IsLoss=false;
					}
				}
				model.Remark=ds.Tables[0].Rows[0]["Remark"].ToString();
				model.InitiateMode=ds.Tables[0].Rows[0]["InitiateMode"].ToString();
				if(ds.Tables[0].Rows[0]["CreateDate"].ToString()!="")
				{
					model.CreateDate=DateTime.Parse(ds.Tables[0].Rows[0]["CreateDate"].ToString());
				}
				model.Creator=ds.Tables[0].Rows[0]["Creator"].ToString();
				model.CustomerName=ds.Tables[0].Rows[0]["CustomerName"].ToString();
				model.SaleMan=ds.Tables[0].Rows[0]["SaleMan"].ToString();
				// These three columns are converted without a DBNull check, so
				// UP_CardInfo_GetModel must return values for BalanceGiven, DiscountByYearFee and
				// YearFee.
				model.BalanceGiven=Convert.ToDecimal(ds.Tables[0].Rows[0]["BalanceGiven"]);
				model.DiscountByYearFee=Convert.ToBoolean(ds.Tables[0].Rows[0]["DiscountByYearFee"]);
				model.YearFee=Convert.ToDecimal(ds.Tables[0].Rows[0]["YearFee"]);
				if(ds.Tables[0].Rows[0]["DateOfPayment"].ToString()!=string.Empty) model.DateOfPayment=DateTime.Parse(ds.Tables[0].Rows[0]["DateOfPayment"].ToString());
				if(!Convert.IsDBNull(ds.Tables[0].Rows[0]["GivenPeriodOfValidity"])) model.GivenPeriodOfValidity=Convert.ToDateTime(ds.Tables[0].Rows[0]["GivenPeriodOfValidity"]);
				model.GroupNames=ds.Tables[0].Rows[0]["GroupNames"].ToString().Trim();
				// BalanceNickInsurance and GivenMoneyByConsume fall back to 0.00 when DBNull;
				// NoduleNumber is stored as the raw column object.
				model.BalanceNickInsurance=Convert.IsDBNull(ds.Tables[0].Rows[0]["BalanceNickInsurance"])?0.00M:Convert.ToDecimal(ds.Tables[0].Rows[0]["BalanceNickInsurance"]);
				model.NoduleNumber=ds.Tables[0].Rows[0]["NoduleNumber"];
				model.GivenMoneyByConsume=Convert.IsDBNull(ds.Tables[0].Rows[0]["GivenMoneyByConsume"])?0.00M:Convert.ToDecimal(ds.Tables[0].Rows[0]["GivenMoneyByConsume"]);
				return model;
			}
			else
			{
				return null;
			}
		}
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardInfo GetModel_baobao(string CardNo)
        {
            // Same mapping as GetModel against the same procedure, with one extra field: OID is
            // read at the end, so the returned row must include an OID column.
            SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.Char,50)};
            parameters[0].Value = CardNo;
            Member.MemberModel.CardInfo model = new Member.MemberModel.CardInfo();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardInfo_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_CardInfo_GetModel", parameters, "ds");
            if (ds.Tables[0].Rows.Count > 0)
            {
                model.CardNo = ds.Tables[0].Rows[0]["CardNo"].ToString();
                model.CardTypeCode = int.Parse(ds.Tables[0].Rows[0]["CardTypeCode"].ToString());
                if (ds.Tables[0].Rows[0]["MemberID"].ToString() != "")
                {
                    model.MemberID = int.Parse(ds.Tables[0].Rows[0]["MemberID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["IniIntegral"].ToString() != "")
                {
                    model.IniIntegral = int.Parse(ds.Tables[0].Rows[0]["IniIntegral"].ToString());
                }
                if (ds.Tables[0].Rows[0]["SumIntegral"].ToString() != "")
                {
                    model.SumIntegral = decimal.Parse(ds.Tables[0].Rows[0]["SumIntegral"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BalanceIntegral"].ToString() != "")
                {
                    model.BalanceIntegral = decimal.Parse(ds.Tables[0].Rows[0]["BalanceIntegral"].ToString());
                }
                if (ds.Tables[0].Rows[0]["SumInMoney"].ToString() != "")
                {
                    model.SumInMoney = decimal.Parse(ds.Tables[0].Rows[0]["SumInMoney"].ToString());
                }
                if (ds.Tables[0].Rows[0]["BalanceMoney"].ToString() != "")
                {
                    model.BalanceMoney = decimal.Parse(ds.Tables[0].Rows[0]["BalanceMoney"].ToString());
                }
                if (ds.Tables[0].Rows[0]["TotalConsume"].ToString().Length != 0)
                {
                    model.TotalConsume = decimal.Parse(ds.Tables[0].Rows[0]["TotalConsume"].ToString());
                }
                if (ds.Tables[0].Rows[0]["StartDate"].ToString() != "")
                {
                    model.StartDate = ds.Tables[0].Rows[0]["StartDate"].ToString();
                }
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["EndDate"]))
                {
                    model.EndDate = ds.Tables[0].Rows[0]["EndDate"];
                }
                if (ds.Tables[0].Rows[0]["IsVaild"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["IsVaild"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsVaild"].ToString().ToLower() == "true"))
                    {
                        model.IsVaild = true;
                    }
                    else
                    {
                        model.IsVaild = false;
                    }
                }
                if (ds.Tables[0].Rows[0]["IsLoss"].ToString() != "")
                {
                    if ((ds.Tables[0].Rows[0]["IsLoss"].ToString() == "1") || (ds.Tables[0].Rows[0]["IsLoss"].ToString().ToLower() == "true"))
                    {
                        model.IsLoss = true;
                    }
                    else
                    {
                        model.IsLoss = false;
                    }
                }
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                model.InitiateMode = ds.Tables[0].Rows[0]["InitiateMode"].ToString();
                if (ds.Tables[0].Rows[0]["CreateDate"].ToString() != "")
                {
                    model.CreateDate = DateTime.Parse(ds.Tables[0].Rows[0]["CreateDate"].ToString());
                }
                model.Creator = ds.Tables[0].Rows[0]["Creator"].ToString();
                model.CustomerName = ds.Tables[0].Rows[0]["CustomerName"].ToString();
                model.SaleMan = ds.Tables[0].Rows[0]["SaleMan"].ToString();
                model.BalanceGiven = Convert.ToDecimal(ds.Tables[0].Rows[0]["BalanceGiven"]);
                model.DiscountByYearFee = Convert.ToBoolean(ds.Tables[0].Rows[0]["DiscountByYearFee"]);
                model.YearFee = Convert.ToDecimal(ds.Tables[0].Rows[0]["YearFee"]);
                if (ds.Tables[0].Rows[0]["DateOfPayment"].ToString() != string.Empty) model.DateOfPayment = DateTime.Parse(ds.Tables[0].Rows[0]["DateOfPayment"].ToString());
                if (!Convert.IsDBNull(ds.Tables[0].Rows[0]["GivenPeriodOfValidity"])) model.GivenPeriodOfValidity = Convert.ToDateTime(ds.Tables[0].Rows[0]["GivenPeriodOfValidity"]);
                model.GroupNames = ds.Tables[0].Rows[0]["GroupNames"].ToString().Trim();
                model.BalanceNickInsurance = Convert.IsDBNull(ds.Tables[0].Rows[0]["BalanceNickInsurance"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["BalanceNickInsurance"]);
                model.NoduleNumber = ds.Tables[0].Rows[0]["NoduleNumber"];
                model.GivenMoneyByConsume = Convert.IsDBNull(ds.Tables[0].Rows[0]["GivenMoneyByConsume"]) ? 0.00M : Convert.ToDecimal(ds.Tables[0].Rows[0]["GivenMoneyByConsume"]);
                model.OID = Convert.ToInt32(ds.Tables[0].Rows[0]["OID"].ToString());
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
            // strWhere is passed as the @Where parameter rather than concatenated here, so
            // USP_GetVIEW_CardInfo decides how its text is used. The other five values are read
            // from CommonFunction at call time, so the result depends on the current organisation
            // and user settings.
            SqlParameter[] parameters = {
					new SqlParameter("@OID", SqlDbType.Int),
					new SqlParameter("@Where", SqlDbType.VarChar),
                    new SqlParameter("@UserGroup", SqlDbType.VarChar),
                    new SqlParameter("@Publicity", SqlDbType.Int),
                    new SqlParameter("@CompanyNature", SqlDbType.VarChar),
                    new SqlParameter("@OperateAllShops", SqlDbType.Bit)};
            parameters[0].Value = CommonFunction.OrgID;
            parameters[1].Value = strWhere;
            parameters[2].Value = CommonFunction.UserGroup;
            parameters[3].Value = CommonFunction.CustomerInfoPublicity;
            parameters[4].Value = CommonFunction.CompanyNature;
            parameters[5].Value = CommonFunction.OperateAllShops;
            DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
				DbHelper3.RunProcedure("USP_GetVIEW_CardInfo",parameters,ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_GetVIEW_CardInfo", parameters, "VIEW_CardInfo");
            return ds;
		}
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList_Level(string strWhere)
        {
            // Identical to GetList except that it calls USP_GetVIEW_CardInfo_Level; on the
            // DbHelper branch the table is also named VIEW_CardInfo.
            SqlParameter[] parameters = {
					new SqlParameter("@OID", SqlDbType.Int),
					new SqlParameter("@Where", SqlDbType.VarChar),
                    new SqlParameter("@UserGroup", SqlDbType.VarChar),
                    new SqlParameter("@Publicity", SqlDbType.Int),
                    new SqlParameter("@CompanyNature", SqlDbType.VarChar),
                    new SqlParameter("@OperateAllShops", SqlDbType.Bit)};
            parameters[0].Value = CommonFunction.OrgID;
            parameters[1].Value = strWhere;
            parameters[2].Value = CommonFunction.UserGroup;
            parameters[3].Value = CommonFunction.CustomerInfoPublicity;
            parameters[4].Value = CommonFunction.CompanyNature;
            parameters[5].Value = CommonFunction.OperateAllShops;
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_GetVIEW_CardInfo_Level", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_GetVIEW_CardInfo_Level", parameters, "VIEW_CardInfo");
            return ds;
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetIntegral(string strWhere)
        {
            // strWhere is appended after " where " as raw SQL, and a blank or whitespace-only
            // string returns BalanceIntegral for every CardInfo row. strWhere must not be null,
            // since Trim is called on it.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select BalanceIntegral from CardInfo ");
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
        /// 获取会员的余额
        /// </summary>
        public decimal GetBalanceMoney(string cardno)
        {
            // Returns 0 when the card is not found, so a missing card and a zero balance give the
            // caller the same result.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select BalanceMoney from CardInfo ");
            strSql.Append(" where CardNo='" + EscapeSql(cardno) + "'");
            object obj=null;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql.ToString());
            else
                obj = DbHelper.ExecuteScalar(strSql.ToString());
            if (obj != null)
            {
                return decimal.Parse(obj.ToString());
            }
            return 0M;
        }

        /// <summary>
        /// 获取会员的累计充值金额
        /// </summary>
        public int GetSumInMoney(string cardno)
        {
            // Same as GetBalanceMoney, but reads SumInMoney and parses it as an int; returns 0
            // when the card is not found.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SumInMoney from CardInfo ");
            strSql.Append(" where CardNo='" + EscapeSql(cardno) + "'");
            object obj = null;
            if (CommonFunction.DataBaseConnectionType == "2")
                obj = DbHelper3.ExecuteScalar2(strSql.ToString());
            else
                obj = DbHelper.ExecuteScalar(strSql.ToString());
            if (obj != null)
            {
                return int.Parse(obj.ToString());
            }
            return 0;
        }

        /// <summary>
		/// 更新积分
		/// </summary>
		public int UpdateIntegral(string CardNo, decimal Integral)
		{
			// Integral is written inside quotes, so for 25 the statement reads
			// "BalanceIntegral=BalanceIntegral-'25'" and SQL Server converts the text to a number.
			// A negative Integral such as -5 gives "-'-5'" and adds to the balance.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("Update CardInfo set BalanceIntegral=BalanceIntegral-'"+Integral+"' ");
			strSql.Append(" where CardNo='"+EscapeSql(CardNo)+"'");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
		}

        /// <summary>
		/// 更新消费金额
		/// </summary>
		public int UpdateMoney(string CardNo, int Integral)
		{
			// Same pattern for BalanceMoney with an int amount: 30 gives
			// "BalanceMoney=BalanceMoney-'30'".
			StringBuilder strSql=new StringBuilder();
			strSql.Append("Update CardInfo set BalanceMoney=BalanceMoney-'"+Integral+"' ");
			strSql.Append(" where CardNo='"+EscapeSql(CardNo)+"'");
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                return DbHelper.ExecuteSql(strSql.ToString());
		}
        /// <summary>
        /// 退卡
        /// </summary>
        public string Untread(string cardNo, string why,decimal balanceMoney,decimal balanceGiven)
        {
            // Runs the refund as one transaction. It marks the card as returned, zeroes its money
            // and gift balances, then adds a history row, a SysLog row and a negative CardInMoney
            // row for the refunded amounts. For balanceMoney 100 and balanceGiven 20, the
            // CardInMoney row gets InMoney -100 and Given -20.
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(@"BEGIN TRANSACTION;");
            strSql.AppendLine(@"BEGIN TRY");
            // Both balances are set to 0 directly rather than reduced by the amounts passed in.
            strSql.AppendLine(@"  Update CardInfo set IsUntread=1,BalanceMoney=0,BalanceGiven=0 where CardNo='" + EscapeSql(cardNo) + "'");
            strSql.AppendLine("");
            strSql.AppendLine(@"  Insert into CardRevisionHistory(ID,Variable,CardNo,IsMainCard,Remark,CreateDate,Creator,OID)");
            strSql.AppendLine(@"  values('" + CommonFunction.OrgID.ToString() + "'+[dbo].[fn_GetMaxNum]('CardRevisionHistory'," + CommonFunction.OrgID.ToString() + "),'退还会员卡','" + EscapeSql(cardNo) + "',1,'" + EscapeSql(why) + "',getdate(),'" + CommonFunction.UserID + "'," + CommonFunction.OrgID.ToString() + ")");
            strSql.AppendLine(@"");
            strSql.AppendLine(@"  Insert Into SysLog (Infomation,OperateModule,OperateMan)");
            // SysLog is written inside the batch, so it is rolled back with the rest on error; the
            // operator is the machine name joined to CommonFunction.UserName with a colon.
            strSql.AppendLine(@"  values('退还会员卡,卡号:" + EscapeSql(cardNo) + ",原因:" + EscapeSql(why) + "','会员卡管理','" + Environment.MachineName + ":" + CommonFunction.UserName + "')");
            strSql.AppendLine(@"");
            strSql.AppendLine(@"  declare @MaxID int");
            strSql.AppendLine(@"  select @MaxID=RunningNumber from TableRunningNumber where TableName='CardInMoney' AND OID=" + CommonFunction.OrgID.ToString());
            strSql.AppendLine(@"  Insert into CardInMoney([ID],CardNo,OID,InMoney,InType,CreateDate,Creator,Remark,Given,IsCancel,IsMerge,CardProposalID)");
            strSql.AppendLine(@"  values(@MaxID,'" + EscapeSql(cardNo)
                                                    + "'," + CommonFunction.OrgID.ToString()
                                                    + ",-" + balanceMoney.ToString()
                                                    + ",'现金',getdate(),'" + CommonFunction.UserID
                                                    + "','会员退卡',-" + balanceGiven.ToString() + ",0,0,0)");
            strSql.AppendLine(@"");
            // '成功' is selected only after every statement above has succeeded; it is the value the
            // method returns on success.
            strSql.AppendLine("  select '成功'");
            strSql.AppendLine("END TRY");
            strSql.AppendLine("BEGIN CATCH");
            // On any error, the error message is selected instead and the transaction is rolled
            // back. The caller gets the error text rather than an exception, and tells the
            // outcomes apart by comparing the result with '成功'.
            strSql.AppendLine("  select ERROR_MESSAGE()");
            strSql.AppendLine("  IF(@@TRANCOUNT>0)");
            strSql.AppendLine("    ROLLBACK TRANSACTION");
            strSql.AppendLine("END CATCH");
            // Commits only while a transaction is still open, which after the CATCH block means no
            // error happened.
            strSql.AppendLine("IF @@TRANCOUNT>0");
            strSql.AppendLine("  COMMIT TRANSACTION");
            // The DbHelper branch converts the scalar to text and trims it.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(strSql.ToString());
            else
                return DbHelper.ExecuteScalar(strSql.ToString()).ToString().Trim();
        }
        /// <summary>
        /// 更新团体关联
        /// </summary>
        public void UpdateGroupMember(string memberID,string oldGroupID,string newGroupID)
        {
            // Removes the member from oldGroupID before adding it to newGroupID, each only when
            // memberID and that group ID are non-empty. Example: memberID "15", old "3" and new
            // "7" give "execute GroupAddMember_Delete 3,15" followed by "execute
            // GroupAddMember_ADD 7,15". An empty old group means only the add runs. The IDs are
            // inserted unquoted.
            StringBuilder strSql = new StringBuilder();
            if (memberID != string.Empty && oldGroupID != string.Empty)
            {
                strSql.AppendLine("execute GroupAddMember_Delete "+oldGroupID+","+memberID);
            }
            if (memberID != string.Empty && newGroupID != string.Empty)
            {
                strSql.AppendLine("execute GroupAddMember_ADD "+newGroupID+","+memberID);
            }
            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            else
                DbHelper.ExecuteSql(strSql.ToString());
        }
        /// <summary>
        /// 查询会员当前使用的服务卡信息
        /// </summary>
        public DataSet GetOweNickInsurance(string whereStr)
        {
            // whereStr is placed verbatim after the procedure name, so the caller supplies the
            // argument list with its own quotes; an empty string sends a single empty literal ''.
            StringBuilder strSql = new StringBuilder();
            if (whereStr.Length > 0)
            {
                strSql.Append(" exec UP_NickInsurance_GetModel "+whereStr
                    +" ");
            }
            else
            {
                strSql.Append(" exec UP_NickInsurance_GetModel '"+string.Empty+"' ");
            }
            DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }
        /// <summary>
        /// 是否办理办申请单
        /// </summary>
        public string MustApplicationForm(string sql)
        {
            // Runs caller-built SQL and returns its scalar as text; the DbHelper branch trims it.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sql);
            else
                return DbHelper.ExecuteScalar(sql).ToString().Trim();
        }
        /// <summary>
        /// 判断有没有使用该服务卡
        /// </summary>
        public DataTable IsUsingCard(string sql)
        {
            // The DbHelper branch keeps only the first result table, while the DbHelper3 branch
            // fills the DataTable passed in.
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql.ToString(), dt);
            else
                dt = DbHelper.Query(sql).Tables[0];
            return dt;
        }
        /// <summary>
        /// 查询关联会员的主卡信息
        /// </summary>
        public DataSet GetMainCardInfo(string sql)
        {
            // Runs caller-built SQL unchanged and returns every result table in the DataSet.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            
            return ds;
        } 
        /// <summary>
        /// 浏览卡的详细状态
        /// </summary>
        public DataTable GetCardState(string cardNo)
        {
            // Returns the last table the procedure produces, so any earlier result sets from
            // USP_GetCardState are dropped.
            SqlParameter[] para = {new SqlParameter("@CardNo",SqlDbType.VarChar,50)};
            para[0].Value = cardNo;
            DataSet ds=new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_GetCardState", para, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_GetCardState", para, "dt1");
            return ds.Tables[ds.Tables.Count-1];
        }
        /// <summary>
        /// 浏览卡的详细状态
        /// </summary>
        public DataTable GetCardState_baobao(string cardNo)
        {
            // Same shape as GetCardState but calls Pro_Brasavel_CkCardNo with @Rcode set to 0, and
            // again keeps only the last result table.
            SqlParameter[] para = {new SqlParameter("@CardNo",SqlDbType.VarChar,50),
                                   new SqlParameter("@Rcode",SqlDbType.Int)};
            para[0].Value = cardNo;
            para[1].Value = 0;
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("Pro_Brasavel_CkCardNo", para, ds);
            else
                ds = DbHelper.RunProcedureDataSet("Pro_Brasavel_CkCardNo", para, "dt1");
            return ds.Tables[ds.Tables.Count - 1];
        }
        /// <summary>
        /// 附属卡解除主附卡关系
        /// </summary>
        public string BreakAwayRelation(string joinCard)
        {
            // The creator, organisation and computer name are filled from the running process
            // state rather than passed in.
            SqlParameter[] parameters = {
					new SqlParameter("@JoinCard", SqlDbType.VarChar,50),
                    new SqlParameter("@Creator", SqlDbType.VarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                     new SqlParameter("@Computer", SqlDbType.VarChar,50)};
            parameters[0].Value = joinCard;
            parameters[1].Value = CommonFunction.UserID;
            parameters[2].Value = CommonFunction.OrgID;
            parameters[3].Value = Environment.MachineName;
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_BreakAwayRelation", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_BreakAwayRelation", parameters, "ds1");
            // Returns the first cell of the last result table, trimmed, or string.Empty when that
            // table has no rows; the caller reads the procedure's message from this text.
            if (ds != null && ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
                return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim();
            else return string.Empty;
        }
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote, so a value like a'b becomes a''b inside a quoted SQL
            // literal. A null value is returned as null, which the callers above then concatenate
            // as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }
	}
}
