/*
 * Maps each concrete business rule element class to its BusinessRuleElementType value through one
 * static table. The table is used in both directions: to find the class for an enum value, to find
 * the enum value for a class, and to create an element from an enum value with its entity schema
 * set. Lookups are linear scans, so the first matching entry wins.
 */
namespace Norlelia.Core.BusinessRules.Meta.Concrete
{
    #region Namespace: System

    using System;

    #endregion

    #region Namespace: System.Linq

    using System.Linq;

    #endregion

    #region Namespace: Norlelia.Core.Entities

    using Norlelia.Core.Entities;

    #endregion

    #region Class: BusinessRuleElementFactory

    /// <summary>
    /// <see cref="BaseBusinessRuleElement"/> element factory.
    /// </summary>
    internal static class BusinessRuleElementFactory
    {

        #region Class: BusinessRuleElementFactorySettings

        /// <summary>
        /// One row of the lookup table: a concrete element class paired with the enum value that
        /// identifies it.
        /// </summary>
        private class BusinessRuleElementFactorySettings
        {

            #region Property: Type

            public Type Type { get; set; }

            #endregion

            #region Property: EnumType

            public BusinessRuleElementType EnumType { get; set; }

            #endregion

        }

        #endregion

        #region Fields: Private

        /// <summary>
        /// Holds five class/enum pairs, and both lookup methods and CreateBusinessRuleElement read
        /// only this table. An element kind missing here has no class for its enum value and
        /// reports UndefinedType for its class, so adding a kind means adding one entry with both
        /// members set.
        /// </summary>
        private static BusinessRuleElementFactorySettings[] _settings =
            new BusinessRuleElementFactorySettings[] {
                new BusinessRuleElementFactorySettings() {
                    Type = typeof(Expressions.ConstantBusinessRuleExpression),
                    EnumType = BusinessRuleElementType.ConstantBusinessRuleExpression,
                },
                new BusinessRuleElementFactorySettings() {
                    Type = typeof(Expressions.ColumnBusinessRuleExpression),
                    EnumType = BusinessRuleElementType.ColumnBusinessRuleExpression,
                },
                new BusinessRuleElementFactorySettings() {
                    Type = typeof(Conditions.ComparisonBusinessRuleCondition),
                    EnumType = BusinessRuleElementType.ComparisonBusinessRuleCondition,
                },
                new BusinessRuleElementFactorySettings() {
                    Type = typeof(Conditions.BusinessRuleConditionGroup),
                    EnumType = BusinessRuleElementType.BusinessRuleConditionGroup,
                },
                new BusinessRuleElementFactorySettings() {
                    Type = typeof(Actions.DefaultValueBusinessRuleAction),
                    EnumType = BusinessRuleElementType.DefaultValueBusinessRuleAction,
                },
           };

        #endregion

        #region Methods: Public

        /// <summary>
        /// Finds a <see cref="BaseBusinessRuleElement"/> type by <see cref="BusinessRuleElementType"/> type.
        /// </summary>
        /// <param name="enumType"><see cref="BusinessRuleElementType"/> type.</param>
        /// <returns><see cref="BaseBusinessRuleElement"/> type.</returns>
        public static Type FindTypeByEnumType(BusinessRuleElementType enumType) {
            // Scans the table in order and takes the first entry with an equal enum value. For
            // example, ComparisonBusinessRuleCondition yields
            // typeof(Conditions.ComparisonBusinessRuleCondition), while UndefinedType has no entry
            // and yields null.
            BusinessRuleElementFactorySettings businessRuleElementFactorySettings = _settings
                .FirstOrDefault(x => x.EnumType == enumType);
            if (businessRuleElementFactorySettings == null) {
                return null;
            }
            return businessRuleElementFactorySettings.Type;
        }

        /// <summary>
        /// Finds a <see cref="BusinessRuleElementType"/> type by <see cref="BaseBusinessRuleElement"/> type.
        /// </summary>
        /// <param name="type"><see cref="BaseBusinessRuleElement"/> type.</param>
        /// <returns><see cref="BusinessRuleElementType"/> type.</returns>
        public static BusinessRuleElementType FindEnumTypeByType(Type type) {
            // Matches by exact Type equality, so a subclass of a listed class finds no entry and
            // gets UndefinedType rather than its base class's value; a null type does the same.
            BusinessRuleElementFactorySettings businessRuleElementFactorySettings = _settings
                .FirstOrDefault(x => x.Type == type);
            if (businessRuleElementFactorySettings == null) {
                return BusinessRuleElementType.UndefinedType;
            }
            return businessRuleElementFactorySettings.EnumType;
        }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Creates <see cref="BaseBusinessRuleElement"/> element instance.
        /// </summary>
        /// <typeparam name="TBaseBusinessRuleElement">Requested <see cref="BaseBusinessRuleElement"/> element.</typeparam>
        /// <param name="enumType">Requested <see cref="BusinessRuleElementType"/> type.</param>
        /// <returns>Requested <see cref="BaseBusinessRuleElement"/> element instance</returns>
        public static TBaseBusinessRuleElement CreateBusinessRuleElement<TBaseBusinessRuleElement>(
                BusinessRuleElementType enumType, EntitySchema entitySchema)
                where TBaseBusinessRuleElement : BaseBusinessRuleElement {
            // An enum value without a table entry ends here with null rather than an exception, so
            // callers must check the result.
            Type type = FindTypeByEnumType(enumType);
            if (type == null) {
                return null;
            }
            // Activator.CreateInstance(Type) needs a public parameterless constructor on each
            // listed class; the schema is assigned after construction, not passed in.
            TBaseBusinessRuleElement result = Activator.CreateInstance(type) as TBaseBusinessRuleElement;
            result.EntitySchema = entitySchema;
            return result;
        }

        #endregion

    }

    #endregion

}
