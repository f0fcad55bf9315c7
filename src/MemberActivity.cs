/*
 * Manages member activities: listing an activity's records, listing member groups, inserting,
 * updating and deleting an activity, bulk-saving its member list and removing all its attendees.
 * Every call goes through a stored procedure or table update on DbHelper3 when the connection type
 * is "2" and on DbHelper otherwise, with results read from the first returned table. The insert,
 * update and delete methods treat the first cell of the first row as their integer result. They
 * write an operation log only when such a row exists and return 0 when the procedure returns no
 * rows. For the delete calls, the operator and organisation come from the global session values.
 */
namespace Member.MemberDAL
{
    using Common;
    using MemberModel;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class MemberActivity
    {
        public DataTable MemberActivitySel(int activityID)
        {
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ActivityID", SqlDbType.Int) };
            commandParameters[0].Value = activityID;
            DataTable dataTable = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
               // DbHelper3 fills the passed table in place, while the DbHelper branch replaces it
               // with the first table of a new DataSet; either way the result ends up in
               // dataTable.
               DbHelper3.RunProcedure("MemberActivity_Sel", commandParameters, dataTable);
            }
            else
            {
                dataTable=DbHelper.RunProcedureDaSet("MemberActivity_Sel", commandParameters, "MemberActivity").Tables[0];
            }
            return dataTable;
        }

        public DataTable MemberGroup()
        {
            DataTable dataTable = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // The procedure takes no parameters, so null is passed for the parameter array on
                // both branches.
                DbHelper3.RunProcedure("MemberGroup_Sel", null, dataTable);
            }
            else
            {
                dataTable=DbHelper.RunProcedureDaSet("MemberGroup_Sel", null, "MemberGroup").Tables[0];
            }
            return dataTable;
        }

        public int MemberActivityInsert(MemberModel.MemberActivity memberActivity)
        {
            // There are thirteen parameters, and the index assignments below depend on this exact
            // order, with @OID last at index 12.
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ActivityTheme", SqlDbType.VarChar, 100), new SqlParameter("@ActivityContent", SqlDbType.VarChar, 200), new SqlParameter("@ActivityType", SqlDbType.VarChar, 50), new SqlParameter("@ActivityDate", SqlDbType.DateTime), new SqlParameter("@ActivityPlace", SqlDbType.VarChar, 100), new SqlParameter("@BeginTime", SqlDbType.VarChar, 50), new SqlParameter("@EndTime", SqlDbType.VarChar, 50), new SqlParameter("@Principal", SqlDbType.VarChar, 50), new SqlParameter("@Remark", SqlDbType.VarChar, 100), new SqlParameter("@OperateTime", SqlDbType.DateTime), 
                new SqlParameter("@OperatorID", SqlDbType.VarChar, 50), new SqlParameter("@Integral", SqlDbType.Decimal), new SqlParameter("@OID", SqlDbType.Int)
             };
            commandParameters[0].Value = memberActivity.ActivityTheme;
            commandParameters[1].Value = memberActivity.ActivityContent;
            commandParameters[2].Value = memberActivity.ActivityType;
            commandParameters[3].Value = memberActivity.ActivityDate;
            commandParameters[4].Value = memberActivity.ActivityPlace;
            commandParameters[5].Value = memberActivity.BeginTime;
            commandParameters[6].Value = memberActivity.EndTime;
            commandParameters[7].Value = memberActivity.Principal;
            commandParameters[8].Value = memberActivity.Remark;
            commandParameters[9].Value = memberActivity.OperateTime;
            commandParameters[10].Value = memberActivity.OperatorID;
            commandParameters[11].Value = memberActivity.Integral;
            // Unlike the delete methods, this takes the organisation from the model rather than
            // from CommonFunction.OrgID.
            commandParameters[12].Value = memberActivity.OID;
            DataTable dataTable = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("MemberActivity_Insert", commandParameters, dataTable);
            }
            else
            {
                dataTable=DbHelper.RunProcedureDaSet("MemberActivity_Insert", commandParameters, "Activity").Tables[0];
            }
            // An empty result means the procedure reported nothing, so no log is written and 0 is
            // returned.
            if (dataTable.Rows.Count > 0)
            {
                // The log records the ID returned by the procedure rather than a value from the
                // model, along with the activity's fields. The date is written in the short date
                // format of the current culture.
                CommonFunction.WriteLog("新增会员活动,记录ID:" + dataTable.Rows[0][0]+ "活动主题:" + memberActivity.ActivityTheme+ ",活动内容:" + memberActivity.ActivityContent + ",活动类型:" + memberActivity.ActivityType
                    + ",活动日期:" + memberActivity.ActivityDate.ToShortDateString() + ",开始时间:" + memberActivity.BeginTime + ",结束时间:" + memberActivity.EndTime
                    + ",负责人:" + memberActivity.Principal + ",积分:" + memberActivity.Integral.ToString() + ",门店编号:" + memberActivity.OID.ToString(), "会员关系管理");
                try
                {
                    // Convert.ToInt32 throws if the cell is DBNull or not numeric, so a procedure
                    // that returns a row must put a number in its first column.
                    return Convert.ToInt32(dataTable.Rows[0][0]);
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
            return 0;
        }

        /// <summary>
        /// The caller supplies both the rows and the SQL text the helper uses to save them. The two
        /// helpers take these arguments in opposite order, as the two calls below show.
        /// </summary>
        public void ActivityListInsert(DataSet activityList, string sqlString)
        {
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.UpdateTable(sqlString, activityList);
            }
            else
            {
                DbHelper.Updata(activityList, sqlString);
            }
        }

        public int MemberActivityUpdate(MemberModel.MemberActivity memberActivity)
        {
            // Here @ActivityID sits at index 11 and @Integral at index 12, unlike Insert, where
            // index 11 is @Integral. There is no @OID, so the organisation is not passed on
            // update.
            SqlParameter[] commandParameters = new SqlParameter[] { 
                new SqlParameter("@ActivityTheme", SqlDbType.VarChar, 100), new SqlParameter("@ActivityContent", SqlDbType.VarChar, 200), new SqlParameter("@ActivityType", SqlDbType.VarChar, 50), new SqlParameter("@ActivityDate", SqlDbType.DateTime), new SqlParameter("@ActivityPlace", SqlDbType.VarChar, 100), new SqlParameter("@BeginTime", SqlDbType.VarChar, 50), new SqlParameter("@EndTime", SqlDbType.VarChar, 50), new SqlParameter("@Principal", SqlDbType.VarChar, 50), new SqlParameter("@Remark", SqlDbType.VarChar, 100), new SqlParameter("@OperateTime", SqlDbType.DateTime), 
                new SqlParameter("@OperatorID", SqlDbType.VarChar, 50), new SqlParameter("@ActivityID", SqlDbType.Int), new SqlParameter("@Integral", SqlDbType.Decimal)
             };
            commandParameters[0].Value = memberActivity.ActivityTheme;
            commandParameters[1].Value = memberActivity.ActivityContent;
            commandParameters[2].Value = memberActivity.ActivityType;
            commandParameters[3].Value = memberActivity.ActivityDate;
            commandParameters[4].Value = memberActivity.ActivityPlace;
            commandParameters[5].Value = memberActivity.BeginTime;
            commandParameters[6].Value = memberActivity.EndTime;
            commandParameters[7].Value = memberActivity.Principal;
            commandParameters[8].Value = memberActivity.Remark;
            commandParameters[9].Value = memberActivity.OperateTime;
            commandParameters[10].Value = memberActivity.OperatorID;
            commandParameters[11].Value = memberActivity.ActivityID;
            commandParameters[12].Value = memberActivity.Integral;
            DataTable dataTable = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("MemberActivity_Update", commandParameters, dataTable);
            }
            else
            {
                dataTable=DbHelper.RunProcedureDaSet("MemberActivity_Update", commandParameters, "Activity").Tables[0];
            }
            if (dataTable.Rows.Count > 0)
            {
                // Unlike Insert, this log uses the ActivityID from the model rather than the value
                // the procedure returned.
                CommonFunction.WriteLog("修改会员活动,记录ID:" + memberActivity.ActivityID + "活动主题:" + memberActivity.ActivityTheme
                    + ",活动内容:" + memberActivity.ActivityContent + ",活动类型:" + memberActivity.ActivityType
                    + ",活动日期:" + memberActivity.ActivityDate.ToShortDateString() + ",开始时间:" + memberActivity.BeginTime + ",结束时间:" + memberActivity.EndTime
                    + ",负责人:" + memberActivity.Principal + ",积分:" + memberActivity.Integral, "会员关系管理");
                try
                {
                    return Convert.ToInt32(dataTable.Rows[0][0]);
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
            return 0;
        }

        /// <summary>
        /// Removes the attendees of one activity through the Attendee_Del procedure, passing the
        /// current user and organisation from the session. It returns the procedure's first cell,
        /// or 0 when no row comes back.
        /// </summary>
        public int ActivityListDel(int activityID)
        {
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ActivityID", SqlDbType.Int), new SqlParameter("@OperatorID", SqlDbType.VarChar, 50), new SqlParameter("@OID", SqlDbType.Int) };
            commandParameters[0].Value = activityID;
            commandParameters[1].Value = CommonFunction.UserID;
            commandParameters[2].Value = CommonFunction.OrgID;
            DataTable dataTable = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("Attendee_Del", commandParameters, dataTable);
            }
            else
            {
                dataTable=DbHelper.RunProcedureDaSet("Attendee_Del", commandParameters, "Activity").Tables[0];
            }
            if (dataTable.Rows.Count > 0)
            {
                CommonFunction.WriteLog("删除参加活动的所有会员,活动ID:" + activityID.ToString(), "会员关系管理");
                try
                {
                    return Convert.ToInt32(dataTable.Rows[0][0]);
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
            return 0;
        }

        /// <summary>
        /// Deletes the activity itself. Unlike ActivityListDel, it sends no organisation, only the
        /// activity ID and the current user.
        /// </summary>
        public int MemberActivityDel(int activityID)
        {
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ActivityID", SqlDbType.Int), new SqlParameter("@OperatorID", SqlDbType.VarChar, 50) };
            commandParameters[0].Value = activityID;
            commandParameters[1].Value = CommonFunction.UserID;
            DataTable dataTable = new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("MemberActivity_Delete", commandParameters, dataTable);
            }
            else
            {
                dataTable=DbHelper.RunProcedureDaSet("MemberActivity_Delete", commandParameters, "Activity").Tables[0];
            }
            if (dataTable.Rows.Count > 0)
            {
                // The log is written only when the procedure returns a row, so a delete that
                // yields no row leaves no log entry and returns 0.
                CommonFunction.WriteLog("删除会员活动,记录ID:" + activityID.ToString(), "会员关系管理");
                try
                {
                    return Convert.ToInt32(dataTable.Rows[0][0]);
                }
                catch (Exception exception)
                {
                    throw exception;
                }
            }
            return 0;
        }
    }
}
