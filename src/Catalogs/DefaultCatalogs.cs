using Components2;
using App.Widgets;

namespace Catalogs
{
	/// <summary>
	/// The widget classes of App.Widgets, each under the name its GetTypeName returns. TextureCatalog
	/// starts with it; the game's own widgets come from the providers added later.
	/// </summary>
	public class DefaultTexture : Registry<Widget>
	{
		public DefaultTexture()
			: base("default")
		{
			RegisterType<AnchoredWidget>(db.StringTable.Lookup(1574));
			RegisterType<CustomWidget>(db.StringTable.pae(40074));
			RegisterType<ImageWidget>(db.StringTable.pae(40110));
			RegisterType<IconWidget>(db.StringTable.pae(40164));
			RegisterType<AnimationTrack>(db.StringTable.Get(42892));
			RegisterType<CheckBox>(db.StringTable.Get(43060));
			RegisterType<Frame>(Frame.FrameName);
			RegisterType<StaticFrame>(StaticFrame.StaticName);
			RegisterType<ButtonControl>(db.StringTable.Get(42924));
			RegisterType<ComboBox>(ComboBox.ComboKey);
			RegisterType<SlotControl>(db.StringTable.Get(44366));
			RegisterType<ListItem>(ListItem.ListItemKey);
			RegisterType<ListViewItem>(db.StringTable.pae(40224));
			RegisterType<PanelElement>(db.StringTable.pae(7082));
			RegisterType<FlowLayout>(db.StringTable.pae(39882));
			RegisterType<LayoutPanel>(db.StringTable.pae(7182));
			RegisterType<ListBox>(db.StringTable.pae(43612));
			RegisterType<ListView>(db.StringTable.Get(40276));
			RegisterType<FillPanel>(FillPanel.FillKey);
			RegisterType<EffectGroup>("emitter");
			RegisterType<ProgressBar>("Slider");
			RegisterType<ValueTween>(ValueTween.Key);
			RegisterType<Slider>(db.StringTable.pae(44324));
			RegisterType<ScrollBar>(db.StringTable.pae(44078));
			RegisterType<SceneWidget>(db.StringTable.Get(40322));
			RegisterType<TextBlock>(db.StringTable.pae(43848));
			RegisterType<RichTextBlock>(db.StringTable.pae(44038));
			RegisterType<TextBox>(TextBox.EditKey);
		}
	}

	/// <summary>
	/// The plain form under its own type name; ProfileCatalog starts with it and the form classes
	/// come from the providers added later.
	/// </summary>
	public class DefaultProfile : Registry<FormWidget>
	{
		public DefaultProfile()
			: base("default")
		{
			RegisterType<FormWidget>(db.StringTable.Lookup(1666));
		}
	}
}
