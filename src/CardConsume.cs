/*
 * Card consumption records are written and read here, with each method building a SQL string or a
 * SqlParameter array and sending it through DbHelper3 when CommonFunction.DataBaseConnectionType
 * is "2", or through DbHelper otherwise. Writes go through stored procedures (add, temporary add,
 * undo, partial undo, SS consume record) or direct updates. Reads return DataSets or DataTables
 * from views and tables. GetMaxBillNo creates the bill number that Delete passes to the undo
 * procedure and then returns. Values quoted into SQL pass through EscapeSql, but filter arguments
 * and whole-query arguments are used exactly as passed.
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
	/// 数据访问类:CardConsume
	/// </summary>
	public class CardConsume
	{
		public CardConsume()
		{}
		#region  BasicMethod

        /// <summary>
        /// Doubles every single quote so that a value can sit inside a '...' SQL literal; for
        /// example, a'b becomes a''b. A null input returns null, which string concatenation turns
        /// into an empty literal ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Runs a complete statement built by the caller without changing it, and returns whatever
        /// count the selected helper reports.
        /// </summary>
        public int SaveServiceItem(string sqlstr)
        {
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery(sqlstr);
            else
               return DbHelper.ExecuteSql(sqlstr);
        }

        public string GetMaxBillNo()
        {
            string number = string.Empty;

            // Style 121 formats the database server's clock as yyyy-mm-dd hh:mi:ss.mmm. The nested
            // replaces then strip '-', ':', '.' and the space, which leaves the 17 digits
            // yyyymmddhhmissmmm.
            string sql = @"select replace(replace(replace(replace(convert(varchar(100),getdate(),121),'-',''),':',''),'.',''),' ','')";

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // The organisation ID is put in front of the digits, so OrgID 12 gives "12"
                // followed by the 17 timestamp digits.
                number = CommonFunction.OrgID.ToString().Trim() + DbHelper3.ExecuteScalar(sql);
            }
            else
            {
               number = CommonFunction.OrgID.ToString().Trim() + DbHelper.ExecuteScalar(sql);
            }

            return number;
        }

        public void SubServiceTimes(string cardno, string wherestring)
        {
            // Adds 1 to ServiceTimes, counting a NULL as 0, on each row for this card whose
            // ServiceItemId is in wherestring. wherestring is inserted as the IN list exactly as
            // given, so it must already be SQL such as 3,7. Only cardno is escaped.
            string sql = "Update CardServiceTimes set ServiceTimes=isnull(ServiceTimes,0)+1 where CardNo='" + EscapeSql(cardno) +
                         "' and ServiceItemId in (" + wherestring + ")";
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery(sql);
            }
            else
            {
                DbHelper.ExecuteSql(sql);
            }
        }
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(Member.MemberModel.CardConsume model)
		{
			// The order of this array fixes each index used below. Adding or reordering a
			// parameter means shifting every matching parameters[n] assignment.
			SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
					new SqlParameter("@BillNo", SqlDbType.NVarChar,50),
					new SqlParameter("@IsIntegral", SqlDbType.Bit,1),
					new SqlParameter("@Integral", SqlDbType.Decimal),
					new SqlParameter("@SumFee", SqlDbType.Decimal,9),
					new SqlParameter("@DiscountFee", SqlDbType.Decimal,9),
					new SqlParameter("@Remark", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@SaleMan", SqlDbType.VarChar,50),
					new SqlParameter("@PayType", SqlDbType.VarChar,50),
					new SqlParameter("@GivenPart", SqlDbType.Decimal),
					new SqlParameter("@IsUndo", SqlDbType.Bit),
					new SqlParameter("@ServiceType", SqlDbType.VarChar),
					new SqlParameter("@CurrentCourse", SqlDbType.Decimal),
					new SqlParameter("@BalanceMoney", SqlDbType.Decimal),
					new SqlParameter("@BalanceIntegral", SqlDbType.Decimal),
					new SqlParameter("@MaintenanceBillNo", SqlDbType.VarChar,50),
					new SqlParameter("@SourceDB", SqlDbType.VarChar,50),
					new SqlParameter("@CardTypeCode", SqlDbType.Int,4),
                    new SqlParameter("@DiscountPrice", SqlDbType.Decimal),
                    new SqlParameter("@NoduleNumber", SqlDbType.Int),
                    new SqlParameter("@CardConsumeTemporaryID", SqlDbType.Int),
                    new SqlParameter("@IniGivenPart", SqlDbType.Decimal)};
			// Each value goes to the parameter declared at the same index; for example, index 8 is
			// @OID and receives the model's OrgID.
			parameters[0].Value = model.CardNo;
			parameters[1].Value = model.BillNo;
			parameters[2].Value = model.IsIntegral;
			parameters[3].Value = model.Integral;
			parameters[4].Value = model.SumFee;
			parameters[5].Value = model.DiscountFee;
			parameters[6].Value = model.Remark;
			parameters[7].Value = model.Creator;
			parameters[8].Value = model.OrgID;
			parameters[9].Value = model.SaleMan;
			parameters[10].Value = model.PayType;
			parameters[11].Value = model.GivenPart;
			parameters[12].Value = model.IsUndo;
			parameters[13].Value = model.ServiceType;
			parameters[14].Value = model.CurrentCourse;
			parameters[15].Value = model.BalanceMoney;
			parameters[16].Value = model.BalanceIntegral;
			parameters[17].Value = model.MaintenanceBillNo;
			parameters[18].Value = model.SourceDB;
			parameters[19].Value = model.CardTypeCode;
            parameters[20].Value = model.DiscountPrice;
            parameters[21].Value = model.NoduleNumber;
            parameters[22].Value = model.CardConsumeTemporaryID;
            parameters[23].Value = model.IniGivenPart;
            // Helper 3 returns what ExecuteNonQuery reports for the procedure. The DbHelper path
            // ignores the procedure's result, logs the card number, total, paid amount and points,
            // and then returns 1.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery("UP_CardConsume_ADD", parameters);
            else
            {
                DbHelper.RunProcedureDataSet("UP_CardConsume_ADD", parameters, "DT1");
                CommonFunction.WriteLog("新增消费记录,会员卡号:" + model.CardNo + ",消费金额:" + model.SumFee.ToString() + ",实收金额:" + model.DiscountFee.ToString() + ",积分:" + model.Integral.ToString(), "会员卡管理");
                return 1;
            }
            
		}

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int AddTemporary(Member.MemberModel.CardConsume model)
        {
            int i = 0;
            // Fifteen parameters for the temporary procedure. Unlike Add, there is no pay type,
            // balance, source or card type field, and the model's SaleMan is sent as @SA.
            SqlParameter[] parameters = {
					new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
					new SqlParameter("@BillNo", SqlDbType.NVarChar,50),
					new SqlParameter("@IsIntegral", SqlDbType.Bit,1),
					new SqlParameter("@Integral", SqlDbType.Decimal),
					new SqlParameter("@SumFee", SqlDbType.Decimal,9),
					new SqlParameter("@DiscountFee", SqlDbType.Decimal,9),
					new SqlParameter("@Remark", SqlDbType.VarChar,50),
					new SqlParameter("@Creator", SqlDbType.VarChar,50),
					new SqlParameter("@OID", SqlDbType.Int,4),
					new SqlParameter("@SA", SqlDbType.VarChar,50),					
					new SqlParameter("@IsUndo", SqlDbType.Bit),
					new SqlParameter("@ServiceType", SqlDbType.VarChar),
					new SqlParameter("@CurrentCourse", SqlDbType.Decimal),
                    new SqlParameter("@DiscountPrice", SqlDbType.Decimal),
                    new SqlParameter("@IniGivenPart", SqlDbType.Decimal)};
            parameters[0].Value = model.CardNo;
            parameters[1].Value = model.BillNo;
            parameters[2].Value = model.IsIntegral;
            parameters[3].Value = model.Integral;
            parameters[4].Value = model.SumFee;
            parameters[5].Value = model.DiscountFee;
            parameters[6].Value = model.Remark;
            parameters[7].Value = model.Creator;
            parameters[8].Value = model.OrgID;
            parameters[9].Value = model.SaleMan;
            parameters[10].Value = model.IsUndo;
            parameters[11].Value = model.ServiceType;
             parameters[12].Value = model.CurrentCourse;
              parameters[13].Value = model.DiscountPrice;
              parameters[14].Value = model.IniGivenPart;
            // Splits the same way as Add: helper 3 returns ExecuteNonQuery's result, while the
            // other path runs the procedure, logs, and returns 1 without checking the outcome.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteNonQuery("UP_CardConsumeTemporary_ADD", parameters);
            else
            {
                DbHelper.RunProcedure("UP_CardConsumeTemporary_ADD", parameters, i);
                CommonFunction.WriteLog("新增SA确定记录,会员卡号:" + model.CardNo + ",消费金额:" + model.SumFee.ToString() + ",实收金额:" + model.DiscountFee.ToString() + ",积分:" + model.Integral.ToString(), "会员卡管理");
                return 1;
            }

        }

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public string Delete(int ID, string why)
		{
            // A new bill number is created for the undo entry before the procedure runs. The same
            // value is returned to the caller.
            string maxId = GetMaxBillNo();
            // ID is an int and is concatenated directly, while the bill number and reason are
            // escaped. With ID 5 and reason x'y, the text becomes execute UP_CardConsume_Undo
            // 5,'<number>','x''y'.
            string strSql = "execute UP_CardConsume_Undo "+ID+",'" + EscapeSql(maxId) + "','" + EscapeSql(why) + "'";
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql);
            else
                DbHelper.ExecuteSql(strSql);

            // Logged on both helper paths, after the statement has run, with the reason as the
            // caller passed it.
            CommonFunction.WriteLog("取消消费记录,记录ID:" + ID.ToString() + ",取消原因:" + why, "会员卡管理");

            return maxId;
		}
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.CardConsume GetModel(int ID)
		{
			SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int,4)			};
			parameters[0].Value = ID;

			Member.MemberModel.CardConsume model=new Member.MemberModel.CardConsume();
            // Helper 3 fills the DataSet passed to it, while DbHelper returns a new DataSet that
            // replaces this one.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardConsume_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_CardConsume_GetModel", parameters, "ds");
			// Returns null when the first table has no row for the ID. This line assumes the
			// procedure returns at least one table.
			if(ds.Tables[0].Rows.Count>0)
			{
				// ToString() of a DBNull is an empty string. Each empty check therefore leaves the
				// model's default in place for a NULL column instead of letting Parse throw.
				if(ds.Tables[0].Rows[0]["ID"].ToString()!="")
				{
					model.ID=int.Parse(ds.Tables[0].Rows[0]["ID"].ToString());
				}
				// Text columns such as CardNo, BillNo, Remark, SaleMan, Creator and PayType are
				// copied through ToString(), so a NULL becomes an empty string, not null.
				model.CardNo=ds.Tables[0].Rows[0]["CardNo"].ToString();
				model.BillNo=ds.Tables[0].Rows[0]["BillNo"].ToString();
				if(ds.Tables[0].Rows[0]["IsIntegral"].ToString()!="")
				{
					// Accepts the bit column as "1" or as "true" in any letter case. Any other
					// non-empty text sets false.
					if((ds.Tables[0].Rows[0]["IsIntegral"].ToString()=="1")||(ds.Tables[0].Rows[0]["IsIntegral"].ToString().ToLower()=="true"))
					{
						model.IsIntegral=true;
					}
					else
					{
						model.IsIntegral=false;
					}
				}
				if(ds.Tables[0].Rows[0]["Integral"].ToString()!="")
				{
					model.Integral=decimal.Parse(ds.Tables[0].Rows[0]["Integral"].ToString());
				}
				if(ds.Tables[0].Rows[0]["OID"].ToString()!="")
				{
					model.OrgID=int.Parse(ds.Tables[0].Rows[0]["OID"].ToString());
				}
				if(ds.Tables[0].Rows[0]["SumFee"].ToString()!="")
				{
					model.SumFee=decimal.Parse(ds.Tables[0].Rows[0]["SumFee"].ToString());
				}
				if(ds.Tables[0].Rows[0]["DiscountFee"].ToString()!="")
				{
					model.DiscountFee=decimal.Parse(ds.Tables[0].Rows[0]["DiscountFee"].ToString());
				}
				model.Remark=ds.Tables[0].Rows[0]["Remark"].ToString();
                model.SaleMan = ds.Tables[0].Rows[0]["SaleMan"].ToString();
				if(ds.Tables[0].Rows[0]["CreateDate"].ToString()!="")
				{
					// DateTime.Parse reads the column's text form using the current culture.
					model.CreateDate=DateTime.Parse(ds.Tables[0].Rows[0]["CreateDate"].ToString());
				}
				model.Creator=ds.Tables[0].Rows[0]["Creator"].ToString();
                model.PayType = ds.Tables[0].Rows[0]["PayType"].ToString(); 
                
				// Only the columns read above are filled. Other model properties, such as
				// GivenPart or the balances, keep their default values.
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
            string viewname = string.Empty;
            // When CompanyNature is the dealership value, View_CardConsume is read. Every other
            // company nature reads View_CardConsumeDetail.
            if (CommonFunction.CompanyNature == "汽车4S店")
            {
                viewname = "View_CardConsume";
            }
            else
            {
                viewname = "View_CardConsumeDetail";
            }
			StringBuilder strSql=new StringBuilder();
			strSql.Append("Select * from " + viewname);

            // Users who may operate all shops, or who are in the super-administrator group, see
            // every organisation. Everyone else is limited to OID equal to their OrgID. strWhere
            // is appended as given and must not be null, because Trim is called on it.
            if (CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员")
            {
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" where " + strWhere);
                }
            }
            else
            {
                strSql.Append(" Where OID=" + CommonFunction.OrgID);
                if (strWhere.Trim() != "")
                {
                    // For OrgID 5 and strWhere CardNo='A1' outside the dealership case, this
                    // builds: Select * from View_CardConsumeDetail Where OID=5 and CardNo='A1'
                    // order by BillNo desc.
                    strSql.Append(" and " + strWhere);
                }
            }

            strSql.AppendLine(" order by BillNo desc");
			DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
			return ds;
		}

        /// <summary>
        /// 获得数据列表(餐饮行业)
        /// </summary>
        public DataSet GetList_baobao(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // The constant 1=1 lets every later condition begin with "and", whether or not the OID
            // limit is added.
            strSql.Append("Select * from View_CardConsumeCateringIndustry where 1=1 ");

            // Here visibility is decided by CommonFunction.IsShowAllOIDdata, not by the
            // OperateAllShops and user-group test that GetList uses.
            if (CommonFunction.IsShowAllOIDdata())
            {
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and  " + strWhere);
                }
            }
            else
            {
                strSql.Append(" and  OID=" + CommonFunction.OrgID);
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }

            strSql.AppendLine(" order by BillNo desc");
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }


         /// <summary>
         /// Runs the caller's query without changing it. Only the choice of helper depends on the
         /// connection type.
         /// </summary>
         public DataSet GetConsumeItem(string sqlString)
         {
             DataSet ds = new DataSet();
             if (CommonFunction.DataBaseConnectionType == "2")
                 DbHelper3.Query(sqlString, ds);
             else
                 ds = DbHelper.Query(sqlString);
             return ds;
         }

         /// <summary>
         /// 获取套餐服务明细
         /// </summary>
         /// <param name="billNo">账单号码</param>
         /// <returns></returns>
         public DataSet GetComboItem(string billNo)
         {
             // The left join keeps every presented item for the bill, even when no ServiceItem
             // matches on both item name and item type.
             string sql = "select ConsumeBillNo,A.ItemName,ItemPrice,Unit,A.ItemType,A.Times " +
                         " from CardPresentedItem A left join ServiceItem B on A.ItemName=B.ItemName and A.ItemType=B.ItemType " +
                         " where ConsumeBillNo='" + EscapeSql(billNo) + "'";
             DataSet ds = new DataSet();
             if (CommonFunction.DataBaseConnectionType == "2")
                 DbHelper3.Query(sql, ds);
             else
                 ds = DbHelper.Query(sql);
             return ds;
         }
 

        /// <summary>
        /// 获取最近3次保养结构
        /// </summary>
        /// <param name="cardNo"></param>
        /// <returns></returns>
        public DataTable GetLastConsumeRecord(string cardNo)
        {
            StringBuilder sb = new StringBuilder();
            // top 3 together with order by ID desc returns the three highest-ID rows of the three
            // listed service types for this card. Fewer rows come back if fewer exist.
            sb.AppendLine("select top 3 CreateDate, CurrentCourse from CardConsume");
            sb.AppendLine("where CardNo='" + EscapeSql(cardNo) + "' and (ServiceType='保养' or ServiceType='定期保养' or ServiceType='首保')");
            sb.AppendLine("order by ID desc");

            // Helper 3 fills this table directly, while the DbHelper path keeps only the first
            // table of the DataSet it returns.
            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sb.ToString(), dt);
            else
                dt = DbHelper.Query(sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// 获取赠送项目信息
        /// </summary>
        /// <param name="billNo"></param>
        /// <returns></returns>
        public DataTable GetPresentItem(string billNo)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("select BillNo, PresentType, PresentProject, UsedTime, PresentAmount, BalanceAmount");
            sb.AppendLine("from PresntServiceRecord");
            // Returns every present-record row for the bill, in no particular order.
            sb.AppendLine("where BillNo='" + EscapeSql(billNo) + "'");

            DataTable dt = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sb.ToString(), dt);
            else
                dt = DbHelper.Query(sb.ToString()).Tables[0];

            return dt;
        }

        /// <summary>
        /// 查询工单是否已经消费过
        /// </summary>
        /// <param name="MaintenanceBillNo"></param>
        /// <returns></returns>
        public bool IsHasConsume(string MaintenanceBillNo,string SourceDB)
        {
            // A blank or whitespace bill number counts as not consumed, and no query is run. A
            // null bill number throws on Trim.
            if (MaintenanceBillNo.Trim() == string.Empty)
                return false;
            StringBuilder sb = new StringBuilder();
            // Only rows with IsUndo=0 are counted, so a bill whose consumption was undone counts
            // as not consumed.
            sb.AppendLine("select count(MaintenanceBillNo) from CardConsume where IsUndo=0 and MaintenanceBillNo='" + EscapeSql(MaintenanceBillNo) + "'");
            // An empty SourceDB matches any source. Otherwise the row must also carry that
            // SourceDB value.
            if (SourceDB != string.Empty)
                sb.AppendLine(" and SourceDB='" + EscapeSql(SourceDB) + "'");
            Object value=null;
            if (CommonFunction.DataBaseConnectionType == "2")
                value = DbHelper3.ExecuteScalar2(sb.ToString());
            else
                value = DbHelper.ExecuteScalar(sb.ToString());
           
            // A null scalar or a count of zero gives false. Any positive count gives true.
            if (value == null)
                return false;
            if (Convert.ToInt32(value) > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 撤消消费时需要根据此函数信息返回
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public DataSet GetUndoBillInfo(string sql)
        {
            // Runs the caller's lookup query exactly as passed.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }

        /// <summary>
        /// 撤消消费或者退服务项目
        /// </summary>
        /// <param name="oldBillNo">原始账单号码</param>
        /// <param name="billNo">撤消账单号码</param>
        /// <param name="integral">消费积分</param>
        /// <param name="sumfee">总额</param>
        /// <param name="cash">现金金额</param>
        /// <param name="money">消费金额</param>
        /// <param name="iniGiven">赠送金额</param>
        /// <param name="consumeGiven">消费赠送金额</param>
        /// <param name="remark">备注</param>
        /// <param name="cardNo">会员卡号</param>
        public DataTable CardConsumePartUndo(string oldBillNo, string billNo, decimal integral, decimal sumfee, decimal cash, decimal money, decimal iniGiven, decimal inMoneyGiven, decimal consumeGiven, string remark, string cardNo)
        {
            // Thirteen parameters. The last two come from the current CommonFunction.UserID and
            // this machine's name, not from the method's arguments.
            SqlParameter[] parameters = {
					new SqlParameter("@OldBillNo", SqlDbType.VarChar,50),
					new SqlParameter("@BillNo", SqlDbType.VarChar,50),
					new SqlParameter("@Integral",  SqlDbType.Decimal),
					new SqlParameter("@SumFee",  SqlDbType.Decimal),
					new SqlParameter("@Cash",  SqlDbType.Decimal),
					new SqlParameter("@Money",  SqlDbType.Decimal),
					new SqlParameter("@IniGiven",  SqlDbType.Decimal),
					new SqlParameter("@InMoneyGiven",  SqlDbType.Decimal),
					new SqlParameter("@ConsumeGiven",  SqlDbType.Decimal),
					new SqlParameter("@Remark",  SqlDbType.VarChar,50),
					new SqlParameter("@CardNo", SqlDbType.VarChar,50),
					new SqlParameter("@Operator", SqlDbType.VarChar,50),
					new SqlParameter("@Computer", SqlDbType.VarChar,50)};
            parameters[0].Value = oldBillNo;
            parameters[1].Value = billNo;
            parameters[2].Value = integral;
            parameters[3].Value = sumfee;
            parameters[4].Value = cash;
            parameters[5].Value = money;
            parameters[6].Value = iniGiven;
            parameters[7].Value = inMoneyGiven;
            parameters[8].Value = consumeGiven;
            parameters[9].Value = remark;
            parameters[10].Value = cardNo;
            parameters[11].Value = CommonFunction.UserID;
            parameters[12].Value = Environment.MachineName;
            DataSet ds = new DataSet();
            // The procedure may return several result sets, but only the last table of the filled
            // DataSet is handed back.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_CardConsume_PartUndo", parameters, ds);
            else
               ds=DbHelper.RunProcedureDataSet("USP_CardConsume_PartUndo", parameters, "dt1");

            //此记录集为最后一个表
            return ds.Tables[ds.Tables.Count - 1];
        }

        /// <summary>
        /// 做保养之后调取此存储过程
        /// </summary>
        /// <param name="buyType">消费方式，0短信，1初步交车，2正式交车</param>
        /// <param name="cardNO">会员卡号</param>
        /// <param name="billNO">账单号码</param>
        /// <param name="activeCode">工单号码</param>
        public void ConsumeSS(int buyType, string cardNO, string billNO, string activeCode)
        {
            string returnBillNo = string.Empty;
            // Seven parameters in fixed order. buyType is sent as its decimal text in a
            // one-character VarChar, so the documented values 0, 1 and 2 fit.
            SqlParameter[] parameters = {
					        new SqlParameter("@CARDID", SqlDbType.VarChar,50),
					        new SqlParameter("@BUYTYPE", SqlDbType.VarChar,1),
					        new SqlParameter("@BILLNO", SqlDbType.VarChar,50),
					        new SqlParameter("@SYNCFLAG", SqlDbType.Bit),
					        new SqlParameter("@TRAININGID",  SqlDbType.VarChar,50),
                            new SqlParameter("@HasWriteCard", SqlDbType.Bit),
                            new SqlParameter("@FromPC", SqlDbType.Bit)};

            parameters[0].Value = cardNO;
            parameters[1].Value = buyType.ToString();
            parameters[2].Value = billNO;
            // SYNCFLAG and HasWriteCard are always sent as 0, and FromPC as 1.
            parameters[3].Value = 0;
            parameters[4].Value = activeCode;
            parameters[5].Value = 0;
            parameters[6].Value = 1;
            DataSet ds = new DataSet();
            // No result set from the procedure reaches the caller. ConsumeSS2 makes the same call
            // and returns a value.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("SS_SaveConsumeRecord", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("SS_SaveConsumeRecord", parameters, "dt1");
        }
        /// <summary>
        /// Sends the same parameters as ConsumeSS, then returns the trimmed text of the first
        /// column of the first row of the first table.
        /// </summary>
        public string ConsumeSS2(int buyType, string cardNO, string billNO, string activeCode)
        {
            string returnBillNo = string.Empty;
            SqlParameter[] parameters = {
					        new SqlParameter("@CARDID", SqlDbType.VarChar,50),
					        new SqlParameter("@BUYTYPE", SqlDbType.VarChar,1),
					        new SqlParameter("@BILLNO", SqlDbType.VarChar,50),
					        new SqlParameter("@SYNCFLAG", SqlDbType.Bit),
					        new SqlParameter("@TRAININGID",  SqlDbType.VarChar,50),
                            new SqlParameter("@HasWriteCard", SqlDbType.Bit),
                            new SqlParameter("@FromPC", SqlDbType.Bit)};

            parameters[0].Value = cardNO;
            parameters[1].Value = buyType.ToString();
            parameters[2].Value = billNO;
            parameters[3].Value = 0;
            parameters[4].Value = activeCode;
            parameters[5].Value = 0;
            parameters[6].Value = 1;
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("SS_SaveConsumeRecord", parameters, ds);
            else
                ds = DbHelper.RunProcedureDataSet("SS_SaveConsumeRecord", parameters, "dt1");

            // Throws if the procedure returns no table or an empty first table.
            returnBillNo = ds.Tables[0].Rows[0][0].ToString().Trim();
            return returnBillNo;
        }
		#endregion  BasicMethod
	}
}
