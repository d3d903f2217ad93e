/*
 * Keeps the program's open windows as PageModules in one linked list whose last entry is the
 * topmost. FindWindowAt hit-tests from the last entry down, RefreshAll draws from the first entry
 * up, and GetWindowAt counts index 0 from the last entry. OpenWindow loads a window's form by name
 * and appends it, and every close goes through CloseNode. ActiveWindow, the window under the
 * pointer, is re-resolved lazily: moves and list changes call MarkDirty, and ResolveActive, run
 * from UpdateAll or BeginDrag, does the hit test. Press and release go to windows recorded at
 * press time, while scroll, key and character input go to FocusedWindow.
 */
using System;
using System.Collections.Generic;

namespace App.Widgets
{
    using Geometry = global::Geometry;
    using Input = global::Input;
    public class WindowManager
    {
        protected Geometry.Size CurrentSize;
        /// <summary>
        /// Stacking order, with the first entry at the bottom and the last on top. OpenWindow
        /// appends, so newer windows sit above older ones unless MoveWindowBefore reorders them.
        /// </summary>
        protected LinkedList<PageModule> Windows;
        /// <summary>
        /// The window found under CurrentLocation by the last ResolveActive, or null. It gets
        /// OnEnterPosition and OnLeavePosition when it changes.
        /// </summary>
        protected PageModule ActiveWindow;
        /// <summary>
        /// Receives scroll, pointer, key and character input. It is changed only through
        /// SetFocusedWindow, which calls the leave and enter hooks.
        /// </summary>
        protected PageModule FocusedWindow;
        /// <summary>
        /// The window that took the press in BeginDrag. While it is set, SetLocation sends moves to
        /// it instead of ActiveWindow. CancelDrag clears it.
        /// </summary>
        protected PageModule DragWindow;
        /// <summary>
        /// The window that gets the release in EndDrag. It is set at press only when no earlier
        /// press is still pending.
        /// </summary>
        protected PageModule PreviousWindow;
        protected string BasePath;
        protected string ThemePath;
        protected Geometry.Point CurrentLocation;
        protected WindowChangedHandler WindowsChanged;
        /// <summary>
        /// Set by MarkDirty and cleared by ResolveActive, so the hit test runs once per batch of
        /// changes rather than on every move.
        /// </summary>
        protected bool IsDirty;

        protected WindowManager()
            : base()
        {
            CurrentSize = Geometry.Size.Zero;
            Windows = new LinkedList<PageModule>();
            BasePath = string.Empty;
            ThemePath = string.Empty;
            CurrentLocation = Geometry.Point.Zero;
            ActiveWindow = null;
            FocusedWindow = null;
        }

        /// <summary>
        /// The constructor is protected, so this single static instance is the manager the shown
        /// code uses.
        /// </summary>
        public static readonly WindowManager Instance = new WindowManager();

        public string GetBasePath()
        {
            return BasePath;
        }

        public void SetBasePath(string path)
        {
            BasePath = path;
        }

        public string GetThemePath()
        {
            return ThemePath;
        }

        public void SetThemePath(string path)
        {
            ThemePath = path;
        }

        public Geometry.Size GetCurrentSize()
        {
            return CurrentSize;
        }

        public void SetCurrentSize(Geometry.Size size)
        {
            // Only a real size change re-applies the display mode to each window. It also marks
            // the manager dirty, so the next ResolveActive runs the hit test again.
            if (CurrentSize != size)
            {
                CurrentSize = size;
                for (LinkedListNode<PageModule> node = Windows.First;
                     node != null;
                     node = node.Next)
                {
                    node.Value.SetDisplayMode(CurrentSize);
                }
                MarkDirty();
            }
        }

        public bool HasActiveWindow()
        {
            return !(ActiveWindow == null);
        }

        public Widget GetActiveForm()
        {
            if (ActiveWindow == null)
            {
                return null;
            }
            // Returns the active window's focused widget, not its form; null when no window is
            // under the pointer.
            return ActiveWindow.GetFocusedWidget();
        }

        public PageModule GetActiveWindow()
        {
            return ActiveWindow;
        }

        public WindowChangedHandler GetChangedHandler()
        {
            return WindowsChanged;
        }

        public void SetChangedHandler(WindowChangedHandler handler)
        {
            WindowsChanged = handler;
        }

        public void MarkDirty()
        {
            IsDirty = true;
        }

        public void PreviewScale(
            float deltaTime
            )
        {
            // Both tick methods walk from the top window down, the reverse of the drawing order in
            // RefreshAll.
            for (LinkedListNode<PageModule> node = Windows.Last;
                 node != null;
                 node = node.Previous)
            {
                node.Value.TickFixedUpdate(deltaTime);
            }
        }

        public void ApplyScale(
            float deltaTime
            )
        {
            for (LinkedListNode<PageModule> node = Windows.Last;
                 node != null;
                 node = node.Previous)
            {
                node.Value.TickUpdate(deltaTime);
            }
        }

        public void UpdateAll()
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                node.Value.Flush();
            }
            // Every window is flushed before the active window is resolved. ResolveActive does
            // nothing here unless something marked the manager dirty.
            ResolveActive(false);
        }

        protected void ResolveActive(bool force)
        {
            if (!IsDirty && !force)
            {
                return;
            }
            IsDirty = false;
            PageModule hit = null;
            hit = FindWindowAt(CurrentLocation);
            // Example: the pointer moves from window A onto window B. A gets OnLeavePosition, B
            // gets OnEnterPosition, then ActiveChanged is raised. If the pointer is still over A,
            // nothing is called.
            if (ActiveWindow != hit)
            {
                PageModule previous = ActiveWindow;
                if (previous != null)
                {
                    previous.OnLeavePosition(CurrentLocation);
                }
                ActiveWindow = hit;
                if (hit != null)
                {
                    hit.OnEnterPosition(CurrentLocation);
                }
                if (WindowsChanged != null)
                {
                    WindowsChanged(this, WindowEvent.ActiveChanged);
                }
            }
        }

        public void RefreshAll(
            Core2.ShapeRenderer renderer
            )
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                node.Value.Draw(renderer);
            }
        }

        public void SetLocation(Geometry.Point location)
        {
            CurrentLocation = location;
            MarkDirty();
            // The active window is not re-resolved here. Moves go to the window that was active
            // before, or only to DragWindow while a drag is on.
            if (ActiveWindow != null && DragWindow == null)
            {
                ActiveWindow.OnPositionChanged(CurrentLocation);
            }
            if (DragWindow != null)
            {
                DragWindow.OnPositionChanged(CurrentLocation);
            }
        }

        public void BeginDrag(
            Input.PointerEvent pointerEvent,
            Geometry.Point location
            )
        {
            if (CurrentLocation != location)
            {
                CurrentLocation = location;
                MarkDirty();
            }
            // Resolving first makes the press land on the window under the given location, even if
            // no UpdateAll ran since the last move.
            ResolveActive(false);
            // An existing PreviousWindow is kept, so a second press before the release does not
            // redirect that release.
            if (PreviousWindow == null)
            {
                PreviousWindow = ActiveWindow;
            }
            // A drag already in progress keeps its window, and the new press is not forwarded.
            if (ActiveWindow != null && DragWindow == null)
            {
                DragWindow = ActiveWindow;
                ActiveWindow.OnMouseDown(pointerEvent, location);
            }
        }

        public void EndDrag(
            Input.PointerEvent pointerEvent,
            Geometry.Point location,
            int button
            )
        {
            if (PreviousWindow != null)
            {
                // The release goes to the window recorded at press time, even if the pointer is
                // now over another window.
                PreviousWindow.OnMouseUp(pointerEvent, location, button);
            }
            PreviousWindow = null;
        }

        public void CancelDrag(
            Input.PointerEvent pointerEvent,
            Geometry.Point location
            )
        {
            // The location changes without MarkDirty, so the active window is not re-resolved
            // until something else marks the manager dirty.
            CurrentLocation = location;
            if (DragWindow != null)
            {
                DragWindow.OnDragEnd(pointerEvent, location);
                DragWindow = null;
            }
        }

        public void ScrollFocused(float delta)
        {
            if (FocusedWindow != null)
            {
                FocusedWindow.OnScroll(delta);
            }
        }

        public void HandlePointerDown(Input.PointerEvent pointerEvent)
        {
            // With no focused window, this input and the inputs in the methods below are dropped.
            if (FocusedWindow != null)
            {
                FocusedWindow.OnKeyDown(pointerEvent);
            }
        }

        public void HandlePointerUp(Input.PointerEvent pointerEvent)
        {
            if (FocusedWindow != null)
            {
                FocusedWindow.OnKeyUp(pointerEvent);
            }
        }

        public void HandlePointerMove(Input.PointerEvent pointerEvent)
        {
            if (FocusedWindow != null)
            {
                FocusedWindow.OnMouseWheel(pointerEvent);
            }
        }

        public void HandleKeyPress(char character)
        {
            if (FocusedWindow != null)
            {
                FocusedWindow.OnCharInput(character);
            }
        }

        public void InvalidateAll(uint flags)
        {
            // The helper holds the flags, so its Invalidate method can be handed to ForEachWindow
            // as an Action<PageModule>.
            InvalidateHelper helper = new InvalidateHelper();
            helper.theInvalidFlags = flags;
            ForEachWindow(helper.Invalidate);
        }

        private sealed class InvalidateHelper
        {
            public uint theInvalidFlags;

            public void Invalidate(PageModule theModule)
            {
                theModule.InvalidateDescendants(theInvalidFlags);
            }
        }

        public PageModule FindWindow(string name)
        {
            string baseName = name;
            // Everything from the first '?' on is treated as a query and ignored when matching.
            // "Inventory?tab=2" finds the window described as "Inventory". The bottom-most match
            // wins, and a null name throws at IndexOf.
            int queryIndex = name.IndexOf('?');
            if (queryIndex >= 0)
            {
                baseName = name.Substring(0, queryIndex);
            }
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                if (node.Value.GetDescription() == baseName)
                {
                    return node.Value;
                }
            }
            return null;
        }

        protected LinkedListNode<PageModule> FindNode(PageModule module)
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                if (node.Value == module)
                {
                    return node;
                }
            }
            return null;
        }

        protected LinkedListNode<PageModule> FindNode(FormWidget form)
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                if (node.Value.Form == form)
                {
                    return node;
                }
            }
            return null;
        }

        public bool ContainsWindow(PageModule module)
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                if (node.Value == module)
                {
                    return true;
                }
            }
            return false;
        }

        public bool ContainsForm(FormWidget form)
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                if (node.Value.Form == form)
                {
                    return true;
                }
            }
            return false;
        }

        public PageModule FindWindow(Predicate<FormWidget> thePredicate)
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                if (thePredicate(node.Value.Form))
                {
                    return node.Value;
                }
            }
            return null;
        }

        public FormWidget GetLastForm()
        {
            // The last entry's form, which is the top window; null when no window is open.
            if (Windows.Last == null || Windows.Last.Value == null)
            {
                return null;
            }
            return Windows.Last.Value.Form;
        }

        public PageModule GetLastVisibleWindow()
        {
            for (LinkedListNode<PageModule> node = Windows.Last;
                 node != null;
                 node = node.Previous)
            {
                // Returns the topmost window that is not disabled; disabled windows, such as those
                // opened through OpenUnique, are skipped.
                if (!node.Value.GetIsDisabled())
                {
                    return node.Value;
                }
            }
            return null;
        }

        public PageModule GetFirstWindow()
        {
            if (Windows.First == null || Windows.First.Value == null)
            {
                return null;
            }
            return Windows.First.Value;
        }

        public void MoveWindowBefore(
            PageModule target,
            PageModule module
            )
        {
            // Both windows must be in the list, or nothing moves. Afterwards the module sits
            // directly below the target: it is drawn before the target and hit-tested after it.
            LinkedListNode<PageModule> moved = FindNode(module);
            if (moved == null)
            {
                return;
            }
            LinkedListNode<PageModule> anchor = FindNode(target);
            if (anchor == null)
            {
                return;
            }
            Windows.Remove(moved);
            Windows.AddBefore(anchor, moved);
        }

        public TForm FindForm<TForm>() where TForm : FormWidget
        {
            for (LinkedListNode<PageModule> node = Windows.First;
                 node != null;
                 node = node.Next)
            {
                // Returns the bottom-most form of the type, or null when none is open.
                TForm form = node.Value.Form as TForm;
                if (form != null)
                {
                    return form;
                }
            }
            return default(TForm);
        }

        public PageModule GetWindowAt(int index)
        {
            // Counts from the top. With windows [A, B, C] and C last, index 0 gives C, index 2
            // gives A and index 3 gives null. A negative index gives C because the loop never
            // runs.
            LinkedListNode<PageModule> node = Windows.Last;
            for (int position = 0; node != null && position < index; node = node.Previous,
                 position++)
            {
            }
            if (node != null)
            {
                return node.Value;
            }
            return null;
        }

        public int IndexOfWindow(PageModule module)
        {
            // The inverse of GetWindowAt, counted from the top; -1 when the module is not in the
            // list.
            int index = 0;
            for (LinkedListNode<PageModule> node = Windows.Last;
                 node != null;
                 node = node.Previous)
            {
                if (node.Value == module)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public TForm OpenForm<TForm>(
            string name
            ) where TForm : FormWidget
        {
            // These overloads fill in false and never allow duplicates. An open window with the
            // same base name is returned, and its Form is cast; the result is null if that form is
            // not a TForm.
            return OpenForm<TForm>(name, false, false, false);
        }

        public TForm OpenForm<TForm>(
            string name,
            bool locked
            ) where TForm : FormWidget
        {
            return OpenForm<TForm>(name, locked, false, false);
        }

        public TForm OpenForm<TForm>(
            string name,
            bool locked,
            bool disabled
            ) where TForm : FormWidget
        {
            return OpenForm<TForm>(name, locked, disabled, false);
        }

        public TForm OpenForm<TForm>(
            string name,
            bool locked,
            bool disabled,
            bool silent
            ) where TForm : FormWidget
        {
            PageModule module = OpenWindow<TForm>(name, false, locked, disabled, silent);
            if (module == null)
            {
                return default(TForm);
            }
            return module.Form as TForm;
        }

        public PageModule OpenWindow<TForm>(
            string name
            ) where TForm : FormWidget
        {
            return OpenWindow<TForm>(name, false, false, false, false);
        }

        public PageModule OpenWindow<TForm>(
            string name,
            bool locked
            ) where TForm : FormWidget
        {
            return OpenWindow<TForm>(name, false, locked, false, false);
        }

        public PageModule OpenWindow<TForm>(
            string name,
            bool locked,
            bool disabled
            ) where TForm : FormWidget
        {
            return OpenWindow<TForm>(name, false, locked, disabled, false);
        }

        public PageModule OpenWindow<TForm>(
            string name,
            bool allowDuplicate,
            bool locked,
            bool disabled,
            bool silent
            ) where TForm : FormWidget
        {
            // While the application is paused, nothing opens and null is returned.
            if (Core.ApplicationManager.Instance.IsPaused())
            {
                return null;
            }

            string baseName = name;
            int queryIndex = name.IndexOf('?');
            if (queryIndex >= 0)
            {
                baseName = name.Substring(0, queryIndex);
            }

            string windowName = baseName;
            PageModule module = FindWindow(windowName);
            // An existing window is returned as it is, without applying the query attributes. With
            // allowDuplicate a numbered name is made instead, such as "Inventory_0".
            if (module != null)
            {
                if (!allowDuplicate)
                {
                    return module;
                }
                windowName = MakeUniqueName(baseName);
            }
            // Opening a non-disabled window first closes every disabled one, including pickers
            // opened through OpenUnique. Opening a disabled window leaves them alone.
            if (!disabled)
            {
                CloseHidden();
            }

            Resources.ResourceManager.Instance.LoadByTags(new string[] { baseName });
            ViewCollection view;
            module = new PageModule();
            module.SetDescription(windowName);
            module.SetIsLocked(locked);
            module.SetIsDisabled(disabled);
            module.SetScene(this);
            module.OnPositionChanged(CurrentLocation);
            // The text after '?' goes to ApplyQueryAttributes; "Inventory?tab=2" passes "tab=2".
            if (queryIndex >= 0)
            {
                module.ApplyQueryAttributes(name.Substring(queryIndex + 1));
            }
            // A registered view supplies the form alias and its current view file. Otherwise the
            // form is loaded from "<baseName>.xml"; either path is resolved under BasePath.
            view = ViewRegistry.Instance.GetView(baseName);
            if (view != null)
            {
                if (!module.ReplaceForm<TForm>(
                        view.GetAlias(),
                        System.IO.Path.Combine(BasePath, view.FindCurrentView())
                        )
                    )
                {
                    // On a load failure, null is returned before the module is added to the list
                    // or any event is raised.
                    return null;
                }
            }
            else if (!module.ReplaceForm<TForm>(
                    baseName,
                    System.IO.Path.Combine(BasePath, string.Format("{0}.xml", baseName))
                    )
                )
            {
                return null;
            }
            module.SetDisplayMode(CurrentSize);
            // A locked window clears the active and focused windows. Because FindWindowAt stops at
            // a locked window, the windows below it stop being hit-tested.
            if (locked)
            {
                if (ActiveWindow != null)
                {
                    ActiveWindow.OnLeavePosition(CurrentLocation);
                    ActiveWindow = null;
                }
                if (FocusedWindow != null)
                {
                    SetFocusedWindow(null);
                }
            }
            // Appended last, so the new window is the topmost.
            Windows.AddLast(module);
            module.RaiseEnterEvent();
            if (module.Form.Solid())
            {
                module.SetPressedWidget(module.Form);
            }
            // Silent suppresses only the update event; Opened is still raised.
            if (!silent)
            {
                module.RaiseUpdateEvent();
            }
            MarkDirty();
            if (WindowsChanged != null)
            {
                WindowsChanged(this, WindowEvent.Opened);
            }
            return module;
        }

        public bool CloseWindow(string name)
        {
            // An unknown name gives a null module, and CloseWindow then returns false.
            PageModule module = FindWindow(name);
            return CloseWindow(module);
        }

        public bool CloseForm(FormWidget form)
        {
            LinkedListNode<PageModule> node = FindNode(form);
            if (node == null)
            {
                return false;
            }
            return CloseWindow(node.Value);
        }

        public bool CloseWindow(PageModule module)
        {
            if (module == null || !ContainsWindow(module))
            {
                return false;
            }
            LinkedListNode<PageModule> node = FindNode(module);
            // Closing a non-disabled window first closes all disabled windows; closing a disabled
            // one leaves the others open.
            if (!node.Value.GetIsDisabled())
            {
                CloseHidden();
            }
            CloseNode(node);
            return true;
        }

        protected bool CloseNode(LinkedListNode<PageModule> theNode)
        {
            if (theNode == null || theNode.Value == null)
            {
                return false;
            }
            PageModule module = theNode.Value;
            // Focus is read before ReleaseWindow clears it.
            bool wasFocused = (FocusedWindow != null && theNode.Value.GetIsFocused());
            ReleaseWindow(theNode.Value);
            // Read before removal: the window just below the list's last entry. If the closed
            // window had focus, that window's form becomes its pressed widget.
            PageModule next = (Windows.Last.Previous != null ? Windows.Last.Previous.Value : null);
            if (wasFocused && next != null)
            {
                next.SetPressedWidget(next.Form);
            }
            // The node is removed before RaiseExitEvent and Dispose, so exit handlers no longer
            // find the window in the list.
            Windows.Remove(theNode);
            module.RaiseExitEvent();
            module.Dispose();
            MarkDirty();
            if (WindowsChanged != null)
            {
                WindowsChanged(this, WindowEvent.Closed);
            }
            return true;
        }

        public void CloseAllForms<TForm>()
            where TForm : FormWidget
        {
            LinkedListNode<PageModule> node = Windows.First;
            LinkedListNode<PageModule> current = null;
            // The next node is read before closing, because removing the current node from the
            // LinkedList clears its Next.
            while (node != null)
            {
                current = node;
                node = node.Next;
                if (current.Value.Form is TForm)
                {
                    CloseWindow(current.Value);
                }
            }
        }

        public bool CloseAll()
        {
            LinkedListNode<PageModule> node = Windows.First;
            LinkedListNode<PageModule> current = null;
            while (node != null)
            {
                current = node;
                node = node.Next;
                CloseNode(current);
            }
            return true;
        }

        public PageModule OpenUnique<TForm>(
            string name
            )
            where TForm : FormWidget
        {
            // Opens as disabled. It skips CloseHidden, is skipped by GetLastVisibleWindow, and is
            // closed by the next open or close of a non-disabled window. An already open window of
            // that name is returned instead.
            PageModule module = OpenWindow<TForm>(name, false, false, true, false);
            if (module == null)
            {
                return null;
            }
            return module;
        }

        public void CloseHidden()
        {
            LinkedListNode<PageModule> node = Windows.First;
            LinkedListNode<PageModule> current = null;
            while (node != null)
            {
                current = node;
                node = node.Next;
                if (current.Value.GetIsDisabled())
                {
                    CloseNode(current);
                }
            }
        }

        protected PageModule FindWindowAt(Geometry.Point location)
        {
            for (LinkedListNode<PageModule> node = Windows.Last;
                 node != null;
                 node = node.Previous)
            {
                PageModule module = node.Value;
                // Searches from the top down, and the first window with a widget at the location
                // wins. A locked window ends the search, so windows under it are never active.
                if (module.HasWidgetAt(location))
                {
                    return module;
                }
                if (module.GetIsLocked())
                {
                    break;
                }
            }
            return null;
        }

        public void ReleaseWindow(PageModule module)
        {
            if (module == null)
            {
                return;
            }
            // The leave and focus hooks run before the references are cleared, so the module hears
            // it is losing them.
            if (ActiveWindow == module)
            {
                ActiveWindow.OnLeavePosition(CurrentLocation);
                ActiveWindow = null;
            }
            if (FocusedWindow == module)
            {
                SetFocusedWindow(null);
            }
        }

        public bool SetFocusedWindow(
            PageModule module
            )
        {
            // A module that is not in the list returns false and changes nothing. Null clears the
            // focus and returns true.
            if (module != null && !ContainsWindow(module))
            {
                return false;
            }
            if (FocusedWindow != module)
            {
                if (FocusedWindow != null)
                {
                    // The old window gets OnPointerLeave before the new window gets OnFocusEnter.
                    FocusedWindow.OnPointerLeave();
                    FocusedWindow = null;
                }
                FocusedWindow = module;
                if (FocusedWindow != null)
                {
                    FocusedWindow.OnFocusEnter();
                }
            }
            return true;
        }

        public bool SaveWindowState(
            CustomWidget widget
            )
        {
            // The file name is the type name plus ".xml", unless a view is registered, in which
            // case its current view file is used. The path is resolved under ThemePath, not
            // BasePath, and LoadInto's result is returned.
            string fileName = string.Format("{0}.xml", widget.GetTypeName());
            ViewCollection view = ViewRegistry.Instance.LookupView(widget.GetTypeName());
            if (view != null)
            {
                fileName = view.FindCurrentView();
            }
            return Serialization2.FormatRegistry.LoadInto(
                System.IO.Path.Combine(ThemePath, fileName),
                widget.GetChildren(),
                null,
                null);
        }

        public bool ForEachWindow(
            Action<PageModule> theAction)
        {
            LinkedListNode<PageModule> node = Windows.First;
            PageModule module = null;
            while (node != null)
            {
                module = node.Value;
                // The next node is read before the action runs, so the action may close the
                // current window.
                node = node.Next;
                theAction(module);
            }
            return true;
        }

        public string MakeUniqueName(string name)
        {
            string uniqueName = name;
            int counter = 0;
            // Example: with "Inventory" and "Inventory_0" open, this returns "Inventory_1". A name
            // that is free comes back unchanged.
            while (FindWindow(uniqueName) != null)
            {
                uniqueName = string.Format("{0}_{1}", name, counter);
                counter++;
            }
            return uniqueName;
        }
    }
}
