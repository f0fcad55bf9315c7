/*
 * Records top-ups on member cards (called card-in-money here) and reads them back through stored
 * procedures and the VIEW_CardInMoney view, then handles automatic card-level changes that follow
 * a top-up or its reversal. Each method checks CommonFunction.DataBaseConnectionType: when it is
 * "2" the DbHelper3 call fills a DataSet or DataTable passed in, and otherwise the DbHelper call
 * returns a new one. The add and delete methods read their outcome from the first row of the last
 * result table, whose column 0 holds a status text. CardTypeUpdate runs after a top-up with that
 * top-up's ID, and CardTypeUpdateReturn runs after a reversal with the ID of an upgrade record.
 * The list queries add a shop filter from the session values in CommonFunction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Member.Common;
using Member.MemberModel;
namespace Member.MemberDAL
{
    /// <summary>
    /// 数据访问类:CardInMoney
    /// </summary>
    public class CardInMoney
    {
        public CardInMoney()
        {}
        #region  成员方法


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Member.MemberModel.CardInMoney model)
        {
            // The values below are set by array index, so the order of this array must match the
            // index assignments. Adding or removing a parameter means renumbering every later
            // index.
            SqlParameter[] parameters ={ 
										new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
										new SqlParameter("@OID", SqlDbType.Int,4),
										new SqlParameter("@InMoney", SqlDbType.Int,4),
										new SqlParameter("@InType", SqlDbType.NVarChar,50),
									   new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
										new SqlParameter("@Creator", SqlDbType.NVarChar,50),
										new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                                        new SqlParameter("@Given", SqlDbType.Decimal),
                                        new SqlParameter("@ProposalID",SqlDbType.Int),
                                        new SqlParameter("@NoduleNumber", SqlDbType.Int),
                                        new SqlParameter("@CardInMoneyTemporary", SqlDbType.VarChar, 50),
                                        new SqlParameter("@BillNo", SqlDbType.VarChar, 50),
                                        new SqlParameter("@Computer", SqlDbType.VarChar, 50),
                                        new SqlParameter("@InMoneyCardNo",SqlDbType.VarChar,50),
                                        new SqlParameter("@IsChargeClass",SqlDbType.Int)
                                        };
            parameters[0].Value = model.CardNo;
            parameters[1].Value = model.OID;
            parameters[2].Value = model.InMoney;
            parameters[3].Value = model.InType;
            parameters[4].Value = model.CreateDate;
            parameters[5].Value = model.Creator;
            parameters[6].Value = model.Remark;
            parameters[7].Value = model.Given;
            parameters[8].Value = model.ProposalID;
            parameters[9].Value = model.NoduleNumber;
            parameters[10].Value = model.TemporaryID;
            parameters[11].Value = model.BillNo;
            // @Computer takes the name of the machine running this process, not a value from the
            // model.
            parameters[12].Value = System.Environment.MachineName;
            parameters[13].Value = model.InMoneyCardNo;
            parameters[14].Value = model.IsChargeClass;

            DataSet DS = new DataSet();

            // Connection type "2" uses DbHelper3, which fills the DataSet passed in. Any other
            // value uses DbHelper, which returns a new DataSet under the table name "Dt1".
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                parameters[9].Value = model.NoduleNumber;
                DbHelper3.RunProcedure("UP_CardInMoney_ADD", parameters,DS);
            }
            else
            {
                parameters[9].Value = model.NoduleNumber == null ? "System.Byte[]" : (object)model.NoduleNumber;
                DS = DbHelper.RunProcedureDataSet("UP_CardInMoney_ADD", parameters, "Dt1");
            }
            // With multiple result sets the outcome is taken from the last table. The code expects
            // that table to have at least one row, because Rows[0] throws on an empty table.
            if (DS.Tables.Count > 0)
            {
                // For example, a last row of ("SUCCESS ", 1234) trims to "SUCCESS" and sets
                // model.ID to 1234. Any other status leaves model.ID as the caller set it.
                if (DS.Tables[DS.Tables.Count - 1].Rows[0][0].ToString().Trim() == "SUCCESS")
                    model.ID = Convert.ToInt32(DS.Tables[DS.Tables.Count - 1].Rows[0][1]);
            }
            // The caller can detect failure only by comparing the returned ID with the ID the
            // model held before the call.
            return model.ID;
        }

        public int Add_baobao(Member.MemberModel.CardInMoney model)
        {
            // This variant calls the same procedure name as Add, but with a different parameter
            // set. It puts an @ID parameter first, so every later index is one higher than in Add,
            // and it sends @SaleMan instead of @BillNo, @Computer, @InMoneyCardNo and
            // @IsChargeClass.
            SqlParameter[] parameters ={ 
                                          new SqlParameter("@ID", SqlDbType.Int,4),
										new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
										new SqlParameter("@OID", SqlDbType.Int,4),
										new SqlParameter("@InMoney", SqlDbType.Int,4),
										new SqlParameter("@InType", SqlDbType.NVarChar,50),
									   new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
										new SqlParameter("@Creator", SqlDbType.NVarChar,50),
										new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                                        new SqlParameter("@Given", SqlDbType.Decimal),
                                        new SqlParameter("@ProposalID",SqlDbType.Int),
                                        new SqlParameter("@NoduleNumber", SqlDbType.Int),
                                        new SqlParameter("@CardInMoneyTemporary", SqlDbType.VarChar, 50),
                                        new SqlParameter("@SaleMan", SqlDbType.VarChar, 50)
                                        };

            // @ID is declared as an output parameter, but this method never reads it back. The ID
            // still comes from column 1 of the result row.
            parameters[0].Direction = ParameterDirection.Output;
            parameters[0].Value = 0;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.OID;
            parameters[3].Value = model.InMoney;
            parameters[4].Value = model.InType;
            parameters[5].Value = model.CreateDate;
            parameters[6].Value = model.Creator;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.Given;
            parameters[9].Value = model.ProposalID;
            parameters[10].Value = model.NoduleNumber;
            parameters[11].Value = model.TemporaryID;
            // @SaleMan is filled from the logged-in user's ID, not from the model.
            parameters[12].Value = CommonFunction.UserID;//默认为登录用户ID

            DataSet DS = new DataSet();

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.RunProcedure("UP_CardInMoney_ADD", parameters, DS);
            }
            else
            {
                parameters[10].Value = model.NoduleNumber == null ? "System.Byte[]" : (object)model.NoduleNumber;
                DS = DbHelper.RunProcedureDataSet("UP_CardInMoney_ADD", parameters, "Dt1");
            }
            if (DS.Tables.Count > 0)
            {
                // This path treats the status text "ok" as success, where Add checks for
                // "SUCCESS".
                if (DS.Tables[DS.Tables.Count - 1].Rows[0][0].ToString().Trim() == "ok")
                    model.ID = Convert.ToInt32(DS.Tables[DS.Tables.Count - 1].Rows[0][1]);
            }
            return model.ID;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Member.MemberModel.CardInMoney model)
        {
            // Times is passed by value, so it stays 0 here. Whatever the call reports is not read.
            int Times = 0;
            SqlParameter[] parameters ={ 
										new SqlParameter("@ID", SqlDbType.Int,4),
										new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
										new SqlParameter("@OID", SqlDbType.Int,4),
										new SqlParameter("@InMoney", SqlDbType.Int,4),
										new SqlParameter("@InType", SqlDbType.NVarChar,50),
									   new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
										new SqlParameter("@Creator", SqlDbType.NVarChar,50),
										new SqlParameter("@Remark", SqlDbType.NVarChar,200)};
            // Only these eight fields are sent. Given, ProposalID, NoduleNumber and the other
            // fields that Add writes are not part of an update.
            parameters[0].Value = model.ID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.OID;
            parameters[3].Value = model.InMoney;
            parameters[4].Value = model.InType;
            parameters[5].Value = model.CreateDate;
            parameters[6].Value = model.Creator;
            parameters[7].Value = model.Remark;
            // No result is read on either path, so the caller gets no success indication from this
            // method.
            if (CommonFunction.DataBaseConnectionType == "2")
            {
                DbHelper3.ExecuteNonQuery("UP_CardInMoney_Update", parameters);
            }
            else
                DbHelper.RunProcedure("UP_CardInMoney_Update", parameters, Times);
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(Member.MemberModel.CardInMoney model)
        {
            // Delete sends the same fields as Add, except @BillNo and @IsChargeClass. The
            // procedure receives the whole record, not just its ID.
            SqlParameter[] parameters ={ 
										new SqlParameter("@ID", SqlDbType.Int),
										new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
										new SqlParameter("@OID", SqlDbType.Int,4),
										new SqlParameter("@InMoney", SqlDbType.Int,4),
										new SqlParameter("@InType", SqlDbType.NVarChar,50),
									   new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
										new SqlParameter("@Creator", SqlDbType.NVarChar,50),
										new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                                        new SqlParameter("@Given", SqlDbType.Decimal),
                                        new SqlParameter("@ProposalID",SqlDbType.Int),
                                        new SqlParameter("@NoduleNumber", SqlDbType.Int),
                                        new SqlParameter("@CardInMoneyTemporary", SqlDbType.VarChar, 50),
                                        new SqlParameter("@Computer", SqlDbType.VarChar, 50),
                                        new SqlParameter("@InMoneyCardNo",SqlDbType.VarChar,50)
                                        };
            parameters[0].Value = model.ID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.OID;
            parameters[3].Value = model.InMoney;
            parameters[4].Value = model.InType;
            parameters[5].Value = model.CreateDate;
            parameters[6].Value = model.Creator;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.Given;
            parameters[9].Value = model.ProposalID;
            parameters[10].Value = model.NoduleNumber;
            parameters[11].Value = model.TemporaryID;
            parameters[12].Value = Environment.MachineName;
            parameters[13].Value = model.InMoneyCardNo;

            DataSet DS = new DataSet();

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                parameters[10].Value = model.NoduleNumber;
                DbHelper3.RunProcedure("UP_CardInMoney_Delete", parameters, DS);
            }
            else
            {
                parameters[10].Value = model.NoduleNumber == null ? "System.Byte[]" : (object)model.NoduleNumber;
                DS = DbHelper.RunProcedureDataSet("UP_CardInMoney_Delete", parameters, "Dt1");
            }
            // The method returns void, so its outcome is passed back through the model. On
            // "SUCCESS" the caller reads model.ID and model.BillNo. Otherwise both keep their
            // earlier values.
            if (DS.Tables.Count > 0)
            {
                if (DS.Tables[DS.Tables.Count - 1].Rows[0][0].ToString().Trim() == "SUCCESS")
                {
                    model.ID = Convert.ToInt32(DS.Tables[DS.Tables.Count - 1].Rows[0][1]);
                    // Column 2 of the status row holds the bill number, trimmed before it is
                    // stored.
                    model.BillNo = DS.Tables[DS.Tables.Count - 1].Rows[0][2].ToString().Trim();
                }
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void InClassDelete(Member.MemberModel.CardInMoney model)
        {
            // Same parameter layout and result handling as Delete, but the record goes to
            // UP_CardInClass_Delete.
            SqlParameter[] parameters ={ 
										new SqlParameter("@ID", SqlDbType.Int),
										new SqlParameter("@CardNo", SqlDbType.NVarChar,50),
										new SqlParameter("@OID", SqlDbType.Int,4),
										new SqlParameter("@InMoney", SqlDbType.Int,4),
										new SqlParameter("@InType", SqlDbType.NVarChar,50),
									   new SqlParameter("@CreateDate", SqlDbType.SmallDateTime),
										new SqlParameter("@Creator", SqlDbType.NVarChar,50),
										new SqlParameter("@Remark", SqlDbType.NVarChar,200),
                                        new SqlParameter("@Given", SqlDbType.Decimal),
                                        new SqlParameter("@ProposalID",SqlDbType.Int),
                                        new SqlParameter("@NoduleNumber", SqlDbType.Int),
                                        new SqlParameter("@CardInMoneyTemporary", SqlDbType.VarChar, 50),
                                        new SqlParameter("@Computer", SqlDbType.VarChar, 50),
                                        new SqlParameter("@InMoneyCardNo",SqlDbType.VarChar,50)
                                        };
            parameters[0].Value = model.ID;
            parameters[1].Value = model.CardNo;
            parameters[2].Value = model.OID;
            parameters[3].Value = model.InMoney;
            parameters[4].Value = model.InType;
            parameters[5].Value = model.CreateDate;
            parameters[6].Value = model.Creator;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.Given;
            parameters[9].Value = model.ProposalID;
            parameters[10].Value = model.NoduleNumber;
            parameters[11].Value = model.TemporaryID;
            parameters[12].Value = Environment.MachineName;
            parameters[13].Value = model.InMoneyCardNo;

            DataSet DS = new DataSet();

            if (CommonFunction.DataBaseConnectionType == "2")
            {
                parameters[10].Value = model.NoduleNumber;
                DbHelper3.RunProcedure("UP_CardInClass_Delete", parameters, DS);
            }
            else
            {
                parameters[10].Value = model.NoduleNumber == null ? "System.Byte[]" : (object)model.NoduleNumber;
                DS = DbHelper.RunProcedureDataSet("UP_CardInClass_Delete", parameters, "Dt1");
            }
            if (DS.Tables.Count > 0)
            {
                // As in Delete, the ID and bill number from columns 1 and 2 are copied into the
                // model only when the status is "SUCCESS".
                if (DS.Tables[DS.Tables.Count - 1].Rows[0][0].ToString().Trim() == "SUCCESS")
                {
                    model.ID = Convert.ToInt32(DS.Tables[DS.Tables.Count - 1].Rows[0][1]);
                    model.BillNo = DS.Tables[DS.Tables.Count - 1].Rows[0][2].ToString().Trim();
                }
            }
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Member.MemberModel.CardInMoney GetModel(int ID)
        {

            SqlParameter[] parameters = {
					new SqlParameter("@ID", SqlDbType.Int,4)			};
            // The record is looked up by its numeric ID only.
            parameters[0].Value = ID;

            Member.MemberModel.CardInMoney model = new Member.MemberModel.CardInMoney();
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_CardInMoney_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_CardInMoney_GetModel", parameters, "ds");

            // The procedure must return at least one table. If that table has no rows, the method
            // returns null rather than an empty model.
            if (ds.Tables[0].Rows.Count > 0)
            {
                // A column whose text is empty, as DBNull converts to, is skipped, so the field
                // keeps the model's default value. String fields are copied as-is, so DBNull
                // becomes an empty string.
                if (ds.Tables[0].Rows[0]["ID"].ToString() != "")
                {
                    model.ID = int.Parse(ds.Tables[0].Rows[0]["ID"].ToString());
                }
                model.CardNo = ds.Tables[0].Rows[0]["CardNo"].ToString();
                if (ds.Tables[0].Rows[0]["OID"].ToString() != "")
                {
                    model.OID = int.Parse(ds.Tables[0].Rows[0]["OID"].ToString());
                }
                if (ds.Tables[0].Rows[0]["InMoney"].ToString() != "")
                {
                    model.InMoney = int.Parse(ds.Tables[0].Rows[0]["InMoney"].ToString());
                }
                model.InType = ds.Tables[0].Rows[0]["InType"].ToString();
                if (ds.Tables[0].Rows[0]["CreateDate"].ToString() != "")
                {
                    model.CreateDate = DateTime.Parse(ds.Tables[0].Rows[0]["CreateDate"].ToString());
                }
                model.Creator = ds.Tables[0].Rows[0]["Creator"].ToString();
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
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
            // "1=1" lets every later filter start with " and " whether or not one came before. The
            // leading label column maps isChargeClass 1 and 0 to two labels, and any other value,
            // including NULL, to a third.
            strSql.Append("select case isChargeClass when 1 then '充课' when 0 then '充值' else '取消充课' end as '类型', * from VIEW_CardInMoney Where 1=1 ");
            // Users who may operate all shops, or whose group is the super-administrator group,
            // see every row. Anyone else is limited to rows whose InMoneyOID equals their own
            // OrgID.
            if (!(CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员"))
            {
                strSql.Append(" and InMoneyOID='" + CommonFunction.OrgID + "'");
                // strWhere is appended verbatim as SQL condition text after " and ". An empty or
                // all-blank string adds nothing, and null throws on Trim.
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }
            else
            {
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList_baobao(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            // Same shop rule and strWhere handling as GetList, but without the label column.
            strSql.Append("select * from VIEW_CardInMoney where 1=1  ");
            if (!(CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员"))
            {
                // This variant scopes by MemberOID (the member's shop), where GetList scopes by
                // InMoneyOID.
                strSql.Append(" and MemberOID='" + CommonFunction.OrgID + "' ");
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }
            else
            {
                if (strWhere.Trim() != "")
                {
                    strSql.Append(" and " + strWhere);
                }
            }
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }

        #endregion  成员方法

        #region 余额还原
        /// <summary>
        /// 根据充值金额处理会员卡自动升级
        /// </summary>
        /// <param name="cardno">会员卡号</param>
        /// <param name="cardInMoney">充值金额</param>
        /// <param name="cardInMoneyID">充值记录编号</param>
        /// <param name="upgradeType">升级方式（第一位：累计充值，第二位：一次性充值）</param>
        public void CardTypeUpdate(string cardno, int cardInMoney, int cardInMoneyID,string upgradeType)
        {
            // Only card types whose CardTypeName matches the literal filter are candidates for an
            // upgrade. The first returned table is used.
            DataTable CardTypeDT = new DataTable();
            CardType cardTypeDAL = new CardType();
            CardTypeDT = cardTypeDAL.GetList("CardTypeName='会员卡'").Tables[0];

            CardInfo cardDAL = new CardInfo();
            // The card is loaded by its number so that its current type code, cumulative top-up
            // total and customer name can be read.
            MemberModel.CardInfo cardModel = cardDAL.GetModel(cardno);
            try
            {
                // Finds the card's current type row. If the card's type is not among the loaded
                // types, the method returns without writing anything.
                DataRow[] cardTypeFind = CardTypeDT.Select("[卡类型编号]=" + cardModel.CardTypeCode.ToString());
                if (cardTypeFind.Length <= 0) return;

                decimal UpgradeCumulative = 0;
                decimal UpgradeOneCharge = 0;
                string upgrade_level = string.Empty;

                DataRow[] LLZCardType = null;
                DataRow[] OnceCardType = null;
                // Runs the same filter as cardTypeFind. Its first row supplies the old level
                // written to the upgrade record.
                DataRow[] oldLevelFind = CardTypeDT.Select("卡类型编号=" + cardModel.CardTypeCode);

                // The current type's two thresholds become the lower bounds: a candidate type must
                // need more than the current type. DBNull counts as 0. In upgradeType, the first
                // character enables cumulative upgrades and the second enables one-time upgrades,
                // each when it is "1". The string must be at least two characters long, or
                // Substring throws.
                UpgradeCumulative = Convert.IsDBNull(cardTypeFind[0]["卡升级需累计充值"]) ?
                        0 : Convert.ToInt32(cardTypeFind[0]["卡升级需累计充值"]);
                UpgradeOneCharge = Convert.IsDBNull(cardTypeFind[0]["卡升级需一次性充值"]) ?
                    0 : Convert.ToInt32(cardTypeFind[0]["卡升级需一次性充值"]);
                //累计升级
                if (upgradeType.Substring(0, 1).ToString() == "1")
                    LLZCardType = CardTypeDT.Select("卡升级需累计充值 <=" + cardModel.SumInMoney.ToString()
                      + " and 卡升级需累计充值 > " + UpgradeCumulative.ToString());

                //一次性升级
                if (upgradeType.Substring(1, 1).ToString() == "1")
                    OnceCardType = CardTypeDT.Select("卡升级需一次性充值<="
                       + cardInMoney.ToString() + " and 卡升级需一次性充值 > " + UpgradeOneCharge.ToString());

                // Example: with a current cumulative threshold of 1000 and a SumInMoney of 5000,
                // types needing 2000 or 5000 in total qualify. The candidate used is the last row
                // Select returns, which follows table order because no sort is given.
                if ((LLZCardType != null && LLZCardType.Length > 0) && (OnceCardType != null && OnceCardType.Length > 0))
                {
                    // When both kinds of candidate exist, the cumulative-threshold column of the
                    // two last rows is compared. The one-time row's level wins only when its value
                    // is strictly larger, so a tie keeps the cumulative row's level.
                    if (Convert.ToInt32(LLZCardType[LLZCardType.Length - 1]["卡升级需累计充值"])
                        < Convert.ToInt32(OnceCardType[OnceCardType.Length - 1]["卡升级需累计充值"]))
                        upgrade_level = OnceCardType[OnceCardType.Length - 1]["卡级别"].ToString();
                    else
                        upgrade_level = LLZCardType[LLZCardType.Length - 1]["卡级别"].ToString();
                }
                else
                {
                    if (LLZCardType != null && LLZCardType.Length > 0)
                        upgrade_level = LLZCardType[LLZCardType.Length - 1]["卡级别"].ToString();
                    else if (OnceCardType != null && OnceCardType.Length > 0)
                        upgrade_level = OnceCardType[OnceCardType.Length - 1]["卡级别"].ToString();
                    else
                    {
                        // Neither enabled rule found a higher type, so no upgrade record is
                        // written.
                        return;
                    }
                }

                // The upgrade itself is recorded through the CardUpgrade DAL. This method does not
                // change the card's type field directly.
                MemberModel.CardUpgrade upgradeModel = new MemberModel.CardUpgrade();
                Member.MemberDAL.CardUpgrade upgradeDal = new CardUpgrade();

                upgradeModel.CardNo = cardno;
                upgradeModel.CreateDate = System.DateTime.Now;
                upgradeModel.Creator = "自动";
                upgradeModel.CustomerName = cardModel.CustomerName;
                upgradeModel.IsUpgrade = true;
                upgradeModel.NewLevel = upgrade_level;
                upgradeModel.OldLevel = oldLevelFind[0]["卡级别"].ToString();
                upgradeModel.Reason = "充值自动升级";
                upgradeModel.Remark = string.Empty;
                upgradeModel.UpgradeType = "充值自动升级";
                // AssociatedID links the upgrade to the top-up that caused it, as text.
                upgradeModel.AssociatedID = cardInMoneyID.ToString();
                upgradeDal.Add(upgradeModel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 根据充值存储过程返回值进行会员卡类型的判断
        /// </summary>
        /// <param name="cardno">会员卡号</param>
        /// <param name="cardUpgradeID">卡升级记录编号</param>
        public void CardTypeUpdateReturn(string cardno, int cardUpgradeID)
        {
            //更新会员卡类型
            CardInfo cardDAL = new CardInfo();
            // The card is loaded before the query so its customer name can be copied into the
            // record.
            MemberModel.CardInfo cardModel = cardDAL.GetModel(cardno);

            try
            {
                // The upgrade ID is an int and is inserted as a number. The card number is put in
                // a quoted literal with any single quote doubled, so O'Neil becomes 'O''Neil'. A
                // null card number is sent as an empty string.
                string sql = "execute USP_CardInMoney_CardUpgradeReturn " + cardUpgradeID.ToString() + ",'" + (cardno ?? string.Empty).Replace("'", "''") + "'";
                DataTable upgradeRecord = new DataTable();
                if (CommonFunction.DataBaseConnectionType == "2")
                    DbHelper3.Query(sql, upgradeRecord);
                else
                    upgradeRecord = DbHelper.Query(sql).Tables[0];
                // No returned row means there is no upgrade to undo, and nothing is written.
                if (upgradeRecord.Rows.Count > 0)
                {
                    Member.MemberModel.CardUpgrade upgradeModel = new Member.MemberModel.CardUpgrade();
                    Member.MemberDAL.CardUpgrade upgradeDAL = new Member.MemberDAL.CardUpgrade();
                    upgradeModel.CardNo = cardno;
                    upgradeModel.CreateDate = System.DateTime.Now;
                    upgradeModel.Creator = "自动";
                    upgradeModel.CustomerName = cardModel.CustomerName;
                    upgradeModel.IsUpgrade = true;
                    // The returned row's levels are written swapped: its OldLevel becomes the new
                    // level and its NewLevel becomes the old one. The record therefore moves the
                    // card back to the level it had before the upgrade. AssociatedID is not set
                    // here.
                    upgradeModel.NewLevel = upgradeRecord.Rows[0]["OldLevel"].ToString();
                    upgradeModel.OldLevel = upgradeRecord.Rows[0]["NewLevel"].ToString();
                    upgradeModel.Reason = "充正自动降级";
                    upgradeModel.Remark = string.Empty;
                    upgradeModel.UpgradeType = "充正自动降级";
                    upgradeDAL.Add(upgradeModel);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// 获取页面初始化需要的数据
        /// </summary>
        public DataSet GetIniData(string sql)
        {
            // Runs whatever SQL text the caller passes, unchanged, and returns all of its result
            // sets.
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sql, ds);
            else
                ds = DbHelper.Query(sql);
            return ds;
        }
    }
}
