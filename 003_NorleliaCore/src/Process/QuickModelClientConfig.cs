/*
 * Turns a JSON description of a quick process model into plain step objects. The constructor hands
 * the JSON string to DeserializeJsonConfig, which reads the start and end step captions and walks
 * the quickModelSteps array. It builds one QuickModelStep per element and lets ReadConditions
 * attach any XOR branch found under that element. Results accumulate in the lazily created
 * QuickModelSteps list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.DB;

namespace Norlelia.Core.Process {
    public class QuickModelClientConfig {
        #region Fields: Private

        private List<QuickModelStep> _quickModelSteps;

        #endregion

        #region Constructors: Public

        public QuickModelClientConfig(string jsonConfig) {
            DeserializeJsonConfig(jsonConfig);
        }

        #endregion

        #region Properties: Public

        /// <summary>
        /// Created on first read, so the list is never null; every parsed step is added through
        /// this getter.
        /// </summary>
        public List<QuickModelStep> QuickModelSteps => _quickModelSteps
                                    ?? (_quickModelSteps = new List<QuickModelStep>());

        public string StartStepCaption { get; set; }

        public string EndStepCaption { get; set; }

        public Dictionary<Guid, string> ActivityResults { get; set; }

        #endregion

        #region Methods: Private

        /// <summary>
        /// Leaves XorConditionalBranch untouched when the step has no conditions object or no
        /// xorConditions property. Otherwise every entry of xorConditions.conditions becomes an
        /// XorCondition, and the branch takes its else target from elseExecuteFlowElement.
        /// </summary>
        private void ReadConditions(JToken step, QuickModelStep quickModelStep) {
            JObject conditions = step.Value<JObject>("conditions");
            if (conditions == null) {
                return;
            }
            JProperty property = conditions.Property("xorConditions");
            if (property == null || property.Value == null) {
                return;
            }
            JToken value = property.Value;
            List<XorCondition> xorConditions = new List<XorCondition>();
            JArray conds = value.Value<JArray>("conditions");
            foreach (JToken item in conds.Children()) {
                // Guid.Parse throws on a missing or malformed id, so one bad condition stops the
                // whole deserialization.
                var xorCondition = new XorCondition {
                    IfCompletedFlowElementUId = Guid.Parse(item.Value<string>("IfFlowElementCompleted")),
                    ThenExecuteFlowElementUId = Guid.Parse(item.Value<string>("ThenExecuteFlowElement")),
                    CompletedWithResultUId = Guid.Parse(item.Value<string>("CompletedWithResult"))
                };
                xorConditions.Add(xorCondition);
            }
            quickModelStep.XorConditionalBranch = new XorConditionalBranch {
                ElseExecuteFlowElement = Guid.Parse(value.Value<string>("elseExecuteFlowElement")),
                Conditions = xorConditions
            };
        }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Each call appends to QuickModelSteps without clearing it, so calling this again after
        /// construction adds the new steps after the existing ones. The startStep, endStep and
        /// quickModelSteps properties are required, since each is dereferenced without a null
        /// check.
        /// </summary>
        public void DeserializeJsonConfig(string jsonConfig) {
            JObject jsonObject = (JObject)Json.Deserialize(jsonConfig);
            StartStepCaption = jsonObject.Property("startStep").Value.Value<string>("caption");
            EndStepCaption = jsonObject.Property("endStep").Value.Value<string>("caption");
            var stepsArray = (JArray)jsonObject.Property("quickModelSteps").Value;
            foreach (JToken step in stepsArray.Children()) {
                // Steps are kept in array order; Position is copied as given and not used for
                // sorting, and the integer in sysAdminUnitType is cast directly to the enum.
                var quickModelStep = new QuickModelStep {
                    UId = new Guid(step.Value<string>("uid")),
                    Caption = step.Value<string>("caption"),
                    Name = step.Value<string>("name"),
                    Position = step.Value<int>("position"),
                    Type = new Guid(step.Value<string>("type")),
                    Owner = new Guid(step.Value<string>("owner")),
                    OwnerDisplayValue = step.Value<string>("ownerName"),
                    SysAdminUnitType = (SysAdminUnitType)step.Value<int>("sysAdminUnitType")
                };
                Guid id;
                // nextStep and contactId are optional: when either is missing or not a GUID,
                // TryParse fails and the property keeps Guid.Empty.
                if (Guid.TryParse(step.Value<string>("nextStep"), out id)) {
                    quickModelStep.NextStep = id;
                }
                if (Guid.TryParse(step.Value<string>("contactId"), out id)) {
                    quickModelStep.ContactId = id;
                }
                ReadConditions(step, quickModelStep);
                QuickModelSteps.Add(quickModelStep);
            }
        }

        #endregion

    }

    public class QuickModelStep {
        public Guid UId { get; set; }

        public string Name { get; set; }

        public string Caption { get; set; }

        public Guid Type { get; set; }

        public int Position { get; set; }

        public Guid Owner { get; set; }

        public string OwnerDisplayValue { get; set; }

        public SysAdminUnitType SysAdminUnitType { get; set; }

        public Guid ContactId { get; set; }

        public Guid NextStep { get; set; }

        public XorConditionalBranch XorConditionalBranch { get; set; }
    }
}
