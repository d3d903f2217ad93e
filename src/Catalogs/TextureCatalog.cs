/*
 * Shared registry that creates widgets by type name, seeded with DefaultTexture and created once
 * by the static constructor.
 */
using Catalogs;
using Components2;
using App.Widgets;

namespace Catalogs
{
	public class TextureCatalog : Components2.ModuleRegistry<App.Widgets.Widget>
	{
		public static readonly Catalogs.TextureCatalog Instance;

		protected TextureCatalog()
		{
			this.AddModule(new DefaultTexture());
		}

		public override App.Widgets.Widget Allocate(string typeName)
		{
			// Unlike the profile catalog, a miss here yields null.
			App.Widgets.Widget widget = base.Allocate(typeName);
			return widget;
		}

		static TextureCatalog()
		{
			TextureCatalog.Instance = new Catalogs.TextureCatalog();
		}
	}
}
