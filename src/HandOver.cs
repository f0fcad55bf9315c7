/*
 * Builds and runs the SQL for a cashier's shift handover. One query batch reads the cashier's
 * consumption and recharge records for a time window and totals them. A second method stores the
 * handover totals as a row in HandOver. Both methods quote their string inputs through EscapeSql
 * before splicing them into SQL text. Both send that text to DbHelper3 when
 * CommonFunction.DataBaseConnectionType is "2", and to DbHelper otherwise.
 */
using System;
using System.Text;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    public class HandOver
    {
        /// <summary>
        /// 获取收银员每笔记录的交班数据
        /// </summary>
        public DataSet GetCashierDetail(string cashier, string workTimeFrom, string workTimeTo)
        {
            // Each input is quoted before use. A null input stays null and then concatenates as an
            // empty string, so the filter becomes Creator=''.
            cashier = EscapeSql(cashier);
            workTimeFrom = EscapeSql(workTimeFrom);
            workTimeTo = EscapeSql(workTimeTo);
            StringBuilder sql = new StringBuilder();
            // The first result set lists every consumption and recharge row of the cashier in the
            // window, in one common column shape. Recharge rows get an empty BillNo and take
            // InType as their PayType. BETWEEN includes both endpoints, and UNION drops rows that
            // are identical in every column.
            sql.AppendLine("(select OperateType='消费',PayType,BillNo,CardNo,CreateDate,DiscountFee as SumFee from CardConsume");
            sql.AppendLine(" where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "')");
            sql.AppendLine("union");
            sql.AppendLine("(select OperateType='充值',InType as PayType,BillNo='',CardNo,CreateDate,InMoney as SumFee from CardInMoney");
            sql.AppendLine(" where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "')");
            
            // Seven single-row totals follow, four for consumption and three for recharge, each
            // for one pay type. IsNull turns the sum of no rows into 0, so each of these result
            // sets always has exactly one row.
            sql.AppendLine("select OperateType='消费',PayType='现金',IsNull(sum(DiscountFee),0) as SumFee from CardConsume");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and PayType='现金'");
            sql.AppendLine("select OperateType='消费',PayType='信用卡',IsNull(sum(DiscountFee),0) as SumFee from CardConsume");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and PayType='信用卡'");
            sql.AppendLine("select OperateType='消费',PayType='支票',IsNull(sum(DiscountFee),0) as SumFee from CardConsume");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and PayType='支票'");
            // The stored-value total is labelled 储值卡 but sums the rows whose PayType is 卡付.
            sql.AppendLine("select OperateType='消费',PayType='储值卡',IsNull(sum(DiscountFee),0) as SumFee from CardConsume");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and PayType='卡付'");

            sql.AppendLine("select OperateType='充值',PayType='现金',IsNull(sum(InMoney),0) as SumFee from CardInMoney");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and InType='现金'");
            sql.AppendLine("select OperateType='充值',PayType='信用卡',IsNull(sum(InMoney),0) as SumFee from CardInMoney");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and InType='信用卡'");
            sql.AppendLine("select OperateType='充值',PayType='支票',IsNull(sum(InMoney),0) as SumFee from CardInMoney");
            sql.AppendLine("where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "' and InType='支票'");
  
            sql.AppendLine("");
            // The last result set holds totals grouped by each pay type actually present, so a pay
            // type with no rows in the window is absent rather than zero. The batch therefore
            // yields nine result sets in this order: detail, the four consumption totals (cash,
            // credit card, cheque, stored-value), the three recharge totals (cash, credit card,
            // cheque), then the grouped totals.
            sql.AppendLine("(select OperateType='消费',PayType,IsNull(sum(DiscountFee),0.00) as SumFee from CardConsume");
            sql.AppendLine(" where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "'");
            sql.AppendLine(" group by PayType)");
            sql.AppendLine("union");
            sql.AppendLine("(select OperateType='充值',InType as PayType,IsNull(sum(InMoney),0.00) as SumFee from CardInMoney");
            sql.AppendLine(" where Creator='" + cashier + "' and CreateDate between '" + workTimeFrom + "' and '" + workTimeTo + "'");
            sql.AppendLine(" group by InType)");

           
            DataSet ds = new DataSet();
            // DbHelper3 fills the DataSet created above, while DbHelper returns its own DataSet,
            // which replaces it.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql.ToString(),ds);
            }
            else
            {
                ds = DbHelper.Query(sql.ToString());
 
            }
            return ds;
        }

        /// <summary>
        /// 添加交班记录
        /// </summary>
        public int AddHandOver(string cashier, string workTimeFrom, string workTimeTo, decimal TotalConsumeCash, decimal TotalConsumeCredit, 
                               decimal TotalConsumeCheck, decimal TotalConsumeCard, decimal TotalInMoneyCash, decimal TotalInMoneyCredit, 
                               decimal TotalInMoneyCheck)
        {
            cashier = EscapeSql(cashier);
            workTimeFrom = EscapeSql(workTimeFrom);
            workTimeTo = EscapeSql(workTimeTo);
            StringBuilder sql = new StringBuilder();
            // The values follow the column list, not the parameter list. For example,
            // TotalInMoneyCash comes second, right after TotalConsumeCash, and the two work times
            // come fourth and fifth. CreateDate is taken from the server's getdate(). There is no
            // column for card-paid recharge.
            sql.AppendLine("Insert into HandOver(Cashier,TotalConsumeCash,TotalInMoneyCash,WorkBeginTime,WorkEndTime,TotalConsumeCredit,TotalInMoneyCredit,TotalConsumeCheck,TotalInMoneyCheck,TotalConsumeCard,CreateDate)" +
                           " values('" + cashier + "'," + TotalConsumeCash.ToString() + "," + TotalInMoneyCash.ToString() + ",'" + workTimeFrom + "','" + workTimeTo + "'," + TotalConsumeCredit.ToString() + "," + TotalInMoneyCredit.ToString() + "," + TotalConsumeCheck.ToString() + "," + TotalInMoneyCheck.ToString() + "," + TotalConsumeCard.ToString() + ",getdate())");
            // Returns whatever count the chosen helper reports for the insert.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteNonQuery(sql.ToString());
            }
            else
            {
                return DbHelper.ExecuteSql(sql.ToString());

            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside one quoted SQL literal; O'Brien
        /// becomes O''Brien. Null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
