/*
 * Manages links between a main card and a joined card in the CardInfoJoin table. Add and Update
 * run SQL text written by the caller and return the first column of the first result row as a
 * string. Delete and GetModel call stored procedures keyed by both card numbers. Each method sends
 * its call through DbHelper3 when CommonFunction.DataBaseConnectionType is "2", and through
 * DbHelper otherwise.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;
using System.Data.OleDb;
namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:CardInfoJoin
    /// </summary>
    public class CardInfoJoin
    {
        public CardInfoJoin()
        { }
        #region  成员方法

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public string Add(string sql)
        {

            // The caller's SQL must produce a result. On the DbHelper path it must return at least
            // one row, because Rows[0][0] is read directly, and that value comes back trimmed.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sql);
            else
                return DbHelper.Query(sql).Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public string Update(string sql)
        {
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar(sql);
            else
                return DbHelper.Query(sql).Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(string MainCard, string JoinCard)
        {
            int Times = 0;
            SqlParameter[] parameters ={ 
									new SqlParameter("@MainCard", SqlDbType.NVarChar,50),
									new SqlParameter("@JoinCard", SqlDbType.NVarChar,50)			};
            parameters[0].Value = MainCard;
            parameters[1].Value = JoinCard;
            // A row is identified by the pair of card numbers. No result is read, so nothing
            // reports whether a row was deleted.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_CardInfoJoin_Delete", parameters);
            }
            else
                DbHelper.RunProcedure("UP_CardInfoJoin_Delete", parameters, Times);
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardInfoJoin GetModel(string MainCard, string JoinCard)
        {

            SqlParameter[] parameters = {
					new SqlParameter("@MainCard", SqlDbType.NVarChar,50),
					new SqlParameter("@JoinCard", SqlDbType.NVarChar,50)			};
            parameters[0].Value = MainCard;
            parameters[1].Value = JoinCard;

            Member.MemberModel.CardInfoJoin model = new Member.MemberModel.CardInfoJoin();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardInfoJoin_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_CardInfoJoin_GetModel", parameters, "ds");
            // Only the two card numbers are copied from the first row. If there is no row, the
            // method returns null.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model.MainCard = ds.Tables[0].Rows[0]["MainCard"].ToString();
                model.JoinCard = ds.Tables[0].Rows[0]["JoinCard"].ToString();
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
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select MainCard,JoinCard,IsLoss ");
            strSql.Append(" FROM CardInfoJoin ");
            // strWhere becomes the whole WHERE clause when it is not blank. A null value throws on
            // Trim.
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



        #endregion  成员方法

        #region ExtensionMethod
        /// <summary>
        /// 获取查询主卡赠送卡的数据
        /// </summary>
        public DataSet GetJoinCardComboAndPresent(string sql)
        {
            // Runs the caller's SQL unchanged and returns every result set it produces.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }
        #endregion
    }
}
