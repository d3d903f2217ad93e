/*
 * Ties a bar form to a scene object so that a progress bar, a skip button and a help button follow
 * that object's scripted playback. ShowFor opens the window and hands the avatar to AttachActor,
 * which keeps it only if it is a ScriptNode and reads its playback position to set the bar, the
 * skip button's visibility and the fader's starting point. OnUpdate advances the Fader on each
 * frame. The fader's Updated event copies its progress into the bar and the actor's time, and its
 * Stopped event calls ResetPanel to show the finished state. These fader events reach the panel
 * only after Expose has subscribed them. Buttons are found by key and hooked in WireChildEvents
 * and unhooked in Dispose, and their clicks run named scripts on the actor.
 */
using Components;
using Containers;
using Geometry;
using Serialization;
using App.Widgets;
using Serialization2;
using Data2;
using db;
using App.Drawing;
using ProgressBar = App.Widgets.ProgressBar;

namespace App.Windows
{
    /// <summary>
    /// Bar shown while a scripted character plays, with progress, a skip button and a help button
    /// that call into the character's script.
    /// </summary>
    public class SkipPanel : FormWidget
    {
        public const string ElementName = "SkipPanel";

        public const string SkipChildName = "Skip";
        public const string HelpChildName = "Help";

        /// <summary>
        /// This progress bar shows fader progress from 0 to 1 and is hidden once that progress
        /// reaches 1.
        /// </summary>
        protected ProgressBar Background;
        protected ButtonControl SkipButton;
        protected ButtonControl HelpButton;

        /// <summary>
        /// Only AttachActor sets this field, and it stays null when the avatar is not a ScriptNode,
        /// so every use of it is guarded.
        /// </summary>
        protected ScriptNode Actor;
        /// <summary>
        /// GetAnchorPosition returns the extent of this frame, which HelpPanel.Display uses to
        /// place its hint.
        /// </summary>
        protected Frame Anchor;

        /// <summary>
        /// The fader is created with the panel and disposed with it, and it drives both the bar's
        /// progress and the final reset.
        /// </summary>
        protected Fader Fader = new Fader();
        
        private static readonly AttributeNameTable AttributeNames;

        public SkipPanel()
        {
        }
        
        public override string GetFormSubtype()
        {
            return StringTable.pae(73668);
        }

        public override void Dispose()
        {
            base.Dispose();
            Background = null;
            // Click handlers are removed before the references are cleared, so disposed panels
            // stop receiving clicks.
            if (null != SkipButton)
            {
                SkipButton.Clicked -= OnSkipClicked;
                SkipButton = null;
            }
            if (null != HelpButton)
            {
                HelpButton.Clicked -= OnHelpClicked;
                HelpButton = null;
            }
            Actor = null;
            #region
            Fader.Dispose();
            #endregion
        }

        public override void Expose()
        {
            base.Expose();
            #region
            // The fader is exposed before its two events are subscribed.
            Fader.Expose();

            // Updated feeds each progress step to the bar and the actor, and Stopped leads to
            // ResetPanel.
            Fader.Updated += OnFadeProgress;
            Fader.Stopped += OnFadeFinished;
            #endregion
        }

        public override ICopyable Clone()
        {
            return new SkipPanel().Copy(this);
        }

        protected override void WireChildEvents(Widget child)
        {
            string controlName;
            base.WireChildEvents(child);
            #region
            controlName = child.GetKey();
            if (null != controlName)
            {
                if (controlName == StringTable.pae(73690))
                {
                    // If the keyed child is not a ProgressBar, the cast leaves Background null and
                    // all bar updates are skipped.
                    Background = child as ProgressBar;
                }
                else if (controlName == StringTable.pae(73718))
                {
                    // The click handler is attached here only when the cast succeeds, which
                    // matches the null check Dispose uses before detaching it.
                    SkipButton = child as ButtonControl;
                    if (null != SkipButton)
                        SkipButton.Clicked += OnSkipClicked;
                }
                else if (controlName == StringTable.pae(73742))
                {
                    HelpButton = child as ButtonControl;
                    if (null != HelpButton)
                        HelpButton.Clicked += OnHelpClicked;
                }
                else if (controlName == StringTable.pae(73766))
                {
                    Anchor = child as Frame;
                }
            }
            #endregion
        }

        protected override void OnUpdate(float dt)
        {
            base.OnUpdate(dt);
            #region
            // The fader advances only when frames are updated, so the bar, the actor's time and
            // the final reset all wait on OnUpdate.
            Fader.Update(dt);
            #endregion
        }
        
        public override string GetAttributeName(int index)
        {
            if (index >= 16 && index < 17)
                return AttributeNames.GetName(index - 16);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            // A count of 17 covers base indices 0 to 15 and this class's reserved entry at index
            // 16.
            return 17;
        }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            var type = (SkipPanelAttribute)index;
            #region
            if (type == SkipPanelAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            var type = (SkipPanelAttribute)index;
            #region
            if (type == SkipPanelAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(int index)
        {
            var type = (SkipPanelAttribute)index;
            #region
            if (type == SkipPanelAttribute.Reserved)
            {
                return true;
            }
            #endregion
            return base.IsDefaultAttribute(index);
        }
        
        /// <summary>
        /// The result is Size.Zero when no anchor frame was wired.
        /// </summary>
        public Size GetAnchorPosition()
        {
            if (null != Anchor)
                return Anchor.Extent();
            return Size.Zero;
        }

        /// <summary>
        /// Returns the panel to its finished state: the bar is full and hidden, skip is visible and
        /// the character is offset at 1.
        /// </summary>
        public void ResetPanel()
        {
            // OnFadeFinished also calls ResetPanel, so this method runs both when the fade ends
            // and when it is called directly.
            Fader.Stop();
            if (null != Background)
            {
                Background.AssignValue(1f);
                Background.Visible = false;
            }

            if (null != SkipButton)
            {
                SkipButton.Visible = true;
            }
            
            // The character's time is set only when a ScriptNode is attached through AttachActor.
            if (null != Actor)
                Actor.GoToTime(1f, false);
        }
        
        /// <summary>
        /// Only a Click acts, and it runs one named script on the actor with no arguments; nothing
        /// happens while no actor is attached.
        /// </summary>
        protected void OnSkipClicked(ButtonControl button, ButtonEventKind kind, DragArgs args)
        {
            if (kind == ButtonEventKind.Click)
            {
                if (null != Actor)
                {
                    Actor.ScriptModule.RunScript(Actor, StringTable.pae(73780), new object[0]);
                }
            }
        }

        /// <summary>
        /// This works like OnSkipClicked, except that it runs a different named script on the
        /// actor.
        /// </summary>
        protected void OnHelpClicked(ButtonControl button, ButtonEventKind kind, DragArgs args)
        {
            if (kind == ButtonEventKind.Click)
            {
                if (null != Actor)
                {
                    Actor.ScriptModule.RunScript(Actor, StringTable.pae(73792), new object[0]);
                }
            }
        }
        
        protected void OnFadeProgress(Fader fader)
        {
            // The same value goes to the bar and to the actor, so both stay in step. For example,
            // progress 0.5 fills half the bar and moves the actor to time 0.5.
            float progress = fader.GetProgress();
            
            if (null != Background)
            {
                Background.AssignValue(progress);
            }
            
            // The character, when attached, goes to the time given by the progress the bar shows.
            if (null != Actor)
                Actor.GoToTime(progress, false);
        }
        
        protected void OnFadeFinished(Fader fader)
        {
            // Ending the fade always lands on the full state at 1, whatever the last progress
            // value was.
            ResetPanel();
        }

        /// <summary>
        /// Progress is taken from the character's playback, with 1 meaning finished: the bar shows
        /// only below 1 and skip only at 1 or above.
        /// </summary>
        public void AttachActor(SceneObject avatar, float time)
        {
            // A non-ScriptNode avatar leaves Actor null, and nothing else is updated.
            Actor = avatar as ScriptNode;
            if (null != Actor)
            {
                // The playback position is converted to a float and used directly as progress,
                // with 1 meaning finished.
                float progress = Actor.GetPlayback().Position().ToSingle();
                
                // The fader is started only inside this check, so without a progress bar this
                // method does not start it.
                if (null != Background)
                {
                    Background.AssignValue(progress);
                    // For example, progress 0.4 shows the bar, while progress 1 hides it.
                    Background.Visible = progress < 1f;
                    // The fader starts already partly elapsed; for example time 4 and progress
                    // 0.25 start it at 1, leaving 3 to run.
                    Fader.PlayFrom(time, progress * time);
                }

                if (null != SkipButton)
                {
                    // The skip button's visibility is the opposite of the bar's: it shows only
                    // once progress is 1 or more.
                    SkipButton.Visible = progress >= 1f;
                }
            }
        }

        public static SkipPanel ShowFor(SceneObject avatar, float time)
        {
            // OpenWindow returns null when the window cannot be opened, and then no actor is
            // attached.
            PageModule tag = WindowManager.Instance.OpenWindow<SkipPanel>(StringTable.pae(73804));
            if (null == tag)
            {
                return null;
            }
            // A direct cast is used, so a form of another type raises InvalidCastException instead
            // of returning null.
            var instance = (SkipPanel)tag.Form;
            // The time argument becomes the fader's total duration in AttachActor.
            instance.AttachActor(avatar, time);
            return instance;
        }

        public static void HidePanel()
        {
            WindowManager.Instance.CloseWindow(StringTable.pae(73826));
        }

        static SkipPanel()
        {
            // The single name sits at local index 0, and GetAttributeName maps index 16 to it.
            AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(73848) });
        }
    }
}
