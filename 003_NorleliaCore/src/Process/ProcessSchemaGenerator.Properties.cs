/*
 * Builds C# source text for the properties of a generated process class: each process parameter,
 * event and gateway becomes a PropertyCollectionItem that holds getter and setter body lines plus
 * a backing field token, and that item is added to the caller's publicProperties collection.
 * Parameters are handled by the source of their value (constant, mapping or script, system value,
 * system setting, or none). Flow elements mostly use a lazy "field ?? (field = new ...)" getter.
 * The last two helpers do not add items; they return initializer text for decision collections and
 * selected results.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Configuration;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.Entities;

namespace Norlelia.Core.Process
{
  public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema>
  {
    /// <summary>
    /// Adds at most one property item for a parameter, choosing its shape from the value source and
    /// the CLR value type. The source checks below are separate ifs, but each tests a different
    /// source, so a constant value-type parameter that falls through the first branch does not
    /// reach a second one.
    /// </summary>
    private void WriteProcessParameterProperties(Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaParameter parameter)
    {
      string name = parameter.Name;
      bool isInherited = this.IsProcessSchemaParameterInherited(parameter);
      // An inherited parameter counts as overridden only when its value was last modified in this
      // very schema and it has some source; an inherited parameter that is not overridden gets no
      // property here.
      bool isOverridden = isInherited && object.Equals(parameter.SourceValue.ModifiedInSchemaUId, parameter.ProcessSchema.UId) && parameter.SourceValue.Source != ProcessSchemaParameterValueSource.None;
      if (!isOverridden && isInherited)
        return;
      string fieldName = this.GetParameterFieldName(name);
      // Default getter template; it is replaced only inside the mapping/script branch, so the
      // system value and setting branches still see "return {0};".
      string format = "return {0};";
      Collection<string> additionalBodyOfSetter = null;
      Type valueType = parameter.DataValueType.ValueType;
      string alias = GeneratorUtilities.GenerateTypeAlias(valueType);
      // Only parameters declared in this schema get "virtual"; inherited ones rely on the
      // isOverridden flag passed to each item instead.
      string prefixVirtual = !isInherited ? "virtual " : string.Empty;
      if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.ConstValue)
      {
        // Reference types other than object get a getter that creates the value on first read;
        // value types and object take the constant as a field initializer in the else branch.
        if (valueType.IsClass && valueType != typeof (object))
        {
          if (parameter.DataValueType is TextDataValueType || parameter.DataValueType is LocalizableStringDataValueType)
          {
            // The resource manager name comes from the owner schema when there is one, else from
            // the parameter's own schema; the getter creates the LocalizableString on first access
            // from that name and the resource item name.
            publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
            {
              string.Format("return {0} ?? ({0} = new LocalizableString(Storage, \"{1}\",\n\t\t\t\t\t\t \"{2}\"));", fieldName, parameter.ProcessSchema.OwnerSchema == null ? parameter.ProcessSchema.GetResourceManagerName() : parameter.ProcessSchema.OwnerSchema.GetResourceManagerName(), parameter.SourceValue.ResourceItemName)
            }, new Collection<string>() { fieldName + " = value;" }, new CodeGenerator.FieldToken(fieldName, alias)));
            return;
          }
          if (valueType == typeof (Entity))
          {
            // The emitted getter builds an Entity on first read, bound to the referenced schema by
            // its UId, with lazy loading on and admin rights off.
            publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
            {
              string.Format("return {0} ?? ({0} =", fieldName),
              "\tnew Entity(UserConnection) {",
              "\t\tSchema = UserConnection.EntitySchemaManager.GetInstanceByUId(",
              string.Format("\t\t\t{0}),", GeneratorUtilities.GenerateValue(parameter.ReferenceSchemaUId)),
              "\t\tUseLazyLoad = true,",
              "\t\tUseAdminRights = false",
              "\t});"
            }, new Collection<string>() { fieldName + " = value;" }, new CodeGenerator.FieldToken(fieldName, alias)));
            return;
          }
          if (valueType == typeof (EntityColumnMappingCollection))
          {
            // Constant and mapped columns go into the object dictionary; entity-mapped columns go
            // into the string dictionary as path-to-value pairs. Items with any other source are
            // skipped, and a null deserialization result is treated as an empty collection, so the
            // getter still builds two empty dictionaries.
            Collection<string> valueItems = new Collection<string>();
            Collection<string> entityMappingItems = new Collection<string>();
            foreach (EntityColumnMappingItem columnMapping in EntityColumnMappingCollection.DeserializeValue(parameter.SourceValue) ?? new EntityColumnMappingCollection())
            {
              // The resolved column supplies both the name used for the per-column delegate field
              // and the value type used to render constants.
              EntitySchemaColumn schemaColumnByMetaPath = columnMapping.GetSchemaColumnByMetaPath(this.UserConnection, parameter.ProcessSchema);
              string fieldNameForMappingColumn = this.GenerateEntityColumnMappingFieldName(parameter.Name, schemaColumnByMetaPath.Name);
              switch (columnMapping.Value.Source)
              {
                case ProcessSchemaParameterValueSource.ConstValue:
                  valueItems.Add(string.Format("\t\t{{ \"{0}\", {1}}},", columnMapping.ColumnMetaPath, GeneratorUtilities.GenerateValue(columnMapping.Value.Value, type: schemaColumnByMetaPath.ValueType, tabLevel: 4)));
                  break;
                case ProcessSchemaParameterValueSource.Mapping:
                  // The generated code calls Invoke on a field named from the parameter and column
                  // names, so the generated class must declare that delegate field for the output
                  // to compile.
                  valueItems.Add(string.Format("\t\t{{ \"{0}\", {1}.Invoke() }},", columnMapping.ColumnMetaPath, fieldNameForMappingColumn));
                  break;
                case ProcessSchemaParameterValueSource.EntityMapping:
                  entityMappingItems.Add(string.Format("\t\t{{ \"{0}\", \"{1}\" }},", columnMapping.ColumnMetaPath, columnMapping.Value.Value));
                  break;
              }
            }
            // For one constant column "Name" with value "x", the getter reads: return _f ?? ( _f =
            // new EntityColumnMappingValues ( new Dictionary<string, object> { { "Name", "x"}, },
            // new Dictionary<string, string> { })); the trailing commas are legal in collection
            // initializers.
            Collection<string> getterBody = new Collection<string>()
            {
              string.Format("return {0} ?? ( {0} = new EntityColumnMappingValues (", fieldName),
              "\tnew Dictionary<string, object> {"
            };
            CollectionUtilities.AddRange<string>(getterBody, valueItems);
            getterBody.Add("\t}, new Dictionary<string, string> {");
            CollectionUtilities.AddRange<string>(getterBody, entityMappingItems);
            getterBody.Add("\t}));");
            Collection<string> setterBody = new Collection<string>() { fieldName + " = value;" };
            CodeGenerator.FieldToken fieldToken = new CodeGenerator.FieldToken(fieldName, "EntityColumnMappingValues");
            publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + "EntityColumnMappingValues", isOverridden, getterBody, setterBody, fieldToken));
            return;
          }
          else
          {
            // Any other class type is created with its parameterless constructor on first read;
            // this item is built without a setter body.
            publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
            {
              string.Format("return {0} ?? ({0} = new {1}());", fieldName, alias)
            }, new CodeGenerator.FieldToken(fieldName, alias)));
            return;
          }
        }
        else
        {
          // Value types and object get a private field initialized with the constant rendered as a
          // literal; the getter returns the field and the setter assigns it.
          additionalBodyOfSetter = new Collection<string>()
          {
            string.Format("{0} = value;", fieldName)
          };
          CodeGenerator.FieldToken fieldToken = new CodeGenerator.FieldToken(fieldName, alias, visibility: GeneratorTokenVisibility.Private, value: GeneratorUtilities.GenerateValue(parameter.SourceValue.Value, type: parameter.DataValueType.ValueType, tabLevel: 4));
          publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
          {
            string.Format(format, fieldName)
          }, additionalBodyOfSetter, fieldToken));
        }
      }
      // Mapping and script sources store the value behind a Func<T> field, unless the source text
      // is empty.
      if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.Mapping || parameter.SourceValue.Source == ProcessSchemaParameterValueSource.Script)
      {
        // With no source text there is nothing to evaluate, so a plain backing field is emitted,
        // with a getter that returns it and a setter that assigns it.
        if (string.IsNullOrEmpty(parameter.SourceValue.Value))
        {
          CodeGenerator.PropertyCollectionItem propertyCollectionItem = new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
          {
            string.Format(format, fieldName)
          }, new Collection<string>()
          {
            string.Format("{0} = value;", fieldName)
          }, new CodeGenerator.FieldToken(fieldName, alias));
          publicProperties.Add(propertyCollectionItem);
        }
        else
        {
          // The field holds a delegate, not a value. The getter invokes it, first assigning a
          // delegate that returns the type's default value if the field is still null.
          string typeAlias = "Func<" + alias + ">";
          GeneratorTokenVisibility visibility = GeneratorTokenVisibility.Internal;
          string getterFieldName = fieldName;
          string fieldInitializerBody = string.Empty;
          format = "return ({0} ?? ({0} = () => " + GeneratorUtilities.GenerateDefValue(parameter.DataValueType.ValueType) + ")).Invoke();";
          // When FindParameter resolves the parameter, the field turns private and gets an
          // initializer from the mapping code or from the formula converted to code. If no
          // parameter is found, or the code comes back empty, the field keeps no initializer and
          // the default delegate in the getter applies.
          if (this.FindParameter(parameter.UId, parameter.ProcessSchema) != null)
          {
            visibility = GeneratorTokenVisibility.Private;
            string code = parameter.SourceValue.Source != ProcessSchemaParameterValueSource.Mapping ? this.ConvertFormulaTaskBodyToCode(parameter.ProcessSchema, parameter.SourceValue.Value) : this.GenerateParameterValue(parameter.ProcessSchema, parameter);
            if (!string.IsNullOrEmpty(code))
              fieldInitializerBody = "() => {{ return " + code + "; }}";
          }
          // The setter wraps the assigned value in a new delegate, so the next getter call returns
          // that value instead of evaluating the mapping again.
          additionalBodyOfSetter = new Collection<string>()
          {
            string.Format("{0} = () => {{ return value; }};", fieldName)
          };
          CodeGenerator.PropertyCollectionItem collectionItem = new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
          {
            string.Format(format, getterFieldName)
          }, additionalBodyOfSetter, new CodeGenerator.FieldToken(fieldName, typeAlias, visibility))
          {
            FieldInitializerBody = fieldInitializerBody
          };
          publicProperties.Add(collectionItem);
        }
      }
      // The getter asks the system value manager for the value on every read, passing the source
      // value rendered as a Guid, then casts the result to the parameter type; no setter is
      // emitted.
      if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.SystemValue)
      {
        string fieldType = alias;
        CodeGenerator.PropertyCollectionItem propertyCollectionItem = new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
        {
          "var val = UserConnection.SystemValueManager.GetValue(UserConnection, " + GeneratorUtilities.GenerateValue(parameter.SourceValue.Value, type: typeof (Guid)) + ");",
          string.Format(format, string.Format("({0})val", alias))
        }, new CodeGenerator.FieldToken(fieldName, fieldType, visibility: GeneratorTokenVisibility.Private));
        publicProperties.Add(propertyCollectionItem);
      }
      // Same pattern as the system value branch, but the key is rendered as a string and the value
      // is read from SysSettings on each access.
      if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.SystemSetting)
      {
        string fieldType = alias;
        CodeGenerator.PropertyCollectionItem propertyCollectionItem = new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, isOverridden, new Collection<string>()
        {
          "var val = Norlelia.Core.Configuration.SysSettings.GetValue(UserConnection, " + GeneratorUtilities.GenerateValue(parameter.SourceValue.Value, type: typeof (string)) + ");",
          string.Format(format, string.Format("({0})val", alias))
        }, new CodeGenerator.FieldToken(fieldName, fieldType, visibility: GeneratorTokenVisibility.Private));
        publicProperties.Add(propertyCollectionItem);
      }
      if (parameter.SourceValue.Source == ProcessSchemaParameterValueSource.None)
      {
        // This check uses the parameter's IsInherited property rather than the helper used above,
        // and an inherited parameter without a source gets no property.
        if (parameter.IsInherited)
          return;
        // These uninitialized parameters still get getters that create an empty value on first
        // read, so generated code can use them without a null check; this constructor overload
        // takes no isOverridden argument.
        if (valueType == typeof (LocalizableString))
        {
          publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, new Collection<string>()
          {
            string.Format("return {0} ?? ({0} = new {1}());", fieldName, alias)
          }, new Collection<string>()
          {
            string.Format("{0} = value;", fieldName)
          }, new CodeGenerator.FieldToken(fieldName, alias)));
          return;
        }
        if (valueType == typeof (EntityColumnMappingCollection))
        {
          // The declared property type becomes the runtime EntityColumnMappingValues, not the
          // schema-side collection type, and both dictionaries start empty.
          alias = "EntityColumnMappingValues";
          publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, new Collection<string>()
          {
            string.Format("return {0} ?? ( {0} = new EntityColumnMappingValues (", fieldName),
            "\tnew Dictionary<string, object>(),",
            "\tnew Dictionary<string, string>()));"
          }, new Collection<string>()
          {
            string.Format("{0} = value;", fieldName)
          }, new CodeGenerator.FieldToken(fieldName, alias)));
          return;
        }
        if (valueType == typeof (Entity))
        {
          // Unlike the constant branch, this Entity is created without a schema assignment.
          publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, new Collection<string>()
          {
            string.Format("return {0} ?? ({0} = new Entity(UserConnection));", fieldName)
          }, new Collection<string>()
          {
            string.Format("{0} = value;", fieldName)
          }, new CodeGenerator.FieldToken(fieldName, alias)));
          return;
        }
        // Any remaining type gets an item built only from the name, the type and a flag, with no
        // getter body or field token from this method.
        publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, prefixVirtual + alias, true));
      }
    }

    /// <summary>
    /// Event fields are named "_" plus the lower-camel-case element name (for example "StartEvent1"
    /// becomes "_startEvent1"). The property type comes from WriteFlowElementPropertyType, and the
    /// getter comes from the shared flow element initializer with no extra members.
    /// </summary>
    private void WriteProcessEventProperties(CodeGeneration.GeneratorContext context, Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaEvent baseEvent, string eventSchemaName = "ProcessFlowElement")
    {
      string name = baseEvent.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      string propertyType = this.WriteFlowElementPropertyType(context, baseEvent, eventSchemaName);
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, propertyType, this.GenerateFlowElementObjectInitializer(baseEvent, fieldName, propertyType, null), new CodeGenerator.FieldToken(fieldName, propertyType)));
    }

    /// <summary>
    /// Parameter initializer generation runs first, then the flow node type is written with the
    /// constructor body for the timer. The emitted getter creates the timer on first read with
    /// UserConnection and this, and wires ExecutedEventHandler to OnExecuted.
    /// </summary>
    private void WriteProcessIntermediateCatchTimerProperties(CodeGeneration.GeneratorContext context, Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaIntermediateCatchTimerEvent timer)
    {
      string name = timer.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      this.GenerateProcessActivityParameterInitializer(timer.ProcessSchema, timer, null);
      string propertyType = this.WriteFlowNodePropertyType(context, timer, this.GenerateProcessActivityConstructorBody(timer, fieldName), "ProcessIntermediateCatchTimerEvent");
      // The doubled braces in the format string produce single braces in the output, for example:
      // return _timer1 ?? ((_timer1) = new T(UserConnection, this) { ExecutedEventHandler =
      // OnExecuted });
      Collection<string> getterBody = new Collection<string>()
      {
        string.Format("return {0} ?? (({0}) = new {1}(UserConnection, this) {{ ExecutedEventHandler = OnExecuted }});", fieldName, propertyType)
      };
      CodeGenerator.FieldToken fieldToken = new CodeGenerator.FieldToken(fieldName, propertyType);
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, propertyType, getterBody, fieldToken));
    }

    /// <summary>
    /// The property type here is the eventSchemaName argument itself rather than a type written for
    /// the element.
    /// </summary>
    private void WriteProcessStartSignalEventProperties(Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaStartSignalEvent startSignalEvent, string eventSchemaName = "ProcessStartSignalEvent")
    {
      string name = startSignalEvent.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, eventSchemaName, this.GenerateProcessActivityObjectInitializer(startSignalEvent, fieldName, eventSchemaName), new CodeGenerator.FieldToken(fieldName, eventSchemaName)));
    }

    private void WriteProcessThrowEventProperties(CodeGeneration.GeneratorContext context, Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaThrowEvent baseEvent, string message, string eventSchemaName)
    {
      string name = baseEvent.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      string propertyType = this.WriteFlowElementPropertyType(context, baseEvent, eventSchemaName);
      // The message is inserted between quotes as-is, with no escaping. It is followed by a comma
      // so that ThrowToBase can follow; when ThrowToBase is not added, the comma is left trailing,
      // which an object initializer accepts.
      Collection<string> initializerList = new Collection<string>()
      {
        "\tMessage = \"" + message + "\","
      };
      // ThrowToBase is emitted only when true, as the lowercase C# literal "true"; false is left
      // to the type's default.
      if (baseEvent.ThrowToBase)
        initializerList.Add("\tThrowToBase = " + baseEvent.ThrowToBase.ToString(CultureInfo.InvariantCulture).ToLower());
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, propertyType, this.GenerateFlowElementObjectInitializer(baseEvent, fieldName, propertyType, initializerList), new CodeGenerator.FieldToken(fieldName, propertyType)));
    }

    private void WriteProcessIntermediateCatchMessageEventProperties(CodeGeneration.GeneratorContext context, Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaIntermediateCatchMessageEvent catchEvent)
    {
      string eventSchemaName = "ProcessIntermediateCatchMessageEvent";
      string name = catchEvent.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      string propertyType = this.WriteFlowElementPropertyType(context, catchEvent, eventSchemaName);
      // Only one member is set here, so the Message line carries no trailing comma.
      Collection<string> initializerList = new Collection<string>()
      {
        "\tMessage = \"" + catchEvent.Message + "\""
      };
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, propertyType, this.GenerateFlowElementObjectInitializer(catchEvent, fieldName, propertyType, initializerList), new CodeGenerator.FieldToken(fieldName, propertyType)));
    }

    private void WriteProcessParallelGateway(CodeGeneration.GeneratorContext context, Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaParallelGateway gateway)
    {
      string name = gateway.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      Collection<string> initializerList = new Collection<string>();
      // Lists the source element names of every incoming flow; with incomings from "A" and "B" the
      // text is: PreviousFlowElements = new Collection<string> { "A", "B", }. With no incomings it
      // is "{ }".
      StringBuilder stringBuilder = new StringBuilder("PreviousFlowElements = new Collection<string> {");
      foreach (ProcessSchemaSequenceFlow incoming in gateway.Incomings)
        stringBuilder.Append(" \"" + incoming.SourceRef.Name + "\",");
      stringBuilder.Append(" }");
      initializerList.Add(stringBuilder.ToString());
      // The constructor body built from that list is passed to WriteParallelGatewayPropertyType,
      // and the getter then follows the same lazy construction and OnExecuted wiring as the timer.
      Collection<string> bodyOfInitializeGateway = this.GenerateProcessActivityConstructorBody(gateway, fieldName, initializerList, "ProcessParallelGateway");
      string propertyType = this.WriteParallelGatewayPropertyType(context, gateway, bodyOfInitializeGateway);
      Collection<string> getterBody = new Collection<string>()
      {
        string.Format("return {0} ?? (({0}) = new {1}(UserConnection, this) {{ ExecutedEventHandler = OnExecuted }});", fieldName, propertyType)
      };
      CodeGenerator.FieldToken fieldToken = new CodeGenerator.FieldToken(fieldName, propertyType);
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, propertyType, getterBody, fieldToken));
    }

    private void WriteProcessExclusiveEventBasedGateway(Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaGateway gateway)
    {
      string name = gateway.Name;
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(name);
      Collection<string> initializerList = new Collection<string>();
      // Lists the target names of the outgoing flows, the events this gateway can wait on, in the
      // same format as the parallel gateway's incoming list.
      StringBuilder stringBuilder = new StringBuilder("Events = new Collection<string> {");
      foreach (ProcessSchemaSequenceFlow outgoing in gateway.Outgoings)
        stringBuilder.Append(" \"" + outgoing.TargetRef.Name + "\",");
      stringBuilder.Append(" }");
      initializerList.Add(stringBuilder.ToString());
      Collection<string> getterBody = this.GenerateFlowElementObjectInitializer(gateway, fieldName, "ProcessExclusiveEventBasedGateway", initializerList);
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(name, "ProcessExclusiveEventBasedGateway", getterBody, new CodeGenerator.FieldToken(fieldName, "ProcessExclusiveEventBasedGateway")));
    }

    /// <summary>
    /// levelTabs is appended after each embedded newline so that continuation lines line up with
    /// the surrounding generated code.
    /// </summary>
    private void WriteProcessDecisionalGateway(Collection<CodeGenerator.PropertyCollectionItem> publicProperties, ProcessSchemaDecisionalGateway gateway, string levelTabs)
    {
      Collection<string> initializerList = new Collection<string>();
      StringBuilder questionBuilder = new StringBuilder("\tQuestion = new LocalizableString(Storage, Schema.GetResourceManagerName(),");
      questionBuilder.Append("\n");
      questionBuilder.Append(levelTabs);
      questionBuilder.Append("\t\t\t\"");
      questionBuilder.Append(gateway.Question.ResourceItemName);
      questionBuilder.Append("\")");
      initializerList.Add(questionBuilder.ToString());
      StringBuilder decisionRequiredBuilder = new StringBuilder("\tIsDecisionRequired = ");
      decisionRequiredBuilder.Append(gateway.IsDecisionRequired.ToString(CultureInfo.InvariantCulture).ToLower());
      initializerList.Add(decisionRequiredBuilder.ToString());
      StringBuilder branchingModeBuilder = new StringBuilder("\tBranchingMode = GatewayBranchingMode.");
      // Enum.GetName returns null for a value with no named member, and appending null adds
      // nothing, so the text would end at "GatewayBranchingMode.".
      branchingModeBuilder.Append(Enum.GetName(gateway.BranchingMode.GetType(), gateway.BranchingMode));
      initializerList.Add(branchingModeBuilder.ToString());
      StringBuilder decisionModeBuilder = new StringBuilder("\tDecisionMode = GetewayDecisionSelectionMode.");
      decisionModeBuilder.Append(Enum.GetName(gateway.DecisionMode.GetType(), gateway.DecisionMode));
      initializerList.Add(decisionModeBuilder.ToString());
      // Adds a no-op ShowUserDecisionDialog handler to the generated initializer.
      initializerList.Add("\tShowUserDecisionDialog = (processId, gatewayName) => {}");
      // Removes every "Schema" from the runtime type name, so ProcessSchemaDecisionalGateway
      // becomes ProcessDecisionalGateway.
      string typeName = gateway.GetType().Name.Replace("Schema", string.Empty);
      string fieldName = "_" + Norlelia.Common.StringUtilities.ToLowerCamelCase(gateway.Name);
      Collection<string> getterBody = this.GenerateFlowElementObjectInitializer(gateway, fieldName, typeName, initializerList);
      CodeGenerator.FieldToken fieldToken = new CodeGenerator.FieldToken(fieldName, typeName);
      publicProperties.Add(new CodeGenerator.PropertyCollectionItem(gateway.Name, typeName, getterBody, fieldToken));
    }

    private string CreateBranchingDecisionPropertyInitializer(ICollection<BranchingDecision> decisions, string propertyName, string levelTabs)
    {
      // Reserves about 256 characters per decision plus one block for the header and closing, to
      // limit buffer growth.
      StringBuilder stringBuilder = new StringBuilder(256 * (decisions.Count + 1));
      stringBuilder.Append("\t");
      stringBuilder.Append(propertyName);
      stringBuilder.Append(" = new BranchingDecisionCollection() {");
      foreach (BranchingDecision decision in (IEnumerable<BranchingDecision>) decisions)
      {
        // A comma goes before each decision after the first: only a finished decision leaves '}'
        // as the last character, while the header ends in '{'.
        if (stringBuilder[stringBuilder.Length - 1] == '}')
          stringBuilder.Append(",");
        stringBuilder.Append("\n");
        stringBuilder.Append(levelTabs);
        stringBuilder.Append("\t\t\tnew BranchingDecision() {");
        stringBuilder.Append("\n");
        stringBuilder.Append(levelTabs);
        stringBuilder.Append("\t\t\t\tUId = ");
        stringBuilder.Append(GeneratorUtilities.GenerateValue(decision.UId));
        stringBuilder.Append(",\n");
        stringBuilder.Append(levelTabs);
        stringBuilder.Append("\t\t\t\tName = \"");
        stringBuilder.Append(decision.Name);
        stringBuilder.Append("\"");
        // Caption is written only when it has a value, and DefChecked only when true. One decision
        // with neither gives: new BranchingDecision() { UId = ..., Name = "N" }.
        if (decision.Caption.HasValue)
        {
          stringBuilder.Append(",\n");
          stringBuilder.Append(levelTabs);
          stringBuilder.Append("\t\t\t\tCaption = new LocalizableString(Storage, Schema.GetResourceManagerName(),");
          stringBuilder.Append("\n");
          stringBuilder.Append(levelTabs);
          stringBuilder.Append("\t\t\t\t\t\"");
          stringBuilder.Append(decision.Caption.ResourceItemName);
          stringBuilder.Append("\")");
        }
        if (decision.DefChecked)
        {
          stringBuilder.Append(",\n");
          stringBuilder.Append(levelTabs);
          stringBuilder.Append("\t\t\t\tDefChecked = ");
          stringBuilder.Append(decision.DefChecked.ToString(CultureInfo.InvariantCulture).ToLower());
        }
        stringBuilder.Append("\n");
        stringBuilder.Append(levelTabs);
        stringBuilder.Append("\t\t\t}");
      }
      // An empty collection still yields a valid initializer: the header directly followed by a
      // newline, levelTabs and "\t\t}".
      stringBuilder.Append("\n");
      stringBuilder.Append(levelTabs);
      stringBuilder.Append("\t\t}");
      return stringBuilder.ToString();
    }

    private string CreateSelectedResultsPropertyInitializer(ProcessSchemaConditionalFlow conditionalFlow, string levelTabs)
    {
      // Joins the selected-results initializer lines with a newline plus two tabs and levelTabs,
      // so each line after the first is indented to the caller's level.
      return Norlelia.Common.CollectionUtilities.GetItemsString<string>(this.GenerateProcessActivitiesSelectedResultsInitializer(conditionalFlow), "\n\t\t" + levelTabs);
    }
  }
}
