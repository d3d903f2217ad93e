/*
 * An editable text field whose setters only store a value and mark a dirty flag.
 * ApplyPendingUpdates, run on each state update, then loads the font, pulls localized text, lays
 * out glyphs, places and scrolls the caret, and builds the clipped shapes that OnDraw paints, in
 * that order. Input arrives as typed characters, key and pointer events, drag positions, and whole
 * strings the module host sends after the pointer enters. Each input is first offered to EditEvent
 * handlers, which can reject it by clearing handled, and OnUpdate drives the caret blink, drawn
 * only while hovered.
 */
using System;
using Alignment = Core2.Alignment;
using ResourceManager = Resources.ResourceManager;
using Core2;
using Data;
using Data2;
using Enumerators;
using Geometry;
using Geometry2;
using Hierarchy;
using Input;
using Resources;
using Serialization;

namespace App.Widgets
{
    public class TextBox : AnchoredWidget
    {
        public const string EditKey = "edit";

        /// <summary>
        /// Key passed to ResourceManager.LoadSprite to get font; exposed as Value and serialized as
        /// the Font attribute.
        /// </summary>
        protected string fontKey = string.Empty;
        protected FontAsset font;
        protected string localizationKey = string.Empty;
        protected string text = string.Empty;
        protected Alignment horizontalAlign = Alignment.H_UNDEFINED;
        protected VerticalAlignment verticalAlign;
        protected Defaults padding = Defaults.Empty;
        /// <summary>
        /// Passed to text measuring and layout as a length limit; 0 is the default.
        /// </summary>
        protected int maxLength;

        /// <summary>
        /// caretPosition is a character index from 0 to text.Length; caretOffset is its horizontal
        /// distance from the start of the text, the sum of glyph advances before it.
        /// </summary>
        protected int caretPosition;
        protected int caretOffset;

        protected bool cursorVisible;
        protected Rect2 layoutCache = Rect2.Empty;  /* actual text restricted area */
        /// <summary>
        /// Seconds into the current blink cycle; the caret shows for blinkInterval, then hides for
        /// the same time.
        /// </summary>
        protected float blinkTimer;
        protected float blinkInterval = 0.25f;

        /// <summary>
        /// Glyph regions from layout, relative to the text origin. selectionRects holds copies
        /// shifted onto the screen and clipped, and is what OnDraw paints.
        /// </summary>
        protected ReusableList<ClipRegion> textGlyphs = new ReusableList<ClipRegion>();
        protected ReusableList<ClipRegion> selectionRects = new ReusableList<ClipRegion>();
        /// <summary>
        /// cursorShape is the caret relative to the text origin; cursorDrawable is the placed and
        /// clipped copy that is drawn.
        /// </summary>
        protected ClipRegion cursorShape = new ClipRegion();
        protected ClipRegion cursorDrawable = new ClipRegion();

        protected TextChangedHandler editEvent;
        /// <summary>
        /// One shared args object, Reset before every raise; its fields only mean something during
        /// the handler call.
        /// </summary>
        protected TextEventArgs eventArgs2;

        private static readonly AttributeNameTable attributeNames;

        public TextBox() : base()
        {
            eventArgs2 = new TextEventArgs();
        }

        public string Value
        {
            get { return fontKey; }
            set
            {
                if (fontKey != value)
                {
                    fontKey = value;
                    // The new key takes effect when ApplyPendingUpdates reloads the font.
                    MarkDirty(16384u);
                }
            }
        }

        public FontAsset Font
        {
            get { return font; }
            set
            {
                if (!ReferenceEquals(font, value))
                {
                    font = value;
                    MarkDirty(32768u);
                }
            }
        }

        public string LocalizationKey
        {
            get { return localizationKey; }
            set
            {
                if (localizationKey != value)
                {
                    localizationKey = value;
                    // When the catalog is available, the next update replaces text with the
                    // catalog's text for this key, discarding anything typed.
                    MarkDirty(65536u);
                }
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;

                    // 约束光标位置
                    int t = Math.Min(caretPosition, text.Length);
                    // A caret at 5 with a new 3-character text moves back to 3.
                    if (t != caretPosition)
                    {
                        caretPosition = t;
                        MarkDirty(131072u);
                    }

                    // Handlers see the new text and the clamped caret; the layout flag is marked
                    // only after they return.
                    if (editEvent != null)
                    {
                        eventArgs2.Reset();
                        editEvent(this, TextEventKind.TextChanged, eventArgs2);
                    }

                    MarkDirty(32768u);
                }
            }
        }

        public Alignment HorizontalAlign
        {
            get { return horizontalAlign; }
            set
            {
                if (horizontalAlign != value)
                {
                    horizontalAlign = value;
                    MarkDirty(32768u);
                }
            }
        }

        public VerticalAlignment VerticalAlign
        {
            get { return verticalAlign; }
            set
            {
                if (verticalAlign != value)
                {
                    verticalAlign = value;
                    MarkDirty(32768u);
                }
            }
        }

        public Defaults Padding
        {
            get { return padding; }
            set
            {
                if (padding != value)
                {
                    padding = value;
                    MarkDirty(32768u);
                }
            }
        }

        public int MaxLength
        {
            get { return maxLength; }
            set
            {
                if (maxLength != value)
                {
                    maxLength = value;
                    MarkDirty(32768u);
                }
            }
        }

        public int CaretIndex
        {
            get { return caretPosition; }
            set
            {
                // Clamped to 0..text.Length: with 4 characters, 10 becomes 4 and -3 becomes 0. No
                // change means no event.
                int t = Math.Max(Math.Min(value, text.Length), 0);
                if (caretPosition != t)
                {
                    caretPosition = t;
                    if (editEvent != null)
                    {
                        eventArgs2.Reset();
                        editEvent(this, TextEventKind.CursorChanged, eventArgs2);
                    }

                    MarkDirty(131072u);
                }
            }
        }

        public event TextChangedHandler EditEvent
        {
            add
            {
                // Removing first means adding the same handler twice leaves a single registration.
                editEvent -= value;
                editEvent += value;
            }

            remove { editEvent -= value; }
        }

        //--

        public override string GetTypeName()
        {
            return EditKey;
        }

        public override void Dispose()
        {
            base.Dispose();

            font = null;
            editEvent = null;
        }

        public override void Expose()
        {
            base.Expose();

            // attributes
            solid = true;
            clickThrough = false;
            fontKey = string.Empty;
            localizationKey = string.Empty;
            text = string.Empty;
            horizontalAlign = Alignment.H_UNDEFINED;
            verticalAlign = VerticalAlignment.CENTER;
            padding = Defaults.Empty;
            maxLength = 0;

            blinkTimer = 0;
            blinkInterval = 0.25f;
            layoutCache = Rect2.Empty;
            caretPosition = 0;
            caretOffset = 0;
            cursorVisible = false;
        }

        public override ICopyable Copy(ICopyable from)
        {
            TextBox tmp = from as TextBox;
            if (tmp != null)
            {
                // Copied through the setters so every dirty flag is raised; the Text setter can
                // fire TextChanged during a copy.
                Value = tmp.Value;
                Font = tmp.Font;
                LocalizationKey = tmp.LocalizationKey;
                Text = tmp.Text;
                HorizontalAlign = tmp.HorizontalAlign;
                VerticalAlign = tmp.VerticalAlign;
                Padding = tmp.Padding;
                MaxLength = tmp.MaxLength;
            }

            return base.Copy(from);
        }

        public override ICopyable Clone()
        {
            return new TextBox().Copy(this);
        }

        public override Size GetPreferredSize()
        {
            // Brings font and layout up to date before measuring.
            UpdateState();

            var result = TextLayoutEngine.MeasureText(text, font, maxLength, int.MaxValue, false);
            result.X = Width();
            // Width stays the current width; height is the measured height plus padding.SumY(), or
            // the current height when measuring gives 0.
            result.Y = result.Y == 0 ? Height() : padding.SumY() + result.Y;
            return result;
        }

        protected override void OnDraw(ShapeRenderer canvas)
        {
            // selectionRects holds the placed text glyphs, so this paints the text itself.
            if (selectionRects.GetCount() > 0) {
                canvas.SetFill(BlendState.Normal);
                canvas.SetStroke(DrawMode.Normal);
                canvas.DrawList(selectionRects);
            }

            if (cursorVisible && hovered && font != null) {
                // Draw caret.
                canvas.SetFill(BlendState.Normal);
                canvas.SetStroke(DrawMode.Normal);
                canvas.DrawItem(cursorDrawable);
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();

            ApplyPendingUpdates();
        }

        protected override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);

            // With the 0.25 s interval the caret shows while the timer is below 0.25 and hides
            // from 0.25, and the timer restarts on reaching 0.5, a half-second cycle.
            blinkTimer += deltaTime;
            if (blinkTimer >= blinkInterval && cursorVisible) {
                cursorVisible = false;
            }

            if (blinkTimer < blinkInterval && !cursorVisible) {
                cursorVisible = true;
            }

            if (blinkTimer >= blinkInterval * 2) {
                blinkTimer = 0;
            }
        }

        public override void OnMouseEntered()
        {
            base.OnMouseEntered();

            // Only when the host accepts the current text does this field subscribe to host
            // messages; OnLostFocus removes both subscriptions when the host stops.
            if (ModuleHost.Instance.TryHandleMessage(text, KeyboardKind.Normal)) {
                ModuleHost.Instance.MessageSent += OnAppendString;
                ModuleHost.Instance.Stopped += OnLostFocus;
            }
        }

        public override void OnMouseExited()
        {
            base.OnMouseExited();
            ModuleHost.Instance.IsModuleActive();
        }

        public override void OnCharTyped(char input)
        {
            base.OnCharTyped(input);

            // Handlers may veto the character by clearing handled, which starts as true.
            if (editEvent != null) {
                eventArgs2.Reset();
                eventArgs2.character = input;
                eventArgs2.handled = true;             // default value
                editEvent(this, TextEventKind.CharInput, eventArgs2);
                if (eventArgs2.handled == false)       // if certified input is rejected..
                    return;
            }

            // Control characters never reach the text, even when a handler accepted them.
            if (char.IsControl(input))
                return;

            // default input
            var attach = new string(input, 1);
            // Text is set first so CaretIndex clamps against the longer string; in the other order
            // the caret could not move past the old end.
            this.Text = text.Insert(caretPosition, attach);
            this.CaretIndex = caretPosition + 1;
        }

        public override void OnPointerPressed(PointerEvent key)
        {
            base.OnPointerPressed(key);
            HandleControlKeys(key);
        }

        public override void OnPointerMoved(PointerEvent key)
        {
            base.OnPointerMoved(key);
            HandleControlKeys(key);
        }

        public override void OnDragStarted(PointerEvent button, Point vec)
        {
            base.OnDragStarted(button, vec);
            // Puts the caret on the character boundary nearest the drag point.
            CaretIndex = GuessCarppostion(vec);
        }

        public override int GetAttributeIndex(string attName)
        {
            int idx = attributeNames.IndexOf(attName);
            // The seven table entries map to indices 14 to 20.
            if (idx >= 0)
                return idx + 0xE;

            // This extra name resolves to 19, the same index as the sixth table entry, so both
            // names reach one attribute.
            if (attName == db.StringTable.pae(43390))
                return 0x13;
            else
                return base.GetAttributeIndex(attName);
        }

        public override string GetAttributeName(int attIdx)
        {
            if (attIdx >= 14 && attIdx < 21)
                // ** Extra attributes' values begin from 14 to 20 **
                return attributeNames.GetName(attIdx - 0xE);
            else
                return base.GetAttributeName(attIdx);
        }

        public override int GetAttributeCount()
        {
            return 21;
        }

        public override bool SetAttribute(int attIdx, AttributeReader from)
        {
            switch ((TextAttribute) attIdx) {
                case TextAttribute.Font:
                    // The Font attribute stores the key through Value; the font object itself is
                    // loaded on the next update.
                    Value = ReaderExtensions.ReadString(from);
                    return true;

                case TextAttribute.LocalizationKey:
                    LocalizationKey = ReaderExtensions.ReadString(from);
                    return true;

                case TextAttribute.HorizontalAlign:
                    HorizontalAlign = (Alignment) ReaderExtensions.ReadInt32(from);
                    return true;

                case TextAttribute.VerticalAlign:
                    VerticalAlign = (VerticalAlignment) ReaderExtensions.ReadInt32(from);
                    return true;

                case TextAttribute.Padding:
                    Padding = Defaults.ReadCorners(from);
                    return true;

                case TextAttribute.MaxLength:
                    MaxLength = ReaderExtensions.ReadInt32(from);
                    return true;

                default:
                    return base.SetAttribute(attIdx, from);
            }
        }

        public override bool GetAttribute(int attIdx, AttributeWriter to)
        {
            switch ((TextAttribute) attIdx) {
                case TextAttribute.Font:
                    to.Write(fontKey);
                    return true;

                case TextAttribute.LocalizationKey:
                    to.Write(localizationKey);
                    return true;

                case TextAttribute.HorizontalAlign:
                    to.Write((int) horizontalAlign);
                    return true;

                case TextAttribute.VerticalAlign:
                    to.Write((int) verticalAlign);
                    return true;

                case TextAttribute.Padding:
                    Defaults.WriteCorners(to, padding);
                    return true;

                case TextAttribute.MaxLength:
                    to.Write(maxLength);
                    return true;

                default:
                    return base.GetAttribute(attIdx, to);
            }
        }

        public override bool IsDefaultAttribute(int attIdx)
        {
            TextAttribute idx = (TextAttribute) attIdx;
            switch (idx) {
                case TextAttribute.Font:
                    return fontKey == string.Empty;

                case TextAttribute.LocalizationKey:
                    return localizationKey == string.Empty;

                case TextAttribute.HorizontalAlign:
                    return horizontalAlign == Alignment.H_UNDEFINED;

                case TextAttribute.VerticalAlign:
                    return verticalAlign == VerticalAlignment.CENTER;

                case TextAttribute.Padding:
                    return padding.IsZero();

                case TextAttribute.MaxLength:
                    return maxLength == 0;

                default:
                    CommonAttribute common = (CommonAttribute) attIdx;
                    // For this widget the defaults are solid set and click-through cleared, matching
                    // Expose.
                    if (common != CommonAttribute.ClickThrough) {
                        if (common == CommonAttribute.Solid)
                            return solid;
                    } else {
                        return !clickThrough;
                    }

                    return base.IsDefaultAttribute(attIdx);
            }
        }

        protected void ApplyPendingUpdates()
        {
            // The mask includes the bit the Value setter marks. A new font marks 32768, which the
            // later masks include.
            if (IsDirty(16386u)) {
                var resources = ResourceManager.Instance;
                if (resources != null) {
                    Font = resources.LoadSprite(fontKey);
                }
            }

            if (IsDirty(65538u)) {
                var locale = LocalizationCatalog.Instance;
                if (locale != null) {
                    // Overwrites text through the setter, which clamps the caret and fires
                    // TextChanged.
                    this.Text = locale.GetText(localizationKey);
                }
            }

            // The mask holds the 32768 bit that the Text, Font, alignment, Padding and MaxLength
            // setters mark, plus the 256 bit.
            if (IsDirty(33024u)) {
                textGlyphs.Clear();
                // Make the string render fit the edit rect.
                if (text.Length > textGlyphs.GetCapacity()) {
                    textGlyphs.SetCapacity(text.Length);
                }

                // Laid out in white with undefined alignment; placement comes later from
                // layoutCache and colour from the wireColor pass, whose mask includes the 4 bit
                // marked next.
                TextLayoutEngine.LayoutWrappedText(textGlyphs, LocalBounds(), text, font, Color2.White, Alignment.H_UNDEFINED, VerticalAlignment.UNDEFINED, 0, false);
                MarkDirty(4u);
            }

            // Update the caret pos.
            if (IsDirty(164096u)) {
                // Calculate the caret position.
                CalPositionOfCursor();
                // Runs when the caret moved, the layout changed or the 256 bit is set. The offset
                // from CalPositionOfCursor comes first because this scrolling uses it.
                CollectCarppostion();

                // Setup the default value for the caret shape.
                cursorShape.SetCorners(new Rect2(caretOffset, 0, 1, layoutCache.GetHeight()));
                cursorShape.SetBlendMode(Color2.White);
                cursorShape.SetViewport(null);
                cursorShape.SetBox(global::Geometry.Bounds.Empty);
            }

            if (IsDirty(36737u))
            {
                // Glyphs are shifted by the absolute position plus the text origin, then clipped
                // to the content bounds.
                selectionRects.Clear();
                TextLayoutEngine.AppendShiftedOptional(selectionRects, textGlyphs, AbsolutePosition() + layoutCache.Min, false);
                TextLayoutEngine.ClipAll(selectionRects, ContentBounds());
            }

            // Colour pass, also triggered by the 4 bit that layout marks.
            if (IsDirty(36741u)) {
                foreach (ClipRegion region in selectionRects)
                    region.SetBlendMode(wireColor);
            }

            // Calculate the position of cursor slot
            if (IsDirty(167809u))
            {
                // This mask adds the caret bit to the glyph mask, so the caret is placed again
                // whenever the text is placed again or the caret moves.
                cursorDrawable.CopyFrom(cursorShape);
                cursorDrawable.Offset(AbsolutePosition() + layoutCache.Min);
                cursorDrawable.ClipTo(ContentBounds());
            }

            if (IsDirty(167809u))
            {
                // Caret colour follows wireColor on the same trigger as its placement.
                cursorDrawable.SetBlendMode(wireColor);
            }
        }

        private void OnAppendString(string str)
        {
            // The host's string replaces the whole text rather than being inserted at the caret.
            Text = string.Empty;

            int cnt = str.Length;
            for (int i = 0; i < cnt; i++) {
                var input = str[i];

                // Control characters are skipped before handlers see them, unlike OnCharTyped.
                if (char.IsControl(input))
                    continue;

                if (editEvent != null) {
                    eventArgs2.Reset();
                    eventArgs2.character = input;
                    eventArgs2.handled = true;
                    editEvent(this, TextEventKind.CharInput, eventArgs2);
                    if (eventArgs2.handled == false)
                        continue;
                }

                // Each accepted character fires TextChanged separately.
                Text = text + input;    // append input
            }

            // The caret ends after the last character.
            CaretIndex = text.Length;
        }

        private void OnLostFocus()
        {
            ModuleHost.Instance.MessageSent -= OnAppendString;
            ModuleHost.Instance.Stopped -= OnLostFocus;

            // While still hovered and parented, the parent becomes the host's pressed widget.
            if (hovered && parent != null) {
                TryInvokeOnHost(new Action<PageModule>(ClearCaretSlot));
            }
        }

        private void CalPositionOfCursor()
        {
            caretOffset = 0;

            // Calculate the display size of input char in cache.
            if (font != null) {
                // A caret past the end is pulled back, so the loop never reads beyond the text.
                if (caretPosition > text.Length)
                    caretPosition = text.Length;

                // With advances 6, 7 and 6 and the caret at 2, the offset is 13.
                for (int i = 0; i < caretPosition; i++) {
                    caretOffset += font.FindEntry(text[i]).GetAdvance();
                }
            }
        }

        private void CollectCarppostion()
        {
            // Without a font the layout area is emptied and no scrolling happens.
            if (font == null) {
                layoutCache = Rect2.Empty;
                return;   // invalid font
            }

            var textRect = LocalBounds() - padding;
            // Size must be set before SetTopLeft, because CalculateTextViewportPos aligns by
            // layoutCache's size.
            layoutCache.SetSize(font.CreateFill(text, maxLength, 0, false));
            // Aligned placement first; the adjustments below scroll it only when the text is wider
            // than the padded box.
            layoutCache.SetTopLeft(CalculateTextViewportPos());

            // Adjust the text area.
            if (layoutCache.GetWidth() > textRect.GetWidth()) {
                // Caret past the right limit: it is put on the limit, then the text moves left by
                // the width after the caret, capped at half the box. Width 110, padding 5 each
                // side, text 300 wide, caret offset 250, start 10: 260 reaches 104, so X = 104 -
                // 250 = -146, less 50, giving -196.
                if (layoutCache.Min.X + caretOffset >= Width() - padding.X2 - 1) {
                    var dst = new Point(Width() - padding.X2 - 1 - caretOffset, layoutCache.Min.Y);
                    int dt = layoutCache.GetWidth() - caretOffset;
                    if (dt > 0) {
                        if (dt > (textRect.GetWidth() >> 1))
                            dt = textRect.GetWidth() >> 1;

                        dst.X -= dt;
                    }

                    layoutCache.SetTopLeft(dst);
                } else if (caretOffset + layoutCache.Min.X <= padding.X1) {
                    var dst = new Point(padding.X1 - caretOffset, layoutCache.Min.Y);
                    int dt = caretOffset;
                    if (dt > 0) {
                        if (dt > (textRect.GetWidth() >> 1))
                            dt = textRect.GetWidth() >> 1;

                        dst.X += dt;
                    }

                    layoutCache.SetTopLeft(dst);
                } else if (layoutCache.Min.X >= padding.X1) {
                    layoutCache.SetTopLeft(new Point(padding.X1, layoutCache.Min.Y));
                } else if (layoutCache.Max.X <= Width() - padding.X2 - 1) {
                    layoutCache.SetTopLeft(new Point(Width() - padding.X2 - 1 - layoutCache.GetWidth(), layoutCache.Min.Y));
                }
            }
        }

        private Point CalculateTextViewportPos()
        {
            if (font == null) {
                return Point.Zero;
            }

            var textRegion = LocalBounds() - padding;
            var dst = textRegion.Min;

            switch (horizontalAlign) {
                case Alignment.H_CENTER:
                    // Centring halves the spare width: a 100-wide region with 60-wide text starts
                    // 20 in.
                    dst.X += ((textRegion.GetWidth() - layoutCache.GetWidth()) >> 1);
                    break;

                case Alignment.H_RIGHT:
                    dst.X += (textRegion.GetWidth() - layoutCache.GetWidth());
                    break;

                case Alignment.H_UNDEFINED:
                default:
                    break;
            }

            /* vvv Vertical line alignment vvv */
            switch (verticalAlign) {
                case VerticalAlignment.CENTER:
                    dst.Y += ((textRegion.GetHeight() - layoutCache.GetHeight()) >> 1);
                    break;

                case VerticalAlignment.DOWN:
                    dst.Y += (textRegion.GetHeight() - layoutCache.GetHeight());
                    break;

                case VerticalAlignment.UNDEFINED:
                default:
                    break;
            }

            return dst;
        }

        private int GuessCarppostion(Point vec)
        {
            if (font == null) {
                return 0;
            }

            // Moves the point into text coordinates using the last layout's origin.
            vec.X -= layoutCache.Min.X;
            int result = 0;
            int prev = 0;
            int strLen = text.Length;
            for (int i = 0; i < strLen; i++) {
                prev = font.FindEntry(text[i]).GetAdvance();
                result += prev;
                if (result >= vec.X) {
                    // The caret goes before a character when the point is left of its midpoint.
                    // With 10-wide glyphs, x 14 gives 1 and x 16 gives 2; points past the end give
                    // the length.
                    if ((result - (prev >> 1)) > vec.X)
                        return i;
                    else
                        return i + 1;
                }
            }

            return strLen;
        }

        private bool HandleControlKeys(PointerEvent key)
        {
            // Handlers see every key first and can veto it by clearing handled; false is returned
            // whenever nothing changed.
            if (editEvent != null) {
                eventArgs2.Reset();
                eventArgs2.Key = key;
                eventArgs2.handled = true;
                editEvent(this, TextEventKind.SpecialInput, eventArgs2);
                if (eventArgs2.handled == false)
                    return false;
            }

            switch (key) {
                case PointerEvent.BACK_SPACE:
                    if (caretPosition <= 0)
                        return false;

                    // Moved directly, so no CursorChanged fires; the Text setter's layout bit is
                    // in the caret mask, which refreshes the caret.
                    caretPosition--;

                    this.Text = text.Remove(caretPosition, 1);
                    return true;

                case PointerEvent.KEY_DELETE:
                    if (caretPosition >= text.Length)
                        return false;

                    // The caret stays put while the character after it is removed.
                    this.Text = text.Remove(caretPosition, 1);
                    return true;

                case PointerEvent.LEFT_ARROW:
                    if (caretPosition <= 0)
                        return false;

                    CaretIndex = caretPosition - 1;
                    return true;

                case PointerEvent.RIGHT_ARROW:
                    if (caretPosition >= text.Length)
                        return false;

                    CaretIndex = caretPosition + 1;
                    return true;

                case PointerEvent.HOME:
                    CaretIndex = 0;
                    return true;

                case PointerEvent.END:
                    CaretIndex = text.Length;
                    return true;

                default:
                    return false;
            }
        }

        private void ClearCaretSlot(PageModule window)
        {
            // Runs on the host page module when focus is lost.
            window.SetPressedWidget(GetParent() as Widget);
        }

        static TextBox()
        {
            // Seven names, in the table order that gives indices 14 to 20.
            attributeNames = new AttributeNameTable(new string[] {
                db.StringTable.pae(43406),
                db.StringTable.pae(43418),
                db.StringTable.pae(43430),
                db.StringTable.pae(43454),
                db.StringTable.pae(43478),
                db.StringTable.pae(43492),
                db.StringTable.pae(43510)
            });
        }
    }
}
