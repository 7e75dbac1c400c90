/*
 * Resolves the design mode descriptor of DerivedItem, whose attributes add to and override those
 * of BaseItem. Three tests check the result: the properties kept for a usage type with their types
 * and defaults, the map from meta property names to readable names, and setting and getting a
 * value through a descriptor.
 */
namespace Norlelia.Tests.CoreSchemas
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Xunit;

	/// <summary>
	/// The designer descriptor of a class built from its design mode attributes and those of its base class.
	/// </summary>
	public class DesignModeClassResolverTests
	{
		/// <summary>
		/// T1 to T4 are the meta property names the map test looks up. Hidden is marked for no
		/// usage, so the Available descriptor leaves it out while the All descriptor keeps it.
		/// </summary>
		[DesignModeClass(DefNamePrefix = "Item")]
		[DesignModeGroup(Name = "General", Position = 1)]
		[DesignModeProperty(Name = "Caption", Group = "General", Position = 2, MetaPropertyName = "T1")]
		[DesignModeProperty(Name = "Hidden", UsageType = DesignModeUsageType.None, MetaPropertyName = "T3")]
		[DesignModeEvent(Name = "Changed", Group = "General", MetaPropertyName = "T4")]
		public class BaseItem
		{
			public string Caption { get; set; }
			public string Hidden { get; set; }
		}

		/// <summary>
		/// Caption is declared again here with position 3 and IsRequired, and this declaration
		/// wins. Size has position 1, so the resolved order is Size then Caption.
		/// </summary>
		[DesignModeProperty(Name = "Size", Position = 1, DefValue = 3, MetaPropertyName = "T2")]
		[DesignModeProperty(Name = "Caption", Group = "General", Position = 3, IsRequired = true, MetaPropertyName = "T1")]
		public class DerivedItem : BaseItem
		{
			public int Size { get; set; }
		}

		private static DesignModeClassDescriptor Resolve(DesignModeUsageType usageType) =>
			new DesignModeClassResolver().ResolveClass(typeof(DerivedItem), DesignModeItemKind.All, usageType);

		[Fact]
		public void DerivedAttributesOverrideBaseOnesAndItemsOutsideUsageAreLeftOut() {
			DesignModeClassDescriptor descriptor = Resolve(DesignModeUsageType.Available);

			Assert.Equal("Item", descriptor.DefNamePrefix);
			Assert.Equal(new[] { "Size", "Caption" }, descriptor.Properties.Select(property => property.Name));
			DesignModePropertyDescriptor caption = descriptor.Properties.GetByName("Caption");
			Assert.True(caption.IsRequired);
			// Caption and Size carry no type in their attributes; the string property gives String
			// and the int property gives Integer.
			Assert.Equal(PropertyType.String, caption.PropertyType);
			DesignModePropertyDescriptor size = descriptor.Properties.FindByName("Size");
			Assert.Equal(PropertyType.Integer, size.PropertyType);
			// DefValue 3 comes from the attribute on DerivedItem, not from the property, which
			// starts at 0.
			Assert.Equal(3, size.DefValue);
			Assert.Equal("General", Assert.Single(descriptor.Groups).Name);
			Assert.Equal("Changed", Assert.Single(descriptor.Events).Name);
		}

		[Fact]
		public void MetaPropertyNamesMapToReadableNames() {
			DesignModeClassDescriptor descriptor = Resolve(DesignModeUsageType.All);
			var map = new Dictionary<string, DesignModePropertyMapItem>();

			descriptor.GetMetaPropertyNameMap(new DesignModeClassResolver(), map);

			Assert.Equal("Caption", map["T1"].Name);
			Assert.Equal("Size", map["T2"].Name);
			Assert.Equal("Hidden", map["T3"].Name);
			Assert.Equal("Changed", map["T4"].Name);
		}

		[Fact]
		public void PropertyValueIsSetThroughDescriptor() {
			var item = new DerivedItem();
			DesignModePropertyDescriptor size = Resolve(DesignModeUsageType.Available).Properties.GetByName("Size");

			size.SetValue(item, 5);

			Assert.Equal(5, item.Size);
			Assert.Equal(5, size.GetValue(item));
		}
	}
}
