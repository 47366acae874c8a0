/*
 * Declares attributes that attach mapping and display metadata to entity classes and their
 * properties. The metadata covers table names, key and write flags, business labels, display names
 * with column codes, and text-box and data-source settings. Each attribute only stores what its
 * constructor or setters receive. Nothing here reads them back, so their effect depends on
 * whatever code reflects over them.
 */
using System;

namespace Belbeto.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName)
        {
            this.Name = tableName;
        }

        public string Name
        {
            get;
            private set;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute
    {
        public KeyAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class WriteAttribute : Attribute
    {
        public WriteAttribute(bool write)
        {
            this.Write = write;
        }

        public bool Write
        {
            get;
            private set;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class BizLabelAttribute : Attribute
    {
        public BizLabelAttribute(LabelName name)
        {
            // Only the enum member's name is kept, as text, so renaming a LabelName member changes
            // the stored Name.
            this.Name = name.ToString();
        }

        public string Name
        {
            get;
            private set;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class EntityAttribute : Attribute
    {
        private string tableCode;
        private string displayName;

        public EntityAttribute(string displayName, string tableCode)
        {
            this.tableCode = tableCode;
            this.displayName = displayName;
        }

        public string DisplayName { get { return displayName; } }

        public string TableCode { get { return tableCode; } }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropertyAttribute : Attribute
    {
        string displayName;

        string columnCode;

        bool isShow = true;

        bool isReadOnly = false;

        /// <summary>
        /// The two-argument form shows the property and leaves it editable, matching the field
        /// initialisers.
        /// </summary>
        public EntityPropertyAttribute(string displayName, string column)
        {
            this.displayName = displayName;
            this.columnCode = column;
            this.isShow = true;
            this.isReadOnly = false;
        }

        public EntityPropertyAttribute(string displayName, string column, bool show, bool isReadOnly)
        {
            this.displayName = displayName;
            this.columnCode = column;
            this.isShow = show;
            this.isReadOnly = isReadOnly;
        }

        public string DisplayName { get { return displayName; } }

        public string ColumnCode { get { return columnCode; } }

        public bool IsShow { get { return isShow; } }

        public bool IsReadOnly { get { return isReadOnly; } }
    }

    /// <summary>
    /// This attribute and SourceAttribute have no AttributeUsage, so they take the defaults:
    /// allowed on any target, at most once per target, and inherited.
    /// </summary>
    public class TextBoxAttribute : Attribute
    {
        public RegexType DataType { get; set; }

        public int MaxLength { get; set; }
    }

    public class SourceAttribute : Attribute
    {
        public string SourceUrl { get; set; }

        public string DictCode { get; set; }

        public string PageCode { get; set; }

        public string ResultAttr { get; set; }
    }
}
