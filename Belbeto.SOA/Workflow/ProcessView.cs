/*
 * Data-contract subclass of ActivitySetView that declares no members of its own.
 */
using System.Runtime.Serialization;
using Belbeto.Portal;
using Belbeto.XPDL.Standard;
using Belbeto.XPDL.Common;
using Belbeto.Framework;
using Belbeto.XPDL;

namespace Belbeto.SOA.Workflow
{
	[DataContract]
	public class ProcessView : ActivitySetView
	{
	}
}
