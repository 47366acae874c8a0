/*
 * Works out the next version label for a file's version chain. GetNextLabel resolves the chain's
 * root through PortalFileVersion. Inside a DBTransScope transaction it reads the labels of chain
 * versions flagged 1 or 7, highest first. It hands the top label to GenerateLabel, which parses it
 * as a whole number and adds one. Level, SplitFlag and MaxDigit return fixed values and are not
 * read by GenerateLabel.
 */
using System;
using System.Data;
using System.Data.Common;
using Belbeto.SqlDialect;

namespace Belbeto.FileStorage
{
    /// <summary>
    /// 版本标签策略
    /// </summary>
    public class VersionPolicy : IVersionPolicy
    {
        /// <summary>
        /// Accepts any file id in the chain, not only the root, so every member of a chain yields
        /// the same next label.
        /// </summary>
        public static string GetNextLabel(Guid anyFileId)
        {
            string nextLabel = null;

            // The update that sets Flag to itself changes no data. It touches the root row before
            // the read, so the row lock is held while the labels are read.
            string sql =
                @"Declare @rootId varchar(36);
                           Select Distinct @rootId=RootId From PortalFileVersion Where FILEID={0};
                           Update PortalFileStorage Set Flag=Flag Where FileId=@rootId;
                           Select VerLabel From PortalFileStorage Where Flag In (1,7) And fileId In 
                           (Select FileId From PortalFileVersion Where RootId=@rootId) Order By VerLabel Desc";
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.MySql)
            {
                // MySql/MariaDB: the root is found by a subquery instead of a variable; the update
                // locks the root row for the transaction as above, and labels sort as numbers.
                sql = @"Update PortalFileStorage Set Flag=Flag Where FileId In (Select RootId From PortalFileVersion Where FILEID={0});
                           Select VerLabel From PortalFileStorage Where Flag In (1,7) And fileId In
                           (Select FileId From PortalFileVersion Where RootId In (Select RootId From PortalFileVersion Where FILEID={0}))
                           Order By Cast(VerLabel As Decimal(18,4)) Desc";
            }
            // {0} becomes ParameterIdFlag, which is also the name bound below. Both occurrences in
            // the MySql text therefore share one parameter.
            sql = string.Format(sql, SqlDialectFactory.DBDialectInstance.ParameterIdFlag);

            SqlDialectBase sqlHelder = SqlDialectFactory.DBDialectInstance;
            DbCommand cmd = sqlHelder.GetSqlStringCommand(sql);
            sqlHelder.AddInParameter(
                cmd,
                SqlDialectFactory.DBDialectInstance.ParameterIdFlag,
                DbType.String,
                SqlDialectFactory.ConvertGuidToId(anyFileId));

            // Running inside the transaction keeps the root-row lock until Commit or Rollback.
            using (DBTransScope transcope = new DBTransScope())
            {
                transcope.BeginDiaTrans();
                try
                {
                    using (DataTable table = sqlHelder.ExecuteDataSet(cmd).Tables[0])
                    {
                        IVersionPolicy policy = new VersionPolicy();
                        if (table.Rows.Count > 0)
                        {
                            // Only the first row, the highest label by the query's ordering, is
                            // used. For example, labels 3, 2 and 1 give 3, so the next label is 4.
                            string nowFlag = Convert.ToString(table.Rows[0]["VerLabel"]);
                            nextLabel = policy.GenerateLabel(nowFlag);
                        }
                        else
                        {
                            // A chain with no flagged versions starts at label 1.
                            nextLabel = policy.GenerateLabel(null);
                        }
                    }
                    transcope.Commit();
                }
                catch (Exception err)
                {
                    transcope.Rollback();
                    throw err;
                }
            }
            return nextLabel;
        }

        /// <summary>
        /// 1、当前版本为空时生成起始标签
        /// 2、当前版本不为空时生产下一个版本
        /// </summary>
        /// <param name="nowFlag">当前版本标签</param>
        /// <returns>下一个版本标签</returns>
        public string GenerateLabel(string nowFlag)
        {
            string nextLabel = null;
            if (string.IsNullOrEmpty(nowFlag))
            {
                nextLabel = "1"; //起始标签
            }
            else
            {
                short lastVersion = 0;
                // A label that does not parse as a short, such as "2.1", leaves lastVersion at 0.
                // The result is then "1", not an error.
                short.TryParse(nowFlag, out lastVersion);
                lastVersion++;

                nextLabel = Convert.ToString(lastVersion);
            }
            return nextLabel;
        }

        #region IVersionPolicy成员

        /// <summary>
        /// Returns 1 whatever is assigned, because the setter discards its value. SplitFlag and
        /// MaxDigit behave the same way.
        /// </summary>
        public short Level
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        public char SplitFlag
        {
            get
            {
                return '.';
            }
            set
            {
            }
        }

        public short MaxDigit
        {
            get
            {
                return 3;
            }
            set
            {
            }
        }

        #endregion
    }
}
