/*
 * Gives each of these XPDL 1.0 elements a type with no members, so XmlSerializer can still map a
 * property of that type. Reading such an element creates an empty instance and passes over its
 * attributes and children as unknown nodes. Writing one emits only an empty element, so a package
 * read and then saved loses whatever these elements held. The types share no state and need no
 * order of calls.
 */
using System;
using System.Xml.Serialization;

namespace Belbeto.XPDL.Standard
{
	// Elements of the schema that the engine reads no member of; their content is skipped when a
	// file is loaded.
	#region Applications
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Applications
	{
	}
	#endregion
	#region ArrayType
	/// <summary>
	/// ArrayType keeps no bounds and no element type from the file, so neither can be read back
	/// after loading.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ArrayType
	{
	}
	#endregion
	#region Assignments
	/// <summary>
	/// Assignments read from a file are not kept; saving writes an empty Assignments element in
	/// their place.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Assignments
	{
	}
	#endregion
	#region Author
	/// <summary>
	/// AnonymousType = true keeps this type from getting its own named complex type when
	/// XmlSerializer exports a schema.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Author
	{
	}
	#endregion
	#region BasicType
	/// <summary>
	/// With no Type attribute, a BasicType cannot report which base type a data field has.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class BasicType
	{
	}
	#endregion
	#region Codepage
	/// <summary>
	/// Codepage has no XmlText member, so even the plain text inside the element is dropped on
	/// load.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Codepage
	{
	}
	#endregion
	#region Countrykey
	/// <summary>
	/// IsNullable = false on XmlRoot means a null value is not written as an xsi:nil element.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Countrykey
	{
	}
	#endregion
	#region Deadline
	/// <summary>
	/// No condition, execution mode or exception name of a Deadline is held on the object.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Deadline
	{
	}
	#endregion
	#region DeclaredType
	/// <summary>
	/// DeclaredType keeps no Id, so the declaration it refers to cannot be found through it.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class DeclaredType
	{
	}
	#endregion
	#region Description
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Description
	{
	}
	#endregion
	#region Documentation
	/// <summary>
	/// Documentation text is lost like Codepage's, since there is no member to receive it.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Documentation
	{
	}
	#endregion
	#region EndPoint
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class EndPoint
	{
	}
	#endregion
	#region EnumerationType
	/// <summary>
	/// The values an EnumerationType lists are not kept, so no list of allowed values can be built
	/// from it.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class EnumerationType
	{
	}
	#endregion
	#region ExternalReference
	/// <summary>
	/// The attributes of an ExternalReference are not read into the object.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ExternalReference
	{
	}
	#endregion
	#region FormalParameters
	/// <summary>
	/// The parameters a process declares are not kept, so neither their count nor their modes can
	/// be read from this type.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class FormalParameters
	{
	}
	#endregion
	#region Icon
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Icon
	{
	}
	#endregion
	#region InputSets
	/// <summary>
	/// InputSets and OutputSets both drop their content, so no input or output of an element is
	/// known from them.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class InputSets
	{
	}
	#endregion
	#region IORules
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class IORules
	{
	}
	#endregion
	#region Limit
	/// <summary>
	/// Limit has no text member, so its value is not read.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Limit
	{
	}
	#endregion
	#region ListType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ListType
	{
	}
	#endregion
	#region Loop
	/// <summary>
	/// The settings of a Loop element are not held, so this type gives no loop count or condition.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Loop
	{
	}
	#endregion
	#region Member
	/// <summary>
	/// A Member keeps no type, so the types inside a record or union are lost.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Member
	{
	}
	#endregion
	#region NodeGraphicsInfos
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class NodeGraphicsInfos
	{
	}
	#endregion
	#region OutputSets
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class OutputSets
	{
	}
	#endregion
	#region PartnerLinks
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class PartnerLinks
	{
	}
	#endregion
	#region Performers
	/// <summary>
	/// References inside Performers are skipped by this type.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Performers
	{
	}
	#endregion
	#region ProcessHeader
	/// <summary>
	/// The header values of a process are not kept; an empty ProcessHeader is written on save.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ProcessHeader
	{
	}
	#endregion
	#region SimulationInformation
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class SimulationInformation
	{
	}
	#endregion
	#region Transaction
	/// <summary>
	/// Transaction keeps none of the attributes found in the file.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Transaction
	{
	}
	#endregion
	#region XPDLObject
	/// <summary>
	/// The Object element. Named XPDLObject so that it does not hide System.Object.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class XPDLObject
	{
	}
	#endregion
}
