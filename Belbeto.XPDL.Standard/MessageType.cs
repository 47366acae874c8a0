using System;
using System.Xml.Serialization;

namespace Belbeto.XPDL
{
	#region MessageType
	/// <summary>
	/// The Message element of the schema (TriggerResultMessage, WebServiceFaultCatch). It lives in
	/// Belbeto.XPDL so that the Standard classes still find it by its short name while
	/// Belbeto.XPDL.Common.MessageType stays the message enum (NA/Email/SMS) everywhere else.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class MessageType
	{
	}
	#endregion
}
