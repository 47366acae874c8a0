/*
 * Turns rule SQL into a parameterized command for the portal database. ParseCommand rejects text
 * containing DELETE, UPDATE, ALTER or DROP as whole words and collects @-names with
 * ParseParameters. For Oracle it rewrites them to the colon form. BizId is bound from the
 * context's BusinessId and other names from its Params dictionary.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using System.Text.RegularExpressions;

namespace Belbeto.SOA
{
    public class RuleExpHelper
    {
        /// <summary>
        /// 解析SQL参数
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns></returns>
        public static List<string> ParseParameters(string sql)
        {
            List<string> match = new List<string>();

            // The match needs one character before @ that is not @, so @@name is skipped and a
            // name at the very start of the string is missed; in "where id=@BizId" it captures
            // @BizId.
            Regex mailsRegex = new Regex(string.Format(@"[^@@](?<{0}>@\w+)", "p"));
            MatchCollection mailsMatches = mailsRegex.Matches(sql);
            foreach (Match column in mailsMatches)
            {
                match.Add(column.Groups["p"].Value);
            }
            return match;
        }
        /// <summary>
        /// 解析Sql语句，并返回数据库的命令对象
        /// </summary>
        /// <param name="sql">Sql语句，该语句仅限于Select操作取值方法</param>
        /// <param name="args">服务触发时的上下文参数</param>
        /// <returns>数据库操作对象</returns>
        public static DbCommand ParseCommand(string sql, BaseEventContext args)
        {
            // Keywords are compared after upper-casing, so case does not matter. The \b word
            // boundaries mean a column such as UPDATED_AT does not trigger the check.
            string upperSql = sql.ToUpper();
            if (Regex.IsMatch(upperSql, @"\bDELETE\b") ||
                Regex.IsMatch(upperSql, @"\bUPDATE\b") ||
                Regex.IsMatch(upperSql, @"\bALTER\b") ||
                Regex.IsMatch(upperSql, @"\bDROP\b"))
            {
                throw new Exception("规则SQL语句中不能包含DELETE、UPDATE等修改数据的关键字。");
            }
            List<string> parameters = ParseParameters(sql);
            DbCommand dbCmd = null;
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                foreach (string p in parameters)
                {
                    // Turns @BizId into :BizId, the named-parameter form Oracle expects.
                    sql = sql.Replace(p, p.Replace('@', ':'));
                }
            }
            dbCmd = AppConfig.PortalDataBase.GetSqlStringCommand(sql);
            // Names are compared ignoring case, so a name used twice, such as @BizId and @bizid,
            // is bound only once.
            HashSet<string> added = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string p in parameters)
            {
                string key = p.TrimStart('@');
                if (!added.Add(key))
                {
                    continue;
                }
                if (string.Compare(key, "BizId", true) == 0)
                {
                    // BizId always comes from BusinessId upper-cased, whatever Params holds, and
                    // BusinessId must be non-null.
                    AppConfig.PortalDataBase.AddInParameter(dbCmd, key, System.Data.DbType.String, args.BusinessId.ToUpper());
                }
                else
                {
                    // Names found in Params are bound as strings; names missing from Params are
                    // left unbound in the command.
                    if (args.Params != null && args.Params.ContainsKey(key))
                    {
                        AppConfig.PortalDataBase.AddInParameter(dbCmd, key, System.Data.DbType.String, args.Params[key]);
                    }
                }
            }
            return dbCmd;
        }
    }
}
