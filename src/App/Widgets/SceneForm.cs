/*
 * Manages one child SceneWidget: loading it by name, saving it, playing and stopping it, and
 * reacting to nodes added inside it. OnChildAdded adopts the child with a fixed key and subscribes
 * to its start, load, stop and element-added events, and OnChildRemoved removes those same
 * handlers. Changing SceneName only sets a dirty flag; the next OnStateUpdate clears the flag and
 * reloads. Buttons in the scene request an asset named by a user attribute looked up on the
 * button, then the scene, then this form. With LoopEnabled set, each completed load schedules
 * playback to restart.
 */
namespace App.Widgets
{
    /// <summary>
    /// 场景表单。用于管理一个场景的生命周期（加载、保存、播放）。
    /// </summary>
    public class SceneForm : FormWidget
    {
        public const string SceneFormName = "SceneForm";

        /// <summary>
        /// Dirty bit set by the SceneName setter and consumed by ApplyPendingUpdate.
        /// </summary>
        private const uint SceneChangedFlag = 0x4000u;

        /// <summary>
        /// 场景名称。
        /// </summary>
        protected string SceneNameValue;

        /// <summary>
        /// 真实的场景实例。
        /// </summary>
        protected SceneWidget Scene;

        /// <summary>
        /// 场景加载完成后重新开始播放。
        /// </summary>
        protected bool LoopEnabled;

        /// <summary>
        /// The single name here maps to index value_count through GetAttributeIndex.
        /// </summary>
        private readonly static Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.Get(24846) });

        public SceneForm()
        {
            this.SceneNameValue = string.Empty;
        }

        public string SceneName
        {
            get
            {
                return this.SceneNameValue;
            }

            // Assigning the current name does nothing. A different name is stored and marks
            // SceneChangedFlag, and the load waits until OnStateUpdate next calls
            // ApplyPendingUpdate.
            set
            {
                if (this.SceneNameValue != value)
                {
                    this.SceneNameValue = value;
                    this.MarkDirty(SceneChangedFlag);
                }
            }
        }

        public override string GetFormSubtype()
        {
            return db.StringTable.Get(24512);
        }

        /// <summary>
        /// base.Dispose runs before the Scene reference is dropped.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.Scene = null;
        }

        /// <summary>
        /// Expose restores LoopEnabled to the value IsDefaultAttribute treats as default. It
        /// empties the name through the field, so no reload is queued.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            this.SceneNameValue = string.Empty;
            this.LoopEnabled = false;
        }

        /// <summary>
        /// Only the scene name is taken from another SceneForm. It is written to the field
        /// directly, so no dirty flag is set and no reload is queued. base.Copy runs for every
        /// source.
        /// </summary>
        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            SceneForm b = a as SceneForm;
            if (b != null)
            {
                this.SceneNameValue = b.SceneNameValue;
            }

            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            return new SceneForm().Copy(this);
        }

        /// <summary>
        /// Loaded gets two handlers, HandleSceneReady and HandleSceneFinished, and both run on each
        /// load. A child with the key that is not a SceneWidget sets Scene to null and hooks
        /// nothing.
        /// </summary>
        public override void OnChildAdded(Elements.SceneNode a)
        {
            base.OnChildAdded(a);
            if (a.GetKey() == db.StringTable.Get(24534))
            {
                this.Scene = a as SceneWidget;
                if (this.Scene != null)
                {
                    this.Scene.Started += this.HandleSceneLoading;
                    this.Scene.Loaded += this.HandleSceneReady;
                    this.Scene.Stopped += this.HandleSceneCleared;
                    this.Scene.Loaded += this.HandleSceneFinished;
                    this.Scene.ElementAdded += this.HandleNodeAdded;
                }
            }
        }


        /// <summary>
        ///  当从一个节点中删除其子节点时调用。
        /// </summary>
        public override void OnChildRemoved(Elements.SceneNode a)
        {
            // Handlers are removed only when the removed child is the current Scene, compared by
            // reference. The five handlers removed are the ones OnChildAdded adds.
            base.OnChildRemoved(a);
            if (this.Scene == a)
            {
                this.Scene.Started -= this.HandleSceneLoading;
                this.Scene.Loaded -= this.HandleSceneReady;
                this.Scene.Stopped -= this.HandleSceneCleared;
                this.Scene.Loaded -= this.HandleSceneFinished;
                this.Scene.ElementAdded -= this.HandleNodeAdded;
            }
        }

        /// <summary>
        /// A non-empty scene name stored as a user attribute on the owning module is loaded at once
        /// through LoadScene, without going through the dirty flag.
        /// </summary>
        public override void OnAttached()
        {
            base.OnAttached();

            string u;
            Elements.Element module = this.Module;
            if (module != null && module.TryGetUserAttribute(db.StringTable.Get(24548), out u)
                && !string.IsNullOrEmpty(u))
            {
                this.LoadScene(u);
            }
        }

        /// <summary>
        /// After the base call, resources tagged with the inner scene's text are unloaded. This is
        /// skipped when there is no Scene or the text is empty.
        /// </summary>
        public override void OpenModuleDocs()
        {
            base.OpenModuleDocs();
            if (this.Scene != null && !string.IsNullOrEmpty(this.Scene.Scene.GetText()))
            {
                Resources.ResourceManager.Instance.UnloadByTags(new string[] { this.Scene.Scene.GetText() });
            }
        }

        /// <summary>
        /// Every added object gets attach and detach handlers. For the three recognised type names,
        /// this form's handler is combined with the node's existing delegate using +, so handlers
        /// already on the node stay in place.
        /// </summary>
        protected virtual void HandleNodeAdded(SceneWidget a, App.Drawing.SceneObject b)
        {
            b.Attached += this.HandleNodeAttached;
            b.Detached += this.HandleNodeDetached;
            string typeName = b.GetTypeName();
            if (typeName == db.StringTable.Get(24570))
            {
                App.Drawing.ButtonWidget node = b as App.Drawing.ButtonWidget;
                node.SetClick(node.GetClick() + this.HandleModeChanged);
            }
            else if (typeName == db.StringTable.Get(24586))
            {
                App.Drawing.TriggerObject node = b as App.Drawing.TriggerObject;
                node.SetHandler(node.GetHandler() + this.HandleTriggerChanged);
            }
            else if (typeName == db.StringTable.Get(24604))
            {
                App.Drawing.Portal node = b as App.Drawing.Portal;
                node.SetTriggered(node.GetTriggered() + this.HandleItemChanged);
            }
        }

        /// <summary>
        /// base.OnStateUpdate runs first, then any pending scene-name change is applied.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            this.ApplyPendingUpdate();
        }

        /// <summary>
        /// Only enabled buttons are handled. The || chain stops at the first lookup that succeeds,
        /// so a value on the button wins over one on the scene, and that wins over one on this
        /// form. If none of the three has the attribute, no asset is requested.
        /// </summary>
        protected virtual void HandleNodeAttached(App.Drawing.SceneObject a, App.Drawing.SceneObject b)
        {
            if (a is App.Drawing.ButtonWidget && a.IsWorldEnabled())
            {
                string text = string.Empty;
                if (a.TryGetUserAttribute(db.StringTable.Get(24620), out text) ||
                    this.Scene.Scene.TryGetUserAttribute(db.StringTable.Get(24644), out text) ||
                    this.TryGetUserAttribute(db.StringTable.Get(24682), out text))
                {
                    Assets.AssetManager.Instance.GetAsset(db.StringTable.Get(24720), text);
                }
            }
        }

        protected virtual void HandleNodeDetached(App.Drawing.SceneObject a, App.Drawing.SceneObject b)
        {
        }

        protected virtual void HandleTriggerChanged(App.Drawing.TriggerObject a, App.Drawing.TriggerEvent b)
        {
        }

        protected virtual void HandleItemChanged(App.Drawing.Portal a, App.Drawing.PortalEvent b)
        {
        }

        /// <summary>
        /// Only Click is handled. It uses the same button, then scene, then form lookup order as
        /// HandleNodeAttached, with its own attribute keys.
        /// </summary>
        protected virtual void HandleModeChanged(App.Drawing.ButtonWidget a, App.Drawing.ButtonEvent b)
        {
            switch (b)
            {
                case App.Drawing.ButtonEvent.Click:
                    string text = string.Empty;
                    if (a.TryGetUserAttribute(db.StringTable.Get(24730), out text) ||
                        this.Scene.Scene.TryGetUserAttribute(db.StringTable.Get(24744), out text) ||
                        this.TryGetUserAttribute(db.StringTable.Get(24772), out text))
                    {
                        Assets.AssetManager.Instance.GetAsset(db.StringTable.Get(24800), text);
                    }

                    break;
            }
        }

        /// <summary>
        ///  返回场景的搜索路径。
        /// </summary>
        public virtual string GetBasePath()
        {
            // Subclasses override this to root the paths built by LoadScene and SaveScene; this
            // class returns an empty string.
            return string.Empty;
        }


        /// <summary>
        ///  打开场景。
        /// </summary>
        public virtual bool LoadScene(string a)
        {
            // Returns false without a Scene or with an empty name. Otherwise the name is formatted
            // into a fixed pattern and joined to GetBasePath.
            if (this.Scene == null || string.IsNullOrEmpty(a))
            {
                return false;
            }

            string text = string.Format(db.StringTable.Get(24810), a);
            string path = App.FileSystem.PathUtil.CombineNormalized(this.GetBasePath(), text);
            // The name is stored before loading and cleared again if Scene.LoadScene fails. It is
            // written to the field rather than the property, so ApplyPendingUpdate does not queue
            // another load.
            this.SceneNameValue = a;
            if (!this.Scene.LoadScene(path))
            {
                this.SceneNameValue = string.Empty;
                return false;
            }

            return true;
        }

        /// <summary>
        ///  保存场景。
        /// </summary>
        public virtual bool SaveScene(string a)
        {
            // With no Scene or an empty name this returns false, so SaveScene() fails while no
            // current name is set.
            if (this.Scene == null || string.IsNullOrEmpty(a))
            {
                return false;
            }

            string text = string.Format(db.StringTable.Get(24828), a);
            string path = this.GetBasePath();
            // The base directory is created, if missing, before the file name is joined onto it.
            if (!App.FileSystem.FileSystemHelper.DirectoryExists(path))
            {

                // 目录不存在创建它
                App.FileSystem.FileSystemHelper.CreateDirectory(path);
            }

            path = App.FileSystem.PathUtil.CombineNormalized(path, text);
            // HasElement saves the scene to this path; the result reports whether it was written.
            if (!this.Scene.HasElement(path))
            {
                return false;
            }

            return true;
        }

        protected virtual void HandleSceneLoading(SceneWidget a, string b)
        {
            if (Presentation.TooltipController.Instance.GetIsShowing())
            {
                Presentation.TooltipController.Instance.Hide();
            }
        }

        /// <summary>
        /// Nothing happens unless LoopEnabled is set. Otherwise UpdateState runs and RestartScene
        /// is handed to the scheduler with Scene as its argument, instead of PlayForward being
        /// called inside the Loaded handler.
        /// </summary>
        protected virtual void HandleSceneReady(SceneWidget a, string b)
        {
            if (this.LoopEnabled)
            {
                this.UpdateState();
                Components.ActionScheduler.Instance.Schedule(this.Scene, SceneForm.RestartScene);
            }
        }

        protected virtual void HandleSceneCleared(SceneWidget a, string b)
        {
        }

        protected virtual void HandleSceneFinished(SceneWidget a, string b)
        {
        }

        /// <summary>
        /// Uses the same scheme as the other forms: a table position plus value_count, or else the
        /// base lookup.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int index = SceneForm.AttributeNames.IndexOf(a);
            if (index >= 0)
            {
                return index + (int)SceneFormAttribute.value_count;
            }

            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            if (a >= (int)SceneFormAttribute.value_count && a < (int)SceneFormAttribute.count)
            {
                return SceneForm.AttributeNames.GetName(a - (int)SceneFormAttribute.value_count);
            }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return (int)SceneFormAttribute.count;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            SceneFormAttribute at = (SceneFormAttribute)a;
            switch (at)
            {
                case SceneFormAttribute.value_reload: this.LoopEnabled = Serialization.ReaderExtensions.ReadBool(b); return true;
                default: return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            SceneFormAttribute at = (SceneFormAttribute)a;
            switch (at)
            {
                case SceneFormAttribute.value_reload: b.Write(this.LoopEnabled); return true;
                default: return base.GetAttribute(a, b);
            }
        }

        public override bool IsDefaultAttribute(int a)
        {
            SceneFormAttribute at = (SceneFormAttribute)a;
            switch (at)
            {
                // The attribute counts as default when LoopEnabled is false, the value Expose
                // sets.
                case SceneFormAttribute.value_reload: return !this.LoopEnabled;
                default: return base.IsDefaultAttribute(a);
            }
        }

        /// <summary>
        ///  场景名称变化后重新打开场景。
        /// </summary>
        protected void ApplyPendingUpdate()
        {
            // The flag is cleared before loading, so each name change leads to one load attempt
            // whether or not it succeeds.
            if (this.IsDirty(SceneChangedFlag))
            {
                this.dirtyFlags &= ~SceneChangedFlag;
                this.LoadCurrentScene();
            }
        }

        /// <summary>
        ///  打开场景。
        /// </summary>
        public bool LoadCurrentScene()
        {
            // With no name, the existing scene is reloaded, and the result is false when there is
            // no Scene. With a name, LoadScene builds the path again.
            if (string.IsNullOrEmpty(this.SceneNameValue))
            {
                return this.Scene != null && this.Scene.ReloadScene();
            }

            return this.LoadScene(this.SceneNameValue);
        }

        /// <summary>
        ///  保存当前场景。
        /// </summary>
        public bool SaveScene()
        {
            return this.SaveScene(this.SceneNameValue);
        }

        /// <summary>
        ///  重新开始播放场景。
        /// </summary>
        public bool PlayScene()
        {
            // Returns false only when no Scene is attached.
            if (this.Scene == null)
            {
                return false;
            }

            this.Scene.PlayForward();
            return true;
        }

        public bool StopScene()
        {
            if (this.Scene == null)
            {
                return false;
            }

            // Stopping halts the scene where it is rather than rewinding it.
            this.Scene.Halt();
            return true;
        }

        /// <summary>
        /// Scheduler callback queued by HandleSceneReady; its argument is the Scene passed when it
        /// was scheduled.
        /// </summary>
        private static void RestartScene(object a)
        {
            (a as SceneWidget).PlayForward();
        }
    }
}
