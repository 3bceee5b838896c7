/*
 * Runs a keyword search over renveNia_Info and renders the results through an HTML template.
 * SearchWord cleans the keyword and records it in renveNia_Keyword. Search reads the template,
 * finds its first {renvenia:search(...)}...{/renvenia:search} block, and has loop_search fill it
 * with one page of matching rows. The WHERE text comes from SearchWhere, with relevance ordering,
 * or from SearchWhereSum, without it, for the counts. Each row goes through SearchInfo and
 * SearchColumn, and matched terms are wrapped in red by SearchRed. On any error, a method writes a
 * short code and the exception message, then ends the response.
 */
using System; 
using System.Data; 
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Web;
using renveNia.CMS;

namespace renveNia.CMS
{
	/// <summary>
	/// renveNia_Search 的摘要说明。
	/// </summary>
	public class renveNia_Search
	{
		public renveNia_Search()
		{
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value"></param>
		/// <returns>string</returns>
		private static string SqlStr(string value)
		{
			// Doubles each single quote so the value can sit inside a quoted SQL literal, and
			// returns null unchanged.
			return value == null ? value : value.Replace("'", "''");
		}

		/// <summary>
		/// 先将输入的字符串进行检查，保存到数据库之后的给返回给上一页面
		/// </summary>
		/// <param name="mKeyword">搜索关键词</param>
		/// <returns>string</returns>
		public static string SearchWord(string mKeyword)
		{
			try
			{
				//过滤空格及特殊字符
				mKeyword = mKeyword.TrimStart(' ').TrimEnd(' ');
				// Collapses runs of spaces to one, so that splitting on ' ' later gives no empty
				// terms.
				mKeyword = Regex.Replace(mKeyword, " +", " ");
				// An empty keyword stops the request with an alert. The user goes back in history
				// when there is a referrer, otherwise to the site root.
				if (mKeyword.Length<1)
				{
					if (HttpContext.Current.Request.UrlReferrer!=null)
					{
						HttpContext.Current.Response.Write("<script language='javascript'>alert('\\n请输入您要搜索的关键词！\\n');window.location.href='javascript:history.go(-1)';</script>");
						// Ending the response here keeps the database update below from running
						// for an empty keyword.
						HttpContext.Current.Response.End();
					}
					else
					{
						HttpContext.Current.Response.Write("<script language='javascript'>alert('\\n请输入您要搜索的关键词！\\n');window.location.href='/';</script>");
						HttpContext.Current.Response.End();
					}
				}

				//关键词控制在28个字符以内
				if (mKeyword.Length>28)
				{
					// Limits the keyword to 28 characters and drops a space left at the cut. For
					// example, if characters 27 and 28 are "a ", the result is 27 characters long.
					mKeyword = mKeyword.Substring(0,28).TrimEnd(' ');
				}

				//更新数据库关键词
				if (System.Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString, CommandType.Text,"select count(*) from [renveNia_Keyword] where [KeyText]=@KeyText",new SqlParameter[]{new SqlParameter("@KeyText",mKeyword)})) > 0)
					renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text,"update [renveNia_Keyword] set [Hits]=[Hits]+1,[UpdateTime]='"+DateTime.Now+"' where [KeyText]=@KeyText",new SqlParameter[]{new SqlParameter("@KeyText",mKeyword)});
				else
					renveNia_SQLHelper.ExecuteNonQuery(renveNia_SQLHelper.DbConnectionString, CommandType.Text,"insert into [renveNia_Keyword]([IsElite],[KeyText],[Hits],[AddTime],[UpdateTime]) values(0,@KeyText,1,'"+DateTime.Now+"','"+DateTime.Now+"')",new SqlParameter[]{new SqlParameter("@KeyText",mKeyword)});

			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_A01<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			// Returns the cleaned keyword, the same text that was counted: an existing KeyText row
			// gets Hits plus one and a new UpdateTime, otherwise a row is inserted with Hits 1 and
			// IsElite 0.
			return mKeyword;
		}

		/// <summary>
		/// 返回 where 查询
		/// </summary>
		/// <param name="mKeyword">搜索关键词</param>
		/// <returns>string</returns>
		public static string SearchWhere(string mKeyword)
		{
			// The result is a condition followed by ORDER BY, meant to be appended right after
			// "where".
			string searchstr = "";

			try
			{
				//处理输入的字符串分离成不同的单项
				string[] str = SqlStr(mKeyword).Split(' ');

				//搜索结果按照关键词匹配程度倒序显示
				if (str.Length<2)
				{
					// One term: match it in Title or Intro, newest PubTime first, with InfoID
					// breaking ties.
					searchstr=searchstr + "( [Title] like '%"+str[0].ToString()+"%' or [Intro] like '%"+str[0].ToString()+"%' ) order by [PubTime] DESC ,[InfoID] DESC";
				}
				else
				{
					// msg1 and msg2 look for the whole keyword with its spaces removed. For
					// example, "red car" becomes like '%redcar%'.
					string msg1 = " ([Title] like '%"+SqlStr(mKeyword).ToString().Replace(" ","")+"%') ";
					string msg2 = " ([Intro] like '%"+SqlStr(mKeyword).ToString().Replace(" ","")+"%') ";
					string msg3 = " ";
					string msg4 = " ";
					string msg5 = " ";
					// msg3 needs every term in Title, msg4 every term in Intro, and msg5 any term
					// in either field.
					foreach (string s in str)
					{
						msg3 = msg3 + "([Title] like '%"+s.ToString()+"%') and ";
						msg4 = msg4 + "([Intro] like '%"+s.ToString()+"%') and ";
						msg5 = msg5+"([Title] like '%"+s.ToString()+"%') or ([Intro] like '%"+s.ToString()+"%') or ";
					}
					// Removes the trailing "and " (4 characters) and "or " (3 characters) left by
					// the last loop pass.
					msg3 = msg3.Substring(0,msg3.Length-4);
					msg4 = msg4.Substring(0,msg4.Length-4);
					msg5 = msg5.Substring(0,msg5.Length-3);

					// A row qualifies through msg1, msg2 or msg5 and is ranked by the first case
					// that fits: joined keyword in Title = 1, in Intro = 2, all terms in Title =
					// 3, all terms in Intro = 4, any term = 5. Then come PubTime and InfoID, both
					// descending.
					searchstr=searchstr + " ( "+msg1+" or "+msg2+" or "+msg5+" ) order by (case when "+msg1+" then 1 when "+msg2+" then 2 when "+msg3+" then 3 when "+msg4+" then 4 when "+msg5+" then 5 end),[PubTime] DESC,[InfoID] DESC";
				}

			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_A02<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return searchstr;
		}

		/// <summary>
		/// 关键子标红
		/// </summary>
		/// <param name="mKeyword">搜索关键词</param>
		/// <returns>string</returns>
		public static string SearchRed(string outStr,string mKeyword)
		{
			// Terms are split on spaces with empty entries dropped. Each term is passed through
			// OutputText to match the form of the text, which callers also pass through
			// OutputText, then regex-escaped. The terms are joined into one alternation, so a
			// single pass wraps every match in a red font tag and later terms never touch tags
			// already added.
			try
			{
				//处理输入的字符串分离成不同的单项
				string[] str = mKeyword.Split(new char[]{' '},StringSplitOptions.RemoveEmptyEntries);
				//关键词标红（所有关键词一次替换，后面的关键词不会改动前面加上的标记）
				outStr = Regex.Replace(outStr,string.Join("|",Array.ConvertAll(str,s => Regex.Escape(renveNia_Function.OutputText(s)))),"<font color=\"#ff0000\">$0</font>");

			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_A03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return outStr;
		}

		/// <summary>
		/// 返回 where 统计查询
		/// </summary>
		/// <param name="mKeyword">搜索关键词</param>
		/// <returns>string</returns>
		public static string SearchWhereSum(string mKeyword)
		{
			string searchstr = "";

			try
			{
				//处理输入的字符串分离成不同的单项
				string[] str = SqlStr(mKeyword).Split(' ');

				//搜索结果按照关键词匹配程度倒序显示
				if (str.Length<2)
				{
					// Same conditions as SearchWhere but with no ORDER BY, so the text can follow
					// "where" in the count(*) queries.
					searchstr=searchstr + "( [Title] like '%"+str[0].ToString()+"%' or [Intro] like '%"+str[0].ToString()+"%' )";
				}
				else
				{
					string msg1 = " ([Title] like '%"+SqlStr(mKeyword).ToString().Replace(" ","")+"%') ";
					string msg2 = " ([Intro] like '%"+SqlStr(mKeyword).ToString().Replace(" ","")+"%') ";
					string msg5 = " ";
					foreach (string s in str)
					{
						msg5 = msg5+"([Title] like '%"+s.ToString()+"%') or ([Intro] like '%"+s.ToString()+"%') or ";
					}
					msg5 = msg5.Substring(0,msg5.Length-3);

					// The multi-term case keeps only msg1, msg2 and msg5, because the ranking
					// cases matter only for ordering.
					searchstr=searchstr + " ( "+msg1+" or "+msg2+" or "+msg5+" ) ";
				}

			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_A04<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return searchstr;
		}

		#region 模板读取及相关替换区域
		/// <summary>
		/// 模板读取函数，读取后的模板赋于content变量，若没有模板，则content为“模板不存在！”
		/// </summary>
		/// <param name="HtmlPath"></param>
		/// <returns>string</returns>
		private static string HtmlRead(string HtmlPath)
		{
			// This text is returned only if the read fails, and the catch ends the response in
			// that case anyway.
			string content = "模板不存在!";
			try
			{
				StreamReader sr=null;
				sr = new StreamReader(HttpContext.Current.Server.MapPath(HtmlPath),Encoding.GetEncoding("utf-8"));
				content = sr.ReadToEnd();
				sr.Close();
				// Newlines are removed so that '.' in the block regexes, which does not match
				// '\n', can span a whole template block.
				content = content.Replace("\n","");
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B01<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return content;
		}

		/// <summary>
		/// 模板中栏目标签替换
		/// </summary>
		/// <param name="strHtml"></param>
		/// <returns>string</returns>
		private static string SearchColumn(string strHtml,int mColumnID)
		{
			//栏目字段替换
			string returnStr = "";
			try
			{
				SqlDataReader myReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"select [ColumnID],[ColumnName],[VisitURL] from [renveNia_Column] where [ColumnID]="+mColumnID.ToString(),null);
				// When no column row exists, the {column:...} tags are left in the HTML unchanged.
				if (myReader.Read())
				{
					strHtml = strHtml.Replace("{column:id}",myReader["ColumnID"].ToString());
					strHtml = strHtml.Replace("{column:name}",renveNia_Function.OutputText(myReader["ColumnName"].ToString()));
					strHtml = strHtml.Replace("{column:link}",myReader["VisitURL"].ToString());
				}
				myReader.Close();myReader.Dispose();
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B02<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			returnStr = strHtml;
			return returnStr;
		}

		/// <summary>
		/// 模板中文章标签替换
		/// </summary>
		/// <param name="strHtml"></param>
		/// <param name="mInfoID"></param>
		/// <param name="TitleLen"></param>
		/// <param name="mKeyword"></param>
		/// <returns>string</returns>
		private static string SearchInfo(string strHtml,int mInfoID,int TitleLen,string mKeyword)
		{
			//文章字段替换
			string returnStr = "";
			SqlDataReader myReader = null;
			try
			{
				// A separate query per result row fills the item template from that article's
				// fields.
				myReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"select [InfoID],[ColumnID],[Title],[InfoPic],[Intro],[Author],[CopyFrom],[PubTime],[VisitURL],[ExtLink] from [renveNia_Info] where [InfoID]="+mInfoID.ToString(),null);
				if (myReader.Read())
				{
					strHtml = strHtml.Replace("{info:id}",myReader["InfoID"].ToString());
					// TitleLen 0 means the full title. Otherwise the encoded title is cut to
					// TitleLen before highlighting.
					if (TitleLen==0)
					{
						strHtml = strHtml.Replace("{info:title}",SearchRed(renveNia_Function.OutputText(myReader["Title"].ToString()),mKeyword));
					}
					else
					{
						strHtml = strHtml.Replace("{info:title}",SearchRed(renveNia_Function.stringCut(renveNia_Function.OutputText(myReader["Title"].ToString()),TitleLen),mKeyword));
					}
					strHtml = strHtml.Replace("{info:pic}",myReader["InfoPic"].ToString());
					strHtml = strHtml.Replace("{info:intro}",SearchRed(renveNia_Function.OutputText(myReader["Intro"].ToString()),mKeyword));
					strHtml = strHtml.Replace("{info:author}",renveNia_Function.OutputText(myReader["Author"].ToString()));
					strHtml = strHtml.Replace("{info:copyfrom}",renveNia_Function.OutputText(myReader["CopyFrom"].ToString()));
					strHtml = strHtml.Replace("{info:time}",System.Convert.ToDateTime(myReader["PubTime"].ToString()).ToString("yyyy-MM-dd HH:mm:ss"));
					strHtml = strHtml.Replace("{info:date}",System.Convert.ToDateTime(myReader["PubTime"].ToString()).ToString("yyyy-MM-dd"));
					
					// Fills {info:intro(N)} tags from the highlighted intro. Plain {info:intro}
					// was already replaced above with the full text.
					strHtml = InfoIntroReplace(strHtml,SearchRed(renveNia_Function.OutputText(myReader["Intro"].ToString()),mKeyword));

					// A non-empty ExtLink takes priority over VisitURL for {info:link}.
					if (string.Compare(myReader["ExtLink"].ToString(),"")==0)
					{
						strHtml = strHtml.Replace("{info:link}",myReader["VisitURL"].ToString());
					}
					else
					{
						strHtml = strHtml.Replace("{info:link}",myReader["ExtLink"].ToString());
					}
					// View and comment counts are not read here; the tags become script includes
					// that fetch them by InfoID.
					strHtml = strHtml.Replace("{info:views}","<script type=\"text/javascript\" src=\"/common/ViewCount.aspx?ID="+myReader["InfoID"].ToString()+"\"></script>");
					strHtml = strHtml.Replace("{info:comments}","<script type=\"text/javascript\" src=\"/common/CommentCount.aspx?ID="+myReader["InfoID"].ToString()+"\"></script>");
				}
				myReader.Close();myReader.Dispose();
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B03<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			finally
			{
				//出错时也关闭读取器及其连接
				if (myReader!=null) myReader.Close();
			}
			// If the article row is missing, the {info:...} tags stay in the returned HTML.
			returnStr = strHtml;
			return returnStr;
		}

		/// <summary>
		/// 新标签info:intro替换
		/// </summary>
		/// <param name="returnStr"></param>
		/// <param name="mIntro"></param>
		/// <returns>string</returns>
		private static string InfoIntroReplace(string returnStr,string mIntro)
		{
			try
			{
				string RegexStr = @"\{info:intro\(.*?\)\}";
				MatchCollection M_info = Regex.Matches(returnStr, RegexStr);
				foreach (Match r in M_info)
				{
					// "{info:intro(" is 12 characters, so the number starts after "(" and its
					// length is the ")" index minus 12. For "{info:intro(80)}", ")" is at index
					// 14, which gives "80" and a cut to 80.
					string returnItem = renveNia_Function.stringCut(mIntro,Convert.ToInt32(r.ToString().Substring(r.ToString().IndexOf("(")+1,r.ToString().IndexOf(")")-12).Trim()));
					returnStr = returnStr.Replace(r.ToString(),returnItem);
				}
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Htm_C05<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}

			return returnStr;

		}

		/// <summary>
		/// 模板中其它标签替换
		/// </summary>
		/// <param name="strHtml"></param>
		/// <returns>string</returns>
		private static string SearchOther(string strHtml)
		{
			//其它字段替换
			string returnStr = "";
			// The remaining renvenia_search tags are handed to renveNia_Html.
			try
			{
				//renvenia_search标签处理
				strHtml = renveNia_Html.renvenia_search(strHtml);
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B04<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			returnStr = strHtml;
			return returnStr;
		}
		#endregion


		/// <summary>
		/// 用模板生成搜索结果
		/// </summary>
		/// <param name="mKeyword"></param>
		/// <param name="currentPage"></param>
		/// <returns>string</returns>
		public static string Search(string mKeyword,int currentPage)
		{
			string returnStr = "";
			try
			{
				// The template path comes from the configuration.SearchTemplate entry in
				// /xml/Config.xml.
				string strHtml = HtmlRead(renveNia_Function.XMLRead("/xml/Config.xml","configuration.SearchTemplate"));

				//开始搜索标签替换
				string RegexStr = @"\{renvenia:search\(.*?\{\/renvenia:search\}";
				MatchCollection M_info = Regex.Matches(strHtml, RegexStr);
				// With no search block in the template, Search returns an empty string.
				if (M_info.Count > 0)
				{
					// Only the first search block is processed. Its parameters also set the page
					// size for the page count.
					string item = M_info[0].ToString();
					int pageCount = GetPageNum(item,mKeyword);
					strHtml = strHtml.Replace(item,loop_search(item,mKeyword,currentPage));

					//分页字段替换
					strHtml = strHtml.Replace("{renvenia:page}",renveNia_Function.PageShow("Search.aspx?keyword="+HttpContext.Current.Server.UrlEncode(mKeyword)+"&",pageCount,currentPage));

					//搜索关键词替换
					strHtml = strHtml.Replace("{search:keyword}",HttpUtility.HtmlEncode(renveNia_Function.OutputText(mKeyword)));
					//返回记录数替换
					strHtml = strHtml.Replace("{search:result}","找到相关结果约"+GetCountNum(mKeyword)+"个");

					//其它字段替换
					strHtml = SearchOther(strHtml);

					// The pager links back to Search.aspx with the URL-encoded keyword and a
					// trailing "&" for the page parameter. The keyword shown on the page is
					// HTML-encoded.
					returnStr += strHtml;
				}
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B05"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return returnStr;
		}

		/// <summary>
		/// 用循环体生成栏目搜索结果
		/// </summary>
		/// <param name="Tag">循环体</param>
		/// <param name="mKeyword">搜索关键词</param>
		/// <param name="currentPage">当前页数</param>
		/// <returns>string</returns>
		private static string loop_search(string Tag,string mKeyword,int currentPage)
		{
			string returnStr = "";
			SqlDataReader myReader = null;
			try
			{
				//获取标签属性
				string MParameters = "";
				string MContent = "";
				// The tag looks like {renvenia:search(top,titlelen)}body{/renvenia:search}. The
				// text between the first "(" and ")" holds the parameters.
				MParameters = Tag.Substring(Tag.IndexOf("(")+1,Tag.IndexOf(")")-Tag.IndexOf("(")-1).Trim();	//TITLELEN参数值，若有此值，则表示文章的标题长度怎加入此属性，单位为字符
				// Skipping two characters past ")" drops the ")}", and the closing tag is removed,
				// leaving the item body.
				MContent = Tag.Substring(Tag.IndexOf(")")+2).Replace("{/renvenia:search}","");	//主块模板

				//获取循环参数
				string[] StrOut = MParameters.Split(',');
				// The first parameter is the page size. The optional second is the title length,
				// and 0 means no cut.
				int topNumber = Convert.ToInt32(StrOut[0].ToString());
				int TitleLen = 0;
				if (StrOut.Length>1)
				{
					TitleLen = renveNia_Function.ExportNumber(StrOut[1].ToString(),0);
				}

				//开始循环
				string strSql = "select top "+topNumber+" [InfoID],[ColumnID],[IsAudit],[Title],[InfoPic],[Intro],[Author],[CopyFrom],[ViewCount],[PubTime],[Keywords],[Description],[VisitURL] from [renveNia_Info] where ([InfoID] not in  (select TOP "+topNumber*(currentPage-1)+" [InfoID] from [renveNia_Info] where "+(SearchWhere(mKeyword))+")) and "+(SearchWhere(mKeyword));
				// Paging excludes the IDs of the earlier pages. With a page size of 10 on page 3,
				// the subquery's TOP 20 matching IDs are excluded, and the next 10 are taken in
				// the same relevance order.
				myReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,CommandType.Text,strSql,null);

				// Each row renders the body with article tags first, then column tags, and the
				// results are concatenated.
				while(myReader.Read())
				{
					//文章字段替换
					string doStr = SearchInfo(MContent,System.Convert.ToInt32(myReader["InfoID"].ToString()),TitleLen,mKeyword);
					//栏目字段替换
					doStr = SearchColumn(doStr,System.Convert.ToInt32(myReader["ColumnID"].ToString()));

					//输入流
					returnStr += doStr;
				}
				myReader.Close();
				myReader.Dispose();
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B05"+ex.Message);
				HttpContext.Current.Response.End();
			}
			finally
			{
				//出错时也关闭读取器及其连接
				if (myReader!=null) myReader.Close();
			}
			return returnStr;
		}

		/// <summary>
		/// 计算页数
		/// </summary>
		/// <param name="TagStr"></param>
		/// <param name="mKeyword"></param>
		/// <returns>int</returns>
		private static int GetPageNum(string TagStr,string mKeyword)
		{
			int tmpPageCount = 1;
			try
			{
				string MParameters = "";
				MParameters = TagStr.Substring(TagStr.IndexOf("(")+1,TagStr.IndexOf(")")-TagStr.IndexOf("(")-1);

				string[] StrOut = MParameters.Split(',');
				int topNumber = Convert.ToInt32(StrOut[0].ToString());

				// Ceiling division by the page size. For example, 25 matches with 10 per page
				// gives (25+9)/10 = 3 pages, and 0 matches gives 0.
				tmpPageCount = (System.Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"SELECT count(*) FROM [renveNia_Info] where  "+SearchWhereSum(mKeyword),null))+topNumber-1)/topNumber;
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B06<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return tmpPageCount;
		}

		private static int GetCountNum(string mKeyword)
		{
			// Same count as GetPageNum, shown directly as the number of results.
			int tmpCount = 1;
			try
			{
				tmpCount = System.Convert.ToInt32(renveNia_SQLHelper.ExecuteScalar(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"SELECT count(*) FROM [renveNia_Info] where  "+SearchWhereSum(mKeyword),null));
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_B07<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return tmpCount;
		}

		/// <summary>
		/// Returns the IDs of columns with ColumnType 2 as a comma-separated list, for example
		/// "3,7,12".
		/// </summary>
		public static string GetListColumnID()
		{
			string returnStr = "";
			try
			{
				SqlDataReader myReader = renveNia_SQLHelper.ExecuteReader(renveNia_SQLHelper.DbConnectionString,CommandType.Text,"select [ColumnID] from [renveNia_Column] where [ColumnType]=2",null);
				while(myReader.Read())
				{
					returnStr = returnStr + myReader["ColumnID"].ToString() + ",";
				}
				myReader.Close();
				myReader.Dispose();
				// The trailing comma is dropped. With no matching columns, the result is an empty
				// string.
				if (returnStr.Length>0)
				{
					returnStr = returnStr.Substring(0,returnStr.Length-1);
				}
			}
			catch(Exception ex)
			{
				HttpContext.Current.Response.Write("Search_C01<br/>"+ex.Message);
				HttpContext.Current.Response.End();
			}
			return returnStr;
		}
	}
}
