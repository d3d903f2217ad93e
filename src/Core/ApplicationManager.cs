using App.FileSystem;
using App.Modules;
using Components;
using Core2;
using Elements;
using Element = Elements.Element;

namespace Core
{
    /// <summary>
    /// Thie main routine.
    /// </summary>
    public class ApplicationManager
    {
        /// <summary>
        /// The product name.
        /// </summary>
        protected string productName;

        /// <summary>
        /// The version.
        /// </summary>
        protected string version;

        /// <summary>
        /// The main module.
        /// </summary>
        protected IPlatformService module;

        /// <summary>
        /// The main renderer.
        /// </summary>
        protected ShapeRenderer renderer;

        /// <summary>
        /// The arguments.
        /// </summary>
        protected string[] arguments;

        /// <summary>
        /// The data path.
        /// </summary>
        protected string dataPath;

        /// <summary>
        /// The persistent path.
        /// </summary>
        protected string persistentPath;

        /// <summary>
        /// The started handlers.
        /// </summary>
        protected ManagerEventHandler startedHandler;

        /// <summary>
        /// The stopped handlers.
        /// </summary>
        protected ManagerEventHandler stoppedHandler;

        /// <summary>
        /// The updating handlers.
        /// </summary>
        protected FrameEventHandler updatingHandler;

        /// <summary>
        /// The late updating handlers.
        /// </summary>
        protected FrameEventHandler lateUpdatingHandler;

        /// <summary>
        /// The rendering handlers.
        /// </summary>
        protected RenderEventHandler renderingHandler;

        /// <summary>
        /// The exit requested handlers.
        /// </summary>
        protected CancelEventHandler exitRequestedHandler;

        /// <summary>
        /// Whether paused.
        /// </summary>
        protected bool isPaused;

        /// <summary>
        /// The configuration.
        /// </summary>
        protected Element config;

        /// <summary>
        /// The singleton.
        /// </summary>
        public static readonly ApplicationManager Instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationManager"/> class.
        /// </summary>
        protected ApplicationManager()
        {
            productName = string.Empty;
            version = string.Empty;
            dataPath = string.Empty;
            persistentPath = string.Empty;
        }

        /// <summary>
        /// Gets or sets the name of the product.
        /// </summary>
        /// 
        /// <value>
        /// The name of the product.
        /// </value>
        public string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// 
        /// <value>
        /// The version.
        /// </value>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// 
        /// <value>
        /// The main module.
        /// </value>
        public IPlatformService Module
        {
            get { return module; }
        }

        /// <summary>
        /// Gets the main renderer.
        /// </summary>
        /// 
        /// <returns>
        /// The main renderer.
        /// </returns>
        public ShapeRenderer GetRenderer()
        {
            return renderer;
        }

        /// <summary>
        /// Gets the command arguments.
        /// </summary>
        /// 
        /// <returns>
        /// The command arguments.
        /// </returns>
        public string[] GetCommandArguments()
        {
            return arguments;
        }

        #region Events

        /// <summary>
        /// Called when started.
        /// </summary>
        public event ManagerEventHandler Started
        {
            // Removing before adding means a handler added twice is called only once.
            add { startedHandler -= value; startedHandler += value; }
            remove { startedHandler -= value; }
        }

        /// <summary>
        /// Called when stopped.
        /// </summary>
        public event ManagerEventHandler Stopped
        {
            add { stoppedHandler -= value; stoppedHandler += value; }
            remove { stoppedHandler -= value; }
        }

        /// <summary>
        /// Called when a frame has been updated.
        /// </summary>
        public event FrameEventHandler Updating
        {
            add { updatingHandler -= value; updatingHandler += value; }
            remove { updatingHandler -= value; }
        }

        /// <summary>
        /// Called when a frame has been late updated.
        /// </summary>
        public event FrameEventHandler LateUpdating
        {
            add { lateUpdatingHandler -= value; lateUpdatingHandler += value; }
            remove { lateUpdatingHandler -= value; }
        }

        /// <summary>
        /// Called when the main rendering is performed.
        /// </summary>
        public event RenderEventHandler Rendering
        {
            add { renderingHandler -= value; renderingHandler += value; }
            remove { renderingHandler -= value; }
        }

        /// <summary>
        /// Called when the application is asked to exit.
        /// </summary>
        public event CancelEventHandler ExitRequested
        {
            add { exitRequestedHandler -= value; exitRequestedHandler += value; }
            remove { exitRequestedHandler -= value; }
        }
        #endregion

        /// <summary>
        /// Gets the persistent path.
        /// </summary>
        /// 
        /// <returns>
        /// The persistent path.
        /// </returns>
        public string GetPersistentPath()
        {
            return persistentPath;
        }

        /// <summary>
        /// Sets the persistent path.
        /// </summary>
        /// 
        /// <param name="thePath">The path.</param>
        public void SetPersistentPath(string thePath)
        {
            // Both path setters convert to forward slashes, so the stored paths may differ from
            // the raw input.
            persistentPath = PathUtil.ToForwardSlashes(thePath);
        }

        /// <summary>
        /// Gets the data path.
        /// </summary>
        /// 
        /// <returns>
        /// The data path.
        /// </returns>
        public string GetDataPath()
        {
            return dataPath;
        }

        /// <summary>
        /// Sets the data path.
        /// </summary>
        /// 
        /// <param name="thePath">The path.</param>
        public void SetDataPath(string thePath)
        {
            dataPath = PathUtil.ToForwardSlashes(thePath);
        }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// 
        /// <returns>
        /// The arguments.
        /// </returns>
        public string[] GetArguments()
        {
            return arguments;
        }

        /// <summary>
        /// Sets the arguments.
        /// </summary>
        /// 
        /// <param name="theArguments">The arguments.</param>
        public void SetArguments(string[] theArguments)
        {
            arguments = theArguments;
        }

        /// <summary>
        /// Gets the kind of the main module.
        /// </summary>
        /// 
        /// <returns>
        /// The module kind.
        /// </returns>
        public PlatformType GetModuleKind()
        {
            if (module == null)
                return default(PlatformType);

            return module.GetPlatformType();
        }

        /// <summary>
        /// Gets the name of the main module.
        /// </summary>
        /// 
        /// <returns>
        /// The name.
        /// </returns>
        public string GetModuleName()
        {
            if (module == null)
                return string.Empty;

            return module.GetLanguageCode();
        }

        /// <summary>
        /// Query if paused.
        /// </summary>
        /// 
        /// <returns>
        /// true if paused, false if not.
        /// </returns>
        public bool IsPaused()
        {
            return isPaused;
        }

        /// <summary>
        /// Sets whether paused.
        /// </summary>
        /// 
        /// <param name="thePaused">true to pause.</param>
        public void SetPaused(bool thePaused)
        {
            isPaused = thePaused;
        }

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// 
        /// <returns>
        /// The configuration.
        /// </returns>
        public Element GetConfig()
        {
            return config;
        }

        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// 
        /// <param name="theConfig">The configuration.</param>
        public void SetConfig(Element theConfig)
        {
            config = theConfig;
        }

        /// <summary>
        /// Sets the main renderer.
        /// </summary>
        /// 
        /// <param name="theRenderer">The renderer.</param>
        public void SetRenderer(ShapeRenderer theRenderer)
        {
            renderer = theRenderer;
        }

        /// <summary>
        /// Sets the main module.
        /// </summary>
        /// 
        /// <param name="theModule">The module.</param>
        public void SetModule(IPlatformService theModule)
        {
            module = theModule;
        }

        #region Methods

        /// <summary>
        /// Executes the started action.
        /// </summary>
        public void Start()
        {
            // Modules are initialized before the renderer is attached and before start handlers
            // run, so handlers see ready modules.
            ModuleCollection.Instance.InitializeModules();
            if (renderer != null)
                renderer.Attach();
            if (startedHandler != null)
                startedHandler(this);
        }

        /// <summary>
        /// Executes the stopped action.
        /// </summary>
        public void Stop()
        {
            // Stop handlers run first, while modules and renderer are still alive; the renderer is
            // disposed last.
            if (stoppedHandler != null)
                stoppedHandler(this);
            ModuleCollection.Instance.ShutdownModules();
            if (renderer != null)
                renderer.Dispose();
        }

        /// <summary>
        /// Executes the updated action.
        /// </summary>
        /// 
        /// <param name="dt">The dt.</param>
        public void Update(float dt)
        {
            ModuleCollection.Instance.UpdateModules(dt);
            if (updatingHandler != null)
                updatingHandler(this, dt);
        }

        /// <summary>
        /// Executes the late updated action.
        /// </summary>
        /// 
        /// <param name="dt">The dt.</param>
        public void LateUpdate(float dt)
        {
            ModuleCollection.Instance.LateUpdateModules(dt);
            if (lateUpdatingHandler != null)
                lateUpdatingHandler(this, dt);
        }

        /// <summary>
        /// Executes the rendered action.
        /// </summary>
        public void Render()
        {
            // Nothing is drawn in a frame where the surface cannot be applied.
            if (renderer != null && renderer.ApplySurface())
            {
                ModuleCollection.Instance.DrawModules(renderer);
                if (renderingHandler != null)
                    renderingHandler(this, renderer);
                // The begin-draw call comes after all module and handler drawing.
                renderer.OnBeginDraw();
            }
        }

        /// <summary>
        /// Query if the application may exit.
        /// </summary>
        /// 
        /// <returns>
        /// true if no handler cancelled, false if cancelled.
        /// </returns>
        public bool CanExit()
        {
            bool cancel = false;
            if (exitRequestedHandler != null)
                exitRequestedHandler(this, ref cancel);
            return !cancel;
        }

        /// <summary>
        /// Tries to exit.
        /// </summary>
        /// 
        /// <remarks>
        /// The default behaviour is "YES - EXIT" and users can register for the ExitRequested event
        /// instead of answering the query method directly.
        /// </remarks>
        /// 
        /// <returns>
        /// true if it succeeds, false if it fails.
        /// </returns>
        public bool TryExit()
        {
            if (!CanExit())
                return false;
            // Exit is allowed whether or not there is a main module to unload.
            TryUnloadModule();
            return true;
        }

        /// <summary>
        /// Tries to unload the main module.
        /// </summary>
        /// 
        /// <returns>
        /// true if a module was unloaded, false if there is none.
        /// </returns>
        public bool TryUnloadModule()
        {
            bool hasModule = !(module == null);
            if (hasModule)
                module.Quit();
            return hasModule;
        }

        /// <summary>
        /// Validates the path.
        /// </summary>
        /// 
        /// <param name="thePath">The path.</param>
        /// 
        /// <returns>
        /// true if valid, false if not.
        /// </returns>
        public bool ValidatePath(string thePath)
        {
            return true;
        }
        #endregion

        static ApplicationManager()
        {
            // The static constructor creates the single instance once, before first use; the
            // constructor is protected to keep it that way.
            Instance = new ApplicationManager();
        }

        /// <summary>
        /// The render event's delegate.
        /// </summary>
        /// 
        /// <param name="theManager">The manager.</param>
        /// <param name="theRenderer">The renderer.</param>
        public delegate void RenderEventHandler(ApplicationManager theManager, ShapeRenderer theRenderer);

        /// <summary>
        /// The event's delegate.
        /// </summary>
        /// 
        /// <param name="theManager">The manager.</param>
        public delegate void ManagerEventHandler(ApplicationManager theManager);

        /// <summary>
        /// The update event's delegate.
        /// </summary>
        /// 
        /// <param name="theManager">The manager.</param>
        /// <param name="theDelta">The delta.</param>
        public delegate void FrameEventHandler(ApplicationManager theManager, float theDelta);

        /// <summary>
        /// The exit request event's delegate.
        /// </summary>
        /// 
        /// <param name="theManager">The manager.</param>
        /// <param name="theCancel">true to cancel.</param>
        public delegate void CancelEventHandler(ApplicationManager theManager, ref bool theCancel);
    }
}
