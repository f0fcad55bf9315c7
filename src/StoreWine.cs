/*
 * Reads and records members' stored-wine data. Two methods run caller-built SQL and return the
 * first result table. AddStoreWineRecord passes a StoreWineRecord model to the StoreWineRecord_Add
 * procedure through typed parameters. Each method uses DbHelper3 when
 * CommonFunction.DataBaseConnectionType is "2" and DbHelper otherwise.
 */
using System.Data;
using Member.MemberModel;
using System;
using System.Data.SqlClient;
using Member.Common;

namespace Member.MemberDAL
{
    /// <summary>
    /// 存酒信息
    /// </summary>
    public class StoreWine
    {
        /// <summary>
        /// 获取会员存的酒信息
        /// </summary>
        /// <param name="sql">Sql</param>
        /// <returns>存酒信息</returns>
        public DataTable GetStoreWine(string sql)
        {
            // The SQL runs as passed; on the DbHelper path only the first table of the returned
            // DataSet is kept.
            var data = new DataTable();

            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.Query(sql,data);
            else
                data = DbHelper.Query(sql).Tables[0];

            return data;
        }

        /// <summary>
        /// 获取会员存的酒信息
        /// </summary>
        /// <param name="Sql">Sql</param>
        /// <returns>存酒"信息</returns>
        public DataTable GetStoreWineRecord(string Sql)
        {
            // Runs its query the same way as GetStoreWine; the two methods differ only in name.
            var data = new DataTable();

            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.Query(Sql, data);
            else
                data = DbHelper.Query(Sql).Tables[0];

            return data;
        }

        /// <summary>
        /// 保存用户存酒记录（注：此方法建议在存酒事务之内调用，用于建议业务间的联系）
        /// </summary>
        ///<param name="storeWineRecordModel">存酒记录</param>
        ///<param name="memberID">会员ID</param>
        /// <returns>执行结果</returns>
        public DataSet AddStoreWineRecord(StoreWineRecord storeWineRecordModel, string memberID)
        {
            // OID comes from CommonFunction.OrgID, not the model. memberID is a string assigned to
            // an Int parameter, so it must hold an integer such as "1024", and other text fails
            // when the command runs. Remark is varchar(100); the other text fields are
            // varchar(50).
            SqlParameter[] paras = {
                                       new SqlParameter("@OID",SqlDbType.Int),
                                       new SqlParameter("@MemberID",SqlDbType.Int),
                                       new SqlParameter("@StoreWineID",SqlDbType.VarChar,50),
                                       new SqlParameter("@IsStore",SqlDbType.Bit),
                                       new SqlParameter("@StorageCapacity",SqlDbType.Int),
                                       new SqlParameter("@EndDate",SqlDbType.DateTime),
                                       new SqlParameter("@RoomNum",SqlDbType.VarChar,50),
                                       new SqlParameter("@Remark",SqlDbType.VarChar,100),
                                       new SqlParameter("@Operator",SqlDbType.VarChar,50)
                                   };
            paras[0].Value = CommonFunction.OrgID;
            paras[1].Value = memberID;
            paras[2].Value = storeWineRecordModel.StoreWineID;
            paras[3].Value = storeWineRecordModel.IsStore;
            paras[4].Value = storeWineRecordModel.StorageCapacity;
            paras[5].Value = storeWineRecordModel.EndDate;
            paras[6].Value = storeWineRecordModel.RoomNum;
            paras[7].Value = storeWineRecordModel.Remark;
            paras[8].Value = storeWineRecordModel.Operator;

            var ds = new DataSet();

            // The DbHelper path names its result table StoreWineRecord_Add, and both paths return
            // the whole DataSet.
            if(CommonFunction.DataBaseConnectionType=="2")
                DbHelper3.RunProcedure("StoreWineRecord_Add", paras, ds);
            else
                ds = DbHelper.RunProcedureDataSet("StoreWineRecord_Add", paras, "StoreWineRecord_Add");

            return ds;
        }
    }
}
