using System;
using System.Collections.Generic;

namespace Belbeto.Portal.BDM
{
    /// <summary>
    /// 字段关系（连结）
    /// </summary>
    public class JoinField
    {
        /// <summary>
        /// 左侧字段代码
        /// </summary>
        private string leftCode;
        /// <summary>
        /// 右侧字段代码
        /// </summary>
	    public string RightCode
	    {
		    get { return rightCode;}
		    set { rightCode = value;}
	    }

        /// <summary>
        /// 右侧字段代码
        /// </summary>
        private string rightCode;
        /// <summary>
        /// 左侧字段代码
        /// </summary>
	    public string LeftCode
	    {
		    get { return leftCode;}
		    set { leftCode = value;}
	    }

    }

    /// <summary>
    /// 表关系（连结）
    /// </summary>
    public class JoinRelation
    {
        /// <summary>
        /// 左表
        /// </summary>
        private string leftTable;
        /// <summary>
        /// 连接类型
        /// </summary>
        private JoinType joinType;
        /// <summary>
        /// 右表
        /// </summary>
        private string rightTable;
        /// <summary>
        /// 字段关系集合
        /// </summary>
        private List<JoinField> joinFields;
        /// <summary>
        /// 显示文本
        /// </summary>
        private string viewText;

        public JoinRelation()
        {
            // Starts empty; a relation with no join fields emits a join without an ON clause.
            JoinFields = new List<JoinField>();
        }

        /// <summary>
        /// 左表
        /// </summary>
        public string LeftTable
        {
            get { return leftTable; }
            set { leftTable = value; }
        }

        /// <summary>
        /// 连接类型
        /// </summary>
        public JoinType JoinType
        {
            get { return joinType; }
            set { joinType = value; }
        }

        /// <summary>
        /// 右表
        /// </summary>
        public string RightTable
        {
            get { return rightTable; }
            set { rightTable = value; }
        }

        /// <summary>
        /// 字段关系集合
        /// </summary>
        public List<JoinField> JoinFields
        {
            get { return joinFields; }
            set { joinFields = value; }
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        public string ViewText
        {
            get { return viewText; }
            set { viewText = value; }
        }

        /// <summary>
        /// 获取左表实际SQL编码
        /// </summary>
        public string GetLeftTableCode()
        {
            // As with BDTable.GetTableCode, keeps the text after the last dot so it matches the
            // table code used in FROM.
            var sqlCode = LeftTable.Split(".".ToCharArray());
            return sqlCode[sqlCode.Length - 1];
        }

        /// <summary>
        /// 获取右表实际SQL编码
        /// </summary>
        public string GetRightTableCode()
        {
            var sqlCode = RightTable.Split(".".ToCharArray());
            return sqlCode[sqlCode.Length - 1];
        }
    }
}
