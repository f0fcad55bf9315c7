/*
 * Reads and maintains the link between combos and service items in the ComboService table. Queries
 * are built as SQL text with ids placed inside quoted literals after EscapeSql doubles their
 * single quotes, while inserts go one item at a time through the USP_ComboService_ADD procedure.
 * CommonFunction.DataBaseConnectionType "2" routes each call to DbHelper3 and any other value
 * routes it to DbHelper.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Member.Common;
using System.Data.SqlClient;
using Member.MemberModel;

namespace Member.MemberDAL
{
    /// <summary>
    /// 服务项目DAL
    /// </summary>
    public class ComboService
    {
        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal; for example
        /// O'Brien becomes O''Brien. Null passes through and then concatenates as an empty string.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 根据套餐号获取对应的服务项目
        /// </summary>
        /// <param name="comboID"></param>
        /// <returns></returns>
        public DataSet GetSelItemByComboID(string comboID)
        {
            StringBuilder sbSql = new StringBuilder();
            // Sel is 1 when a ComboService row joined (ComboID not null) and 0 otherwise; Times
            // falls back to 0 for items not in the combo.
            sbSql.AppendLine(@"Select Sel= Cast(Case isnull(ComboID,0) when '0' then 0 else 1 end AS bit),ComboID,ServiceItem.ItemType,");
            sbSql.AppendLine(@"ServiceItem.ItemCode,ServiceItem.ItemName,ItemPrice,ISNull(ComboService.Times,0) AS Times ");
            sbSql.AppendLine(@"From ServiceItem left join ComboService ");
            sbSql.AppendLine(@"ON ServiceItem.ItemCode = ComboService.ItemCode ");
            // The combo filter is appended to the ON clause rather than WHERE, so every service
            // item of the organisation is listed, matched or not. Example: if combo C1 holds item
            // A three times, A returns Sel 1, Times 3, and an unlinked item B returns Sel 0, Times
            // 0. A null comboID also takes this branch and becomes ComboID = ''.
            if (comboID != "")
            {
                sbSql.AppendLine(@"AND ComboService.ComboID = '" + EscapeSql(comboID) + "'");
            }
            else
            {
                // An empty id joins against ComboID '0' instead; items not linked to such a combo
                // come back with Sel 0.
                sbSql.AppendLine(@"AND ComboService.ComboID = '0'");
            }

            // Items are limited to the organisation in CommonFunction.OrgID, which is inserted as
            // a number.
            sbSql.AppendLine(@"WHERE ServiceItem.OID=" + CommonFunction.OrgID.ToString());
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DataSet ds = new DataSet();
                DbHelper3.Query(sbSql.ToString(), ds);
                return ds;
            }
            else
            {
                return DbHelper.Query(sbSql.ToString());
            }
        }

        /// <summary>
        /// 根据套餐号删除关联的服务项目
        /// </summary>
        /// <param name="comboId"></param>
        /// <returns></returns>
        public int DelServiceItems(string comboId)
        {
            int result = 0;
            StringBuilder sbSql = new StringBuilder();
            // Removes every item row of the combo and returns the count reported by the helper.
            sbSql.Append("Delete From ComboService Where ComboID = '" + EscapeSql(comboId) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                result = DbHelper3.ExecuteNonQuery(sbSql.ToString());
            }
            else
            {
                result = DbHelper.ExecuteSql(sbSql.ToString());
            }
            return result;
        }

        public void AddComboService(List<MemberModel.ComboService> serviceItemList)
        {
            // Makes one procedure call per list entry, in list order; an empty list makes no call.
            for (int i = 0; i < serviceItemList.Count; i++)
            {
                int n = 0;
                System.Data.SqlClient.SqlParameter[] param = new System.Data.SqlClient.SqlParameter[]
                {
                     new SqlParameter("@ComboID",SqlDbType.VarChar,50), 
                     new SqlParameter("@ItemType",SqlDbType.VarChar,50), 
                     new SqlParameter("@ItemName",SqlDbType.VarChar,50), 
                     new SqlParameter("@Times",SqlDbType.Int), 
                     new SqlParameter("@ItemCode",SqlDbType.VarChar,50), 
                };
                param[0].Value = serviceItemList[i].ComboID;
                param[1].Value = serviceItemList[i].ItemType;
                param[2].Value = serviceItemList[i].ItemName;
                param[3].Value = serviceItemList[i].Times;
                param[4].Value = serviceItemList[i].ItemCode;

                if (CommonFunction.DataBaseConnectionType == "2")
                {
                    DbHelper3.ExecuteNonQuery("USP_ComboService_ADD", param);
                }
                else
                {
                    DbHelper.RunProcedure("USP_ComboService_ADD", param, n);
                }
            }
        }

        /// <summary>
        /// 根据套餐号获取与之关联的服务项目
        /// </summary>
        /// <param name="comboID"></param>
        /// <returns></returns>
        public DataSet GetServiceItems(string comboID)
        {
            DataSet ds = new DataSet();
            StringBuilder sbSql = new StringBuilder();
            // Returns only type, name and times for the combo's linked rows, without the
            // ServiceItem join that GetSelItemByComboID uses.
            sbSql.Append("Select ItemType,ItemName,Times From ComboService Where ComboID = '" + EscapeSql(comboID) + "'");
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sbSql.ToString(), ds);
            }
            else
            {
                ds = DbHelper.Query(sbSql.ToString());
            }
            return ds;
        }

    }
}
