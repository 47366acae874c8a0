/*
 * Defines the XPDL 1.0 model classes that run from trigger results through XPDLVersion. Most are
 * plain property bags that XmlSerializer maps to child elements, attributes or text content in the
 * XPDL namespace. Three of them, TypeDeclarations, VendorExtensions and WorkflowProcesses, are
 * CollectionBase lists whose Add requires a non-null key that no stored item already has, and
 * whose string indexer and Get method find items by that key with an in-order scan.
 * WorkflowProcesses also passes its owning PackageType to each process it accepts. Properties that
 * carry several XmlElement attributes hold one of a fixed set of child elements.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Data;


namespace Belbeto.XPDL.Standard {
	#region TriggerConditional
	/// <summary>
	/// Pairs an optional Expression child element with a ConditionName attribute; when either is
	/// null, XmlSerializer writes nothing for it.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerConditional
	{
		private ExpressionType expressionField;
		private string conditionNameField;

		public ExpressionType Expression
		{
			get { return expressionField; }
			set { expressionField = value; }
		}

		[XmlAttribute]
		public string ConditionName
		{
			get { return conditionNameField; }
			set { conditionNameField = value; }
		}
	}
	#endregion
	#region TriggerIntermediateMultiple
	/// <summary>
	/// Holds up to six trigger parts, each an optional child element. The class does not require
	/// any of them, and it sets no limit on how many are filled at once.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerIntermediateMultiple
	{
		private TriggerResultMessage triggerResultMessageField;
		private TriggerTimer triggerTimerField;
		private ResultError resultErrorField;
		private TriggerResultCompensation triggerResultCompensationField;
		private TriggerConditional triggerConditionalField;
		private TriggerResultLink triggerResultLinkField;

		public TriggerResultMessage TriggerResultMessage
		{
			get { return triggerResultMessageField; }
			set { triggerResultMessageField = value; }
		}

		public TriggerTimer TriggerTimer
		{
			get { return triggerTimerField; }
			set { triggerTimerField = value; }
		}

		public ResultError ResultError
		{
			get { return resultErrorField; }
			set { resultErrorField = value; }
		}

		public TriggerResultCompensation TriggerResultCompensation
		{
			get { return triggerResultCompensationField; }
			set { triggerResultCompensationField = value; }
		}

		public TriggerConditional TriggerConditional
		{
			get { return triggerConditionalField; }
			set { triggerConditionalField = value; }
		}

		public TriggerResultLink TriggerResultLink
		{
			get { return triggerResultLinkField; }
			set { triggerResultLinkField = value; }
		}
	}
	#endregion
	#region TriggerMultiple
	/// <summary>
	/// Has the same shape as TriggerIntermediateMultiple, without the ResultError and
	/// TriggerResultCompensation parts.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerMultiple
	{
		private TriggerResultMessage triggerResultMessageField;
		private TriggerTimer triggerTimerField;
		private TriggerConditional triggerConditionalField;
		private TriggerResultLink triggerResultLinkField;

		public TriggerResultMessage TriggerResultMessage
		{
			get { return triggerResultMessageField; }
			set { triggerResultMessageField = value; }
		}

		public TriggerTimer TriggerTimer
		{
			get { return triggerTimerField; }
			set { triggerTimerField = value; }
		}

		public TriggerConditional TriggerConditional
		{
			get { return triggerConditionalField; }
			set { triggerConditionalField = value; }
		}

		public TriggerResultLink TriggerResultLink
		{
			get { return triggerResultLinkField; }
			set { triggerResultLinkField = value; }
		}
	}
	#endregion
	#region TriggerResultCompensation
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerResultCompensation
	{
		private string activityIdField;

		/// <summary>
		/// Written as an NMTOKEN attribute, so the value is meant to be a single name token with no
		/// spaces.
		/// </summary>
		[XmlAttribute(DataType = "NMTOKEN")]
		public string ActivityId
		{
			get { return activityIdField; }
			set { activityIdField = value; }
		}
	}
	#endregion
	#region TriggerResultLink
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerResultLink
	{
		/// <summary>
		/// Starts at CATCH to match the DefaultValue below. An object built in code, or read from
		/// XML with no CatchThrow attribute, therefore reports CATCH. The serializer leaves the
		/// attribute out while the value is still CATCH.
		/// </summary>
		private TriggerResultLinkCatchThrow catchThrowField = TriggerResultLinkCatchThrow.CATCH;
		private string nameField;

		[XmlAttribute]
		[DefaultValue(TriggerResultLinkCatchThrow.CATCH)]
		public TriggerResultLinkCatchThrow CatchThrow
		{
			get { return catchThrowField; }
			set { catchThrowField = value; }
		}

		[XmlAttribute(DataType = "NMTOKEN")]
		public string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}
	}
	#endregion
	#region TriggerResultMessage
	/// <summary>
	/// Message and WebServiceOperation are independent optional children, and CatchThrow follows
	/// the same CATCH-default arrangement as TriggerResultLink.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerResultMessage
	{
		private MessageType messageField;
		private WebServiceOperation webServiceOperationField;
		/// <summary>
		/// Initialised to CATCH so that a missing attribute and the DefaultValue agree.
		/// </summary>
		private TriggerResultMessageCatchThrow catchThrowField = TriggerResultMessageCatchThrow.CATCH;

		public MessageType Message
		{
			get { return messageField; }
			set { messageField = value; }
		}

		public WebServiceOperation WebServiceOperation
		{
			get { return webServiceOperationField; }
			set { webServiceOperationField = value; }
		}

		[XmlAttribute]
		[DefaultValue(TriggerResultMessageCatchThrow.CATCH)]
		public TriggerResultMessageCatchThrow CatchThrow
		{
			get { return catchThrowField; }
			set { catchThrowField = value; }
		}
	}
	#endregion
	#region TriggerResultSignal
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerResultSignal
	{
		/// <summary>
		/// With XmlElement on an array, each ExpressionType becomes its own Properties element with
		/// no wrapping element, and a null array writes none.
		/// </summary>
		private ExpressionType[] propertiesField;
		private string nameField;
		/// <summary>
		/// Defaults to CATCH like the other CatchThrow fields; the serializer writes it only when
		/// it differs from that value.
		/// </summary>
		private TriggerResultSignalCatchThrow catchThrowField = TriggerResultSignalCatchThrow.CATCH;

		[XmlElement("Properties")]
		public ExpressionType[] Properties
		{
			get { return propertiesField; }
			set { propertiesField = value; }
		}

		[XmlAttribute]
		public string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}

		[XmlAttribute]
		[DefaultValue(TriggerResultSignalCatchThrow.CATCH)]
		public TriggerResultSignalCatchThrow CatchThrow
		{
			get { return catchThrowField; }
			set { catchThrowField = value; }
		}
	}
	#endregion
	#region TriggerRule
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerRule
	{
		private string ruleNameField;

		[XmlAttribute]
		public string RuleName
		{
			get { return ruleNameField; }
			set { ruleNameField = value; }
		}
	}
	#endregion
	#region TriggerTimer
	/// <summary>
	/// The TimeDate or TimeCycle value can be held in two forms: as a child element in Item, named
	/// by ItemElementName, or as string attributes in TimeDate and TimeCycle. The class stores the
	/// two forms separately.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TriggerTimer
	{
		private ExpressionType itemField;
		private ItemChoiceType itemElementNameField;
		private string timeDateField;
		private string timeCycleField;

		/// <summary>
		/// XmlChoiceIdentifier makes the serializer write Item as TimeCycle or TimeDate according
		/// to ItemElementName. When reading, the serializer sets ItemElementName from the element
		/// it found. Code that assigns Item should also set ItemElementName; otherwise the element
		/// name follows whatever the enum field holds, which is its zero value on a new object.
		/// </summary>
		[XmlElement("TimeCycle", typeof(ExpressionType))]
		[XmlElement("TimeDate", typeof(ExpressionType))]
		[XmlChoiceIdentifier("ItemElementName")]
		public ExpressionType Item
		{
			get { return itemField; }
			set { itemField = value; }
		}

		/// <summary>
		/// XmlIgnore keeps the selector out of the XML; its only role is to name Item's element.
		/// </summary>
		[XmlIgnore]
		public ItemChoiceType ItemElementName
		{
			get { return itemElementNameField; }
			set { itemElementNameField = value; }
		}

		[XmlAttribute]
		public string TimeDate
		{
			get { return timeDateField; }
			set { timeDateField = value; }
		}

		[XmlAttribute]
		public string TimeCycle
		{
			get { return timeCycleField; }
			set { timeCycleField = value; }
		}
	}
	#endregion
	#region TypeDeclaration
	/// <summary>
	/// Each type form, from BasicType through ListType, has its own optional child property,
	/// alongside Description, ExtendedAttributes and the Id and Name attributes. TypeDeclarations
	/// uses Id as the key.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TypeDeclaration
	{
		private BasicType basicTypeField;
		private DeclaredType declaredTypeField;
		private SchemaType schemaTypeField;
		private ExternalReference externalReferenceField;
		private RecordType recordTypeField;
		private UnionType unionTypeField;
		private EnumerationType enumerationTypeField;
		private ArrayType arrayTypeField;
		private ListType listTypeField;
		private Description descriptionField;
		private ExtendedAttribute[] extendedAttributesField;
		private string idField;
		private string nameField;

		public BasicType BasicType
		{
			get { return basicTypeField; }
			set { basicTypeField = value; }
		}

		public DeclaredType DeclaredType
		{
			get { return declaredTypeField; }
			set { declaredTypeField = value; }
		}

		public SchemaType SchemaType
		{
			get { return schemaTypeField; }
			set { schemaTypeField = value; }
		}

		public ExternalReference ExternalReference
		{
			get { return externalReferenceField; }
			set { externalReferenceField = value; }
		}

		public RecordType RecordType
		{
			get { return recordTypeField; }
			set { recordTypeField = value; }
		}

		public UnionType UnionType
		{
			get { return unionTypeField; }
			set { unionTypeField = value; }
		}

		public EnumerationType EnumerationType
		{
			get { return enumerationTypeField; }
			set { enumerationTypeField = value; }
		}

		public ArrayType ArrayType
		{
			get { return arrayTypeField; }
			set { arrayTypeField = value; }
		}

		public ListType ListType
		{
			get { return listTypeField; }
			set { listTypeField = value; }
		}

		public Description Description
		{
			get { return descriptionField; }
			set { descriptionField = value; }
		}

		/// <summary>
		/// Serialized as an ExtendedAttributes wrapper element holding one ExtendedAttribute per
		/// array item. IsNullable=false means null items are not written as nil elements.
		/// </summary>
		[XmlArrayItem("ExtendedAttribute", IsNullable = false)]
		public ExtendedAttribute[] ExtendedAttributes
		{
			get { return extendedAttributesField; }
			set { extendedAttributesField = value; }
		}

		/// <summary>
		/// The XML data type ID marks this attribute as an XML identifier.
		/// </summary>
		[XmlAttribute(DataType = "ID")]
		public string Id
		{
			get { return idField; }
			set { idField = value; }
		}

		[XmlAttribute]
		public string Name
		{
			get { return nameField; }
			set { nameField = value; }
		}
	}
	#endregion
	#region TypeDeclarations
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class TypeDeclarations : CollectionBase
	{
		/// <summary>
		/// Throws ArgumentException for a null Id, or for an Id equal to one already stored, before
		/// anything is inserted. Otherwise it returns the new index; for example, the third
		/// accepted declaration gets index 2.
		/// </summary>
		public int Add(TypeDeclaration value)
		{
			if (value.Id == null)
			{
				throw new ArgumentException("TypeDeclarationID是必须的！");
			}
			foreach (TypeDeclaration item in this.InnerList)
			{
				if (item.Id== value.Id) throw new ArgumentException("重复的TypeDeclarationID！");
			}
			return  InnerList.Add(value);
		}

		public  void  Remove(object obj)
		{
			InnerList.Remove(obj);
		}

		/// <summary>
		/// Looks the Id up through GetTypeDeclarationById, which throws ObjectNotFound when nothing
		/// matches, and then removes that instance.
		/// </summary>
		public  void  Remove(String id)
		{
			TypeDeclaration declareType = GetTypeDeclarationById(id);
			 this.Remove(declareType);
		}
	
		public  TypeDeclaration this[int index]
		{
			get
			{
				return (TypeDeclaration)InnerList[index];
			}
			// Replaces the slot directly; the Id checks run only in Add.
			set
			{
				InnerList[ index ] = value;
}
		}

		/// <summary>
		/// Returns the first declaration whose Id equals id, or null on a miss.
		/// </summary>
		public TypeDeclaration this[String id]
		{
			get
			{
			foreach(TypeDeclaration item in InnerList)
			{
				if (item.Id == id) return item;
			}
				return null;
			}
		}
		/// <summary>
		/// Turns the indexer's null into ObjectNotFound, so callers never receive null from it.
		/// </summary>
		public TypeDeclaration GetTypeDeclarationById(String Id)
		{
			TypeDeclaration artifact = this[Id];
			if (artifact == null)
			{
				throw new ObjectNotFound("Artifact Not Found! Id=" + Id);
			}
			return artifact;
		}

	}
	#endregion
	#region UnionType
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class UnionType
	{
		/// <summary>
		/// Each array item is written as its own Member element directly inside UnionType.
		/// </summary>
		private Member[] memberField;

		[XmlElement("Member")]
		public Member[] Member
		{
			get { return memberField; }
			set { memberField = value; }
		}
	}
	#endregion
	#region ValidFrom
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ValidFrom
	{
		private string valueField;

		/// <summary>
		/// XmlText makes Value the element's text content rather than a child or an attribute.
		/// ValidTo, Vendor, Version, WaitingTime, WorkingTime and XPDLVersion use the same
		/// text-only shape.
		/// </summary>
		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region ValidTo
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class ValidTo
	{
		private string valueField;

		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region Vendor
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Vendor
	{
		private string valueField;

		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region VendorExtension
	/// <summary>
	/// ToolId is a plain attribute. schemaLocation and extensionDescription are anyURI attributes,
	/// and their lower-case property names are used as the attribute names.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class VendorExtension
	{
		private string toolIdField;
		private string schemaLocationField;
		private string extensionDescriptionField;

		[XmlAttribute]
		public string ToolId
		{
			get { return toolIdField; }
			set { toolIdField = value; }
		}

		[XmlAttribute(DataType = "anyURI")]
		public string schemaLocation
		{
			get { return schemaLocationField; }
			set { schemaLocationField = value; }
		}

		[XmlAttribute(DataType = "anyURI")]
		public string extensionDescription
		{
			get { return extensionDescriptionField; }
			set { extensionDescriptionField = value; }
		}
	}
	#endregion
	#region VendorExtensions
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class VendorExtensions : CollectionBase
	{
		/// <summary>
		/// The collection is keyed by schemaLocation, not ToolId. A null schemaLocation, or one
		/// equal to an existing entry's, throws ArgumentException. For example, adding two
		/// extensions with the same schemaLocation but different ToolId values fails on the second.
		/// </summary>
		public int Add(VendorExtension value)
		{
			if (value.schemaLocation == null)
			{
				throw new ArgumentException("schemaLocation是必须的！");
			}
			foreach (VendorExtension item in this.InnerList)
			{
				if (item.schemaLocation == value.schemaLocation) throw new ArgumentException("重复的schemaLocation！");
			}
			return  InnerList.Add(value);
		}

		public  void  Remove(object obj)
		{
			InnerList.Remove(obj);
		}

		/// <summary>
		/// The parameter is a schemaLocation. It is resolved through GetVendorExtensionId, which
		/// throws ObjectNotFound when no entry matches.
		/// </summary>
		public  void  Remove(String schemaLocation)
		{
			VendorExtension declareType = GetVendorExtensionId(schemaLocation);
			 this.Remove(declareType);
		}
	
		public  VendorExtension this[int index]
		{
			get
			{
				return (VendorExtension)InnerList[index];
			}
			// Writes the slot directly; the schemaLocation checks in Add are not applied here.
			set
			{
				InnerList[ index ] = value;
}
		}

		/// <summary>
		/// Returns the first entry with an equal schemaLocation, or null.
		/// </summary>
		public VendorExtension this[String schemaLocation]
		{
			get
			{
			foreach(VendorExtension item in InnerList)
			{
				if (item.schemaLocation == schemaLocation) return item;
			}
				return null;
			}
		}
		/// <summary>
		/// Looks the entry up by schemaLocation and throws ObjectNotFound on a miss; the exception
		/// text labels that value as Id.
		/// </summary>
		public VendorExtension GetVendorExtensionId(String schemaLocation)
		{
			VendorExtension vendorExtension = this[schemaLocation];
			if (vendorExtension == null)
			{
				throw new ObjectNotFound("VendorExtension Not Found! Id=" + schemaLocation);
			}
			return vendorExtension;
		}

	}
	#endregion
	#region Version
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class Version
	{
		private string valueField;

		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region WaitingTime
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class WaitingTime
	{
		private string valueField;

		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region WebServiceFaultCatch
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class WebServiceFaultCatch
	{
		private MessageType messageField;
		private object itemField;
		private string faultNameField;

		public MessageType Message
		{
			get { return messageField; }
			set { messageField = value; }
		}

		/// <summary>
		/// Item holds either a BlockActivity or a TransitionRef. When writing, the runtime type
		/// selects the element name; when reading, the element name selects the type. An object of
		/// any other type cannot be serialized here.
		/// </summary>
		[XmlElement("BlockActivity", typeof(BlockActivity))]
		[XmlElement("TransitionRef", typeof(TransitionRef))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}

		[XmlAttribute(DataType = "NMTOKEN")]
		public string FaultName
		{
			get { return faultNameField; }
			set { faultNameField = value; }
		}
	}
	#endregion
	#region WebServiceOperation
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class WebServiceOperation
	{
		private object itemField;
		private string operationNameField;

		/// <summary>
		/// Holds either a WebServiceOperationPartner, written as Partner, or a
		/// WebServiceOperationService, written as Service. The runtime type of the object picks
		/// which element is used.
		/// </summary>
		[XmlElement("Partner", typeof(WebServiceOperationPartner))]
		[XmlElement("Service", typeof(WebServiceOperationService))]
		public object Item
		{
			get { return itemField; }
			set { itemField = value; }
		}

		[XmlAttribute]
		public string OperationName
		{
			get { return operationNameField; }
			set { operationNameField = value; }
		}
	}
	#endregion
	#region WebServiceOperationPartner
	/// <summary>
	/// Unlike its neighbours, this class has no XmlRoot attribute; it appears here as the Partner
	/// choice of WebServiceOperation.Item.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class WebServiceOperationPartner
	{
		private string partnerLinkIdField;
		private WebServiceOperationPartnerRoleType roleTypeField;

		[XmlAttribute(DataType = "NMTOKEN")]
		public string PartnerLinkId
		{
			get { return partnerLinkIdField; }
			set { partnerLinkIdField = value; }
		}

		[XmlAttribute]
		public WebServiceOperationPartnerRoleType RoleType
		{
			get { return roleTypeField; }
			set { roleTypeField = value; }
		}
	}
	#endregion
	#region WebServiceOperationService
	/// <summary>
	/// Also has no XmlRoot attribute; it is the Service choice of WebServiceOperation.Item, and it
	/// carries an optional EndPoint child with ServiceName and PortName attributes.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	public class WebServiceOperationService
	{
		private EndPoint endPointField;
		private string serviceNameField;
		private string portNameField;

		public EndPoint EndPoint
		{
			get { return endPointField; }
			set { endPointField = value; }
		}

		[XmlAttribute]
		public string ServiceName
		{
			get { return serviceNameField; }
			set { serviceNameField = value; }
		}

		[XmlAttribute]
		public string PortName
		{
			get { return portNameField; }
			set { portNameField = value; }
		}
	}
	#endregion
	#region WorkflowProcesses
	/// <summary>
	/// Holds a package's processes. Owner is the PackageType given to the constructor. It is null
	/// when the parameterless constructor is used, which is the constructor XmlSerializer calls.
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class WorkflowProcesses : CollectionBase
	{
		private PackageType owner;
	
		public WorkflowProcesses() : base(){}

		public WorkflowProcesses(PackageType owner) : base()
		{
			this.owner = owner;
		}
		[XmlIgnore]
		public PackageType Owner
		{
			get
			{
				return owner;
			}
		}

		/// <summary>
		/// Once the null and duplicate Id checks pass, the process receives this collection's Owner
		/// through SetPackageOwner, and only then is it inserted. A rejected process is neither
		/// given an owner nor added. Processes placed through the int indexer setter skip this
		/// step.
		/// </summary>
		public int Add(WorkflowProcess value)
		{
			if (value.Id == null)
			{
				throw new ArgumentException("WorkflowProcessID是必须的！");
			}
			foreach (WorkflowProcess item in this.InnerList)
			{
				if (item.Id== value.Id) throw new ArgumentException("重复的WorkflowProcessID！");
			}
			value.SetPackageOwner(this.Owner);
			return  InnerList.Add(value);
		}

		/// <summary>
		/// Takes a WorkflowProcess instead of object. ArrayList.Remove drops the first equal entry
		/// and does nothing when none is found.
		/// </summary>
		public  void  Remove(WorkflowProcess obj)
		{
			InnerList.Remove(obj);
		}

		/// <summary>
		/// An unknown Id makes GetWorkflowProcessById throw ObjectNotFound before anything is
		/// removed.
		/// </summary>
		public  void  Remove(String id)
		{
			WorkflowProcess declareType = GetWorkflowProcessById(id);
			 this.Remove(declareType);
		}
	
		public  WorkflowProcess this[int index]
		{
			get
			{
				return (WorkflowProcess)InnerList[index];
			}
			// Stores the process without the Id checks or the SetPackageOwner call that Add
			// performs.
			set
			{
				InnerList[ index ] = value;
}
		}

		/// <summary>
		/// Returns the first process whose Id equals id, or null.
		/// </summary>
		public WorkflowProcess this[String id]
		{
			get
			{
			foreach(WorkflowProcess item in InnerList)
			{
				if (item.Id == id) return item;
			}
				return null;
			}
		}
		public WorkflowProcess GetWorkflowProcessById(String Id)
		{
			WorkflowProcess processType = this[Id];
			if (processType == null)
			{
				throw new ObjectNotFound("ProcessType Not Found! Id=" + Id);
			}
			return processType;
		}
		/// <summary>
		/// Returns the first process whose Name equals name, or null, and never throws. Add does
		/// not check names for uniqueness, so when two processes share a name, only the earlier one
		/// is reachable here.
		/// </summary>
		public WorkflowProcess GetWorkflowProcessByName(String name)
		{
			foreach (WorkflowProcess item in InnerList)
			{
				if (item.Name == name)
				{
					return item;
				}
			}
			return null;
		}

		protected static System.Collections.Hashtable ProcessMemoryStream;

    }

	#endregion
	#region WorkingTime
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class WorkingTime
	{
		private string valueField;

		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
	#region XPDLVersion
	[Serializable]
	[XmlType(AnonymousType = true, Namespace = "http://www.wfmc.org/2002/XPDL1.0")]
	[XmlRoot(Namespace = "http://www.wfmc.org/2002/XPDL1.0", IsNullable = false)]
	public class XPDLVersion
	{
		private string valueField;

		[XmlText]
		public string Value
		{
			get { return valueField; }
			set { valueField = value; }
		}
	}
	#endregion
}
