/*
 * Data-contract record of one activity instance, serialized under camelCase names. All six
 * properties are strings, the three timestamps included, so their format is set by whoever fills
 * them. EmitDefaultValue=false leaves null properties out of the output.
 */
using System.Runtime.Serialization;
using Belbeto.XPDL.Standard;

namespace Belbeto.SOA.Workflow
{
	[DataContract]
	public class ActInstance
	{
		[DataMember(Name = "partName", EmitDefaultValue = false)]
		public string PartName { get; set; }

		[DataMember(Name = "receiveDateTime", EmitDefaultValue = false)]
		public string ReceiveDateTime { get; set; }

		[DataMember(Name = "readDateTime", EmitDefaultValue = false)]
		public string ReadDateTime { get; set; }

		[DataMember(Name = "finishDateTime", EmitDefaultValue = false)]
		public string FinishDateTime { get; set; }

		[DataMember(Name = "opinion", EmitDefaultValue = false)]
		public string Opinion { get; set; }

		[DataMember(Name = "parentActId", EmitDefaultValue = false)]
		public string ParentActId { get; set; }
	}
}
