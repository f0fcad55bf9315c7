/*
 * Manages training courses through the USP_TrainingCourse_* stored procedures, plus one method
 * that runs a caller's SQL text unchanged. Add and Update send the same twelve parameters in the
 * same order from a TrainingCourse model. Like Del, they return the first value the procedure
 * yields, as a string. Each method goes to DbHelper3 when CommonFunction.DataBaseConnectionType is
 * "2" and to DbHelper otherwise. The list method passes its filter text as a procedure parameter
 * rather than building SQL here.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberDAL
{
	/// <summary>
	/// 数据访问类:TrainingCourse
	/// </summary>
	public class TrainingCourse
	{
        /// <summary>
        /// sql runs unchanged, so the caller owns its whole text; DbHelper3 fills the DataSet
        /// created here, while DbHelper returns its own, which replaces it.
        /// </summary>
        public DataSet GetTrainingCourseBaseInfo(string sql)
        {
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(sql, ds);
            }
            else ds = DbHelper.Query(sql);

            return ds;

        }


        public string AddTrainingCourse(Member.MemberModel.TrainingCourse trainingCourseModel)
        {
            // @ID is a VarChar of up to 50 characters rather than an int, and @Computer takes
            // Environment.MachineName instead of a model field, so the record names the machine
            // that made the call.
            SqlParameter[] parameters =
                {
					new SqlParameter("@ID", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemCode", SqlDbType.NVarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                    new SqlParameter("@Teacher", SqlDbType.VarChar, 50),
                    new SqlParameter("@Address", SqlDbType.VarChar, 300),
                    new SqlParameter("@TrainingTime", SqlDbType.DateTime),
                    new SqlParameter("@Price", SqlDbType.Decimal),
                    new SqlParameter("@Remark", SqlDbType.VarChar, 300),
                    new SqlParameter("@Operator", SqlDbType.VarChar, 50),
                    new SqlParameter("@Computer", SqlDbType.VarChar, 50),
                    new SqlParameter("@EndTime",SqlDbType.DateTime ), 
                    new SqlParameter("@ActivityName",SqlDbType.NVarChar,50)

					};

            // Model names differ from parameter names: TrainingCourseID maps to @ID,
            // TrainingCoursePrice to @Price, TrainingCourseRemark to @Remark and
            // TrainingCourseOperator to @Operator; each index must match the array order above.
            parameters[0].Value = trainingCourseModel.TrainingCourseID;
            parameters[1].Value = trainingCourseModel.ItemCode;
            parameters[2].Value = trainingCourseModel.OID;
            parameters[3].Value = trainingCourseModel.Teacher;
            parameters[4].Value = trainingCourseModel.Address;
            parameters[5].Value = trainingCourseModel.TrainingTime;
            parameters[6].Value = trainingCourseModel.TrainingCoursePrice;
            parameters[7].Value = trainingCourseModel.TrainingCourseRemark;
            parameters[8].Value = trainingCourseModel.TrainingCourseOperator;
            parameters[9].Value = Environment.MachineName;
            parameters[10].Value = trainingCourseModel.EndTime;
            parameters[11].Value = trainingCourseModel.ActivityName;
            
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteScalar("USP_TrainingCourse_Add", parameters);
            }
            else
            {
                // The first cell is read from the first row of the first table and trimmed, so a
                // result with no rows makes Rows[0] throw.
                return DbHelper.RunProcedureDataSet("USP_TrainingCourse_Add", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();
            }

        }

        public string UpdateTrainingCourse(Member.MemberModel.TrainingCourse trainingCourseModel)
        {
            // Built and filled exactly as in AddTrainingCourse, with only the procedure name
            // differing, so a new field has to be added in both methods.
            SqlParameter[] parameters =
                {
					new SqlParameter("@ID", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemCode", SqlDbType.NVarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                    new SqlParameter("@Teacher", SqlDbType.VarChar, 50),
                    new SqlParameter("@Address", SqlDbType.VarChar, 300),
                    new SqlParameter("@TrainingTime", SqlDbType.DateTime),
                    new SqlParameter("@Price", SqlDbType.Decimal),
                    new SqlParameter("@Remark", SqlDbType.VarChar, 300),
                    new SqlParameter("@Operator", SqlDbType.VarChar, 50),
                    new SqlParameter("@Computer", SqlDbType.VarChar, 50),
                    new SqlParameter("@EndTime",SqlDbType.DateTime ), 
                    new SqlParameter("@ActivityName",SqlDbType.NVarChar,50)

					};

            parameters[0].Value = trainingCourseModel.TrainingCourseID;
            parameters[1].Value = trainingCourseModel.ItemCode;
            parameters[2].Value = trainingCourseModel.OID;
            parameters[3].Value = trainingCourseModel.Teacher;
            parameters[4].Value = trainingCourseModel.Address;
            parameters[5].Value = trainingCourseModel.TrainingTime;
            parameters[6].Value = trainingCourseModel.TrainingCoursePrice;
            parameters[7].Value = trainingCourseModel.TrainingCourseRemark;
            parameters[8].Value = trainingCourseModel.TrainingCourseOperator;
            parameters[9].Value = Environment.MachineName;
            parameters[10].Value = trainingCourseModel.EndTime;
            parameters[11].Value = trainingCourseModel.ActivityName;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteScalar("USP_TrainingCourse_Update", parameters);
            }
            else
            {
                return DbHelper.RunProcedureDataSet("USP_TrainingCourse_Update", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();
            }

        }

        public DataTable GetTrainingCourseList(string whereString)
        {
            SqlParameter[] parameters =
                {
					new SqlParameter("@Where", SqlDbType.VarChar,1000)
					};
            // whereString goes to the procedure as @Where, declared VarChar with size 1000, and
            // this method adds nothing to it.
            parameters[0].Value = whereString;
            DataTable dt = new DataTable(); 
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // DbHelper3 fills the DataTable created above, while DbHelper returns a DataSet
                // whose first table replaces it.
                DbHelper3.RunProcedure("USP_TrainingCourse_GetList", parameters, dt);

            }
            else dt = DbHelper.RunProcedureDataSet("USP_TrainingCourse_GetList", parameters, "dt1").Tables[0];

            return dt;
        }

        public string DelTrainingCourse(string id)
        {
            SqlParameter[] parameters =
                {
					new SqlParameter("@ID", SqlDbType.VarChar,50),
                    new SqlParameter("@Operator", SqlDbType.VarChar, 50),
                    new SqlParameter("@Computer", SqlDbType.VarChar, 50)

					};

            parameters[0].Value = id;
            // Add and Update take the operator from the model, but deletion records
            // CommonFunction.UserID and the local machine name.
            parameters[1].Value = CommonFunction.UserID;
            parameters[2].Value = Environment.MachineName;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteScalar("USP_TrainingCourse_Del", parameters);
            }
            else
            {
                return DbHelper.RunProcedureDataSet("USP_TrainingCourse_Del", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();
            }
        }
	}
}
