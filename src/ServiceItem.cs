/*
 * Reads and writes service items: add, update, delete and single-item loads call UP_ServiceItem_*
 * stored procedures, while listings, card balances, a settings lookup and existence checks run SQL
 * text. Each method picks its backend from CommonFunction.DataBaseConnectionType: "2" routes to
 * DbHelper3, which fills a DataSet or DataTable passed in, and any other value routes to DbHelper,
 * which returns a new one. The class holds no state; shared CommonFunction values such as UserID,
 * OrgID, CompanyNature and shop permissions shape parameter values and generated SQL. Methods
 * ending in _baobao are parallel variants with fewer parameters or other procedures and views.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Member.Common;

namespace Member.MemberDAL
{
    public class ServiceItem
    {


        public ServiceItem()
        { }

        /// <summary>
        /// Inserts an item via UP_ServiceItem_ADD and returns the procedure's first result value as
        /// a string. Values are assigned to parameters by array index, so the order of the 21
        /// declarations below must stay in step with the assignments; inserting or moving one
        /// shifts every later value into the wrong parameter.
        /// </summary>
        public string Add(Member.MemberModel.ServiceItem model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ItemType", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemCode", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemName", SqlDbType.VarChar,50),
					new SqlParameter("@ItemPrice", SqlDbType.Decimal,5),
                    new SqlParameter("@ItemNumber", SqlDbType.Int,4),
                    new SqlParameter("@IntegralRate", SqlDbType.Decimal),
                    new SqlParameter("@Unit", SqlDbType.VarChar,50),
                    new SqlParameter("@Remark", SqlDbType.VarChar,50),
                    new SqlParameter("@VIPSpecialOffer", SqlDbType.Decimal),
                    new SqlParameter("@BarCode", SqlDbType.VarChar,50),
                    new SqlParameter("@Creator", SqlDbType.VarChar,50),
                    new SqlParameter("@Computer", SqlDbType.VarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                    new SqlParameter("@StyleID", SqlDbType.VarChar,50),
                    new SqlParameter("@SizeID", SqlDbType.VarChar,50),
                    new SqlParameter("@ColorID", SqlDbType.VarChar,50),
                     new SqlParameter("@GroupPrice", SqlDbType.Decimal),
                     new SqlParameter("@IniGivenUsedPercent", SqlDbType.Decimal),
                     new SqlParameter("@InMoneyGivenUsedPercent", SqlDbType.Decimal),
                     new SqlParameter("@ConsumeGivenUsedPercent", SqlDbType.Decimal),
                     new SqlParameter("@PeriodOfValidity", SqlDbType.DateTime)
            };
            parameters[0].Value = model.ItemType;
            parameters[1].Value = model.ItemCode;
            parameters[2].Value = model.ItemName;
            parameters[3].Value = model.ItemPrice;
            parameters[4].Value = model.ItemNumber;
            parameters[5].Value = model.IntegralRate;
            parameters[6].Value = model.Unit;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.VIPSpecialOffer;
            parameters[9].Value = model.BarCode;
            // Creator is taken from the logged-in user in CommonFunction rather than from the
            // model, and Computer from the local machine name, so each insert records who made it
            // and where.
            parameters[10].Value = CommonFunction.UserID;
            parameters[11].Value = System.Environment.MachineName;
            parameters[12].Value = model.OID;
            parameters[13].Value = model.StyleID;
            parameters[14].Value = model.SizeID;
            parameters[15].Value = model.ColorID;
            parameters[16].Value = model.GroupPrice;
            parameters[17].Value = model.IniGivenUsedPercent;
            parameters[18].Value = model.InMoneyGivenUsedPercent;
            parameters[19].Value = model.ConsumeGivenUsedPercent;
            parameters[20].Value = model.PeriodOfValidity;

            // On the DbHelper path the result is cell [0][0] of the first returned table,
            // converted to string and trimmed; if the procedure returns no rows, Rows[0] throws
            // IndexOutOfRangeException.
            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("UP_ServiceItem_ADD", parameters);
            else
                return DbHelper.RunProcedureDataSet("UP_ServiceItem_ADD", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// Calls the same UP_ServiceItem_ADD procedure as Add but sends only the first 17
        /// parameters, leaving out IniGivenUsedPercent, InMoneyGivenUsedPercent,
        /// ConsumeGivenUsedPercent and PeriodOfValidity; the return value is obtained the same way
        /// as in Add.
        /// </summary>
        public string Add_baobao(Member.MemberModel.ServiceItem model)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ItemType", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemCode", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemName", SqlDbType.VarChar,50),
					new SqlParameter("@ItemPrice", SqlDbType.Decimal,5),
                    new SqlParameter("@ItemNumber", SqlDbType.Int,4),
                    new SqlParameter("@IntegralRate", SqlDbType.Decimal),
                    new SqlParameter("@Unit", SqlDbType.VarChar,50),
                    new SqlParameter("@Remark", SqlDbType.VarChar,50),
                    new SqlParameter("@VIPSpecialOffer", SqlDbType.Decimal),
                    new SqlParameter("@BarCode", SqlDbType.VarChar,50),
                    new SqlParameter("@Creator", SqlDbType.VarChar,50),
                    new SqlParameter("@Computer", SqlDbType.VarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                    new SqlParameter("@StyleID", SqlDbType.VarChar,50),
                    new SqlParameter("@SizeID", SqlDbType.VarChar,50),
                    new SqlParameter("@ColorID", SqlDbType.VarChar,50),
                    new SqlParameter("@GroupPrice", SqlDbType.Decimal)
            };
            parameters[0].Value = model.ItemType;
            parameters[1].Value = model.ItemCode;
            parameters[2].Value = model.ItemName;
            parameters[3].Value = model.ItemPrice;
            parameters[4].Value = model.ItemNumber;
            parameters[5].Value = model.IntegralRate;
            parameters[6].Value = model.Unit;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.VIPSpecialOffer;
            parameters[9].Value = model.BarCode;
            parameters[10].Value = CommonFunction.UserID;
            parameters[11].Value = System.Environment.MachineName;
            parameters[12].Value = model.OID;
            parameters[13].Value = model.StyleID;
            parameters[14].Value = model.SizeID;
            parameters[15].Value = model.ColorID;
            parameters[16].Value = model.GroupPrice;


            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("UP_ServiceItem_ADD", parameters);
            else
                return DbHelper.RunProcedureDataSet("UP_ServiceItem_ADD", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();
        }

        /// <summary>
        /// Updates an item through UP_ServiceItem_Update with the same 21 index-matched parameters
        /// as Add, again setting Creator to the current user and Computer to this machine, and
        /// returns the procedure's first result value as a string.
        /// </summary>
        public string Update(Member.MemberModel.ServiceItem model)
        {

            SqlParameter[] parameters = {
					new SqlParameter("@ItemType", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemCode", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemName", SqlDbType.VarChar,50),
					new SqlParameter("@ItemPrice", SqlDbType.Decimal,5),
                    new SqlParameter("@ItemNumber", SqlDbType.Int,4),
                    new SqlParameter("@IntegralRate", SqlDbType.Decimal),
                    new SqlParameter("@Unit", SqlDbType.VarChar,50),
                    new SqlParameter("@Remark", SqlDbType.VarChar,50),
                    new SqlParameter("@VIPSpecialOffer", SqlDbType.Decimal),
                    new SqlParameter("@BarCode", SqlDbType.VarChar,50),
                    new SqlParameter("@Creator", SqlDbType.VarChar,50),
                    new SqlParameter("@Computer", SqlDbType.VarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                    new SqlParameter("@StyleID", SqlDbType.VarChar,50),
                    new SqlParameter("@SizeID", SqlDbType.VarChar,50),
                    new SqlParameter("@ColorID", SqlDbType.VarChar,50),
                    new SqlParameter("@GroupPrice", SqlDbType.Decimal),
                     new SqlParameter("@IniGivenUsedPercent", SqlDbType.Decimal),
                     new SqlParameter("@InMoneyGivenUsedPercent", SqlDbType.Decimal),
                     new SqlParameter("@ConsumeGivenUsedPercent", SqlDbType.Decimal),
                     new SqlParameter("@PeriodOfValidity", SqlDbType.DateTime)
            };
            parameters[0].Value = model.ItemType;
            parameters[1].Value = model.ItemCode;
            parameters[2].Value = model.ItemName;
            parameters[3].Value = model.ItemPrice;
            parameters[4].Value = model.ItemNumber;
            parameters[5].Value = model.IntegralRate;
            parameters[6].Value = model.Unit;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.VIPSpecialOffer;
            parameters[9].Value = model.BarCode;
            parameters[10].Value = CommonFunction.UserID;
            parameters[11].Value = System.Environment.MachineName;
            parameters[12].Value = model.OID;
            parameters[13].Value = model.StyleID;
            parameters[14].Value = model.SizeID;
            parameters[15].Value = model.ColorID;
            parameters[16].Value = model.GroupPrice;
            parameters[17].Value = model.IniGivenUsedPercent;
            parameters[18].Value = model.InMoneyGivenUsedPercent;
            parameters[19].Value = model.ConsumeGivenUsedPercent;
            parameters[20].Value = model.PeriodOfValidity;

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("UP_ServiceItem_Update", parameters);
            else
                return DbHelper.RunProcedureDataSet("UP_ServiceItem_Update", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();

        }

        /// <summary>
        /// Sends the same 17-parameter subset as Add_baobao to UP_ServiceItem_Update, so the three
        /// given-percent values and PeriodOfValidity are not passed.
        /// </summary>
        public string Update_baobao(Member.MemberModel.ServiceItem model)
        {

            SqlParameter[] parameters = {
					new SqlParameter("@ItemType", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemCode", SqlDbType.VarChar,50),
                    new SqlParameter("@ItemName", SqlDbType.VarChar,50),
					new SqlParameter("@ItemPrice", SqlDbType.Decimal,5),
                    new SqlParameter("@ItemNumber", SqlDbType.Int,4),
                    new SqlParameter("@IntegralRate", SqlDbType.Decimal),
                    new SqlParameter("@Unit", SqlDbType.VarChar,50),
                    new SqlParameter("@Remark", SqlDbType.VarChar,50),
                    new SqlParameter("@VIPSpecialOffer", SqlDbType.Decimal),
                    new SqlParameter("@BarCode", SqlDbType.VarChar,50),
                    new SqlParameter("@Creator", SqlDbType.VarChar,50),
                    new SqlParameter("@Computer", SqlDbType.VarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int),
                    new SqlParameter("@StyleID", SqlDbType.VarChar,50),
                    new SqlParameter("@SizeID", SqlDbType.VarChar,50),
                    new SqlParameter("@ColorID", SqlDbType.VarChar,50),
                    new SqlParameter("@GroupPrice", SqlDbType.Decimal)
            };
            parameters[0].Value = model.ItemType;
            parameters[1].Value = model.ItemCode;
            parameters[2].Value = model.ItemName;
            parameters[3].Value = model.ItemPrice;
            parameters[4].Value = model.ItemNumber;
            parameters[5].Value = model.IntegralRate;
            parameters[6].Value = model.Unit;
            parameters[7].Value = model.Remark;
            parameters[8].Value = model.VIPSpecialOffer;
            parameters[9].Value = model.BarCode;
            parameters[10].Value = CommonFunction.UserID;
            parameters[11].Value = System.Environment.MachineName;
            parameters[12].Value = model.OID;
            parameters[13].Value = model.StyleID;
            parameters[14].Value = model.SizeID;
            parameters[15].Value = model.ColorID;
            parameters[16].Value = model.GroupPrice;

            if (CommonFunction.DataBaseConnectionType == "2")
                return DbHelper3.ExecuteScalar("UP_ServiceItem_Update", parameters);
            else
                return DbHelper.RunProcedureDataSet("UP_ServiceItem_Update", parameters, "dt1").Tables[0].Rows[0][0].ToString().Trim();

        }

        /// <summary>
        /// Deletes by item code alone, with no OID, through UP_ServiceItem_Delete, then writes an
        /// operation-log entry naming the code.
        /// </summary>
        public void Delete(string ItemCode)
        {
            int rowsAffected = 0;
            SqlParameter[] parameters = {
					new SqlParameter("@ItemCode", SqlDbType.NVarChar,50)			};
            parameters[0].Value = ItemCode;
             
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.ExecuteNonQuery("UP_ServiceItem_Delete", parameters);
            else 
                DbHelper.RunProcedure("UP_ServiceItem_Delete", parameters, out rowsAffected);
            // The log entry is written whenever the delete call returns without throwing, whether
            // or not any row matched the code.
            CommonFunction.WriteLog("删除服务项目,项目代码:" + ItemCode, "会员卡管理");
        }

        /// <summary>
        /// Loads one item by code and OID from UP_ServiceItem_GetModel, returning null when the
        /// first result table has no rows.
        /// </summary>
        public Member.MemberModel.ServiceItem GetModel(string ItemCode,int oid)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ItemCode", SqlDbType.NVarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int)
                  };
            parameters[0].Value = ItemCode;
            parameters[1].Value = oid;
            Member.MemberModel.ServiceItem model = new Member.MemberModel.ServiceItem();

            DataSet ds = new DataSet();
            // DbHelper3 fills the local DataSet, whereas DbHelper replaces it with the DataSet it
            // returns; either way Tables[0] below needs the procedure to produce at least one
            // result set.
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_ServiceItem_GetModel", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_ServiceItem_GetModel", parameters, "ds"); 
            // Only the first row of the first table is mapped; text fields are copied with
            // ToString, so null columns become empty strings.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model.ItemCode = ds.Tables[0].Rows[0]["ItemCode"].ToString();
                model.ItemName = ds.Tables[0].Rows[0]["ItemName"].ToString();
                model.ItemType = ds.Tables[0].Rows[0]["ItemType"].ToString();
                model.Unit = ds.Tables[0].Rows[0]["Unit"].ToString();
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                // A DBNull cell becomes an empty string with ToString, so these checks skip
                // parsing for null columns and leave the model's initial values in place.
                if (ds.Tables[0].Rows[0]["IntegralRate"].ToString() != "")
                {
                    model.IntegralRate = decimal.Parse(ds.Tables[0].Rows[0]["IntegralRate"].ToString());

                }
                if (ds.Tables[0].Rows[0]["ItemNumber"].ToString() != "")
                {
                    model.ItemNumber = int.Parse(ds.Tables[0].Rows[0]["ItemNumber"].ToString());
                }
                if (ds.Tables[0].Rows[0]["ItemPrice"].ToString() != "")
                {
                    model.ItemPrice = decimal.Parse(ds.Tables[0].Rows[0]["ItemPrice"].ToString());
                }
                // These three values are assigned as raw column objects, so a null column arrives
                // as DBNull.Value rather than as a default.
                model.VIPSpecialOffer = ds.Tables[0].Rows[0]["VIPSpecialOffer"];
                model.BarCode = ds.Tables[0].Rows[0]["BarCode"];
                // OID is converted directly; Convert.ToInt32 throws InvalidCastException on
                // DBNull, so the row must carry an OID.
                model.OID = Convert.ToInt32(ds.Tables[0].Rows[0]["OID"]);
                model.GroupPrice = ds.Tables[0].Rows[0]["GroupPrice"];
                // Style, size and colour columns are read only when CompanyNature equals 服装行业; for
                // every other value they keep the model's initial values.
                if (CommonFunction.CompanyNature == "服装行业")
                {
                    model.StyleID = ds.Tables[0].Rows[0]["StyleID"];
                    model.SizeID = ds.Tables[0].Rows[0]["SizeID"];
                    model.ColorID = ds.Tables[0].Rows[0]["ColorID"];

                }
                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same mapping as GetModel, but reads from UP_ServiceItem_GetModel_baobao and also fills
        /// GenerateTime.
        /// </summary>
        public Member.MemberModel.ServiceItem GetModel_baobao(string ItemCode, int oid)
        {
            SqlParameter[] parameters = {
					new SqlParameter("@ItemCode", SqlDbType.NVarChar,50),
                    new SqlParameter("@OID", SqlDbType.Int)
                  };
            parameters[0].Value = ItemCode;
            parameters[1].Value = oid;
            Member.MemberModel.ServiceItem model = new Member.MemberModel.ServiceItem();

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.RunProcedure("UP_ServiceItem_GetModel_baobao", parameters, ds);
            else
                ds = DbHelper.RunProcedureDaSet("UP_ServiceItem_GetModel_baobao", parameters, "ds"); 
            if (ds.Tables[0].Rows.Count > 0)
            {
                model.ItemCode = ds.Tables[0].Rows[0]["ItemCode"].ToString();
                model.ItemName = ds.Tables[0].Rows[0]["ItemName"].ToString();
                model.ItemType = ds.Tables[0].Rows[0]["ItemType"].ToString();
                model.Unit = ds.Tables[0].Rows[0]["Unit"].ToString();
                model.Remark = ds.Tables[0].Rows[0]["Remark"].ToString();
                if (ds.Tables[0].Rows[0]["IntegralRate"].ToString() != "")
                {
                    model.IntegralRate = decimal.Parse(ds.Tables[0].Rows[0]["IntegralRate"].ToString());

                }
                if (ds.Tables[0].Rows[0]["ItemNumber"].ToString() != "")
                {
                    model.ItemNumber = int.Parse(ds.Tables[0].Rows[0]["ItemNumber"].ToString());
                }
                if (ds.Tables[0].Rows[0]["ItemPrice"].ToString() != "")
                {
                    model.ItemPrice = decimal.Parse(ds.Tables[0].Rows[0]["ItemPrice"].ToString());
                }
                model.VIPSpecialOffer = ds.Tables[0].Rows[0]["VIPSpecialOffer"];
                model.BarCode = ds.Tables[0].Rows[0]["BarCode"];
                model.OID = Convert.ToInt32(ds.Tables[0].Rows[0]["OID"]);
                model.GroupPrice = ds.Tables[0].Rows[0]["GroupPrice"]  ;
                // A null GenerateTime is replaced with the current local time, so the model always
                // carries a value there.
                model.GenerateTime = Convert.ToDateTime(Convert.IsDBNull(ds.Tables[0].Rows[0]["GenerateTime"]) ? System.DateTime.Now : ds.Tables[0].Rows[0]["GenerateTime"]);
                if (CommonFunction.CompanyNature == "服装行业")
                {
                    model.StyleID = ds.Tables[0].Rows[0]["StyleID"];
                    model.SizeID = ds.Tables[0].Rows[0]["SizeID"];
                    model.ColorID = ds.Tables[0].Rows[0]["ColorID"];

                }
                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns every column of a service-item view chosen by CompanyNature, filtered by
        /// strWhere, a raw SQL condition written without the where keyword; strWhere must not be
        /// null because Trim is called on it.
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();

            // 服装行业 selects View_ServiceItemClothing, 培训业 selects View_ServiceItemTrainingCourse,
            // and any other value falls back to View_ServiceItem.
            if (CommonFunction.CompanyNature == "服装行业")
                strSql.AppendLine(" select * from View_ServiceItemClothing ");
            else if (CommonFunction.CompanyNature == "培训业")
                strSql.AppendLine(" select * from View_ServiceItemTrainingCourse ");
            else
                strSql.AppendLine(" select * from View_ServiceItem ");

            // Users allowed to operate all shops, or in the 超级管理员 group, see every row filtered
            // only by the caller's condition; everyone else is limited to their own OrgID.
            if (CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员")
            {
                if (strWhere.Trim() != "")
                    strSql.AppendLine(" where " + strWhere );
            }
            else
            {
                // The branch column is [分店编号] for 培训业 and 分公司编号 otherwise, compared unquoted to
                // OrgID; for example OrgID 7 with strWhere "ItemType='A'" yields where 分公司编号=7 and
                // ItemType='A'.
                if (strWhere.Trim() != string.Empty)
                    strSql.AppendLine(" where " + (CommonFunction.CompanyNature=="培训业"?"[分店编号]":"分公司编号") +"=" + CommonFunction.OrgID.ToString()  + " and " + strWhere);
                else
                    strSql.AppendLine(" where " + (CommonFunction.CompanyNature=="培训业"?"[分店编号]":"分公司编号") +"=" + CommonFunction.OrgID.ToString());
            }

            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }

        /// <summary>
        /// Lists rows of View_ServiceItem_baobao; unlike GetList, strWhere is appended verbatim
        /// after the built conditions, so the caller must begin it with and, such as " and
        /// ItemType='A'".
        /// </summary>
        public DataSet GetList_baobao(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();

            strSql.AppendLine(" select * from View_ServiceItem_baobao ");
            // where 1=1 lets every later condition start with and, whether or not the branch
            // filter is added.
            strSql.AppendLine(" where 1=1 ");

            // When IsShowAllOIDdata returns false, rows are limited to the current branch, with
            // OrgID written as a quoted string, for example 分店编号='7'.
            if (Member.Common.CommonFunction.IsShowAllOIDdata() == false)
            {
                strSql.AppendLine(" and " + "分店编号" + "='" + CommonFunction.OrgID + "'");
            }
            if (strWhere.Trim() != "")
                strSql.AppendLine(strWhere);


            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql.ToString(), ds);
            else
                ds = DbHelper.Query(strSql.ToString());
            return ds;
        }


        /// <summary>
        /// 获得指定卡项目剩余记录集
        /// </summary>
        /// <param name="cardno"></param>
        /// <returns></returns>
        public DataSet GetListCardServiceTimes(string cardno)
        {
            // Joins the card's remaining-times rows to their service items on ServiceItemId =
            // ItemCode, ordered by ItemType; a null cardno becomes an empty string and each single
            // quote is doubled inside the literal, so O'Neil is sent as 'O''Neil'.
            string strSql = @" Select * from CardServiceTimes A inner join ServiceItem B on
                               A.ServiceItemId = B.ItemCode where CardNo='"+(cardno ?? "").Replace("'", "''")+"' Order by ItemType";
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql, ds);
            else
            ds = DbHelper.Query(strSql.ToString());
            return ds;
        }


        /// <summary>
        /// Returns the Value rows of the SysSeting entry whose KeyWord is MoneyToIntegral; if that
        /// setting is absent, the table has no rows.
        /// </summary>
        public DataSet GetList()
        {
            string strSql = @"select Value from SysSeting where KeyWord='MoneyToIntegral'";


            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql, ds);
            else
                ds = DbHelper.Query(strSql);
            return ds;
        }

        /// <summary>
        /// 判断指定的项目代号是否已存在,已存在返回True 不存在返回 False
        /// </summary>
        /// <param name="sqlString"></param>
        /// <returns></returns>
        public bool ExistItemCode(string sqlString)
        {
            // sqlString is run exactly as given, so the caller's query decides what is checked;
            // only the first cell of the first row is inspected.
            DataTable tb=new DataTable();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(sqlString, tb);
            else
            tb = DbHelper.Query(sqlString).Tables[0];
            // On the DbHelper path only the first returned table is kept, and an empty table falls
            // through to false.
            if (tb.Rows.Count > 0)
            {
                try
                {
                    // A first cell that converts to an integer above zero means the code exists,
                    // for example a count of 2; a count of 0 returns false.
                    if (System.Convert.ToInt32(tb.Rows[0][0]) > 0)
                    {
                        return true;
                    }
                }
                catch
                {
                    // Any first cell that cannot be converted to int, such as a text code like A01
                    // or DBNull, throws here and is also reported as existing.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取耗卡服务项目表
        /// </summary>
        /// <returns></returns>
        public DataSet GetConsumeServiceItems()
        {
            // Runs USP_ServiceItem_Consume as query text through the Query helpers, not the
            // stored-procedure helpers, and returns whatever result sets it produces.
            string strSql = @"execute USP_ServiceItem_Consume ";
       
            DataSet ds = new DataSet();
            if (CommonFunction.DataBaseConnectionType == "2")
                DbHelper3.Query(strSql, ds);
            else
            ds = DbHelper.Query(strSql);
            return ds;
        }
    }
}
