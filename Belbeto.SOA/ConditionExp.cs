/*
 * Models a filter condition as an ordered list of items and turns it into text. Each item holds a
 * relation to the previous item, optional brackets, a field code, an operator and values.
 * BuildExpStr writes a plain expression with quoted literals. The BuildSqlStr overloads ask a
 * dialect-specific SqlBuilder for each comparison, and with a User they can replace @-prefixed
 * values with user parameters. When Type is AclOperator, In and NotIn values are read through
 * CommonObjectCollection.GetObject and expanded into a list. Items are joined strictly in list
 * order, so brackets and relations must already be balanced by whoever fills Items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Belbeto.Framework;
using Belbeto.SqlDialect;
using Belbeto.Organization.Standard;

namespace Belbeto.SOA
{
    /// <summary>
    /// 条件表达式结构
    /// </summary>
    [Serializable]
    public class ConditionExp : SerializeObject
    {
        public ConditionExp()
        {
            // Items starts empty rather than null, so both builders return an empty string for a
            // new expression.
            this.Items = new List<ConditionItem>();
        }
        /// <summary>
        /// 条件表达式类型
        /// </summary>
        public ConditionExpType Type
        {
            get;
            set;
        }
        /// <summary>
        /// 条件项集合
        /// </summary>
        public List<ConditionItem> Items
        {
            get;
            set;
        }
        /// <summary>
        /// 将xml转换为条件表达式字符串
        /// </summary>
        /// <returns>条件表达式字符串</returns>
        public string BuildExpStr()
        {
            string expStr = string.Empty;
            // For the first item the relation is skipped; later items are prefixed with the
            // relation's enum name. For example, item A Equal 1 followed by item B Like x gives
            // A='1', then the relation name, then B LIKE '%x%'.
            for (int i = 0; i < Items.Count; i++)
            {
                ConditionItem item = Items[i];
                if (i != 0)
                {
                    expStr += " " + item.Relation.ToString();
                }

                if (!string.IsNullOrEmpty(item.LeftBracket))
                {
                    expStr += " " + item.LeftBracket;
                }
                // Square brackets are stripped from the field code, so [Name] becomes Name;
                // BuildSqlStr keeps the code unchanged.
                string code = item.Code.Replace("]", string.Empty).Replace("[", string.Empty);
                string val2 = item.Value;
                // In ACL mode a non-empty Value is parsed into an account collection and replaced
                // with the joined account names; an empty Value is left as it is.
                if (Type == ConditionExpType.AclOperator)
                {
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        CommonObjectCollection accountCol = CommonObjectCollection.GetObject(item.Value);
                        string accountId = string.Empty;
                        foreach (CommonObject account in accountCol)
                        {
                            accountId += account.Name + ",";
                        }
                        // Names a and b become a,b with no quotes added, unlike BuildSqlStr, which
                        // quotes upper-cased Ids.
                        val2 = accountId.TrimEnd(',');
                    }
                }

                if (item.Operator == Framework.Operator.Between)
                {
                    // Both bounds are quoted with single quotes doubled, so BeginValue and
                    // EndValue must be non-null for Between or Replace throws.
                    string val3 = item.BeginValue.Replace("'", "''");
                    string val4 = item.EndValue.Replace("'", "''");
                    expStr += string.Format(" ({0}>='{1}' AND {0}<='{2}') ", code, val3, val4);
                }
                else if (item.Operator == Framework.Operator.IsNull)
                {
                    expStr += string.Format(" {0} IS NULL ", code);
                }
                else if (item.Operator == Framework.Operator.IsNotNull)
                {
                    expStr += string.Format(" {0} IS NOT NULL ", code);
                }
                else if (item.Operator == Framework.Operator.In)
                {
                    // The In list is inserted exactly as given, neither quoted nor escaped, so
                    // val2 must already be a valid comma-separated list.
                    expStr += string.Format(" {0} IN ({1})", code, val2);
                }
                else if (item.Operator == Framework.Operator.NotIn)
                {
                    expStr += string.Format(" {0} NOT IN ({1})", code, val2);
                }
                else
                {
                    expStr += " " + code;
                    // A null value becomes empty, and single quotes are doubled, so O'Brien is
                    // written as 'O''Brien'.
                    string escapedVal = (val2 ?? string.Empty).Replace("'", "''");
                    // An operator with no case here leaves only the field code written for this
                    // item.
                    switch (item.Operator)
                    {
                        case Framework.Operator.Equal:
                            expStr = expStr + "='" + escapedVal + "'";
                            break;
                        case Framework.Operator.GreaterThan:
                            expStr = expStr + ">'" + escapedVal + "'";
                            break;
                        case Framework.Operator.GreaterThanOrEqual:
                            expStr = expStr + ">='" + escapedVal + "'";
                            break;
                        case Framework.Operator.LessThan:
                            expStr = expStr + "<'" + escapedVal + "'";
                            break;
                        case Framework.Operator.LessThanOrEqual:
                            expStr = expStr + "<='" + escapedVal + "'";
                            break;
                        case Framework.Operator.Like:
                            // The value is wrapped in % on both sides, so this tests whether the
                            // field contains the value anywhere.
                            expStr = expStr + " LIKE " + "'%" + escapedVal + "%' ";
                            break;
                        case Framework.Operator.NotLike:
                            expStr = expStr + " NOT LIKE " + "'%" + escapedVal + "%' ";
                            break;
                        case Framework.Operator.NotEqual:
                            expStr = expStr + "<>" + "'" + escapedVal + "'";
                            break;
                    }
                }
                // The right bracket is followed by a space, while the left bracket is preceded by
                // one, which keeps tokens apart in the joined text.
                if (!string.IsNullOrEmpty(item.RightBracket))
                {
                    expStr += item.RightBracket + " ";
                }
            }
            // Trim drops the leading space before the first code and any trailing spaces from LIKE
            // or bracket output.
            return expStr.Trim();
        }
        /// <summary>
        /// 将xml转换为条件表达式sql
        /// </summary>
        /// <param name="sqlType">Sql数据类型</param>
        /// <returns></returns>
        public string BuildSqlStr(SqlType sqlType)
        {
            // Picks the builder for the given dialect and delegates, so the dialect decides how
            // each comparison is written.
            SqlBuilder builder = SqlBuilderFactory.CreateSqlBuilder(sqlType);
            return BuildSqlStr(builder);
        }
        /// <summary>
        /// 构建Sql查询字符串
        /// </summary>
        /// <returns></returns>
        public string BuildSqlStr(SqlBuilder sqlBuilder)
        {
            // With no user, @-prefixed values are not replaced and go through as ordinary
            // literals.
            return BuildSqlStr(sqlBuilder, null);
        }
        /// <summary>
        /// Walks the items like BuildExpStr, but each comparison comes from sqlBuilder, which gets
        /// the item's Type so the dialect can format the value. Unlike BuildExpStr, field codes
        /// keep their brackets and the result is not trimmed.
        /// </summary>
        public string BuildSqlStr(SqlBuilder sqlBuilder,User user)
        {
            string expStr = string.Empty;

            for (int i = 0; i < Items.Count; i++)
            {
                ConditionItem item = Items[i];
                if (i != 0)
                {
                    expStr += " " + item.Relation.ToString();
                }

                if (!string.IsNullOrEmpty(item.LeftBracket))
                {
                    expStr += " " + item.LeftBracket;
                }
                string code = item.Code;
                if (item.Operator == Operator.Between)
                {
                    // Between bounds are escaped here and must be non-null; the builder adds the
                    // quoting.
                    string val2 = item.BeginValue.Replace("'", "''");
                    string val3 = item.EndValue.Replace("'", "''");
                    expStr += sqlBuilder.GetBetweenSql(code, item.Type,val2, val3);
                }
                else if(item.Operator == Operator.IsNull)
                {
                    expStr += sqlBuilder.GetIsNullSql(code);
                }
                else if(item.Operator == Operator.IsNotNull)
                {
                    expStr += sqlBuilder.GetIsNotNullSql(code);
                }
                else if (item.Operator == Operator.In || item.Operator == Operator.NotIn)
                {
                    // The raw Value is used unless one of the cases below replaces it.
                    string tempVal = item.Value;
                    if (Type == ConditionExpType.AclOperator)
                    {
                        if (!string.IsNullOrEmpty(item.Value))
                        {
                            CommonObjectCollection accountCol = CommonObjectCollection.GetObject(item.Value);
                            string accountId = string.Empty;
                            foreach (CommonObject account in accountCol)
                            {
                                // Account Ids are upper-cased and quoted, so Ids x and y become
                                // 'X','Y'.
                                accountId += "'" + account.Id.ToUpper() + "',";
                            }
                            tempVal = accountId.TrimEnd(',');
                        }
                    }
                    else
                    {
                        // Outside ACL mode, a value such as @X is replaced only when a user is
                        // given and X is one of the User model parameters listed by
                        // InherentParamFactory. The resolved value is escaped and quoted as a
                        // one-item list. With a user, Value must be non-null or StartsWith throws.
                        if (user != null)
                        {
                            if (item.Value.StartsWith("@"))
                            {
                                if (InherentParamFactory.GetModelParams(typeof(User)).Contains(item.Value.TrimStart('@')))
                                {
                                    tempVal = "'" + InherentParamFactory.ResolveUserParam(item.Value.TrimStart('@'), user).Replace("'", "''") + "'";
                                }
                            }
                        }
                    }
                    if (item.Operator == Framework.Operator.In)
                    {
                        expStr += sqlBuilder.GetInSql(code, tempVal);
                    }
                    else
                    {
                        expStr += sqlBuilder.GetNotInSql(code, tempVal);
                    }
                }
                else
                {
                    // The escaped raw value is the default, so an @-name that is unknown or has no
                    // user is compared as literal text. Value must be non-null or Replace throws.
                    string val = item.Value.Replace("'", "''");

                    if (user != null)
                    {
                        if (item.Value.StartsWith("@"))
                        {
                            if (InherentParamFactory.GetModelParams(typeof(User)).Contains(item.Value.TrimStart('@')))
                            {
                                // The resolved user value replaces the default and is escaped in
                                // the same way.
                                val = InherentParamFactory.ResolveUserParam(item.Value.TrimStart('@'), user).Replace("'", "''");
                            }
                        }
                    }
                    // An operator with no case here adds no comparison, leaving only the relation
                    // and brackets for this item.
                    switch (item.Operator)
                    {
                        case Operator.Equal:
                            expStr += sqlBuilder.GetEqualSql(code, item.Type, val);
                            break;
                        case Operator.NotEqual:
                            expStr += sqlBuilder.GetNotEqualSql(code, item.Type, val);
                            break;
                        case Operator.GreaterThan:
                            expStr += sqlBuilder.GetGreaterThanSql(code, item.Type, val);
                            break;
                        case Operator.GreaterThanOrEqual:
                            expStr += sqlBuilder.GetGreaterThanOrEqualSql(code, item.Type, val);
                            break;
                        case Operator.LessThan:
                            expStr += sqlBuilder.GetLessThanSql(code, item.Type, val);
                            break;
                        case Operator.LessThanOrEqual:
                            expStr += sqlBuilder.GetLessThanOrEqualSql(code, item.Type, val);
                            break;
                        case Operator.Like:
                            // Like and NotLike are not given item.Type, so the builder formats
                            // them the same way whatever the field type.
                            expStr += sqlBuilder.GetLikeSql(code,  val);
                            break;
                        case Operator.NotLike:
                            expStr += sqlBuilder.GetNotLikeSql(code, val);
                            break;
                    }
                }
                if (!string.IsNullOrEmpty(item.RightBracket))
                {
                    expStr += item.RightBracket + " ";
                }
            }
            // Returned untrimmed, so callers get the builder's spacing as is.
            return expStr;
        }
    }

    /// <summary>
    /// One term of a ConditionExp. Type is passed to the SqlBuilder, Value holds the compared value
    /// or an In list, and BeginValue and EndValue are read only for Between.
    /// </summary>
    [Serializable]
    public class ConditionItem
    {
        /// <summary>
        /// 前置关系
        /// </summary>
        public Framework.Relation Relation
        {
            get;
            set;
        }
        /// <summary>
        /// 左括号(0至多个)
        /// </summary>
        public string LeftBracket
        {
            get;
            set;
        }
        /// <summary>
        /// 字段编码
        /// </summary>
        public string Code
        {
            get;
            set;
        }
        /// <summary>
        /// 节点类型
        /// </summary>
        public string Type
        {
            get;
            set;
        }
        /// <summary>
        /// 运算符
        /// </summary>
        public Framework.Operator Operator
        {
            get;
            set;
        }
        /// <summary>
        /// 比较值
        /// </summary>
        public string Value
        {
            get;
            set;
        }
        /// <summary>
        /// 介于区间的开始值
        /// </summary>
        public string BeginValue
        {
            get;
            set;
        }
        /// <summary>
        /// 介于区间的结束值
        /// </summary>
        public string EndValue
        {
            get;
            set;
        }
        /// <summary>
        /// 右括号(0至多个)
        /// </summary>
        public string RightBracket
        {
            get;
            set;
        }
    }
}
