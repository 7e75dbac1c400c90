/*
 * Base class for design-time rules on page controls. Each subclass must say whether a control
 * depends on its parent. By default, children and removal are allowed, there is no design type,
 * and the child limit is zero unless it is set. DependenceCollection is built on first access and
 * filled once through InitializeDependenceCollection, which subclasses override to add their
 * dependences.
 */
using System;
using System.Web.UI;
using Norlelia.Common;
using Norlelia.Core.Entities;
using Action = System.Action;
using Component = System.ComponentModel.Component;

namespace Norlelia.UI.WebControls
{
	public abstract class PageSchemaControlDesigner
	{
		public abstract bool ParentDepended { get; }
		public PageSchemaControlTypeManager PageSchemaControlTypeManager { get; set; }
		public virtual bool AllowAddChildren { get { return true; } }
		public virtual bool IsRemovable { get { return true; } }
		public virtual Type ControlDesignType { get { return null; } }
		private PageSchemaControlTypeDependenceCollection _dependenceCollection;
		public PageSchemaControlTypeDependenceCollection DependenceCollection {
			get {
				if (_dependenceCollection != null) {
					return _dependenceCollection;
				}
				_dependenceCollection = new PageSchemaControlTypeDependenceCollection();
				InitializeDependenceCollection(_dependenceCollection);
				return _dependenceCollection;
			}
		}
		public virtual int ChildControlsLimit { get; set; }
		protected virtual void InitializeDependenceCollection(PageSchemaControlTypeDependenceCollection dependenceCollection) {
		}
	}
}
