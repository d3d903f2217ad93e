namespace App.Modules
{
    /// <summary>
    /// Module
    /// </summary>
    public class ModuleBase
    {
        /// <summary>
        /// The name of this class.
        /// </summary>
        public const string TypeLabel = "Module";

        /// <summary>
        /// Gets the module name.
        /// </summary>
        public virtual string GetName()
        {
            // Subclasses override this to give each module a distinct name.
            return "Module";
        }

        /// <summary>
        /// Called when the application starts.
        /// </summary>
        /// <param name="modules">The module collection.</param>
        public virtual void RegisterHandlers(ModuleCollection modules)
        {
        }

        /// <summary>
        /// Called if the process terminates.
        /// </summary>
        public virtual void ReleaseResources()
        {
        }

        /// <summary>
        /// Called once per frame.
        /// </summary>
        /// <param name="timeDelta"></param>
        public virtual void Update(float timeDelta)
        {
        }

        /// <summary>
        /// Called at fixed time intervals.
        /// </summary>
        /// <param name="timeStep"></param>
        public virtual void FixedUpdate(float timeStep)
        {
            Preview(timeStep);
        }

        /// <summary>
        /// Called once per frame after every module's Update.
        /// </summary>
        /// <param name="timeDelta"></param>
        public virtual void LateUpdate(float timeDelta)
        {
        }

        /// <summary>
        /// The fixed-step work of a module; the base FixedUpdate runs it.
        /// </summary>
        /// <param name="timeStep"></param>
        public virtual void Preview(float timeStep)
        {
        }

        /// <summary>
        /// Draw content
        /// </summary>
        /// <param name="drawer">Drawer</param>
        public  virtual void Render(Core2.ShapeRenderer drawer)
        {
        }
    }
}
