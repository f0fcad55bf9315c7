/*
 * Drives the workflow for pending card top-ups through five stored procedures: listing, adding,
 * approving, reversing an approval and cancelling. Each write passes CommonFunction.UserID and
 * Environment.MachineName as @Operator and @Computer and returns the procedure's first result
 * value as a string. Connection type "2" routes calls to DbHelper3; any other value routes them to
 * DbHelper, whose path reads row 0, column 0 of the first table and trims it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;

namespace Member.MemberDAL
{
    public class CardInMoneyApproval
    {
        /// <summary>
        /// 获取会员充值审批
        /// </summary>
        /// <param name="whereString">Where</param>
        /// <returns>会员充值审批</returns>
        public DataTable GetCardInMoneyTemporaryData(string whereString)
        {
            // The filter text goes to the procedure as one @Where varchar(2000) parameter rather
            // than into SQL built here, so how it is applied is up to
            // USP_CardInMoneyTemporary_GetList.
            SqlParameter[] spNames ={
new SqlParameter("@Where",SqlDbType.VarChar,2000)};

            spNames[0].Value = whereString;

            DataTable dt = new DataTable();
            // Under DbHelper3 the new table is passed to RunProcedure and that same instance is
            // returned.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("USP_CardInMoneyTemporary_GetList", spNames, dt);
            else
                dt = DbHelper.RunProcedureDataSet("USP_CardInMoneyTemporary_GetList", spNames, "DT1").Tables[0];

            return dt;
        }

        /// <summary>
        /// 取消审批
        /// </summary>
        public string CancelApproval(string id)
        {
            SqlParameter[] spNames ={
new SqlParameter("@ID",SqlDbType.VarChar,50),
new SqlParameter("@Operator",SqlDbType.VarChar,50),
new SqlParameter("@Computer",SqlDbType.VarChar,50)
};
            spNames[0].Value = id;
            spNames[1].Value = CommonFunction.UserID;
            spNames[2].Value = Environment.MachineName;

            // On the DbHelper path an empty result set makes Rows[0] throw
            // IndexOutOfRangeException instead of returning a message.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("USP_CardInMoneyTemporary_Cancel", spNames);
            else
                return DbHelper.RunProcedureDataSet("USP_CardInMoneyTemporary_Cancel", spNames, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 审批
        /// </summary>
        public string Approval(string id)
        {
            SqlParameter[] spNames ={
new SqlParameter("@ID",SqlDbType.VarChar,50),
new SqlParameter("@Operator",SqlDbType.VarChar,50),
new SqlParameter("@Computer",SqlDbType.VarChar,50)
};
            spNames[0].Value = id;
            spNames[1].Value = CommonFunction.UserID;
            spNames[2].Value = Environment.MachineName;

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("USP_CardInMoneyTemporary_Approval", spNames);
            else
                return DbHelper.RunProcedureDataSet("USP_CardInMoneyTemporary_Approval", spNames, "DT1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// 反审批
        /// </summary>
        public string UnApproval(string id)
        {
            // Reversing an approval calls USP_CardInMoneyTemporary_CancelApproval, a different
            // procedure from the USP_CardInMoneyTemporary_Cancel that CancelApproval calls.
            SqlParameter[] spNames ={
new SqlParameter("@ID",SqlDbType.VarChar,50),
new SqlParameter("@Operator",SqlDbType.VarChar,50),
new SqlParameter("@Computer",SqlDbType.VarChar,50)
};
            spNames[0].Value = id;
            spNames[1].Value = CommonFunction.UserID;
            spNames[2].Value = Environment.MachineName;

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("USP_CardInMoneyTemporary_CancelApproval", spNames);
            else
                return DbHelper.RunProcedureDataSet("USP_CardInMoneyTemporary_CancelApproval", spNames, "DT1").Tables[0].Rows[0][0].ToString().Trim();

        }
        public string Add(Member.MemberModel.CardInMoney model)
        {
            // The array order fixes the indexes used in the assignments below; @ID receives
            // model.TemporaryID, and @InMoney is typed Int while @Given is Decimal.
            SqlParameter[] spNames ={
new SqlParameter("@ID",SqlDbType.VarChar,50),
new SqlParameter("@CardNo",SqlDbType.NVarChar,50),
new SqlParameter("@OID",SqlDbType.Int,4),
new SqlParameter("@InMoney",SqlDbType.Int,4),
new SqlParameter("@InType",SqlDbType.NVarChar,50),
new SqlParameter("@Remark",SqlDbType.NVarChar,200),
new SqlParameter("@Given",SqlDbType.Decimal),
new SqlParameter("@ProposalID",SqlDbType.Int),
new SqlParameter("@NoduleNumber",SqlDbType.Int),
new SqlParameter("@Operator",SqlDbType.VarChar,50),
new SqlParameter("@Computer",SqlDbType.VarChar,50)
};

            spNames[0].Value = model.TemporaryID;
            spNames[1].Value = model.CardNo;
            spNames[2].Value = model.OID;
            spNames[3].Value = model.InMoney;
            spNames[4].Value = model.InType;
            spNames[5].Value = model.Remark;
            spNames[6].Value = model.Given;
            spNames[7].Value = model.ProposalID;
            spNames[8].Value = model.NoduleNumber;
            // Operator and computer come from the current session and host, not from the model.
            spNames[9].Value = CommonFunction.UserID;
            spNames[10].Value = Environment.MachineName;

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                return DbHelper3.ExecuteScalar("USP_CardInMoneyTemporary_Add", spNames);
            }
            else
            {
                return DbHelper.RunProcedureDataSet("USP_CardInMoneyTemporary_Add", spNames, "DT1").Tables[0].Rows[0][0].ToString().Trim();
            }
        }
    }
}
