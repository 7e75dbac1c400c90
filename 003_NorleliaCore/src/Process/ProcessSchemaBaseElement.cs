namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaBaseElement

	/// <summary>
	/// Base element of a process schema: an item that belongs to a process schema and is drawn
	/// in the designer at a position with a size.
	/// </summary>
	[DesignModeProperty(Name = "Position", UsageType = DesignModeUsageType.NotVisible, MetaPropertyName = PositionMetaIndex)]
	[DesignModeProperty(Name = "Size", UsageType = DesignModeUsageType.NotVisible, MetaPropertyName = SizeMetaIndex)]
[DesignModeProperty(Name = "ContainerItemIndex", UsageType = DesignModeUsageType.NotVisible,
	MetaPropertyName = ContainerItemIndexMetaIndex)]
	public class ProcessSchemaBaseElement : BaseProcessSchemaElement, IUIDataSerializable
	{

		#region Constants: Private

		private const string PositionMetaIndex = "BL3";
		private const string SizeMetaIndex = "BL4";
		private const string ContainerItemIndexMetaIndex = "BL5";

		#endregion

		#region Constructors: Public

		public ProcessSchemaBaseElement() { }

		public ProcessSchemaBaseElement(ProcessSchema processSchema) : this((BaseProcessSchema)processSchema) { }

		public ProcessSchemaBaseElement(BaseProcessSchema processSchema) {
			ParentMetaSchema = processSchema;
		}

		public ProcessSchemaBaseElement(ProcessSchemaBaseElement source) : base(source) {
			ParentMetaSchema = source.ParentMetaSchema;
			Position = source.Position;
			Size = source.Size;
			ContainerItemIndex = source.ContainerItemIndex;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Process schema the element belongs to.
		/// </summary>
		public virtual ProcessSchema ProcessSchema {
			get {
				return ParentMetaSchema as ProcessSchema;
			}
			set {
				ParentMetaSchema = value;
			}
		}

		/// <summary>
		/// Process schema of any kind (process, DCM, campaign) the element belongs to.
		/// </summary>
		public BaseProcessSchema BaseProcessSchema {
			get {
				return ParentMetaSchema as BaseProcessSchema;
			}
		}

		/// <summary>
		/// Parent schema of the schema the element belongs to, for the generated code.
		/// </summary>
		public ProcessSchema ParentSchema { get; set; }

		/// <summary>
		/// Name of the designer drag group of the element.
		/// </summary>
		public string DragGroupName { get; set; }

		/// <summary>
		/// Identifier of the element manager item the element was created from.
		/// </summary>
		public Guid ManagerItemUId { get; set; }

		/// <summary>
		/// Name of the schema manager whose schemas own the element.
		/// </summary>
		public string OwnerSchemaManagerName { get; set; }

		/// <summary>
		/// Element position on the diagram.
		/// </summary>
		public Point Position { get; set; }

		/// <summary>
		/// Element size on the diagram.
		/// </summary>
		public virtual Size Size { get; set; }

		/// <summary>
		/// Place of the element among the elements of its container (the pools of a schema, the
		/// lanes of a pool).
		/// </summary>
		public int ContainerItemIndex { get; set; }

		/// <summary>
		/// True when the element was created in a parent schema of the current one.
		/// </summary>
		public bool IsInherited {
			get {
				BaseProcessSchema schema = BaseProcessSchema;
				return schema != null && CreatedInSchemaUId != Guid.Empty && CreatedInSchemaUId != schema.UId;
			}
		}

		/// <summary>
		/// The container of the element: a sub-process that holds it, or else the process schema.
		/// </summary>
		public IProcessSchemaFlowElementsContainer Container {
			get {
				ProcessSchema schema = ProcessSchema;
				if (schema == null) {
					return null;
				}
				if (ContainerUId == Guid.Empty || ContainerUId == schema.UId) {
					return schema;
				}
				return schema.FindBaseElementByUId(ContainerUId) as IProcessSchemaFlowElementsContainer ?? schema;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns the container type the element is placed into in the designer.
		/// </summary>
		protected virtual string GetContainerType() {
			return ProcessSchemaContainerType.Lane.ToString();
		}

		/// <summary>
		/// Applies a value read from designer data.
		/// </summary>
		protected virtual void ApplyUIDataValue(DataReader reader) {
			switch (reader.CurrentName) {
				case "UId":
					UId = reader.GetGuidValue();
					break;
				case "Name":
					Name = reader.GetStringValue();
					break;
				case "Caption":
					Caption = reader.GetStringValue();
					break;
				case "ContainerUId":
					ContainerUId = reader.GetGuidValue();
					break;
				case "Position":
					Position = reader.GetValue<Point>();
					break;
				case "Size":
					Size = reader.GetValue<Size>();
					break;
			}
		}

		/// <summary>
		/// Writes the group names that may not be dropped into the element in the designer.
		/// </summary>
		protected void WriteUnallowedDropGroupNamesUIData(DataWriter writer, string[] groupNames) {
			writer.WriteValue("UnallowedDropGroupNames", string.Join(",", groupNames), string.Empty);
		}

		/// <summary>
		/// Writes the only group names that may be dropped into the element in the designer.
		/// </summary>
		protected void WriteAllowedDropGroupNamesUIData(DataWriter writer, string[] groupNames) {
			writer.WriteValue("AllowedDropGroupNames", string.Join(",", groupNames), string.Empty);
		}

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case PositionMetaIndex:
					Position = reader.GetValue<Point>();
					break;
				case SizeMetaIndex:
					Size = reader.GetValue<Size>();
					break;
				case ContainerItemIndexMetaIndex:
					ContainerItemIndex = reader.GetIntValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads designer data into the element.
		/// </summary>
		public virtual void ReadUIData(DataReader reader) {
			while (!string.IsNullOrEmpty(reader.CurrentName)) {
				ApplyUIDataValue(reader);
				reader.Read();
			}
		}

		/// <summary>
		/// Writes the element for the designer.
		/// </summary>
		public virtual void WriteUIData(DataWriter writer) {
			writer.WriteValue("UId", UId, Guid.Empty);
			writer.WriteValue("Name", Name, string.Empty);
			writer.WriteValue("TypeName", TypeName, string.Empty);
			writer.WriteValue("Caption", Caption == null ? string.Empty : Caption.Value, string.Empty);
			writer.WriteValue("ContainerUId", ContainerUId, Guid.Empty);
			writer.WriteValue("ContainerType", GetContainerType(), string.Empty);
			writer.WriteValue("Position", typeof(Point), Position, Point.Empty);
			writer.WriteValue("Size", typeof(Size), Size, Size.Empty);
			writer.WriteValue("IsValid", IsValid, true);
		}

		/// <summary>
		/// Writes one property of the element for the designer.
		/// </summary>
		public virtual void WriteUIPropertyData(DataWriter writer, string propertyName) {
			switch (propertyName) {
				case "Caption":
					writer.WriteValue("Caption", Caption == null ? string.Empty : Caption.Value, string.Empty);
					break;
				case "Name":
					writer.WriteValue("Name", Name, string.Empty);
					break;
			}
		}

		/// <summary>
		/// Adds the element to its process schema.
		/// </summary>
		public virtual void AddToProcessSchema() {
			ProcessSchema.FlowElements.Add((ProcessSchemaFlowElement)this);
		}

		/// <summary>
		/// Sets the given property values and adds the element to its process schema.
		/// </summary>
		public virtual void AddToProcessSchema(Dictionary<string, object> propertyValues) {
			AddToProcessSchema();
		}

		/// <summary>
		/// Brings the element parameters in line with the schemas they describe.
		/// </summary>
		public virtual void SynchronizeParameters() { }

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(PositionMetaIndex, typeof(Point), Position, Point.Empty);
			writer.WriteValue(SizeMetaIndex, typeof(Size), Size, Size.Empty);
			writer.WriteValue(ContainerItemIndexMetaIndex, ContainerItemIndex, 0);
		}

		public override object Clone() {
			return new ProcessSchemaBaseElement(this);
		}

		#endregion

	}

	#endregion

}
