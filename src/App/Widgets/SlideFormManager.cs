/*
 * Slides pages on and off screen by way of snapshot ImpressForm windows. BeginSlide renders a page
 * into a new ImpressForm window, hides the real page and sets up a pooled SlideMove between an
 * off-screen point and the snapshot's own position. AdvanceMoves drives all listed moves, and
 * their updates reposition the snapshot. Tags link the pieces: a move's tag is the snapshot
 * window, whose tag is the real page, and FindMove and OnMoveCompleted follow that chain. On
 * completion the snapshot is closed, the move returns to the pool, and the real page is closed or
 * shown again.
 */
using System;
using System.Collections.Generic;
using Components;
using Enumerators;
using Geometry;
using Viewport2;

namespace App.Widgets
{
    public partial class SlideFormManager
    {
        public SlideFormManager()
        {
            this.Moves = new LinkedList<SlideMove>();
            this.MovePool = new ObjectPool<SlideMove>(100);
        }

        /// <summary>
        /// Moves that complete remove themselves from the list, so the next node is read before
        /// Advance runs.
        /// </summary>
        public void AdvanceMoves(float interval)
        {
            for (LinkedListNode<SlideMove> linkedListNode = this.Moves.First; linkedListNode != null; )
            {
                LinkedListNode<SlideMove> nextNode = linkedListNode.Next;
                linkedListNode.Value.Advance(interval);
                linkedListNode = nextNode;
            }
        }

        /// <summary>
        /// Returns null only when the snapshot window cannot be opened. The move is added to Moves
        /// but not started, so callers pick its direction with Play, Reverse, Prepare or Complete.
        /// </summary>
        public SlideMove BeginSlide(PageModule form, SlideFormManager.SlidePosition position)
        {
            PageModule page = WindowManager.Instance.OpenWindow<ImpressForm>("ImpressForm", true, true, false, false);
            if (page == null)
            {
                return null;
            }
            ((ImpressForm)page.Form).LoadDocument(form);
            // The real page stays hidden from here on; OnMoveCompleted is what shows it again or
            // closes it.
            form.Form.Visible = false;
            page.SetTag(form);
            SlideMove move = this.MovePool.Take();
            move.SetTag(page);
            // The target is the snapshot's position right after opening, read before the window is
            // moved off screen below.
            move.SetToPosition((Vector22)page.Form.Position());
            move.SetSpeed(0.5f);
            move.Updated += this.OnMoveUpdated;
            move.Completed += this.OnMoveCompleted;
            page.Flush();
            Rect2 bounds = page.Form.AbsoluteBounds();
            Size currentScreenSize = DisplayViewport.Instance.GetCurrentSize();
            // The start point lies past the chosen screen edge and keeps the other coordinate. A
            // 200-wide window at (300, 100) starts at (-200, 100) with CenterLeft1, and at (800,
            // 100) with CenterRight1 on an 800-wide screen. This method sets no start point for
            // any other position.
            bool flag = position == SlidePosition.CenterLeft1;
            if (flag)
            {
                move.SetFromPosition((Vector22)new Point(-bounds.GetWidth(), bounds.Min.Y));
            }
            else
            {
                bool flag2 = position == SlidePosition.CenterRight1;
                if (flag2)
                {
                    move.SetFromPosition((Vector22)new Point(currentScreenSize.GetX(), bounds.Min.Y));
                }
                else
                {
                    bool flag3 = position == SlidePosition.TopCenter1;
                    if (flag3)
                    {
                        move.SetFromPosition((Vector22)new Point(bounds.Min.X, -bounds.GetHeight()));
                    }
                    else
                    {
                        bool flag4 = position == SlidePosition.BottomCenter1;
                        if (flag4)
                        {
                            move.SetFromPosition((Vector22)new Point(bounds.Min.X, currentScreenSize.GetY()));
                        }
                    }
                }
            }
            // The snapshot is moved to the start point now, before any update event repositions
            // it.
            page.SetLocation((Point)move.GetFromPosition());
            page.Flush();
            this.Moves.AddLast(move);
            return move;
        }

        /// <summary>
        /// An existing window is returned as it is, except that a hidden one with a listed move has
        /// that move played. Otherwise a new TForm window is opened, handed to theAction and slid
        /// in from position. Returns null only if the window cannot be opened.
        /// </summary>
        public PageModule ShowForm<TForm>(string form_name, SlideFormManager.SlidePosition position, bool waitActivity, Action<PageModule> theAction) where TForm : FormWidget
        {
            PageModule page = WindowManager.Instance.FindWindow(form_name);
            if (page != null)
            {
                bool flag = page.GetFormVisible();
                if (flag)
                {
                    return page;
                }
                SlideMove move = this.FindMove(page);
                bool flag2 = move != null;
                if (flag2)
                {
                    move.Play();
                    return page;
                }
                return page;
            }
            page = WindowManager.Instance.OpenWindow<TForm>(form_name, false, waitActivity, false, true);
            if (page == null)
            {
                return null;
            }
            if (theAction != null)
            {
                theAction(page);
            }
            SlideMove theMoveSwitch = this.BeginSlide(page, position);
            if (theMoveSwitch == null)
            {
                return page;
            }
            // Snapping to the off end and then turning on runs the timeline forward from its
            // start.
            theMoveSwitch.Complete();
            theMoveSwitch.Play();
            return page;
        }

        public bool ShowOrSlide(string form, SlideFormManager.SlidePosition position)
        {
            PageModule form2 = WindowManager.Instance.FindWindow(form);
            if (form2 == null)
            {
                return false;
            }
            return this.ShowOrSlide(form2, position);
        }

        /// <summary>
        /// A move already listed for the page is turned around. Otherwise a new move is snapped to
        /// its on end and then turned off, so it runs backward. Returns false when the page is not
        /// an open window or the snapshot cannot be opened.
        /// </summary>
        public bool ShowOrSlide(PageModule form, SlideFormManager.SlidePosition position)
        {
            if (!WindowManager.Instance.ContainsWindow(form))
            {
                return false;
            }
            SlideMove moveSwitch = this.FindMove(form);
            bool flag = moveSwitch != null;
            bool result;
            if (flag)
            {
                result = moveSwitch.Reverse();
            }
            else
            {
                moveSwitch = this.BeginSlide(form, position);
                bool flag2 = moveSwitch == null;
                if (flag2)
                {
                    return false;
                }
                moveSwitch.Prepare();
                moveSwitch.Reverse();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Linear search that compares, by reference, the real page held in each snapshot's tag;
        /// the first match wins.
        /// </summary>
        private SlideMove FindMove(PageModule form)
        {
            foreach (SlideMove move in this.Moves)
            {
                PageModule page = move.GetTagAs<PageModule>();
                bool flag = page != null && object.ReferenceEquals(page.GetTag() as PageModule, form);
                if (flag)
                {
                    return move;
                }
            }
            return null;
        }

        /// <summary>
        /// The snapshot is closed and the move recycled, and then the final timeline state decides
        /// what happens to the real page. Right closes it, Left shows it again and raises its
        /// update event, and any other state does nothing further.
        /// </summary>
        private void OnMoveCompleted(SlideMove a)
        {
            PageModule page = a.GetTagAs<PageModule>();
            PageModule background = page.GetTag() as PageModule;
            WindowManager.Instance.CloseWindow(page);
            this.Moves.Remove(a);
            this.MovePool.Return(a);
            Switch.TimelineState state = a.GetTimelineState();
            switch (state)
            {
                case Switch.TimelineState.Right:
                    if (background != null)
                    {
                        WindowManager.Instance.CloseWindow(background);
                    }
                    break;
                case Switch.TimelineState.Left:
                    if (background != null)
                    {
                        background.SetFormVisible(true);
                        background.RaiseUpdateEvent();
                    }
                    break;
            }
        }

        private void OnMoveUpdated(SlideMove a)
        {
            PageModule page = a.GetTagAs<PageModule>();
            if (page != null)
            {
                page.SetFormPosition((Point)a.GetCurrentPosition());
            }
        }

        private const string ImpressFormName = "ImpressForm";

        private LinkedList<SlideMove> Moves;

        private ObjectPool<SlideMove> MovePool;

        public static readonly SlideFormManager Instance = new SlideFormManager();
    }
}
