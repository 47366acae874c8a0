using System;
using System.Collections;
using System.Xml.Serialization;

namespace Belbeto.XPDL.Standard
{
	#region ExtendedAttribute
	/// <summary>
	/// Name/Value pair; some attributes (ExePlugin, RoleName, TableResource...) keep their data in
	/// the element text instead, read through Text.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ExtendedAttribute
	{
		private string[] textField;
		private string nameField;
		private string valueField;

		[XmlText]
		public string[] Text
		{
			get { return textField; }
			set { textField = value; }
		}

		[XmlAttribute]
		public string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}

		[XmlAttribute]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region ExtendedAttributes
	/// <summary>
	/// A name may repeat (several UnitId or UnitName entries), so only a null Name is rejected.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ExtendedAttributes : CollectionBase
	{
		public int Add(ExtendedAttribute value)
		{
			if (value.Name == null)
			{
				throw new ArgumentException("ExtendedAttribute的Name是必须的！");
			}
			return InnerList.Add(value);
		}

		public ExtendedAttribute this[int index]
		{
			get { return (ExtendedAttribute)InnerList[index]; }
			set { InnerList[index] = value; }
		}

		/// <summary>
		/// The first attribute with the name, or null.
		/// </summary>
		public ExtendedAttribute this[string name]
		{
			get
			{
				foreach (ExtendedAttribute item in InnerList)
				{
					if (item.Name == name) return item;
				}
				return null;
			}
		}

		/// <summary>
		/// Every attribute with the name, in order; an empty list when there is none.
		/// </summary>
		public ExtendedAttributes GetExtendedAttributeByName(string name)
		{
			ExtendedAttributes attributes = new ExtendedAttributes();
			foreach (ExtendedAttribute item in InnerList)
			{
				if (item.Name == name) attributes.Add(item);
			}
			return attributes;
		}
	}
	#endregion
}
