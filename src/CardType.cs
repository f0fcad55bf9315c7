/*
 * Data access for card types and their per-item consumption discounts. Each call uses DbHelper3
 * when CommonFunction.DataBaseConnectionType is "2" and DbHelper otherwise. Add, Update, Delete
 * and GetModel call the UP_CardType_* stored procedures with SqlParameters. The consumption-item
 * and card-info methods instead build literal SQL text, shaping values with SqlText and SqlNumber.
 * Add and Update share one sixteen-parameter layout in the same order, and they and Delete write a
 * log entry after the database call. GetList returns CardType columns aliased with Chinese headers
 * for callers to use as they stand.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Globalization;
using Member.Common;

namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:CardType
	/// </summary>
    public class CardType
	{
		public CardType()
		{}
		#region  BasicMethod

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal; for example
        /// Tea's becomes Tea''s. Null passes through as null, which the callers' string
        /// concatenation turns into an empty literal ''.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Turns a Discount cell into unquoted SQL number text. A string is trimmed and parsed with
        /// the invariant culture, and any other value goes through Convert.ToDecimal. The result
        /// always uses '.' as the decimal point, so " 0.85 " and 0.85m both give 0.85 on any
        /// machine culture. A value that cannot be parsed or converted throws.
        /// </summary>
        private static string SqlNumber(object value)
        {
            decimal number = value is string ? decimal.Parse(((string)value).Trim(), CultureInfo.InvariantCulture) : Convert.ToDecimal(value);
            return number.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Member.MemberModel.CardType model)
        {
            int Result = 0;
            // The sp[i] assignments below index into this array by position, so inserting or
            // reordering an entry shifts every later value onto the wrong parameter. The names
            // must match those of UP_CardType_ADD.
            SqlParameter[] sp = { 
                                new SqlParameter("@TypeCode",SqlDbType.Int,4),    
                                new SqlParameter("@CardTypeName",SqlDbType.VarChar,50),
                                new SqlParameter("@CardLevel",SqlDbType.VarChar,50),
                                new SqlParameter("@CardMoney",SqlDbType.Int),
                                new SqlParameter("@CardUpMoney",SqlDbType.Int),
                                new SqlParameter("@YearFee",SqlDbType.Decimal,9),
                                new SqlParameter("@DiscountByYearFee",SqlDbType.Bit),  
                                new SqlParameter("@PeriodOfValidity",SqlDbType.Int),  
                                new SqlParameter("@YearFeeIntegral",SqlDbType.Int),      
                                new SqlParameter("@CardUpDeductIntegral",SqlDbType.Int),
                                new SqlParameter("@CardUpOweIntegral",SqlDbType.Int),
                                new SqlParameter("@CardUpConsuMoney",SqlDbType.Int),
                                new SqlParameter("@POVUnit",SqlDbType.VarChar,2),
                                new SqlParameter("@CardUpInMoney",SqlDbType.Int),
                                new SqlParameter("@CardUpInMoney2",SqlDbType.Int),
                                new SqlParameter("@OneTimeConsumeIntegral",SqlDbType.Int)                
                                };

            sp[0].Value = model.TypeCode;
            sp[1].Value = model.CardTypeName;
            sp[2].Value = model.CardLevel;
            sp[3].Value = model.CardMoney;
            sp[4].Value = model.CardUpMoney;
            sp[5].Value = model.YearFee;
            sp[6].Value = model.DiscountByYearFee;
            sp[7].Value = model.PeriodOfValidity;
            sp[8].Value = model.YearFeeIntegral;
            sp[9].Value = model.CardUpDeductIntegral;
            sp[10].Value = model.CardUpOweIntegral;
            sp[11].Value = model.CardUpConsuMoney;
            sp[12].Value = model.POVUnit;
            sp[13].Value = model.CardUpInMoney;
            sp[14].Value = model.CardUpInMoney2;
            sp[15].Value = model.OneTimeConsumeIntegral;

            // rowsAffected passes the initial 0 into the DbHelper overload. Either branch then
            // overwrites Result, so the method returns whatever the selected helper returns for
            // the procedure call.
            int rowsAffected = Result;
            Result = -1;
            if (CommonFunction.DataBaseConnectionType == "2")
                Result = DbHelper3.RunProcedure("UP_CardType_ADD", sp);
            else Result = DbHelper.RunProcedure("UP_CardType_ADD", sp, rowsAffected);

            // The log line comes after the procedure, so an exception from the database skips it.
            // It records the name-level pair, card money, upgrade thresholds, fee, discount flag
            // and validity, but not POVUnit or the two recharge thresholds.
            CommonFunction.WriteLog("新增卡类型,类型名称:" + model.CardTypeName + "-" + model.CardLevel + ",卡金额:" + model.CardMoney.ToString() + ",卡升级需累计积分:" + model.CardUpMoney.ToString() + ",卡升级需剩余积分:" + model.CardUpOweIntegral.ToString() + ",卡升级需一次性消费积分:" + model.OneTimeConsumeIntegral.ToString() + ",卡升级需累计消费:" + model.CardUpConsuMoney.ToString() + ",年费:" + model.YearFee.ToString() + ",是否不交年费不打折:" + (model.DiscountByYearFee == true ? "是" : "否") + ",有效期:" + model.PeriodOfValidity.ToString(), "会员卡管理");

            return Result;



        }



        /// <summary>
        /// 增加消费项目折扣
        /// </summary>
        public void AddConsumeItem(DataTable consumeItem, string cardType)
        {
            StringBuilder strSql = new StringBuilder();
            // Parsed once up front, so a non-numeric cardType throws FormatException before any
            // SQL is built. The integer is written unquoted into every statement.
            int typeCode = int.Parse(cardType);
            foreach (DataRow rowData in consumeItem.Rows)
            {
                // One INSERT per row is added to a single batch that runs in one call below.
                // Discount goes in as an unquoted number and Integral as quoted text. For example,
                // row (Tea's, "0.9", 1) with card type 3 yields values(3,'Tea''s',0.9,'1').
                strSql.AppendLine("Insert into ConsumeItem(CardType,ConsumeItem,Discount,Integral)");
                strSql.AppendLine("values(" + typeCode + ",'" + SqlText(rowData["ConsumeItem"].ToString().Trim()) + "'," + SqlNumber(rowData["Discount"]) + ",'" + SqlText(rowData["Integral"].ToString().Trim()) + "')");
            }
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            else DbHelper.ExecuteSql(strSql.ToString());
        }




        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.CardType model)
        {
            int Result = 0;
            // Same order and types as in Add, and the positional assignments below depend on it.
            // The names must match those of UP_CardType_Update.
            SqlParameter[] sp = { 
                                new SqlParameter("@TypeCode",SqlDbType.Int,4),    
                                new SqlParameter("@CardTypeName",SqlDbType.VarChar,50),
                                new SqlParameter("@CardLevel",SqlDbType.VarChar,50),
                                new SqlParameter("@CardMoney",SqlDbType.Int),
                                new SqlParameter("@CardUpMoney",SqlDbType.Int),
                                new SqlParameter("@YearFee",SqlDbType.Decimal,9),
                                new SqlParameter("@DiscountByYearFee",SqlDbType.Bit),  
                                new SqlParameter("@PeriodOfValidity",SqlDbType.Int),  
                                new SqlParameter("@YearFeeIntegral",SqlDbType.Int),      
                                new SqlParameter("@CardUpDeductIntegral",SqlDbType.Int),
                                new SqlParameter("@CardUpOweIntegral",SqlDbType.Int),
                                new SqlParameter("@CardUpConsuMoney",SqlDbType.Int),
                                new SqlParameter("@POVUnit",SqlDbType.VarChar,2),
                                new SqlParameter("@CardUpInMoney",SqlDbType.Int),
                                new SqlParameter("@CardUpInMoney2",SqlDbType.Int),
                                new SqlParameter("@OneTimeConsumeIntegral",SqlDbType.Int)                
                                };

            sp[0].Value = model.TypeCode;
            sp[1].Value = model.CardTypeName;
            sp[2].Value = model.CardLevel;
            sp[3].Value = model.CardMoney;
            sp[4].Value = model.CardUpMoney;
            sp[5].Value = model.YearFee;
            sp[6].Value = model.DiscountByYearFee;
            sp[7].Value = model.PeriodOfValidity;
            sp[8].Value = model.YearFeeIntegral;
            sp[9].Value = model.CardUpDeductIntegral;
            sp[10].Value = model.CardUpOweIntegral;
            sp[11].Value = model.CardUpConsuMoney;
            sp[12].Value = model.POVUnit;
            sp[13].Value = model.CardUpInMoney;
            sp[14].Value = model.CardUpInMoney2;
            sp[15].Value = model.OneTimeConsumeIntegral;

            // Nothing is returned, so the caller is not told whether a card type with that
            // TypeCode existed.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_CardType_Update", sp);
            else DbHelper.RunProcedure("UP_CardType_Update", sp, Result);

            CommonFunction.WriteLog("修改卡类型,类型名称:" + model.CardTypeName + "-" + model.CardLevel + ",卡金额:" + model.CardMoney.ToString() + ",卡升级需累计积分:" + model.CardUpMoney.ToString() + ",卡升级需剩余积分:" + model.CardUpOweIntegral.ToString() + ",卡升级需一次性消费积分:" + model.OneTimeConsumeIntegral.ToString() + ",卡升级需累计消费:" + model.CardUpConsuMoney.ToString() + ",年费:" + model.YearFee.ToString() + ",是否不交年费不打折:" + (model.DiscountByYearFee == true ? "是" : "否") + ",有效期:" + model.PeriodOfValidity.ToString(), "会员卡管理");
        }


        /// <summary>
        /// 修改消费项目折扣
        /// </summary>
        public void UpdateConsumeItem(DataTable consumeItem, string cardType)
        {
            StringBuilder strSql = new StringBuilder();
            // A non-numeric cardType throws here, before any statement runs.
            int typeCode = int.Parse(cardType);
            foreach (DataRow rowData in consumeItem.Rows)
            {
                // Each row changes only the ConsumeItem record that matches both its trimmed item
                // name and this card type. A row with no such record changes nothing and inserts
                // nothing, so new items go through AddConsumeItem.
                strSql.AppendLine("Update ConsumeItem set Discount=" + SqlNumber(rowData["Discount"]) + ",Integral='" + SqlText(rowData["Integral"].ToString().Trim()) + "' where ConsumeItem='" + SqlText(rowData["ConsumeItem"].ToString().Trim()) + "' and CardType=" + typeCode + "");
            }
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql.ToString());
            else DbHelper.ExecuteSql(strSql.ToString());
        }

        /// <summary>
        /// 更改卡是否不交年费不打折选项
        /// </summary>
        public void UpdateDiscountYearFee(string cardType, int discountYearFee, decimal yearFee)
        {

            // Writes to CardInfo, not CardType: every card whose CardTypeCode equals the parsed
            // type gets the new flag and fee. yearFee is formatted with the invariant culture,
            // e.g. 120.5m becomes 120.5 whatever the current decimal separator is.
            string strSql = "update CardInfo set DiscountByYearFee=" + discountYearFee.ToString().Trim() + ",YearFee=" + yearFee.ToString(CultureInfo.InvariantCulture) + " where CardTypeCode=" + int.Parse(cardType) + "";
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery(strSql);
            else DbHelper.ExecuteSql(strSql);
        }


        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int TypeCode)
        {

            int Result = 0;
            SqlParameter[] sp = { 
                                   new SqlParameter("@TypeCode",SqlDbType.Int,4)
                                };
            // The log entry below is written after the procedure and records only the code.
            sp[0].Value = TypeCode;

            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_CardType_Delete", sp);
            else DbHelper.RunProcedure("UP_CardType_Delete", sp, Result);
            CommonFunction.WriteLog("删除卡类型,类型代码:" + TypeCode, "会员卡管理");
        }

	
		/// <summary>
		/// 得到一个对象实体
		/// </summary>
		public Member.MemberModel.CardType GetModel(int TypeCode)
		{
            
            SqlParameter[] sp = { 
                                   new SqlParameter("@TypeCode",SqlDbType.Int,4)
                                   
                                };

            sp[0].Value = TypeCode;


			Member.MemberModel.CardType model=new Member.MemberModel.CardType();
            // DbHelper3 fills this DataSet in place, while DbHelper returns a new one that
            // replaces it.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardType_GetModel", sp, ds);
            else ds = DbHelper.RunProcedureDaSet("UP_CardType_GetModel", sp, "ds");
            
            // Tables[0] must exist, so a procedure that returns no result set throws here instead
            // of returning null.
            if(ds.Tables[0].Rows.Count>0)
			{
                // The checks against "" work because DBNull.ToString() is empty, so null columns
                // keep the model's default values.
                if(ds.Tables[0].Rows[0]["TypeCode"].ToString()!="")
				{
                    model.TypeCode = int.Parse(ds.Tables[0].Rows[0]["TypeCode"].ToString());
				}
                model.CardTypeName = ds.Tables[0].Rows[0]["CardTypeName"].ToString();
                model.CardLevel = ds.Tables[0].Rows[0]["CardLevel"].ToString();
                if (ds.Tables[0].Rows[0]["CardMoney"].ToString() != "")
                {
                    model.CardMoney = decimal.Parse(ds.Tables[0].Rows[0]["CardMoney"].ToString());
                }
                if (ds.Tables[0].Rows[0]["CardUpMoney"].ToString() != "")
                {
                    model.CardUpMoney = decimal.Parse(ds.Tables[0].Rows[0]["CardUpMoney"].ToString());
                }
                if (ds.Tables[0].Rows[0]["CardUpOweIntegral"].ToString() != "")
                {
                    model.CardUpOweIntegral = decimal.Parse(ds.Tables[0].Rows[0]["CardUpOweIntegral"].ToString());
                }
                if (ds.Tables[0].Rows[0]["CardUpConsuMoney"].ToString() != "")
                {
                    model.CardUpConsuMoney = decimal.Parse(ds.Tables[0].Rows[0]["CardUpConsuMoney"].ToString());
                }
                if (ds.Tables[0].Rows[0]["OneTimeConsumeIntegral"].ToString() != string.Empty)
                {
                    model.OneTimeConsumeIntegral = decimal.Parse(ds.Tables[0].Rows[0]["OneTimeConsumeIntegral"].ToString());
                }

                if (ds.Tables[0].Rows[0]["YearFee"].ToString() != "")
                {
                    model.YearFee = decimal.Parse(ds.Tables[0].Rows[0]["YearFee"].ToString());
                }
                // These four columns are converted without a null check. Convert on DBNull throws
                // InvalidCastException, so they must be non-null in the result.
                model.DiscountByYearFee = Convert.ToBoolean(ds.Tables[0].Rows[0]["DiscountByYearFee"]);

                model.PeriodOfValidity = Convert.ToInt32(ds.Tables[0].Rows[0]["PeriodOfValidity"]);
                model.POVUnit = ds.Tables[0].Rows[0]["POVUnit"].ToString();

                model.YearFeeIntegral = Convert.ToInt32(ds.Tables[0].Rows[0]["YearFeeIntegral"]);
                model.CardUpDeductIntegral = Convert.ToInt32(ds.Tables[0].Rows[0]["CardUpDeductIntegral"]);
                // Null recharge thresholds fall back to 0.
                model.CardUpInMoney = Convert.IsDBNull(ds.Tables[0].Rows[0]["CardUpInMoney"]) ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0]["CardUpInMoney"]);
                model.CardUpInMoney2 = Convert.IsDBNull(ds.Tables[0].Rows[0]["CardUpInMoney2"]) ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0]["CardUpInMoney2"]);
                return model;
			}
			else
			{
				// No row for the code yields null, not an empty model.
				return null;
			}
		}

		/// <summary>
		/// 获得数据列表
		/// </summary>
		public DataSet GetList(string strWhere)
		{
            StringBuilder strSql = new StringBuilder();
            // isNull shows missing upgrade and recharge thresholds as 0. CardMoney, YearFee, the
            // discount flag, validity and integral columns pass through as stored and may be null.
            strSql.Append("select [TypeCode] as [卡类型编号],[CardTypeName] as [卡类型], [CardLevel] as [卡级别],[CardMoney] as [消费卡金额],isNull([CardUpMoney],0) as [卡升级需累计积分], isNUll([CardUpOweIntegral],0) as [卡升级需剩余积分],isNUll([CardUpConsuMoney],0) as [卡升级需累计消费], isNull([OneTimeConsumeIntegral],0) as [卡升级需一次性消费积分], isNUll([CardUpInMoney],0) as [卡升级需累计充值],IsNull([CardUpInMoney2],0) as [卡升级需一次性充值], [YearFee] as [年费],[DiscountByYearFee] as [是否不交年费不打折],[PeriodOfValidity] as [有效期], [YearFeeIntegral] as [交年费积分],[CardUpDeductIntegral] as [升级扣除积分] FROM CardType");
    
			// strWhere is appended verbatim after where, so callers pass a condition without the
			// keyword. Empty or whitespace means no filter, and null throws on Trim.
			if(strWhere.Trim()!="")
			{
                strSql.Append(" where " + strWhere);
			}

            strSql.Append(" order by CardTypeName,CardUpMoney,Discount desc ");
            DataSet ds = new DataSet();
            // DbHelper3 fills ds in place, while DbHelper returns a new DataSet.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else ds = DbHelper.Query(strSql.ToString());
			return ds;
        }
		#endregion  BasicMethod
	}
}
