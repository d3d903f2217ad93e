/*
 * Shared registry that creates form widgets by type name from its registered modules, starting
 * with DefaultProfile.
 */
using Catalogs;
using Components2;
using App.Widgets;

namespace Catalogs
{
	public class ProfileCatalog : Components2.ModuleRegistry<App.Widgets.FormWidget>
	{
		public static ProfileCatalog Instance;

		protected ProfileCatalog()
		{
			this.AddModule(new DefaultProfile());
		}

		public override App.Widgets.FormWidget Allocate(string typeName)
		{
			App.Widgets.FormWidget widget = base.Allocate(typeName);
			// No module produced a widget, so a blank FormWidget is returned; this Allocate never
			// returns null.
			if(widget == null)
			{
				return new App.Widgets.FormWidget();
			}
			return widget;
		}

		static ProfileCatalog()
		{
			ProfileCatalog.Instance = new ProfileCatalog();
		}
	}
}
