/*
 * Reads, inserts, updates and deletes rows of the IntegralAdjustType table by building SQL text
 * directly. Each method uses DbHelper3 when Common.CommonFunction.DataBaseConnectionType equals
 * "2" and DbHelper for any other value. Text fields are wrapped in single quotes with embedded
 * quotes doubled, and null text is written as an empty string. AddAdjustType writes the generated
 * key back onto the caller's entity, while update and delete return the value of @@Error as a
 * string.
 */
using System;
using System.Data;
using Member.MemberModel;

namespace Member.MemberDAL
{
    /// <summary>
    /// 积分调整类型数据操作类
    /// </summary>
    public class IntegralAdjustType
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public IntegralAdjustType()
        {
        }

        #region 方法
        /// <summary>
        /// 获取所有积分调整类型
        /// </summary>
        /// <returns></returns>
        public DataTable GetAdjustType()
        {
            // A stored Integral of 0 comes back as null, so a type worth zero points shows an
            // empty cell; any other value passes through unchanged.
            string sqlString = "select TypeID,TypeName,Integral=(case when Integral=0 then null else Integral end),Remark from IntegralAdjustType";
            DataTable dt = new DataTable();
            // DbHelper3 fills the table it is given, while DbHelper returns a DataSet whose first
            // table replaces dt.
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                Common.DbHelper3.Query(sqlString, dt);
            else
                dt = Common.DbHelper.Query(sqlString).Tables[0];
            return dt;
        }
        /// <summary>
        /// 增加积分调整类型
        /// </summary>
        /// <param name="integralAdjustType">积分调整类型实体对象</param>
        /// <returns></returns>
        public void AddAdjustType(ref MemberModel.IntegralAdjustType integralAdjustType)
        {
            // Doubling quotes turns a name such as A'B into 'A''B', so the literal stays closed.
            // Integral is appended as an unquoted number.
            string sqlString = "Insert into IntegralAdjustType(TypeName,Integral,Remark) values(" +
                "'" + (integralAdjustType.TypeName ?? string.Empty).Replace("'", "''") + "'," +
                integralAdjustType.Integral + "," +
                 "'" + (integralAdjustType.Remark ?? string.Empty).Replace("'", "''") + "')";
            // The trailing select reads the identity produced by the insert in the same batch, so
            // the insert and the key come back in one round trip.
            sqlString += ";select @@identity";
            object result = null;
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                result = Common.DbHelper3.ExecuteScalar2(sqlString);
            else
                result = Common.DbHelper.ExecuteScalar(sqlString);
            // A null scalar leaves TypeID at 0. Otherwise the identity is converted to int and
            // stored on the entity the caller passed in.
            integralAdjustType.TypeID = result != null ? Convert.ToInt32(result) : 0;
        }
        /// <summary>
        /// 修改积分调整类型
        /// </summary>
        /// <param name="integralAdjustType">积分调整类型实体对象</param>
        /// <returns></returns>
        public string UpdateAdjustType(MemberModel.IntegralAdjustType integralAdjustType)
        {
            string sqlString = "Update IntegralAdjustType set " +
                "TypeName='" + (integralAdjustType.TypeName ?? string.Empty).Replace("'", "''") + "'," +
                "Integral=" + integralAdjustType.Integral + "," +
                "Remark='" + (integralAdjustType.Remark ?? string.Empty).Replace("'", "''") + "' " +
                "where TypeID=" + integralAdjustType.TypeID.ToString().Trim();
            // @@Error is read right after the update, so it is 0 when the statement succeeded and
            // the error number otherwise.
            sqlString += ";select @@Error";
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                return Common.DbHelper3.ExecuteScalar(sqlString);
            else
                return Common.DbHelper.ExecuteScalar(sqlString).ToString().Trim();
        }
        /// <summary>
        /// 删除积分调整类型
        /// </summary>
        /// <param name="integralAdjustTypeID">类型编号</param>
        /// <returns></returns>
        public string DeleteAdjustType(int integralAdjustTypeID)
        {
            // The integer key is appended as its decimal text. An ID that matches no row deletes
            // nothing, and @@Error still reports 0.
            string sqlString = "Delete from IntegralAdjustType where TypeID=" + integralAdjustTypeID.ToString().Trim();
            sqlString += ";select @@Error";
            if (Common.CommonFunction.DataBaseConnectionType == "2")
                return Common.DbHelper3.ExecuteScalar(sqlString);
            else
                return Common.DbHelper.ExecuteScalar(sqlString).ToString().Trim();
        }
        #endregion
    }
}
