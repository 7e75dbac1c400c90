/*
 * Lookup reference: a Guid under value and its display text, plus an image Guid and a colour
 * string.
 */
using System;
using System.Runtime.Serialization;


namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class LookupValue
	{

		#region Properties: Public

		#region Property: Value

		/// <summary>
		/// Backing field for Value only; the DataMember sits on the property, so the serializer
		/// reads and writes through the property.
		/// </summary>
		private Guid _value;
		[DataMember(Name = "value")]
		public Guid Value {
			get {
				return _value;
			}
			set {
				_value = value;
			}
		}

		#endregion

		#region Property: DisplayValue

		private string _displayValue;
		[DataMember(Name = "displayValue")]
		public string DisplayValue {
			get {
				return _displayValue;
			}
			set {
				_displayValue = value;
			}
		}

		#endregion

		#region Property: PrimaryImageValue

		[DataMember(Name = "primaryImageValue")]
		public Guid PrimaryImageValue { get; set; }

		#endregion

		#region Property: PrimaryColorValue

		[DataMember(Name = "primaryColorValue")]
		public string PrimaryColorValue { get; set; }

		#endregion

		#endregion

	}
}
