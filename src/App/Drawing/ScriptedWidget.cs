namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    using Input = global::Input;
    /// <summary>
    /// Image widget that runs named script handlers on its events.
    /// </summary>
    public class ScriptedWidget : ImageWidget, IBoundsProvider, Execution.IScriptable
    {
        /// <summary>
        /// Type name of the scripted widget
        /// </summary>
        public const string ActivatorTypeName = "activator";
        /// <summary>
        /// Container running the scripts
        /// </summary>
        // Created with the widget but added to it only in Expose.
        protected Model.ScriptContainer ScriptHost = new Model.ScriptContainer();
        /// <summary>
        /// Localized text binding
        /// </summary>
        protected App.Widgets.LocalizedText Binding = new App.Widgets.LocalizedText();
        /// <summary>
        /// Handler run when the widget is attached
        /// </summary>
        protected string ShowHandlerName = string.Empty;
        /// <summary>
        /// Handler run when the widget is detached
        /// </summary>
        protected string HideHandlerName = string.Empty;
        /// <summary>
        /// Handler run when the pointer presses the widget
        /// </summary>
        protected string PressHandlerName = string.Empty;
        /// <summary>
        /// Handler run when the pointer releases the widget
        /// </summary>
        protected string ReleaseHandlerName = string.Empty;
        /// <summary>
        /// Handler run when the pointer moves over the pressed widget
        /// </summary>
        protected string DragHandlerName = string.Empty;
        /// <summary>
        /// Attribute names of the widget's member variables
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(35058), db.StringTable.pae(35086), db.StringTable.pae(35124), db.StringTable.pae(35162), db.StringTable.pae(35212), db.StringTable.pae(35258) });
        /// <summary>
        /// Creates a scripted widget.
        /// </summary>
        public ScriptedWidget()
        {
        }
        Geometry.Rect2 IBoundsProvider.GetBounds()
        {
            // Explicit interface member that exposes the widget bounds as a Rect2.
            return (Geometry.Rect2)Bounds;
        }
        /// <summary>
        /// Container running the scripts
        /// </summary>
        protected Model.ScriptContainer Scripting => ScriptHost;
        public Model.ScriptContainer ScriptModule
        {
            get
            {
                return ScriptHost;
            }
        }
        /// <summary>
        /// Localized text binding
        /// </summary>
        public App.Widgets.LocalizedText GetBinding()
        {
            return Binding;
        }
        public string GetShowScript()
        {
            return ShowHandlerName;
        }
        public void SetShowScript(string value)
        {
            // The handler setters do not mark the widget dirty, since handlers affect only
            // scripting, not drawing.
            ShowHandlerName = value;
        }
        public string GetHideScript()
        {
            return HideHandlerName;
        }
        public void SetHideScript(string value)
        {
            HideHandlerName = value;
        }
        public string GetPressScript()
        {
            return PressHandlerName;
        }
        public void SetPressScript(string value)
        {
            PressHandlerName = value;
        }
        public string GetReleaseScript()
        {
            return ReleaseHandlerName;
        }
        public void SetReleaseScript(string value)
        {
            ReleaseHandlerName = value;
        }
        public string GetDragScript()
        {
            return DragHandlerName;
        }
        public void SetDragScript(string value)
        {
            DragHandlerName = value;
        }
        /// <summary>
        /// Get type name.
        /// </summary>
        /// <returns>Type name</returns>
        public override string GetTypeName()
        {
            return db.StringTable.pae(35036);
        }
        /// <summary>
        /// Shut down the widget.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The binding's references are cleared after the base has shut down.
            Binding.ClearReferences();
        }
        /// <summary>
        /// Expose the member variables of the widget.
        /// </summary>
        public override void Expose()
        {
            // The script container is added before the base Expose so it is present while base
            // members are reset.
            Add(ScriptHost);
            base.Expose();
            // Locked and selectable start off; IsDefaultAttribute treats false as the default for
            // attributes 4 and 5 to match.
            LockedFlag.Base = false;
            SelectableFlag.Base = false;
            Binding.ClearText();
            SetShowScript(string.Empty);
            SetHideScript(string.Empty);
            SetPressScript(string.Empty);
            SetReleaseScript(string.Empty);
            SetDragScript(string.Empty);
        }
        /// <summary>
        /// Copy member variables from a matching widget.
        /// </summary>
        /// <param name="srcObject">Matching widget to copy member variables from.</param>
        /// <returns></returns>
        public override Data2.ICopyable Copy(Data2.ICopyable srcObject)
        {
            ScriptedWidget source = srcObject as ScriptedWidget;
            if (source != null)
            {
                // The binding is copied with CopyFrom rather than shared, so the copy has its own
                // binding object.
                Binding.CopyFrom(source.Binding);
                SetShowScript(source.ShowHandlerName);
                SetHideScript(source.HideHandlerName);
                SetPressScript(source.PressHandlerName);
                SetReleaseScript(source.ReleaseHandlerName);
                SetDragScript(source.DragHandlerName);
            }
            return base.Copy(srcObject);
        }
        /// <summary>
        /// Create a new widget and copy member variables.
        /// </summary>
        /// <returns>A new widget instance.</returns>
        public override Data2.ICopyable Clone()
        {
            return new ScriptedWidget().Copy(this);
        }
        /// <summary>
        /// Create the corresponding animation track.
        /// </summary>
        /// <returns>The created animation track.</returns>
        public override Animation.AnimationTrack CreateState()
        {
            return new Animation.TypedAnimationTrack<NamedElement>();
        }
        /// <summary>
        /// Runs the script named by the current key while the sequence plays.
        /// </summary>
        /// <param name="player">Sequence player.</param>
        protected override void OnHostFinished(Animation.SequencePlayer player)
        {
            base.OnHostFinished(player);
            // Scripts run only while the sequence is playing, so seeking while stopped runs no key
            // script.
            if (player.IsPlay)
            {
                NamedElement key = player.CurrentKey() as NamedElement;
                if (key != null)
                {
                    // The current key's name is taken as the name of the script to run.
                    ScriptHost.RunScript(this, key.GetName(), new object[0]);
                }
            }
        }
        public override void OnAttached(SceneObject parent)
        {
            base.OnAttached(parent);
            // Each event runs its handler after the base handling; an empty name is still passed
            // to RunScript.
            ScriptHost.RunScript(this, ShowHandlerName, new object[0]);
        }
        public override void OnDetached(SceneObject parent)
        {
            base.OnDetached(parent);
            ScriptHost.RunScript(this, HideHandlerName, new object[0]);
        }
        public override void OnEngaged(Input.PointerEvent pointer, Geometry.Vector22 position)
        {
            base.OnEngaged(pointer, position);
            ScriptHost.RunScript(this, PressHandlerName, new object[0]);
        }
        public override void OnDisengaged(Input.PointerEvent pointer, Geometry.Vector22 position)
        {
            base.OnDisengaged(pointer, position);
            ScriptHost.RunScript(this, ReleaseHandlerName, new object[0]);
        }
        public override void OnStepped(Input.PointerEvent pointer, Geometry.Vector22 position, int key)
        {
            base.OnStepped(pointer, position, key);
            ScriptHost.RunScript(this, DragHandlerName, new object[0]);
        }
        /// <summary>
        /// Get the member variable index corresponding to the index string.
        /// </summary>
        /// <param name="key">Index of member variable.</param>
        /// <returns>Member variable index.</returns>
        public override int GetAttributeIndex(string key)
        {
            int num = AttributeNames.IndexOf(key);
            if (num >= 0)
            {
                return num + 10;
            }
            return base.GetAttributeIndex(key);
        }
        /// <summary>
        /// Get the member variable name corresponding to the index value.
        /// </summary>
        /// <param name="index">Member variable index.</param>
        /// <returns>Member variable name.</returns>
        public override string GetAttributeName(int index)
        {
            if (index >= 10 && index < 16)
            {
                return AttributeNames.GetName(index - 10);
            }
            return base.GetAttributeName(index);
        }
        /// <summary>
        /// Get number of member variables
        /// </summary>
        /// <returns>Total number of member variables</returns>
        public override int GetAttributeCount()
        {
            return 16;
        }
        /// <summary>
        /// Set the value of the member variable.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <param name="field">Member variable text representation.</param>
        /// <returns>Whether the setting was successful.</returns>
        public override bool SetAttribute(int attribute, Serialization.AttributeReader field)
        {
            switch (attribute)
            {
                case 10:
                    // Index 10 holds the binding key, not a script name.
                    Binding.SetKey(Serialization.ReaderExtensions.ReadString(field));
                    return true;
                case 11:
                    // Handler names are assigned directly, as their setters have no side effect.
                    ShowHandlerName = Serialization.ReaderExtensions.ReadString(field);
                    return true;
                case 12:
                    HideHandlerName = Serialization.ReaderExtensions.ReadString(field);
                    return true;
                case 13:
                    PressHandlerName = Serialization.ReaderExtensions.ReadString(field);
                    return true;
                case 14:
                    ReleaseHandlerName = Serialization.ReaderExtensions.ReadString(field);
                    return true;
                case 15:
                    DragHandlerName = Serialization.ReaderExtensions.ReadString(field);
                    return true;
                default:
                    return base.SetAttribute(attribute, field);
            }
        }
        /// <summary>
        /// Get the value of the member variable.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <param name="field">Member variable text representation.</param>
        /// <returns>Whether the acquisition was successful.</returns>
        public override bool GetAttribute(int attribute, Serialization.AttributeWriter field)
        {
            switch (attribute)
            {
                case 10:
                    field.Write(Binding.GetKey());
                    return true;
                case 11:
                    field.Write(ShowHandlerName);
                    return true;
                case 12:
                    field.Write(HideHandlerName);
                    return true;
                case 13:
                    field.Write(PressHandlerName);
                    return true;
                case 14:
                    field.Write(ReleaseHandlerName);
                    return true;
                case 15:
                    field.Write(DragHandlerName);
                    return true;
                default:
                    return base.GetAttribute(attribute, field);
            }
        }
        /// <summary>
        /// Whether the member variable is a default value.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <returns>true is the default value, false is not the default value.</returns>
        public override bool IsDefaultAttribute(int attribute)
        {
            switch (attribute)
            {
                case 10:
                    return string.IsNullOrEmpty(Binding.GetKey());
                case 11:
                    return string.IsNullOrEmpty(ShowHandlerName);
                case 12:
                    return string.IsNullOrEmpty(HideHandlerName);
                case 13:
                    return string.IsNullOrEmpty(PressHandlerName);
                case 14:
                    return string.IsNullOrEmpty(ReleaseHandlerName);
                case 15:
                    return string.IsNullOrEmpty(DragHandlerName);
                // Attributes 4 and 5 are overridden so that false, the value set in Expose, counts
                // as default for this type.
                case 4:
                    return !LockedFlag.Base;
                case 5:
                    return !SelectableFlag.Base;
                default:
                    return base.IsDefaultAttribute(attribute);
            }
        }
    }
}
