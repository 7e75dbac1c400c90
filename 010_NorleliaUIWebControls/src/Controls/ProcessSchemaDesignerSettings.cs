/*
 * Holds the process schema designer's boolean display and behaviour options and moves them to and
 * from a saved profile. The class attributes declare each option for design mode with a group, a
 * position and a default value. The private constants give the short key under which each option
 * is stored. WriteProfileData writes every option under its key after the base class data.
 * ApplyProfileValue handles one entry at a time, matching the reader's current key to the property
 * it sets, so a value only comes back if both methods use the same key.
 */
namespace Norlelia.UI.WebControls.Controls
{
    using System;
    using System.ComponentModel;
    using Common;
    using Core;
    /// <summary>
    /// Settings class for process designer.
    /// </summary>
    [DesignModeProperty(Name = "ShowIncomingLinkAnimation", Group = "Appearance", Position = 1, DefValue = false)]
    [DesignModeProperty(Name="ShowInheritedActivity", DefValue=false, MetaPropertyName="CM1", UsageType = DesignModeUsageType.Client)]
    [DesignModeGroup(Name="Behaviour", Position=1)]
    [DesignModeProperty(Name = "ShowOutgoingLinkAnimation", Group = "Appearance", Position = 2, DefValue = false)]
    [DesignModeProperty(Name="CanMoveItemsByResizedItem", Group="Behaviour", Position=5, DefValue = false)]
    [DesignModeClass(ResourceManager="Norlelia.WebApp")]
    [DesignModeProperty(Name="ShowGrid", Group="Appearance", Position=3, DefValue = false)]
    [DesignModeProperty(Name="ShowOutline", Group="Appearance", Position=4, DefValue = true, MetaPropertyName="CM2")]
    public class ProcessSchemaDesignerSettings : BaseDesignerSettings 
    {
        #region Fields: Private

        /// <summary>
        /// These keys are the names stored in the profile and are shared by the reader and the
        /// writer; renaming one means values saved under the old key are no longer applied.
        /// </summary>
        private const string ShowInheritedActivityPropertyName = "CM1";
        private const string ShowGridPropertyName = "CM3";
        private const string ShowOutgoingLinkAnimationPropertyName = "CM4";
        private const string ShowIncomingLinkAnimationPropertyName = "CM5";
        private const string CanMoveItemsByResizedItemPropertyName = "CM6";
        private const string ShowOutlinePropertyName = "CM2";
        /// <summary>
        /// A fixed value, so UId is the same for every instance of these settings.
        /// </summary>
        private readonly Guid _uid = new Guid("{8A89CD11-E822-4321-A2B9-99C09EE48A69}");
        /// <summary>
        /// Starts as true so the property agrees with its DefaultValue(true) and the attribute's
        /// DefValue = true; the other options are auto-properties and start as false.
        /// </summary>
        private bool _showOutline = true;
    
        #endregion

        #region Constructors: Public

        public ProcessSchemaDesignerSettings() 
        {
            // The caption is looked up as this resource item within this resource manager rather
            // than stored as text.
            CaptionResourceManagerName = "Norlelia.WebApp";
            CaptionResourceItemName = "ProcessSchemaDesignerSettings.Caption";
        }
    
        #endregion

        #region Properties: Public

        public override Guid UId 
        {
            get { return _uid; }
        }
        
        public bool ShowInheritedActivity {
            get;set;
        }

        [DefaultValue(false)]
        public bool ShowGrid { get; set; }

        [DefaultValue(false)]
        public bool ShowOutgoingLinkAnimation { get; set; }

        [DefaultValue(false)]
        public bool ShowIncomingLinkAnimation { get; set; }
        
        [DefaultValue(false)]
        public bool CanMoveItemsByResizedItem { get; set; }
        
        /// <summary>
        /// Backed by an explicit field only so that its initial value can be true.
        /// </summary>
        [DefaultValue(true)]
        public bool ShowOutline 
        {
            get {
                return _showOutline;
            }
            set {
                _showOutline = value;
            } 
        }
        
        #endregion

        #region Methods: Protected

        /// <summary>
        /// The base class sees every entry first, so keys it owns are applied there. Each
        /// recognised key reads one boolean and returns at once. An unrecognised key falls through
        /// the switch and changes no property here.
        /// </summary>
        protected override void ApplyProfileValue(DataReader reader)
        {
            base.ApplyProfileValue(reader);
            switch(reader.CurrentName)
            {
                case ShowInheritedActivityPropertyName:
                    ShowInheritedActivity = reader.GetBoolValue();
                    return;
                case ShowGridPropertyName:
                    ShowGrid = reader.GetBoolValue();
                    return;
                case ShowOutgoingLinkAnimationPropertyName:
                    ShowOutgoingLinkAnimation = reader.GetBoolValue();
                    return;
                case ShowIncomingLinkAnimationPropertyName:
                    ShowIncomingLinkAnimation = reader.GetBoolValue();
                    return;
                case CanMoveItemsByResizedItemPropertyName:
                    CanMoveItemsByResizedItem = reader.GetBoolValue();
                    return;
                case ShowOutlinePropertyName:
                    ShowOutline = reader.GetBoolValue();
                    return;
            }
        }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Base data is written first, then one entry for each of the six options, under the same
        /// keys that ApplyProfileValue matches.
        /// </summary>
        public override void WriteProfileData(DataWriter writer) 
        {
            base.WriteProfileData(writer);
            writer.WriteValue(ShowInheritedActivityPropertyName, ShowInheritedActivity, true);
            writer.WriteValue(ShowGridPropertyName, ShowGrid, false);
            writer.WriteValue(ShowOutgoingLinkAnimationPropertyName, ShowOutgoingLinkAnimation, false);
            writer.WriteValue(ShowIncomingLinkAnimationPropertyName, ShowIncomingLinkAnimation, false);
            writer.WriteValue(CanMoveItemsByResizedItemPropertyName, CanMoveItemsByResizedItem, false);
            writer.WriteValue(ShowOutlinePropertyName, ShowOutline, true);
        }

        #endregion
    }
}
