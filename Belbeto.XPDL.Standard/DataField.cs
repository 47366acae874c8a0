using System;
using System.Xml.Serialization;
using Belbeto.XPDL.Common;

namespace Belbeto.XPDL.Standard
{
	#region DataField
	/// <summary>
	/// Process data field. The host also passes run-time values this way: the value object sits
	/// in InitialValue.Item.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class DataField
	{
		private ExpressionType initialValueField;
		private string idField;

		public DataField() { }

		public DataField(string id, ExpressionType initialValue)
		{
			this.idField = id;
			this.initialValueField = initialValue;
		}

		public ExpressionType InitialValue
		{
			get { return initialValueField; }
			set { initialValueField = value; }
		}

		[XmlAttribute(DataType = "NMTOKEN")]
		public string Id
		{
			get { return idField; }
			set { idField = value; }
		}
	}
	#endregion
	#region DataFields
	/// <summary>
	/// The data fields the host gives a process before running it. Inside the engine the name
	/// DataFields is the base class XPDLBaseElement.DataFields, which the events pass as EventArgs.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class DataFields : XPDLBaseElement.DataFields
	{
	}
	#endregion
	#region ExpressionType
	/// <summary>
	/// Expression text (mixed content); Item holds a run-time value that is not written to XML.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class ExpressionType
	{
		private string[] textField;
		private object item;

		public ExpressionType() { }

		public ExpressionType(string text, object item)
		{
			this.textField = new string[] { text };
			this.item = item;
		}

		[XmlText]
		public string[] Text
		{
			get { return textField; }
			set { textField = value; }
		}

		[XmlIgnore]
		public object Item
		{
			get { return item; }
			set { item = value; }
		}
	}
	#endregion
}
