/*
 * Reads and writes clothing discount activities in the member database through SQL Server. One
 * method runs a caller-built initialization query and one lists activities through a where string.
 * Three more add, update or delete an activity through the USP_DiscountActivity2 stored
 * procedures. Each method checks CommonFunction.DataBaseConnectionType: the value "2" sends the
 * call to DbHelper3, which fills a container created here, and any other value uses DbHelper,
 * which returns its own container. The three write methods stamp each call with the current user
 * id and the local machine name, and return the procedure's first cell as a trimmed string.
 */
using System;
using System.Data;
using Member.Common;
using System.Data.SqlClient;
using Member.MemberModel;

namespace Member.MemberDAL
{
    /// <summary>
    /// 服饰折扣设置
    /// </summary>
    public class ClothingDiscountSetting
    {
        #region 获取初始化数据
        /// <summary>
        /// 获取初始化数据
        /// </summary>
        /// <returns></returns>
        public DataSet GetClotingDiscountSettingIniData(string sql)
        {
            // The empty DataSet is kept only on the DbHelper3 path; the other branch replaces it
            // with the set that DbHelper.Query returns.
            DataSet ds = new DataSet();
            // The sql text runs exactly as given, so the caller builds and quotes the whole
            // statement.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }
        #endregion

        #region 活动列表
        /// <summary>
        /// 活动列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetClotingDiscountSettingList(string whereString)
        {
            SqlParameter[] param = new SqlParameter[]{
                 new SqlParameter("@Where", SqlDbType.VarChar, 1000), 
            };
            // The whole filter goes to the procedure as a single parameter declared varchar(1000).
            // How it is applied is decided inside USP_DiscountActivity2_GetList.
            param[0].Value = whereString;

            DataTable dt = new DataTable();
            // On the DbHelper path only the first table of the returned set is kept, so any
            // further result sets from the procedure are dropped.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_DiscountActivity2_GetList", param, dt);
            else
                dt = DbHelper.RunProcedureDataSet("USP_DiscountActivity2_GetList", param, "dt1").Tables[0];
            return dt;
        }
        #endregion

        #region 添加服饰折扣设定
        /// <summary>
        /// 添加服饰折扣设定
        /// </summary>
        /// <param name="clothingDiscountSettingModel"></param>
        /// <returns></returns>
        public string AddClothingDiscountSettings(MemberModel.ClothingDiscountSetting clothingDiscountSettingModel)
        {
            // The assignments below address this array by position, so a parameter added or moved
            // here must be matched in the param[n] lines.
            SqlParameter[] param = new SqlParameter[]{
                 new SqlParameter("@ID", SqlDbType.VarChar,50), 
                 new SqlParameter("@OID", SqlDbType.Int), 
                 new SqlParameter("@ActivityName", SqlDbType.VarChar, 50), 
                 new SqlParameter("@ActivityDiscount", SqlDbType.Decimal), 
                 new SqlParameter("@VIPDiscount", SqlDbType.Decimal), 
                 new SqlParameter("@IsFoldTheDiscount", SqlDbType.Bit), 
                 new SqlParameter("@BeginTime",SqlDbType.DateTime ), 
                 new SqlParameter("@EndTime",SqlDbType.DateTime ), 
                 new SqlParameter("@State",SqlDbType.Int), 
                 new SqlParameter("@Operator", SqlDbType.VarChar,50), 
                 new SqlParameter("@Computer", SqlDbType.VarChar,50), 
            };
            param[0].Value = clothingDiscountSettingModel.ID;
            param[1].Value = clothingDiscountSettingModel.OID;
            param[2].Value = clothingDiscountSettingModel.ActivityName;
            param[3].Value = clothingDiscountSettingModel.ActivityDiscount;
            param[4].Value = clothingDiscountSettingModel.VIPDiscount;
            param[5].Value = clothingDiscountSettingModel.IsFoldTheDiscount;
            param[6].Value = clothingDiscountSettingModel.BeginTime;
            param[7].Value = clothingDiscountSettingModel.EndTime;
            param[8].Value = clothingDiscountSettingModel.State;
            // Operator and Computer are not read from the model. They come from the logged-in user
            // id and Environment.MachineName at the moment of the call.
            param[9].Value = CommonFunction.UserID;
            param[10].Value = Environment.MachineName;

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_DiscountActivity2_Add", param, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_DiscountActivity2_Add", param, "dt1");

            // The result is the first column of the first row of the last table the procedure
            // produced, converted to text and trimmed. The procedure must return at least one
            // table with a row, or this indexing throws. If it emits two result sets, the second
            // one's first cell is returned.
            return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim(); ;
        }
        #endregion

        #region 修改服饰折扣设定
        /// <summary>
        /// 修改服饰折扣设定
        /// </summary>
        /// <param name="clothingDiscountSettingModel"></param>
        /// <returns></returns>
        public string UpdateClothingDiscountSettings(MemberModel.ClothingDiscountSetting clothingDiscountSettingModel)
        {
            // Uses the same eleven parameters in the same index order as
            // AddClothingDiscountSettings; only the procedure name differs, so a signature change
            // must be applied to both lists.
            SqlParameter[] param = new SqlParameter[]{
                 new SqlParameter("@ID", SqlDbType.VarChar,50), 
                 new SqlParameter("@OID", SqlDbType.Int), 
                 new SqlParameter("@ActivityName", SqlDbType.VarChar, 50), 
                 new SqlParameter("@ActivityDiscount", SqlDbType.Decimal), 
                 new SqlParameter("@VIPDiscount", SqlDbType.Decimal), 
                 new SqlParameter("@IsFoldTheDiscount", SqlDbType.Bit), 
                 new SqlParameter("@BeginTime",SqlDbType.DateTime ), 
                 new SqlParameter("@EndTime",SqlDbType.DateTime ), 
                 new SqlParameter("@State",SqlDbType.Int), 
                 new SqlParameter("@Operator", SqlDbType.VarChar,50), 
                 new SqlParameter("@Computer", SqlDbType.VarChar,50), 
            };
            param[0].Value = clothingDiscountSettingModel.ID;
            param[1].Value = clothingDiscountSettingModel.OID;
            param[2].Value = clothingDiscountSettingModel.ActivityName;
            param[3].Value = clothingDiscountSettingModel.ActivityDiscount;
            param[4].Value = clothingDiscountSettingModel.VIPDiscount;
            param[5].Value = clothingDiscountSettingModel.IsFoldTheDiscount;
            param[6].Value = clothingDiscountSettingModel.BeginTime;
            param[7].Value = clothingDiscountSettingModel.EndTime;
            param[8].Value = clothingDiscountSettingModel.State;
            param[9].Value = CommonFunction.UserID;
            param[10].Value = Environment.MachineName;

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_DiscountActivity2_Update", param, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_DiscountActivity2_Update", param, "dt1");

            // Read the same way as the add result: last table, first row, first column, trimmed.
            return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim(); ;
        }
        #endregion

        #region 删除服饰折扣设定
        /// <summary>
        /// 删除服饰折扣设定
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string DeleteClothingDiscountSettings(string id)
        {
            // Deletion needs only the activity ID, plus the same Operator and Computer stamps that
            // the add and update calls send.
            SqlParameter[] param = new SqlParameter[]{
                 new SqlParameter("@ID", SqlDbType.VarChar,50), 
                 new SqlParameter("@Operator", SqlDbType.VarChar,50), 
                 new SqlParameter("@Computer", SqlDbType.VarChar,50), 
            };
            param[0].Value = id;
            param[1].Value = CommonFunction.UserID;
            param[2].Value = Environment.MachineName;

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_DiscountActivity2_Delete", param, ds);
            else
                ds = DbHelper.RunProcedureDataSet("USP_DiscountActivity2_Delete", param, "dt1");

            // Uses the same last-table, first-cell read as the add and update methods, with the
            // same need for at least one row.
            return ds.Tables[ds.Tables.Count - 1].Rows[0][0].ToString().Trim();
        }
        #endregion
    }
}
