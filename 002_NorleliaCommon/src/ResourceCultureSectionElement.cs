namespace Norlelia.Common
{
	using System.Configuration;

	/// <summary>
	/// Класс, реализующий элемент коллекции cultures.
	/// </summary>
	public class ResourceCultureSectionElement : ConfigurationElement
	{

		#region Properties: Public

		/// <summary>
		/// Значение элемента.
		/// </summary>
		[ConfigurationProperty("name", IsRequired = true)]
		public string Name {
			// Required attribute; configuration loading fails when a culture element omits it.
			get { return (string)base["name"]; }
			set { base["name"] = value; }
		}
		#endregion
	}
}
