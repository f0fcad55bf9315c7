/*
 * Reads, inserts, updates and deletes member opinion records, mostly through stored procedures
 * and, for deletion, a built SQL statement. Every method picks a helper by
 * CommonFunction.DataBaseConnectionType: "2" routes to DbHelper3, which fills a DataTable the
 * method creates, while any other value routes to DbHelper, whose returned DataSet supplies its
 * first table. Both queries scope rows through an @OID parameter taken from CommonFunction's
 * shared state (OrgID, OperateAllShops, UserGroup). Insert, update and delete then write a log
 * entry under the 会员关系管理 category through CommonFunction.WriteLog.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Member.Common;
using Member.MemberModel;

namespace Member.MemberDAL
{
	/// <summary>
	/// 会员意见处理数据处理类。没有基类Base
	/// </summary>
	public class MemberOpinion
	{
		/// <summary>
		/// 会员意见信息查询
		/// </summary>
		/// <param name="operate">1为初始化查询，0为根据条件查询</param>
		/// <param name="opinionID">传入的意见编号</param>
		public DataTable MemberOpinionSel(int operate,int opinionID)
		{
			// Values are assigned below by array index, not by name, so the position of each
			// declaration here must match the index used when its value is set.
			SqlParameter[] parameters=
			{
				new SqlParameter("@Operate",SqlDbType.Int),
				new SqlParameter("@OpinionID",SqlDbType.Int),
				new SqlParameter("@OID",SqlDbType.Int)
			};
			parameters[0].Value=operate;
			parameters[1].Value=opinionID;
			// A user who can neither operate all shops nor belongs to the group named 超级管理员 sends
			// their own OrgID as @OID. Anyone else sends 0. For example, with OperateAllShops
			// false and any other group name, @OID equals CommonFunction.OrgID.
			if(!(CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员"))
			{
				parameters[2].Value=CommonFunction.OrgID;
			}
			else
			{
				parameters[2].Value=0;
			}
			// The table is created up front because the DbHelper3 branch fills it in place. On the
			// other branch it is replaced by the first table of the returned DataSet.
			DataTable dt = new DataTable();
			if(CommonFunction.DataBaseConnectionType=="2")
				DbHelper3.RunProcedure("MemberOpinion_Sel",parameters,dt);
			else
				dt = DbHelper.RunProcedureDaSet("MemberOpinion_Sel",parameters,"MemberOpinion").Tables[0];
			// Returns whichever table the chosen branch produced. The columns are whatever
			// MemberOpinion_Sel returns for the given operate value.
			return dt;
		}
		/// <summary>
		/// 会员意见信息查询
		/// </summary>
		/// <param name="whereString">查询的条件</param>
		public DataTable MemberOpinionSel(string whereString)
		{
			// Only two parameters are sent here. Unlike the other query, this overload has no
			// @Operate or @OpinionID, and the filter is carried entirely by @WhereString.
			SqlParameter[] parameters=
			{
				new SqlParameter("@OID",SqlDbType.Int),
				new SqlParameter("@WhereString",SqlDbType.VarChar,1000)
			};
			// This uses the same @OID rule as the other query overload: the caller's OrgID when
			// restricted, otherwise 0.
			if(!(CommonFunction.OperateAllShops || CommonFunction.UserGroup == "超级管理员"))
			{
				parameters[0].Value=CommonFunction.OrgID;
			}
			else
			{
				parameters[0].Value=0;
			}
			// The condition text is handed to USP_GetMemberOpinion unchanged. Because the
			// parameter was declared with size 1000, SqlClient truncates a longer input string to
			// its first 1000 characters.
			parameters[1].Value=whereString;
			DataTable dt = new DataTable();
			// The branch choice mirrors the other methods. This query calls USP_GetMemberOpinion,
			// not MemberOpinion_Sel, so the two overloads can return different columns.
			if(CommonFunction.DataBaseConnectionType=="2")
				DbHelper3.RunProcedure("USP_GetMemberOpinion",parameters,dt);
			else
				dt = DbHelper.RunProcedureDaSet("USP_GetMemberOpinion",parameters,"MemberOpinion").Tables[0];
			return dt;
		}
		/// <summary>
		/// 新增会员意见
		/// </summary>
		/// <param name="memberOpinion">MemberOpinion对象</param>
		/// <returns>新增会员意见之后的记录ID</returns>
		public string MemberOpinionInsert(Member.MemberModel.MemberOpinion memberOpinion)
		{
			// 执行插入的存储过程
			SqlParameter[] parameters=
			{
				new SqlParameter("@MemberID",SqlDbType.Int),
				new SqlParameter("@ContactNumber",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionTime",SqlDbType.DateTime),
				new SqlParameter("@OpinionType",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionTheme",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionContent",SqlDbType.VarChar,2000),
				new SqlParameter("@OpinionOperator",SqlDbType.VarChar,50),
				new SqlParameter("@IsHandle",SqlDbType.Bit),
				new SqlParameter("@HandleOpinion",SqlDbType.VarChar,2000),
				new SqlParameter("@HandleTime",SqlDbType.DateTime),
				new SqlParameter("@HandleOperator",SqlDbType.VarChar,50),
				new SqlParameter("@IsReturnVisit",SqlDbType.Bit),
				new SqlParameter("@ReturnVisitOpinion",SqlDbType.VarChar,2000),
				new SqlParameter("@ReturnVisitTime",SqlDbType.DateTime),
				new SqlParameter("@ReturnVisitOperator",SqlDbType.VarChar,50),
				new SqlParameter("@DestClerk",SqlDbType.VarChar,50),
				new SqlParameter("@SolvePersonnel",SqlDbType.VarChar,50),
				new SqlParameter("@ImportantDegree",SqlDbType.VarChar,50),
				new SqlParameter("@Hope",SqlDbType.VarChar,2000),
				new SqlParameter("@Handling",SqlDbType.VarChar,50),
				new SqlParameter("@Reason1",SqlDbType.VarChar,200),
				new SqlParameter("@Analyst1",SqlDbType.VarChar,50),
				new SqlParameter("@Reason2",SqlDbType.VarChar,200),
				new SqlParameter("@Analyst2",SqlDbType.VarChar,50),
				new SqlParameter("@Reason3",SqlDbType.VarChar,200),
				new SqlParameter("@Analyst3",SqlDbType.VarChar,50),
				new SqlParameter("@Evaluation",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionToEmployee",SqlDbType.VarChar,2000),
				new SqlParameter("@DecisionMaker",SqlDbType.VarChar,50),
				new SqlParameter("@OID",SqlDbType.Int),
				new SqlParameter("@IsReturnVisit2",SqlDbType.Bit),
				new SqlParameter("@Evaluation2",SqlDbType.VarChar,50),
				new SqlParameter("@ReturnVisitTime2",SqlDbType.DateTime),
				new SqlParameter("@ReturnVisitOpinion2",SqlDbType.VarChar,2000),
				new SqlParameter("@ReturnVisitOperator2",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionToEmployee2",SqlDbType.VarChar,2000),
				new SqlParameter("@DecisionMaker2",SqlDbType.VarChar,50),
				new SqlParameter("@VisitbackDate1",SqlDbType.DateTime),
				new SqlParameter("@VisitbackDate2",SqlDbType.DateTime),
				new SqlParameter("@MaintenanceDate",SqlDbType.DateTime),
				new SqlParameter("@Maintenance",SqlDbType.Decimal)
			};
			// The 41 values map one to one onto the declarations above. Index 0 is @MemberID, and
			// index 40 is @Maintenance.
			parameters[0].Value=memberOpinion.MemberID;
			parameters[1].Value=memberOpinion.ContactNumber;
			parameters[2].Value=memberOpinion.OpinionTime;
			parameters[3].Value=memberOpinion.OpinionType;
			parameters[4].Value=memberOpinion.OpinionTheme;
			parameters[5].Value=memberOpinion.OpinionContent;
			parameters[6].Value=memberOpinion.OpinionOperator;
			parameters[7].Value=memberOpinion.IsHandle;
			parameters[8].Value=memberOpinion.HandleOpinion;
			parameters[9].Value=memberOpinion.HandleTime;
			parameters[10].Value=memberOpinion.HandleOperator;
			parameters[11].Value=memberOpinion.IsReturnVisit;
			parameters[12].Value=memberOpinion.ReturnVisitOpinion;
			parameters[13].Value=memberOpinion.ReturnVisitTime;
			parameters[14].Value=memberOpinion.ReturnVisitOperator;
			parameters[15].Value=memberOpinion.DestClerk;
			parameters[16].Value=memberOpinion.SolvePersonnel;
			parameters[17].Value=memberOpinion.ImportantDegree;
			parameters[18].Value=memberOpinion.Hope;
			parameters[19].Value=memberOpinion.Handling;
			parameters[20].Value=memberOpinion.Reason1;
			parameters[21].Value=memberOpinion.Analyst1;
			parameters[22].Value=memberOpinion.Reason2;
			parameters[23].Value=memberOpinion.Analyst2;
			parameters[24].Value=memberOpinion.Reason3;
			parameters[25].Value=memberOpinion.Analyst3;
			parameters[26].Value=memberOpinion.Evaluation;
			parameters[27].Value=memberOpinion.OpinionToEmployee;
			parameters[28].Value=memberOpinion.DecisionMaker;
			// @OID is taken from the current CommonFunction.OrgID rather than from the model, so
			// every inserted record is stamped with the inserting user's organisation.
			parameters[29].Value=CommonFunction.OrgID;
			parameters[30].Value=memberOpinion.IsReturnVisit2;
			parameters[31].Value=memberOpinion.Evaluation2;
			parameters[32].Value=memberOpinion.ReturnVisitTime2;
			parameters[33].Value=memberOpinion.ReturnVisitOpinion2;
			parameters[34].Value=memberOpinion.ReturnVisitOperator2;
			parameters[35].Value=memberOpinion.OpinionToEmployee2;
			parameters[36].Value=memberOpinion.DecisionMaker2;
			parameters[37].Value=memberOpinion.VisitbackDate1;
			parameters[38].Value=memberOpinion.VisitbackDate2;
			// MaintenanceDate and Maintenance are sent only on insert. The update method sends
			// neither of them, and it sends no @OID either.
			parameters[39].Value=memberOpinion.MaintenanceDate;
			parameters[40].Value=memberOpinion.Maintenance;
			DataTable dt = new DataTable();
			if(CommonFunction.DataBaseConnectionType=="2")
				DbHelper3.RunProcedure("MemberOpinion_Insert",parameters,dt);
			else
				dt = DbHelper.RunProcedureDataSet("MemberOpinion_Insert",parameters,"MemberOpinionInsert").Tables[0];
			// When no row comes back, logging is skipped and an empty string is returned. That
			// empty string is the only signal that no record ID was produced.
			if(dt.Rows.Count>0)
			{
				// The log line concatenates every field with a Chinese label. Boolean flags are
				// shown as 是 or 否, dates use DateTime.ToString formatting, and null strings
				// concatenate as empty text rather than throwing.
				CommonFunction.WriteLog("新增会员意见,记录ID:"+dt.Rows[0][0].ToString()
					+",预订初次回访日期:"+memberOpinion.VisitbackDate1.ToString()
					+",预订二次回访日期:"+memberOpinion.VisitbackDate2.ToString()
					+",填写意见日期:"+memberOpinion.OpinionTime.ToString()
					+",意见分类:"+memberOpinion.OpinionType
					+",重要度:"+memberOpinion.ImportantDegree
					+",意见主题:"+memberOpinion.OpinionTheme
					+",意见内容:"+memberOpinion.OpinionContent
					+",客户希望我们做什么:"+memberOpinion.Hope
					+",接待人员:"+memberOpinion.DestClerk
					+",处理人员:"+memberOpinion.SolvePersonnel
					+",处理方式:"+memberOpinion.Handling
					+",是否处理:"+(memberOpinion.IsHandle==true ? "是" : "否")
					+",原因分析1:"+memberOpinion.Reason1
					+",原因分析员1:"+memberOpinion.Analyst1
					+",原因分析2:"+memberOpinion.Reason2
					+",原因分析员2:"+memberOpinion.Analyst2
					+",原因分析3:"+memberOpinion.Reason3
					+",原因分析员3:"+memberOpinion.Analyst3
					+",处理意见(对客户):"+memberOpinion.HandleOpinion
					+",部门经理:"+memberOpinion.HandleOperator
					+",处理时间:"+memberOpinion.HandleTime.ToString()
					+",是否回访:"+(memberOpinion.IsReturnVisit==true ? "是" : "否")
					+",回访评价:"+memberOpinion.Evaluation
					+",回访意见:"+memberOpinion.ReturnVisitOpinion
					+",回访时间:"+memberOpinion.ReturnVisitTime.ToString()
					+",回访人员:"+memberOpinion.ReturnVisitOperator
					+",处理意见(对内部人员)"+memberOpinion.OpinionToEmployee
					+",处理方案填写人员:"+memberOpinion.DecisionMaker
					+",是否二次回访:"+(memberOpinion.IsReturnVisit2==true ? "是" : "否")
					+",二次回访评价:"+memberOpinion.Evaluation2
					+",二次回访意见:"+memberOpinion.ReturnVisitOpinion2
					+",二次回访时间:"+memberOpinion.ReturnVisitTime2.ToString()
					+",二次回访人员:"+memberOpinion.ReturnVisitOperator2
					+",二次回访处理意见:"+memberOpinion.OpinionToEmployee2
					+",二次回访处理方案填写人员:"+memberOpinion.DecisionMaker2
					, "会员关系管理");
				// The new record ID is the first cell of the first row, converted to a string and
				// trimmed. For example, a cell value "15  " is returned as "15".
				return dt.Rows[0][0].ToString().Trim();
			}
			else 
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// 修改会员意见
		/// </summary>
		public int MemberOpinionUpdate(Member.MemberModel.MemberOpinion memberOpinion)
		{
			// 执行更新的存储过程
			SqlParameter[] parameters=
			{
				new SqlParameter("@OpinionID",SqlDbType.VarChar,50),
				new SqlParameter("@MemberID",SqlDbType.Int),
				new SqlParameter("@ContactNumber",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionTime",SqlDbType.DateTime),
				new SqlParameter("@OpinionType",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionTheme",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionContent",SqlDbType.VarChar,2000),
				new SqlParameter("@OpinionOperator",SqlDbType.VarChar,50),
				new SqlParameter("@IsHandle",SqlDbType.Bit),
				new SqlParameter("@HandleOpinion",SqlDbType.VarChar,2000),
				new SqlParameter("@HandleTime",SqlDbType.DateTime),
				new SqlParameter("@HandleOperator",SqlDbType.VarChar,50),
				new SqlParameter("@IsReturnVisit",SqlDbType.Bit),
				new SqlParameter("@ReturnVisitOpinion",SqlDbType.VarChar,2000),
				new SqlParameter("@ReturnVisitTime",SqlDbType.DateTime),
				new SqlParameter("@ReturnVisitOperator",SqlDbType.VarChar,50),
				new SqlParameter("@DestClerk",SqlDbType.VarChar,50),
				new SqlParameter("@SolvePersonnel",SqlDbType.VarChar,50),
				new SqlParameter("@ImportantDegree",SqlDbType.VarChar,50),
				new SqlParameter("@Hope",SqlDbType.VarChar,2000),
				new SqlParameter("@Handling",SqlDbType.VarChar,50),
				new SqlParameter("@Reason1",SqlDbType.VarChar,200),
				new SqlParameter("@Analyst1",SqlDbType.VarChar,50),
				new SqlParameter("@Reason2",SqlDbType.VarChar,200),
				new SqlParameter("@Analyst2",SqlDbType.VarChar,50),
				new SqlParameter("@Reason3",SqlDbType.VarChar,200),
				new SqlParameter("@Analyst3",SqlDbType.VarChar,50),
				new SqlParameter("@Evaluation",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionToEmployee",SqlDbType.VarChar,2000),
				new SqlParameter("@DecisionMaker",SqlDbType.VarChar,50),
				new SqlParameter("@IsReturnVisit2",SqlDbType.Bit),
				new SqlParameter("@Evaluation2",SqlDbType.VarChar,50),
				new SqlParameter("@ReturnVisitTime2",SqlDbType.DateTime),
				new SqlParameter("@ReturnVisitOpinion2",SqlDbType.VarChar,2000),
				new SqlParameter("@ReturnVisitOperator2",SqlDbType.VarChar,50),
				new SqlParameter("@OpinionToEmployee2",SqlDbType.VarChar,2000),
				new SqlParameter("@DecisionMaker2",SqlDbType.VarChar,50),
				new SqlParameter("@VisitbackDate1",SqlDbType.DateTime),
				new SqlParameter("@VisitbackDate2",SqlDbType.DateTime)
			};
			// There are 39 parameters here with no @OID, so the indexes are shifted by one
			// compared with insert. For example, IsHandle is index 7 on insert but index 8 here.
			// @OpinionID is sent as VarChar(50), not Int.
			parameters[0].Value=memberOpinion.OpinionID;
			parameters[1].Value=memberOpinion.MemberID;
			parameters[2].Value=memberOpinion.ContactNumber;
			// A null value, or one whose string form is blank after trimming, is sent as
			// DBNull.Value so the column receives SQL NULL. The (object) cast lets both branches
			// of the conditional share one type.
			parameters[3].Value=(memberOpinion.OpinionTime!=null && !(memberOpinion.OpinionTime.ToString().Trim() == string.Empty))?(object)memberOpinion.OpinionTime:System.DBNull.Value;
			parameters[4].Value=memberOpinion.OpinionType;
			parameters[5].Value=memberOpinion.OpinionTheme;
			parameters[6].Value=memberOpinion.OpinionContent;
			parameters[7].Value=memberOpinion.OpinionOperator;
			parameters[8].Value=memberOpinion.IsHandle;
			parameters[9].Value=memberOpinion.HandleOpinion;
			// Same null-or-blank test as the opinion time, applied to the handling time.
			parameters[10].Value=(memberOpinion.HandleTime!=null && !(memberOpinion.HandleTime.ToString().Trim() == string.Empty))?(object)memberOpinion.HandleTime:System.DBNull.Value;
			parameters[11].Value=memberOpinion.HandleOperator;
			parameters[12].Value=memberOpinion.IsReturnVisit;
			parameters[13].Value=memberOpinion.ReturnVisitOpinion;
			// Same test applied to the first return-visit time.
			parameters[14].Value=(memberOpinion.ReturnVisitTime!=null && !(memberOpinion.ReturnVisitTime.ToString().Trim() == string.Empty))?(object)memberOpinion.ReturnVisitTime:System.DBNull.Value;
			parameters[15].Value=memberOpinion.ReturnVisitOperator;
			parameters[16].Value=memberOpinion.DestClerk;
			parameters[17].Value=memberOpinion.SolvePersonnel;
			parameters[18].Value=memberOpinion.ImportantDegree;
			parameters[19].Value=memberOpinion.Hope;
			parameters[20].Value=memberOpinion.Handling;
			parameters[21].Value=memberOpinion.Reason1;
			parameters[22].Value=memberOpinion.Analyst1;
			parameters[23].Value=memberOpinion.Reason2;
			parameters[24].Value=memberOpinion.Analyst2;
			parameters[25].Value=memberOpinion.Reason3;
			parameters[26].Value=memberOpinion.Analyst3;
			parameters[27].Value=memberOpinion.Evaluation;
			parameters[28].Value=memberOpinion.OpinionToEmployee;
			parameters[29].Value=memberOpinion.DecisionMaker;
			parameters[30].Value=memberOpinion.IsReturnVisit2;
			parameters[31].Value=memberOpinion.Evaluation2;
			// Same test applied to the second return-visit time.
			parameters[32].Value=(memberOpinion.ReturnVisitTime2!=null && !(memberOpinion.ReturnVisitTime2.ToString().Trim() == string.Empty))?(object)memberOpinion.ReturnVisitTime2:System.DBNull.Value;
			parameters[33].Value=memberOpinion.ReturnVisitOpinion2;
			parameters[34].Value=memberOpinion.ReturnVisitOperator2;
			parameters[35].Value=memberOpinion.OpinionToEmployee2;
			parameters[36].Value=memberOpinion.DecisionMaker2;
			// The two planned visit dates get the same treatment. Other date fields, such as
			// Maintenance, are not sent on update at all.
			parameters[37].Value=(memberOpinion.VisitbackDate1!=null && !(memberOpinion.VisitbackDate1.ToString().Trim() == string.Empty))?(object)memberOpinion.VisitbackDate1:System.DBNull.Value;
			parameters[38].Value=(memberOpinion.VisitbackDate2!=null && !(memberOpinion.VisitbackDate2.ToString().Trim() == string.Empty))?(object)memberOpinion.VisitbackDate2:System.DBNull.Value;
			DataTable dt = new DataTable();
			if(CommonFunction.DataBaseConnectionType=="2")
				DbHelper3.RunProcedure("MemberOpinion_Update",parameters,dt);
			else
				dt = DbHelper.RunProcedureDaSet("MemberOpinion_Update",parameters,"MemberOpinionUpdate").Tables[0];
			// As with insert, logging happens only when the procedure returns at least one row.
			if(dt.Rows.Count>0)
			{
				// The logged record ID comes from the model's OpinionID, not from the procedure
				// result. The rest of the message is built exactly like the insert log.
				CommonFunction.WriteLog("修改会员意见,记录ID:"+memberOpinion.OpinionID.ToString()
					+",预订初次回访日期:"+memberOpinion.VisitbackDate1.ToString()
					+",预订二次回访日期:"+memberOpinion.VisitbackDate2.ToString()
					+",填写意见日期:"+memberOpinion.OpinionTime.ToString()
					+",意见分类:"+memberOpinion.OpinionType
					+",重要度:"+memberOpinion.ImportantDegree
					+",意见主题:"+memberOpinion.OpinionTheme
					+",意见内容:"+memberOpinion.OpinionContent
					+",客户希望我们做什么:"+memberOpinion.Hope
					+",接待人员:"+memberOpinion.DestClerk
					+",处理人员:"+memberOpinion.SolvePersonnel
					+",处理方式:"+memberOpinion.Handling
					+",是否处理:"+(memberOpinion.IsHandle==true ? "是" : "否")
					+",原因分析1:"+memberOpinion.Reason1
					+",原因分析员1:"+memberOpinion.Analyst1
					+",原因分析2:"+memberOpinion.Reason2
					+",原因分析员2:"+memberOpinion.Analyst2
					+",原因分析3:"+memberOpinion.Reason3
					+",原因分析员3:"+memberOpinion.Analyst3
					+",处理意见(对客户):"+memberOpinion.HandleOpinion
					+",部门经理:"+memberOpinion.HandleOperator
					+",处理时间:"+memberOpinion.HandleTime.ToString()
					+",是否回访:"+(memberOpinion.IsReturnVisit==true ? "是" : "否")
					+",回访评价:"+memberOpinion.Evaluation
					+",回访意见:"+memberOpinion.ReturnVisitOpinion
					+",回访时间:"+memberOpinion.ReturnVisitTime.ToString()
					+",回访人员:"+memberOpinion.ReturnVisitOperator
					+",处理意见(对内部人员)"+memberOpinion.OpinionToEmployee
					+",处理方案填写人员:"+memberOpinion.DecisionMaker
					+",是否二次回访:"+(memberOpinion.IsReturnVisit2==true ? "是" : "否")
					+",二次回访评价:"+memberOpinion.Evaluation2
					+",二次回访意见:"+memberOpinion.ReturnVisitOpinion2
					+",二次回访时间:"+memberOpinion.ReturnVisitTime2.ToString()
					+",二次回访人员:"+memberOpinion.ReturnVisitOperator2
					+",二次回访处理意见:"+memberOpinion.OpinionToEmployee2
					+",二次回访处理方案填写人员:"+memberOpinion.DecisionMaker2
					, "会员关系管理");
				// The first cell of the first row is converted with Convert.ToInt32, which accepts
				// numeric types and numeric strings. For example, a cell holding "1" yields 1.
				return Convert.ToInt32(dt.Rows[0][0]);
			}
			else
			{
				// A return of 0 covers two cases: the procedure returned no row, or it returned a
				// row whose first cell is 0. Callers cannot tell these apart.
				return 0;
			}
		}
		/// <summary>
		/// 得到会员意见类型
		/// </summary>
		public DataTable OpinionTypeSel()
		{
			// No parameters are passed, so unlike the opinion queries, the result is not scoped by
			// OrgID or the user's group.
			DataTable dt = new DataTable();
			if(CommonFunction.DataBaseConnectionType=="2")
				DbHelper3.RunProcedure("OpinionType_Sel",null,dt);
			else
				dt = DbHelper.RunProcedureDaSet("OpinionType_Sel",null,"OpinionType").Tables[0];
			return dt;
		}
		/// <summary>
		/// 删除会员意见
		/// </summary>
		/// <param name="opinionID">要删除的意见编号</param>
		public int MemberOpinionDel(string opinionID)
		{
			// A null ID becomes an empty string, and each single quote is doubled so the value
			// stays inside the quoted literal. For example, a'b becomes a''b.
			string safeOpinionID = opinionID == null ? string.Empty : opinionID.Replace("'", "''");
			// OpinionID is compared as a quoted string literal, so the ID is matched as text.
			string sql = "delete from MemberOpinion where OpinionID='"+safeOpinionID+"'";
			int result = 0;
			// The result is whatever the chosen helper returns for the statement, passed back to
			// the caller unchanged.
			if(CommonFunction.DataBaseConnectionType=="2")
				result = DbHelper3.ExecuteNonQuery(sql);
			else
				result = DbHelper.ExecuteSql(sql);
			// The log entry is written whatever the result, including when nothing was deleted. It
			// records the raw opinionID, not the escaped form.
			CommonFunction.WriteLog("删除会员意见,记录ID:"+opinionID.ToString(), "会员关系管理");
			return result;
		}
	}
}
