namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

    /// <summary>
    /// Информация о пакете.
    /// </summary>
    [DataContract]
    public class PackageInfo {

        /// <summary>
        /// Уникальный идентификатор пакета.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Предпочитаемый платформой продукт для установки пакета.
        /// </summary>
        [DataMember]
        public string PrefferedProduct { get; set; }

        /// <summary>
        /// Версия пакета.
        /// </summary>
        [DataMember]
        public string Version { get; set; }

		/// <summary>
		/// Хеш пакета.
		/// </summary>
		[DataMember]
        public string Hash { get; set; }
	}
}
