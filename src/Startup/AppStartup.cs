using App.Animation;
using App.FileSystem;
using App.Logging2;
using App.Modules;
using Core;
using Logging;
using Storage;
using Storage.Resources;

namespace Startup
{
/// <summary>
/// The default runtime module.
/// </summary>
public class AppStartup : ModuleBase
{
	/// <summary>
	/// The default module's name.
	/// </summary>
	public const string ProductTitle = "Game";

	private readonly LocalFileSystem fileSystem;
	private readonly ResourceFileSystem resourceFileSystem;
	private readonly SubDirectoryFileSystem persistentFileSystem;
	private readonly SubDirectoryFileSystem dataFileSystem;

	/// <summary>
	/// Initializes a new instance of the <see cref="AppStartup"/> class.
	/// </summary>
	public AppStartup()
	{
		fileSystem = new LocalFileSystem();
		resourceFileSystem = new ResourceFileSystem();
		persistentFileSystem = new SubDirectoryFileSystem(fileSystem);
		dataFileSystem = new SubDirectoryFileSystem(fileSystem);
	}

	/// <summary>
	/// Gets the persistent directory.
	/// </summary>
	/// <returns>The persistent directory.</returns>
	public string GetPersistentDirectory()
	{
		return persistentFileSystem.GetRootPath();
	}

	/// <summary>
	/// Sets the persistent directory.
	/// </summary>
	/// <param name="thePath">The path.</param>
	public void SetPersistentDirectory(string thePath)
	{
		// The manager's path and this file system's root are kept in step; setting only one would
		// leave later lookups through the other pointing at the old folder.
		ApplicationManager.Instance.SetPersistentPath(thePath);
		persistentFileSystem.SetRootPath(thePath);
	}
	
	/// <summary>
	/// Called when this module gets initialized.
	/// </summary>
	/// <param name="theManager">The module manager.</param>
	public override void RegisterHandlers(ModuleCollection theManager)
	{
		// The roots set below follow whatever these calls store.
		ApplicationManager.Instance.SetDataPath(UnityEngine.Application.dataPath);
		ApplicationManager.Instance.SetPersistentPath(UnityEngine.Application.persistentDataPath);
		AnimationPlayer.Instance.SetIsPlaying(true);

		// log writer
		LogSinkRegistry.Instance.AddWriter(db.StringTable.pae(54), new DebugLogWriter());
		ResourceRegistry.Instance.RegisterHandler(db.StringTable.pae(72), fileSystem);
		ResourceRegistry.Instance.RegisterHandler(db.StringTable.pae(84), resourceFileSystem);

		// The root is read back from the manager after the calls above, so it carries the
		// forward-slash form the manager stores rather than the raw Unity path.
		persistentFileSystem.SetRootPath(ApplicationManager.Instance.GetPersistentPath());
		// Both sub-directory systems wrap the same disk file system and differ only in root, so
		// each registered name resolves against its own folder.
		ResourceRegistry.Instance.RegisterHandler("save", persistentFileSystem);
		dataFileSystem.SetRootPath(ApplicationManager.Instance.GetDataPath());
		ResourceRegistry.Instance.RegisterHandler("IoController_OldBundle", dataFileSystem);
	}
	
	/// <summary>
	/// Called when this module gets shutdown.
	/// </summary>
	public override void ReleaseResources()
	{
		base.ReleaseResources();
		// Registered handlers are disposed before the log writers, so anything a handler logs
		// while shutting down still has a writer to reach.
		ResourceRegistry.Instance.DisposeAll();
		LogSinkRegistry.Instance.DisposeWriters();
	}
}
}
