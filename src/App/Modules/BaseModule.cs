namespace App.Modules
{
	using Input = global::Input;
public class BaseModule : ModuleBase
{
    /// <summary>
    /// The name of this class.
    /// </summary>
    public const string BaseLabel= "Base";


    /// <summary>
    /// Returns the same text as BaseLabel.
    /// </summary>
    public override string GetName()
    {
        return "Base";
    }

	/// <summary>
	/// Called when the application starts.
	/// </summary>
	/// <param name="modules">The module collection</param>
	public override void RegisterHandlers(ModuleCollection modules)
	{
        //factories
        Assets.AssetManager.Instance.AddBundle("Input", new Assets.BehaviourFactoryOne());
        // Both bundles are registered when handlers are registered, before any Update call
        // advances the asset manager.
        Assets.AssetManager.Instance.AddBundle("IO", new Assets.BehaviourFactoryTwo());


	}

	/// <summary>
    /// Called when the application terminates.
    /// </summary>
    public override void ReleaseResources()
    {
        // Assets are prepared before the resource manager unloads everything, matching the order
        // of this shutdown sequence.
        Assets.AssetManager.Instance.PrepareAll();
        Resources.ResourceManager.Instance.UnloadAll();
    }

    /// <summary>
    /// Called at fixed time intervals.
    /// </summary>
    public override void FixedUpdate(float timeStep)
    {
    }

    public override void Update(float timeDelta)
    {
        // Runs in a fixed order each frame: assets, viewport, input, actions, then tasks. Later
        // systems see the state earlier ones produced in the same frame.
        Assets.AssetManager.Instance.Advance(timeDelta);
        Viewport2.DisplayViewport.Instance.Update(timeDelta);
        Input.ModuleHost.Instance.UpdateModule(timeDelta);
        Components.ActionScheduler.Instance.Update(timeDelta);
        Components.TaskScheduler.Instance.Update(timeDelta);
    }

    public override void Render(Core2.ShapeRenderer app)
    {
    }
}
}
