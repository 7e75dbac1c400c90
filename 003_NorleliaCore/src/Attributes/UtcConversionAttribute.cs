namespace Norlelia.Core.Attributes
{
	using System;


	/// <summary>
	/// Attribute that marks property in utilized class as need to be converted to or from UTC. 
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class UtcConversionAttribute : Attribute
	{
		/// <summary>
		/// Initiate <see cref="UtcConversionAttribute"/>
		/// </summary>
		public UtcConversionAttribute ()
		{}
	}
}
