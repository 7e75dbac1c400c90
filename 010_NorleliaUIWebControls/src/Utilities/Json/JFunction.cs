namespace Norlelia.UI.WebControls.Utilities.Json
{
    using System.ComponentModel;
    using System.Web.UI;

    #region Class: JFunction

    /// <summary>
    /// Provides a framework for building inline/handler functions that can be converted to JSON and passed into 
    /// the Sencha Ext.ss Framework via the startup script.
    /// </summary>
    [ToolboxItem(false)]
    public class JFunction : StateManagedItem
    {
        #region Fields: Private

        private string _fn;
        private string[] _args;
        /// <summary>
        /// Starts empty, so an unset JFunction renders as "function(){}".
        /// </summary>
        private string _handler = string.Empty;

        #endregion

        #region Constructors: Public

        public JFunction()
        {
        }

        public JFunction(string handler)
        {
            Handler = handler;
        }

        public JFunction(string handler, params string[] args)
        {
            Handler = handler;
            Args = args;
        }

        #endregion

        #region Properties: Public

        /// <summary>
        /// Counts as default only while both Handler and Fn are empty; Args and FormatHandler alone
        /// do not make it non-default.
        /// </summary>
        public override bool IsDefault
        {
            get
            {
                return string.IsNullOrEmpty(Handler) && string.IsNullOrEmpty(Fn);
            }
        }

        /// <summary>
        /// The raw JavaScript code to call.
        /// </summary>
        [Description("The raw JavaScript code to call."), NotifyParentProperty(true)]
        public virtual string Fn
        {
            get
            {
                return _fn;
            }
            set
            {
                _fn = value;
            }
        }

        /// <summary>
        /// The JavaScript logic within the function(){} signature.
        /// </summary>
        [NotifyParentProperty(true), Description("The JavaScript logic within the function(){} signature.")]
        public virtual string Handler
        {
            get
            {
                return _handler;
            }
            set
            {
                _handler = value;
            }
        }

        /// <summary>
        /// Custom arguments passed to event handler if Handler property is set.
        /// </summary>
        [TypeConverter(typeof(System.Web.UI.WebControls.StringArrayConverter)), NotifyParentProperty(true), 
        Description("Custom arguments passed to event handler if Handler property is set.")]
        public virtual string[] Args
        {
            get
            {
                return _args;
            }
            set
            {
                _args = value;
            }
        }

        /// <summary>
        ///   If FormatHander=true, then the Handler property will be passed through the string.Format() Method 
        /// and argument placeholders/tokens with be replaced with the argument index value.
        /// </summary>
        [NotifyParentProperty(true),
         Description("If FormatHander=true, then the Handler property will be passed through the string.Format() "
            + "Method and argument placeholders/tokens with be replaced with the "
            + "argument index value.")]
        public virtual bool FormatHandler { get; set; }

        #endregion

        #region Methods: Public

        /// <summary>
        /// Fn wins over everything else and is returned verbatim. Otherwise Args become the
        /// parameter list, e.g. Handler "alert({0})" with Args ["a","b"] renders
        /// "function(a,b){alert({0})}", or "function(a,b){alert(a)}" with FormatHandler.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Fn))
            {
                return this.Fn;
            }
            if (Args != null && Args.Length > 0)
            {
                // FormatHandler is honoured only when Args is non-empty. Literal braces in Handler
                // must then be doubled, and a null Handler throws, because string.Format parses
                // it.
                if (FormatHandler)
                {
                    return "function(" + string.Join(",", Args) + "){" + string.Format(Handler, Args) + "}";
                }

                return "function(" + string.Join(",", Args) + "){" + Handler + "}";
            }

            // Reached when Args is null or empty; a null Handler concatenates as nothing.
            return "function(){" + Handler + "}";
        }

        #endregion
    }

    #endregion
}
