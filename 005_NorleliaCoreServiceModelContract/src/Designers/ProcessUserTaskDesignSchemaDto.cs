/*
 * Contracts for a process user task schema and its parameters. SchemaParameterDto nests through
 * ItemProperties, so one parameter can describe sub-parameters to any depth.
 * ProcessUserTaskDesignSchemaDto carries raw metadata text, the parameter list, edit page
 * identifiers, a color and four SVG images of type ProcessSchemaImageItemDto.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	[DataContract]
	public class SchemaParameterDto : MetaItemDto
	{
		#region Fields: Private

		/// <summary>
		/// The private field, not the Caption property, is the serialized member, so
		/// deserialization writes the field directly and leaves it null when the "caption" key is
		/// missing.
		/// </summary>
		[DataMember(Name = "caption")]
		private List<LocalizableStringDto> _caption;
		#endregion

		#region Properties: Public

		[IgnoreDataMember]
		public List<LocalizableStringDto> Caption {
			get {
				// Creates an empty list on first read, so callers never get null and can add
				// captions at once; assigning null only lasts until the next read.
				return _caption ?? (_caption = new List<LocalizableStringDto>());
			}
			set {
				_caption = value;
			}
		}

		/// <summary>
		/// Integer code of the data value type, sent under the short wire key "type".
		/// </summary>
		[DataMember(Name = "type")]
		public int DataValueType { get; set; }
		[DataMember(Name = "value")]
		public string Value { get; set; }
		[DataMember(Name = "lookup")]
		public Guid ReferenceSchemaUId { get; set; }
		[DataMember(Name = "schema")]
		public string ReferenceSchemaName { get; set; }
		[DataMember(Name = "resulting")]
		public bool IsResulting { get; set; }
		[DataMember(Name = "required")]
		public bool IsRequired { get; set; }
		[DataMember(Name = "containsPerformerId")]
		public bool IsPerformer { get; set; }
		[DataMember(Name = "copyValue")]
		public bool IsCopyValue { get; set; }
		[DataMember(Name = "serializable")]
		public bool IsValueSerializable { get; set; }
		[DataMember(Name = "lazyLoad")]
		public bool IsLazy { get; set; }
		/// <summary>
		/// Each nested parameter has the same shape as its parent and is serialized recursively.
		/// </summary>
		[DataMember(Name = "itemProperties")]
		public List<SchemaParameterDto> ItemProperties { get; set; }

		#endregion
	}

	[DataContract]
	public class ProcessUserTaskDesignSchemaDto: BaseDesignSchemaDto
	{
		#region Properties: Public

		[DataMember(Name = "metaData")]
		public string MetaData {get; set;}
		[DataMember(Name = "parameters")]
		public List<SchemaParameterDto> Parameters {get; set;}
		[DataMember(Name = "partial")]
		public bool IsPartial {get; set;}
		[DataMember(Name = "userTask")]
		public bool IsUserTask {get; set;}
		[DataMember(Name = "customEventHandler")]
		public bool EnableCustomEventHandlers {get; set;}
		[DataMember(Name = "editPageSchemaUId")]
		public Guid EditPageSchemaUId {get; set;}
		[DataMember(Name = "dcmEditPageSchemaUId")]
		public Guid DcmEditPageSchemaUId {get; set;}
		[DataMember(Name = "smallSvgImage")]
		public ProcessSchemaImageItemDto SmallSvgImage {get; set;}
		[DataMember(Name = "largeSvgImage")]
		public ProcessSchemaImageItemDto LargeSvgImage {get; set;}
		[DataMember(Name = "titleSvgImage")]
		public ProcessSchemaImageItemDto TitleSvgImage {get; set;}
		[DataMember(Name = "dcmSmallSvgImage")]
		public ProcessSchemaImageItemDto DcmSmallSvgImage {get; set;}
		[DataMember(Name = "color")]
		public string Color {get; set;}
		[DataMember(Name = "serializeToDB")]
		public bool SerializeToDB {get; set;}

		#endregion
	}
}
