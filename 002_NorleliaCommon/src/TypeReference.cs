using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Norlelia.Common
{
    [Serializable]
    public class TypeReference : ISerializable
    {
        /// <summary>
        /// Stays zero for instances made by FromType, and that zero is what GetObjectData writes.
        /// </summary>
        private readonly uint _contractVersion;

        private readonly Lazy<Type> _type;

        private TypeReference(Type type)
        {
            _type = new Lazy<Type>(() => type);
            AssemblyName assemblyName = type.Assembly.GetName();
            // Only the simple assembly name is kept, without version, culture or public key token,
            // so loading later goes by that name alone.
            AssemblyName = assemblyName.Name;
            // FullName is null for generic type parameters.
            TypeFullName = type.FullName;
        }

        /// <summary>Initializes a new instance of the <see cref="TypeReference"/> class.</summary>
        /// <param name="info">Сведения, необходимые для сериализации объекта.</param>
        /// <param name="context">Контекст, описывающий, кто выполняет сериализацию.</param>
        protected internal TypeReference(SerializationInfo info, StreamingContext context)
        {
            // Deserialized instances resolve the type only on first access to Type. Assembly.Load
            // throws if the assembly cannot be found, and GetType returns null for an unknown
            // name.
            _type = new Lazy<Type>(LoadType);
            _contractVersion = SerializationUtilities.GetVersion(info);
            AssemblyName = info.GetString("AssemblyName");
            TypeFullName = info.GetString("TypeFullName");
        }

        private string AssemblyName { get; }

        private string TypeFullName { get; }

        /// <summary>Ссылка на тип.</summary>
        public Type Type => _type.Value;

        private Type LoadType()
        {
            return Assembly.Load(AssemblyName).GetType(TypeFullName);
        }

        /// <summary>Получить ссылку на тип </summary>
        /// <param name="type">Тип, по которому будет возвращена ссылка </param>
        public static TypeReference FromType(Type type)
        {
            return new TypeReference(type);
        }

        /// <summary>Заполняет объект необходимыми данными для сериализации.</summary>
        /// <param name="info">Объект для заполнения.</param>
        /// <param name="context">Контекст, в котором происходит сериализация.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationUtilities.AddVersion(info, _contractVersion);
            // These key names must match those read by the deserialization constructor.
            info.AddValue("AssemblyName", AssemblyName);
            info.AddValue("TypeFullName", TypeFullName);
        }
    }
}
