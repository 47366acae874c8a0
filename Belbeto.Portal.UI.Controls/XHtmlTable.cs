/*
 * Layout table for form controls that records a title, a row and column count and a list of span
 * records, and persists them as XML. Each Span names a cell by row index Tr and cell index Td with
 * its RowSpan and ColSpan; the constructor starts the list empty and ReadXml appends to it.
 * WriteXml writes identity, placement, status, title, size and the spans, and ReadXml reads them
 * back in exactly that order, including an empty span list.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;

namespace Belbeto.Portal.UI.Controls
{
    public class XHtmlTable : HtmlTable, IXControl, IXmlSerializable
    {
        public int Row
        {
            get;
            set;
        }

        public int Col
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// One span record; RowSpan and ColSpan stay 0 when read from empty elements.
        /// </summary>
        public class Span
        {
            public int Tr
            {
                get;
                set;
            }

            public int Td
            {
                get;
                set;
            }

            public int RowSpan
            {
                get;
                set;
            }

            public int ColSpan
            {
                get;
                set;
            }
        }

        public List<Span> Spans
        {
            get;
            set;
        }

        public XHtmlTable()
        {
            // Turns view state on explicitly for this table.
            EnableViewState = true;
            // Spans starts empty so ReadXml can add to it and WriteXml can loop over it; assigning
            // null to Spans would make both throw.
            Spans = new List<Span>();
        }

        #region IXControl 成员

        public string XActiveStatus
        {
            get;
            set;
        }

        public string XDisplayStatus
        {
            get;
            set;
        }

        public string ParentId
        {
            get;
            set;
        }

        public int Trpos
        {
            get;
            set;
        }

        public int Tdpos
        {
            get;
            set;
        }

        public string CtrlName
        {
            get;
            set;
        }

        public string DefaultValue
        {
            get;
            set;
        }

        public string DefaultAct
        {
            get;
            set;
        }

        public bool IsDataCustom
        {
            get;
            set;
        }

        public string XField
        {
            get;
            set;
        }

        public string XTableName
        {
            get;
            set;
        }

        public bool XReq
        {
            get;
            set;
        }

        #endregion

        public bool IsSaveText
        {
            get;
            set;
        }

        public string TextField
        {
            get;
            set;
        }

        public string ParamType
        {
            get;
            set;
        }

        public string SystemParamId
        {
            get;
            set;
        }

        public string ParamTable
        {
            get;
            set;
        }

        public string ParamValue
        {
            get;
            set;
        }

        public string ParamText
        {
            get;
            set;
        }

        public string ParamFilter
        {
            get;
            set;
        }

        public string ParamSort
        {
            get;
            set;
        }

        public List<string> Options
        {
            get;
            set;
        }

        public RepeatDirection Direction
        {
            get;
            set;
        }

        public int RepeatColumns
        {
            get;
            set;
        }

        #region IXmlSerializable 成员

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Expects the wrapper element XHtmlTable; WriteXml writes only the children.
            reader.ReadStartElement("XHtmlTable");
            this.ID = reader.ReadElementString("ID");
            this.ParentId = reader.ReadElementString("ParentId"); 
            this.Trpos = Convert.ToInt32(reader.ReadElementString("Trpos"));
            this.Tdpos = Convert.ToInt32(reader.ReadElementString("Tdpos"));

            // Empty status text keeps the current value rather than storing an empty string.
            string activeStatus = reader.ReadElementString("ActiveStatus");
            if (activeStatus != string.Empty)
                XActiveStatus = activeStatus;
            string dispalyStatus = reader.ReadElementString("DisplayStatus");
            if (dispalyStatus != string.Empty)
                XDisplayStatus = dispalyStatus;

            // Title, Row and Col follow the status elements directly; Row and Col must be integers
            // or Convert.ToInt32 throws.
            Title = reader.ReadElementString("Title");
            Row = Convert.ToInt32(reader.ReadElementString("Row"));
            Col = Convert.ToInt32(reader.ReadElementString("Col"));
            // Consumes the Spans start tag; when the list was empty WriteXml produced <Spans />,
            // and this call consumes that whole element.
            reader.ReadStartElement("Spans");
            // Reads Span children until the next node is not a Span, appending each to the
            // existing list, so reading into a table that already holds spans adds to them.
            while (reader.Name == "Span")
            {
                Span span = new Span();
                reader.ReadStartElement("Span");
                span.Tr = Convert.ToInt32(reader.ReadElementString("Tr"));
                span.Td = Convert.ToInt32(reader.ReadElementString("Td"));
                // Tr and Td must be numeric, but an empty RowSpan or ColSpan leaves that span at
                // 0.
                string rowSpan = reader.ReadElementString("RowSpan");
                if (rowSpan != string.Empty)
                    span.RowSpan = Convert.ToInt32(rowSpan);
                string colSpan = reader.ReadElementString("ColSpan");
                if (colSpan != string.Empty)
                    span.ColSpan = Convert.ToInt32(colSpan);
                reader.ReadEndElement();
                Spans.Add(span);
            }
            // With <Spans /> there is no closing tag, so the reader sits on the wrapper's end tag
            // and this step is skipped; otherwise it consumes </Spans>.
            if (reader.Name == "Spans")
                reader.ReadEndElement();
            // Closes the XHtmlTable wrapper.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            // Order here must match ReadXml; unlike the input controls, CtrlName, Field and
            // TableName are not written for the table.
            writer.WriteElementString("ID", this.ID);
            writer.WriteElementString("ParentId", this.ParentId);
            writer.WriteElementString("Trpos", Convert.ToString(this.Trpos));
            writer.WriteElementString("Tdpos", Convert.ToString(this.Tdpos));
            writer.WriteElementString("ActiveStatus", XActiveStatus);
            writer.WriteElementString("DisplayStatus", XDisplayStatus);
            writer.WriteElementString("Title", Title);
            writer.WriteElementString("Row", Convert.ToString(Row));
            writer.WriteElementString("Col", Convert.ToString(Col));
            // The Spans container is always written, even with no spans, because ReadXml requires
            // it.
            writer.WriteStartElement("Spans");
            foreach (Span span in Spans)
            {
                writer.WriteStartElement("Span");
                writer.WriteElementString("Tr", Convert.ToString(span.Tr));
                writer.WriteElementString("Td", Convert.ToString(span.Td));
                // All four numbers are written for every span, so zero spans round-trip as "0".
                writer.WriteElementString("RowSpan", Convert.ToString(span.RowSpan));
                writer.WriteElementString("ColSpan", Convert.ToString(span.ColSpan));
                writer.WriteEndElement();
            }
            // Closes only Spans; the wrapper's end tag is left to the caller.
            writer.WriteEndElement();
        }

        #endregion
    }
}
