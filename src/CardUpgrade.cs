/*
 * Records card level changes (old and new level, up or down, reason) through stored procedures and
 * reads them back, choosing at each call between two database helpers by the global
 * connection-type setting: "2" selects DbHelper3 and any other value selects DbHelper. Add and
 * Delete also write an operation log after the database call, while Update does not. Add stamps
 * the record with the current organisation from CommonFunction.OrgID. GetList narrows its view
 * query to that organisation unless the session may operate all shops or belongs to one named user
 * group. GetModel maps a single row back into the model and returns null when nothing matches.
 */
namespace Member.MemberDAL
{
    using Common;
    using MemberModel;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text;

    public class CardUpgrade
    {
        public int Add(MemberModel.CardUpgrade model)
        {
            int rowsAffected = 0;
            // The array order is the contract for the index assignments below, with @OID at index
            // 10 and @AssociatedID at index 11, so inserting a parameter means shifting every
            // later index.
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ID", SqlDbType.Int, 4), new SqlParameter("@CardNo", SqlDbType.Char, 16), new SqlParameter("@OldLevel", SqlDbType.VarChar, 50), new SqlParameter("@NewLevel", SqlDbType.VarChar, 50), new SqlParameter("@UpgradeType", SqlDbType.VarChar, 50), new SqlParameter("@IsUpgrade", SqlDbType.Bit, 1), new SqlParameter("@Reason", SqlDbType.VarChar, 50), new SqlParameter("@Remark", SqlDbType.VarChar, 50), new SqlParameter("@CreateDate", SqlDbType.SmallDateTime), new SqlParameter("@Creator", SqlDbType.VarChar, 50), new SqlParameter("@OID", SqlDbType.Int), new SqlParameter("@AssociatedID", SqlDbType.VarChar, 50) };
            commandParameters[0].Value = model.ID;
            commandParameters[1].Value = model.CardNo;
            commandParameters[2].Value = model.OldLevel;
            commandParameters[3].Value = model.NewLevel;
            commandParameters[4].Value = model.UpgradeType;
            commandParameters[5].Value = model.IsUpgrade;
            commandParameters[6].Value = model.Reason;
            commandParameters[7].Value = model.Remark;
            commandParameters[8].Value = model.CreateDate;
            commandParameters[9].Value = model.Creator;
            // The organisation comes from the global session value, not from the model, so any
            // organisation set on the model is not used here.
            commandParameters[10].Value = CommonFunction.OrgID;
            commandParameters[11].Value = model.AssociatedID;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                // The helper's integer result is written back into the model as its ID, so the
                // caller's object and the return value agree after the call.
                model.ID = DbHelper3.RunProcedure("UP_CardUpgrade_ADD", commandParameters);           
            }
            else
            {
                model.ID = DbHelper.RunProcedure("UP_CardUpgrade_ADD", commandParameters, out rowsAffected);
            }
            // This runs only after the procedure returns, so a call that throws leaves no log
            // entry. The up/down flag is written as one of two characters.
            CommonFunction.WriteLog("新增卡级别调整,会员卡号:" + model.CardNo + ",原来级别:" + model.OldLevel + ",现在级别:" + model.NewLevel + ",升降级:" + (model.IsUpgrade ? "升" : "降") + ",原因:" + model.Reason, "会员卡管理");
            return model.ID;
        }

        public void Update(MemberModel.CardUpgrade model)
        {
            int rowsAffected = 0;
            // There are ten parameters only: unlike Add, there is no @OID or @AssociatedID, so
            // this call passes no organisation or associated ID to the procedure.
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ID", SqlDbType.Int, 4), new SqlParameter("@CardNo", SqlDbType.Char, 16), new SqlParameter("@OldLevel", SqlDbType.VarChar, 50), new SqlParameter("@NewLevel", SqlDbType.VarChar, 50), new SqlParameter("@UpgradeType", SqlDbType.VarChar, 50), new SqlParameter("@IsUpgrade", SqlDbType.Bit, 1), new SqlParameter("@Reason", SqlDbType.VarChar, 50), new SqlParameter("@Remark", SqlDbType.VarChar, 50), new SqlParameter("@CreateDate", SqlDbType.SmallDateTime), new SqlParameter("@Creator", SqlDbType.VarChar, 50) };
            commandParameters[0].Value = model.ID;
            commandParameters[1].Value = model.CardNo;
            commandParameters[2].Value = model.OldLevel;
            commandParameters[3].Value = model.NewLevel;
            commandParameters[4].Value = model.UpgradeType;
            commandParameters[5].Value = model.IsUpgrade;
            commandParameters[6].Value = model.Reason;
            commandParameters[7].Value = model.Remark;
            commandParameters[8].Value = model.CreateDate;
            commandParameters[9].Value = model.Creator;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_CardUpgrade_Update", commandParameters);
            }
            else
            {
                DbHelper.RunProcedure("UP_CardUpgrade_Update", commandParameters, out rowsAffected);
            }
        }

        public void Delete(int ID)
        {
            int rowsAffected = 0;
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ID", SqlDbType.Int, 4) };
            commandParameters[0].Value = ID;
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_CardUpgrade_Delete", commandParameters);
            }
            else
            {
                DbHelper.RunProcedure("UP_CardUpgrade_Delete", commandParameters, out rowsAffected);
            }
            // The log is written after the delete call, so a call that throws leaves no entry.
            CommonFunction.WriteLog("取消卡级别调整,记录ID:" + ID, "会员卡管理");
        }

        public MemberModel.CardUpgrade GetModel(int ID)
        {
            SqlParameter[] commandParameters = new SqlParameter[] { new SqlParameter("@ID", SqlDbType.Int, 4) };
            commandParameters[0].Value = ID;
            MemberModel.CardUpgrade upgrade = new MemberModel.CardUpgrade();
            // Both branches must leave a DataSet whose first table holds the result. DbHelper3
            // fills the passed instance, while DbHelper returns a new one that replaces it.
            DataSet dataSet = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("UP_CardUpgrade_GetModel", commandParameters, dataSet);
            }
            else
            {
                dataSet =DbHelper.RunProcedureDaSet("UP_CardUpgrade_GetModel", commandParameters, "ds");
            }
            // When no row comes back, the method returns null instead of an empty model.
            if (dataSet.Tables[0].Rows.Count > 0)
            {
                // A database NULL reads back as an empty string through ToString, so ID is parsed
                // only when present and otherwise keeps the model's default.
                if (dataSet.Tables[0].Rows[0]["ID"].ToString() != "")
                {
                    upgrade.ID = int.Parse(dataSet.Tables[0].Rows[0]["ID"].ToString());
                }
                upgrade.CardNo = dataSet.Tables[0].Rows[0]["CardNo"].ToString();
                upgrade.OldLevel = dataSet.Tables[0].Rows[0]["OldLevel"].ToString();
                upgrade.NewLevel = dataSet.Tables[0].Rows[0]["NewLevel"].ToString();
                upgrade.UpgradeType = dataSet.Tables[0].Rows[0]["UpgradeType"].ToString();
                if (dataSet.Tables[0].Rows[0]["IsUpgrade"].ToString() != "")
                {
                    // Both "1" and a case-insensitive "true" give true, so a bit column rendered
                    // as "True" maps correctly. Any other non-empty text gives false, and an empty
                    // value leaves the default.
                    if (dataSet.Tables[0].Rows[0]["IsUpgrade"].ToString() == "1" || dataSet.Tables[0].Rows[0]["IsUpgrade"].ToString().ToLower() == "true")
                    {
                        upgrade.IsUpgrade = true;
                    }
                    else
                    {
                        upgrade.IsUpgrade = false;
                    }
                }
                upgrade.Reason = dataSet.Tables[0].Rows[0]["Reason"].ToString();
                upgrade.Remark = dataSet.Tables[0].Rows[0]["Remark"].ToString();
                if (dataSet.Tables[0].Rows[0]["CreateDate"].ToString() != "")
                {
                    // DateTime.Parse reads the text form of the date using the current culture.
                    upgrade.CreateDate = DateTime.Parse(dataSet.Tables[0].Rows[0]["CreateDate"].ToString());
                }
                upgrade.Creator = dataSet.Tables[0].Rows[0]["Creator"].ToString();
                return upgrade;
            }
            return null;
        }

        public DataSet GetList(string strWhere)
        {
            StringBuilder builder = new StringBuilder();
            // Starting with "where 1=1" lets each optional filter be appended as " and ..."
            // without tracking whether it is the first condition.
            builder.Append("select * from VIEW_CardUpgrade where 1=1");
            // strWhere must not be null, since Trim is called on it; pass an empty string for no
            // extra filter. Any other text is appended verbatim, so it must be a valid condition
            // on the view's columns.
            if (strWhere.Trim() != "")
            {
                builder.Append(" and " + strWhere);
            }
            // Example: with OperateAllShops false, a different user group, strWhere "CardNo='A1'"
            // and OrgID 3, the query becomes select * from VIEW_CardUpgrade where 1=1 and
            // CardNo='A1' and OID=3.
            if (CommonFunction.OperateAllShops == false && CommonFunction.UserGroup != "超级管理员")
            {
                builder.Append(" and OID=" + CommonFunction.OrgID.ToString());
            }
            DataSet dataSet = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.Query(builder.ToString(), dataSet);
            }
            else
            {
                dataSet =DbHelper.Query(builder.ToString());
            }
            return dataSet;
        }
    }
}
