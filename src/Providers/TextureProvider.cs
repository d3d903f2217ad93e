using App.Widgets;
using App.Windows;
using Forms;
using db;

namespace Providers
{
	/// <summary>
	/// The game's widget classes that live outside App.Widgets, each under the name its GetTypeName
	/// returns. TextureCatalog asks it for the class of a widget a layout names; the App.Widgets
	/// classes come from the catalogue's DefaultTexture.
	/// </summary>
	public class TextureProvider : Components2.Registry<Widget>
	{
		public TextureProvider()
			: base("textures")
		{
			RegisterType<CarrierModule>(StringTable.pae(74462));
			RegisterType<Forms.HintPanel>(StringTable.pae(55586));
			RegisterType<JournalPanel>(StringTable.pae(55308));
		}
	}
}
