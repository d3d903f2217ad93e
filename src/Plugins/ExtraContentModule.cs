using App.Modules;
using Compatibility;
using Components;
using Serialization2;
using Serialization3;

namespace Plugins
{
/// <summary>
/// The module for file type suport.
/// </summary>
public class ExtraContentModule : ModuleBase
{
	/// <summary>
	/// The module name constant.
	/// </summary>
	public const string KitIdentifier = "SpecialKit";

	/// <summary>
	/// Initializes a new instance of the <see cref="ExtraContentModule"/> class.
	/// </summary>
	public ExtraContentModule()
	{
	}

	/// <summary>
	/// Gets the module name.
	/// </summary>
	/// 
	/// <returns>
	/// The module name.
	/// </returns>
	public override string GetName()
	{
		return KitIdentifier;
	}

	/// <summary>
	/// Called when this module gets initialized.
	/// </summary>
	/// 
	/// <param name="theManager">The module manager.</param>
	public override void RegisterHandlers(ModuleCollection theManager)
	{
		// The base registration runs first so that anything the base sets up exists before the
		// checker and loader are installed.
		base.RegisterHandlers(theManager);
		// file factory support
		TypeCompatibility.instance.SetChecker(new TypeCompatibilityChecker());
		// The loader is keyed by the "xml" extension constant, so files with that extension are
		// routed to it.
		FormatRegistry.Instance.Register(new XmlDataLoader(XmlDataLoader.XmlFormatName));
	}

	/// <summary>
	/// Called when this module gets shutdown.
	/// </summary>
	public override void ReleaseResources()
	{
		base.ReleaseResources();
	}
}
}
