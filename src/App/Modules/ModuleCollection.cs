/*
 * Holds the program's modules in one shared list and passes lifecycle calls to them in insertion
 * order. A module is added only if no module with its name is present. InitializeModules lets each
 * module register its handlers against this collection. The per-frame methods forward update,
 * fixed-update, late-update and draw calls, and ShutdownModules releases each module's resources
 * and empties the list.
 */
using System;
using System.Collections.Generic;
using Core2;

namespace App.Modules
{
	public class ModuleCollection
	{
		protected List<ModuleBase> modules;

		public static readonly ModuleCollection Instance;

		protected ModuleCollection()
		{
			this.modules = new List<ModuleBase>();
		}

		public bool AddModule(ModuleBase module)
		{
			// Names are unique: a second module whose name is already present is rejected, as is
			// null.
			if (module == null || this.HasModule(module.GetName()))
			{
				return false;
			}
			this.modules.Add(module);
			return true;
		}

		public bool RemoveModule(ModuleBase module)
		{
			return this.modules.Remove(module);
		}

		public ModuleBase FindModule(string name)
		{
			return this.modules.Find((ModuleBase theModule) => theModule.GetName() == name);
		}

		public bool HasModule(string name)
		{
			return !(this.modules.Find((ModuleBase theModule) => theModule.GetName() == name) == null);
		}

		public TModule FindModule<TModule>() where TModule : ModuleBase
        {
            // Returns the first module assignable to TModule, subclasses included, or null.
            return (this.modules.Find(new Predicate<ModuleBase>(IsModuleOfType<TModule>)) as TModule);
        }

		public void InitializeModules()
		{
			foreach (ModuleBase current in this.modules)
			{
				current.RegisterHandlers(this);
			}
		}

		public void ShutdownModules()
		{
			foreach (ModuleBase current in this.modules)
			{
				current.ReleaseResources();
			}
			// After this the collection is empty, so modules must be added again before another
			// initialization.
			this.modules.Clear();
		}

		public void UpdateModules(float deltaTime)
		{
			// These loops enumerate the live list, so adding or removing modules from inside the
			// callbacks makes the enumerator throw on its next MoveNext.
			List<ModuleBase>.Enumerator enumerator = this.modules.GetEnumerator();
			while (enumerator.MoveNext())
			{
				enumerator.Current.Update(deltaTime);
			}
		}

		public void FixedUpdateModules(float timeStep)
		{
			List<ModuleBase>.Enumerator enumerator = this.modules.GetEnumerator();
			while (enumerator.MoveNext())
			{
				enumerator.Current.FixedUpdate(timeStep);
			}
		}

		public void LateUpdateModules(float deltaTime)
		{
			List<ModuleBase>.Enumerator enumerator = this.modules.GetEnumerator();
			while (enumerator.MoveNext())
			{
				enumerator.Current.LateUpdate(deltaTime);
			}
		}

		public void DrawModules(ShapeRenderer renderer)
		{
			if (renderer == null)
			{
				return;
			}
			List<ModuleBase>.Enumerator enumerator = this.modules.GetEnumerator();
			while (enumerator.MoveNext())
			{
				enumerator.Current.Render(renderer);
			}
		}

		private static bool IsModuleOfType<TModule>(ModuleBase module) where TModule : ModuleBase
        {
			return (module as TModule) != null;
		}

		static ModuleCollection()
		{
			ModuleCollection.Instance = new ModuleCollection();
		}
	}
}
