/*
 * Describes, as XmlSerializer types, the parts of an activity definition: how it is implemented
 * (No or SubFlow), its start and finish modes, its block, performer and priority. Empty classes
 * such as No, Route, Event, Manual and Automatic carry no data; which class was created shows
 * which element stood in the XML. The XmlElement attributes map each element name to a .NET type,
 * and properties marked XmlIgnore are neither read from nor written to the document but are set on
 * the object at run time.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.XPDL.Standard
{
	#region Implementation
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Implementation
	{
		/// <summary>
		/// An array because the XmlElement pair allows a sequence; each child becomes a No or
		/// SubFlow object in document order, e.g. &lt;SubFlow Id="P2"/&gt; gives a SubFlow with Id
		/// "P2" at Items[0].
		/// </summary>
		private object[] itemsField;

		/// <summary>
		/// No (work done by people) or SubFlow; the engine reads Items[0].
		/// </summary>
		[XmlElement("No", typeof(No))]
		[XmlElement("SubFlow", typeof(SubFlow))]
		public object[] Items
		{
			get { return itemsField; }
			set { itemsField = value; }
		}
	}
	#endregion
	#region No
	/// <summary>
	/// Has no members, so only the presence of the element is kept, not any attributes or children
	/// it has.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class No
	{
	}
	#endregion
	#region Route
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Route
	{
	}
	#endregion
	#region Event
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Event
	{
	}
	#endregion
	#region Manual
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Manual
	{
	}
	#endregion
	#region Automatic
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Automatic
	{
	}
	#endregion
	#region SubFlow
	/// <summary>
	/// Starts the process Id of the same package as a sub-process; the start fields are set by
	/// the activity that runs it.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class SubFlow
	{
		private string idField;
		/// <summary>
		/// Neither this nor the parent process is in the XML; both stay null after deserialization
		/// until the activity that runs the sub-process sets them.
		/// </summary>
		private string startActivityId;
		private WorkflowProcess parentWorkflowProcess;

		[XmlAttribute]
		public string Id
		{
			get { return idField; }
			set { idField = value; }
		}

		/// <summary>
		/// Id of the activity that started the sub-process.
		/// </summary>
		[XmlIgnore]
		public string StartActivityId
		{
			get { return startActivityId; }
			set { startActivityId = value; }
		}

		[XmlIgnore]
		public WorkflowProcess ParentWorkflowProcess
		{
			get { return parentWorkflowProcess; }
			set { parentWorkflowProcess = value; }
		}
	}
	#endregion
	#region BlockActivity
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class BlockActivity
	{
		private string blockIdField;

		/// <summary>
		/// Id of the activity set the block runs.
		/// </summary>
		[XmlAttribute(DataType = "NMTOKEN")]
		public string BlockId
		{
			get { return blockIdField; }
			set { blockIdField = value; }
		}
	}
	#endregion
	#region ActivityStartMode
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class ActivityStartMode
	{
		/// <summary>
		/// Set to an Automatic or Manual instance according to the child element's name; when
		/// neither element is present it stays null.
		/// </summary>
		private object itemField;

		/// <summary>
		/// Automatic or Manual.
		/// </summary>
		[XmlElement("Automatic", typeof(Automatic))]
		[XmlElement("Manual", typeof(Manual))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}
	}
	#endregion
	#region ActivityFinishMode
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class ActivityFinishMode
	{
		private object itemField;

		/// <summary>
		/// Automatic or Manual.
		/// </summary>
		[XmlElement("Automatic", typeof(Automatic))]
		[XmlElement("Manual", typeof(Manual))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}
	}
	#endregion
	#region Performer
	/// <summary>
	/// Id of the participant that performs the activity.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Performer
	{
		private string valueField;

		/// <summary>
		/// Bound to the element's text, e.g. &lt;Performer&gt;P1&lt;/Performer&gt; gives Value
		/// "P1".
		/// </summary>
		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region Priority
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Priority
	{
		private string valueField;

		/// <summary>
		/// Kept as raw text; nothing here parses it as a number.
		/// </summary>
		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
}
