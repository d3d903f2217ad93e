/*
 * Implements text widgets: TextBlock lays out a string using a font, color, alignments, padding, a
 * line limit and a wrap setting. RichTextBlock first expands tokens in the text against a
 * FormatSpec and then lays the result out. Setters store a value and raise dirty bit 0x4000. On
 * the next state update, RefreshTextCache resolves the font and localized text, rebuilds the glyph
 * layout, turns the glyphs into positioned and clipped drawCommands, and applies blend colors;
 * OnDraw then renders drawCommands. Measuring calls UpdateState first so sizes reflect pending
 * changes. Serializable attributes are exposed by index: 14 to 21 for TextBlock and 22 for
 * RichTextBlock.
 */
using System;
using ResourceManager = Resources.ResourceManager;
using System.Collections.Generic;
using Core2;
using Data;
using Data2;
using Enumerators;
using Geometry;
using Geometry2;
using Hierarchy;
using Resources;
using Serialization;
using db;

namespace App.Widgets
{
	#region Text

	/// <summary>
	/// Holds the text, its style and two caches: glyphs produced by layout, and drawCommands built
	/// from those glyphs for drawing.
	/// </summary>
	public class TextBlock : AnchoredWidget
    {
		/// <summary>
		/// 控件类型
		/// </summary>
		public const string TextTypeName = "text";

        /// <summary>
        /// SetFontName loads font from this name, and RefreshTextCache reloads it when dirty bit 2
        /// is set.
        /// </summary>
        protected string fontName;

        protected FontAsset font;

        /// <summary>
        /// 原文
        /// </summary>
        protected string textFormat;

        /// <summary>
        /// 显示文字
        /// </summary>
        protected string displayText;

        protected Color2 textColor;

        protected Core2.Alignment alignment;

        protected VerticalAlignment verticalAlignment;

        protected Defaults padding;

        /// <summary>
        /// Line limit passed to layout and measuring. Zero is the default and the value Expose
        /// resets it to.
        /// </summary>
        protected int maxLines;

        /// <summary>
        /// 多行模式
        /// </summary>
        protected bool wrap;

        /// <summary>
        /// 字符
        /// </summary>
        protected ReusableList<ClipRegion> glyphs;

        /// <summary>
        /// 绘制
        /// </summary>
        protected ReusableList<ClipRegion> drawCommands;

        /// <summary>
        /// 属性名称
        /// </summary>
        private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
        {
            StringTable.pae(43876),
            StringTable.pae(43888),
            StringTable.pae(43900),
            StringTable.pae(43924),
            StringTable.pae(43948),
            StringTable.pae(43972),
            StringTable.pae(43990),
            StringTable.pae(44018)
        });
        
		/// <summary>
		/// 文本控件
		/// </summary>
		public TextBlock()
        {
            // These are the values IsDefaultAttribute treats as default. maxLines keeps its zero
            // default.
            fontName = string.Empty;
            textFormat = string.Empty;
            displayText = string.Empty;
            textColor = Color2.White;
            alignment = Core2.Alignment.iup;
            verticalAlignment = VerticalAlignment.ius;
            padding = Defaults.Empty;
            wrap = true;
            glyphs = new ReusableList<ClipRegion>();
            drawCommands = new ReusableList<ClipRegion>();
        }

        public FontAsset GetFont() { return font; }

        public void SetFont(FontAsset value)
        {
            if (font != value)
            {
                font = value;
                MarkDirty(16384u);
            }
        }

        public string GetFontName() { return fontName; }

        public void SetFontName(string name)
        {
            if (fontName != name)
            {
                fontName = name;
                font = ResourceManager.Instance.LoadSprite(fontName);
                MarkDirty(16384u);
            }
        }

        public string Text
        {
            get { return displayText; }
            // Assigns the shown text as given, with no localization, and leaves textFormat
            // unchanged.
            set
            {
                if (displayText != value)
                {
                    displayText = value;
                    MarkDirty(16384u);
                }
            }
        }

        public string GetTextFormat() { return textFormat; }

        /// <summary>
        /// With a new format, stores it and shows its localized text. With the same format, it
        /// still looks the text up again and marks dirty only if the result changed, so calling it
        /// again picks up a changed localized string.
        /// </summary>
        public void SetTextFormat(string format)
        {
            if (textFormat != format)
            {
                textFormat = format;
                displayText = LocalizationCatalog.Instance.GetText(textFormat);
                MarkDirty(16384u);
            }
            else
            {
                var text = LocalizationCatalog.Instance.GetText(textFormat);
                if (text != displayText)
                {
                    displayText = text;
                    MarkDirty(16384u);
                }
            }
        }

        public Color2 GetTextColor() { return textColor; }

        public void SetTextColor(Color2 value)
        {
            if (textColor != value)
            {
                textColor = value;
                MarkDirty(16384u);
            }
        }

        public Core2.Alignment GetAlignment() { return alignment; }

        public void SetAlignment(Core2.Alignment value)
        {
            if (alignment != value)
            {
                alignment = value;
                MarkDirty(16384u);
            }
        }

        public VerticalAlignment GetVerticalAlignment() { return verticalAlignment; }

        public void SetVerticalAlignment(VerticalAlignment value)
        {
            if (verticalAlignment != value)
            {
                verticalAlignment = value;
                MarkDirty(16384u);
            }
        }

        public Defaults GetPadding() { return padding; }

        public void SetPadding(Defaults value)
        {
            if (padding != value)
            {
                padding = value;
                MarkDirty(16384u);
            }
        }

        public int GetMaxLines() { return maxLines; }

        public void SetMaxLines(int value)
        {
            if (maxLines != value)
            {
                maxLines = value;
                MarkDirty(16384u);
            }
        }

        public bool GetWrap() { return wrap; }

        public void SetWrap(bool value)
        {
            if (wrap != value)
            {
                wrap = value;
                MarkDirty(16384u);
            }
        }

        public override string GetTypeName() { return StringTable.pae(43848); }

        public override void Dispose()
        {
            base.Dispose();
            glyphs.Clear();
            font = null;
        }

        /// <summary>
        /// Resets the stored fields to the constructor values, with maxLines set to 0.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            fontName = string.Empty;
            textFormat = string.Empty;
            displayText = string.Empty;
            textColor = Color2.White;
            alignment = Core2.Alignment.iup;
            verticalAlignment = VerticalAlignment.ius;
            padding = Defaults.Empty;
            maxLines = 0;
            wrap = true;
        }

        /// <summary>
        /// SetFontName runs before SetFont, so the source's font object replaces the one loaded by
        /// name. Likewise, SetTextFormat localizes the format and the Text assignment that follows
        /// replaces that with the source's shown text.
        /// </summary>
        public override ICopyable Copy(ICopyable source)
        {
            var other = source as TextBlock;
            if (other != null)
            {
                SetFontName(other.fontName);
                SetFont(other.font);
                SetTextFormat(other.textFormat);
                Text = other.displayText;
                SetTextColor(other.GetTextColor());
                SetAlignment(other.alignment);
                SetVerticalAlignment(other.verticalAlignment);
                SetPadding(other.padding);
                SetMaxLines(other.maxLines);
                SetWrap(other.wrap);
            }
            return base.Copy(source);
        }

        public override ICopyable Clone() { return new TextBlock().Copy(this); }

        /// <summary>
        /// Measures at the widget's current width.
        /// </summary>
        public override Size GetPreferredSize() { return GetPreferredSize(Width()); }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            RefreshTextCache();
        }

        /// <summary>
        /// Draws nothing until RefreshTextCache has filled drawCommands.
        /// </summary>
        protected override void OnDraw(ShapeRenderer renderer)
        {
            if (drawCommands.GetCount() > 0)
            {
                renderer.SetFill(BlendState.iuf);
                renderer.SetStroke(DrawMode.iuk);
                renderer.DrawList(drawCommands);
            }
        }

        /// <summary>
        /// The eight names map to indices 14 to 21 in table order. One more name also maps to 19,
        /// the sixth table entry, so either name reaches the same value.
        /// </summary>
        public override int GetAttributeIndex(string name)
        {
            int index = attributeNames.IndexOf(name);
            if (index >= 0) return index + 14;
            if (name == StringTable.pae(43860)) return 19;//兼容旧属性名称
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 14 && index < 22)
                return attributeNames.GetName(index - 14);
            return base.GetAttributeName(index);
        }

        /// <summary>
        /// Indices below 14 belong to the base. RichTextBlock raises the count to 23.
        /// </summary>
        public override int GetAttributeCount() { return 22; }

        /// <summary>
        /// Every case goes through a setter, so a read value marks the text dirty only when it
        /// differs from the current one.
        /// </summary>
        public override bool SetAttribute(int index, AttributeReader reader)
        {
            switch ((TextBlockAttribute)index)
            {
                case TextBlockAttribute.items_set: SetFontName(ReaderExtensions.ReadString(reader)); return true;
                case TextBlockAttribute.show_set: SetTextFormat(ReaderExtensions.ReadString(reader)); return true;
                case TextBlockAttribute.text_layout_set: SetTextColor(ReaderExtensions.ReadAkvValue(reader)); return true;
                case TextBlockAttribute.layout_set: SetAlignment((Core2.Alignment)ReaderExtensions.ReadInt32(reader)); return true;
                case TextBlockAttribute.align_set: SetVerticalAlignment((VerticalAlignment)ReaderExtensions.ReadInt32(reader)); return true;
                case TextBlockAttribute.font_size_set: SetPadding(Defaults.ReadCorners(reader)); return true;
                case TextBlockAttribute.line_space_set: SetMaxLines(ReaderExtensions.ReadInt32(reader)); return true;
                case TextBlockAttribute.is_wrap_set: SetWrap(ReaderExtensions.ReadBool(reader)); return true;
                default: return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch ((TextBlockAttribute)index)
            {
                case TextBlockAttribute.items_set: writer.Write(fontName); return true;
                case TextBlockAttribute.show_set: writer.Write(textFormat); return true;
                case TextBlockAttribute.text_layout_set: writer.Write(textColor); return true;
                case TextBlockAttribute.layout_set: writer.Write((int)alignment); return true;
                case TextBlockAttribute.align_set: writer.Write((int)verticalAlignment); return true;
                case TextBlockAttribute.font_size_set: Defaults.WriteCorners(writer, padding); return true;
                case TextBlockAttribute.line_space_set: writer.Write(maxLines); return true;
                case TextBlockAttribute.is_wrap_set: writer.Write(wrap); return true;
                default: return base.GetAttribute(index, writer);
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch ((TextBlockAttribute)index)
            {
                case TextBlockAttribute.items_set: return fontName == string.Empty;
                case TextBlockAttribute.show_set: return textFormat == string.Empty;
                case TextBlockAttribute.text_layout_set: return textColor == Color2.White;
                case TextBlockAttribute.layout_set: return alignment == Core2.Alignment.iup;
                case TextBlockAttribute.align_set: return verticalAlignment == VerticalAlignment.ius;
                case TextBlockAttribute.font_size_set: return padding.IsZero();
                case TextBlockAttribute.line_space_set: return maxLines == 0;
                case TextBlockAttribute.is_wrap_set: return wrap == true;
            }
            return base.IsDefaultAttribute(index);
        }

        protected virtual void BuildTextLayout()
        {
			// Grows glyph capacity to at least the text length before layout; null or empty text
			// skips this step. Layout then fills glyphs within the local bounds minus padding.
			if (!string.IsNullOrEmpty (displayText) && displayText.Length > glyphs.GetCapacity ())
				glyphs.SetCapacity (displayText.Length);
            TextLayoutEngine.LayoutWrappedText(glyphs, LocalBounds() - padding, displayText, font, textColor, alignment, verticalAlignment, maxLines, wrap);
        }

        public virtual Size MeasureText(int width)
        {
            // UpdateState runs first so the font and text reflect pending changes. Unlike
            // GetPreferredSize, the width is used as given and no padding is removed or added.
            UpdateState();
            return TextLayoutEngine.MeasureText(displayText, font, maxLines, width, wrap);
        }

        /// <summary>
        /// Padding is taken off the available width and added back to the result. For example, a
        /// width of 200 with a padding SumX of 10 measures at 190 and adds 10 back to the size.
        /// </summary>
        public virtual Size GetPreferredSize(int width)
        {
            UpdateState();
            var m = TextLayoutEngine.MeasureText(displayText, font, maxLines, width - padding.SumX(), wrap);
            m.X += padding.SumX();
            m.Y += padding.SumY();
            return m;
        }

        /// <summary>
        /// The stages run in a fixed order because each one feeds the next: font and text
        /// resolution, glyph layout, draw commands built from glyphs, then colors on those
        /// commands. Each mask includes the 0x4000 bit that every setter raises.
        /// </summary>
        protected void RefreshTextCache()
        {
            // 文本
            if (IsDirty(2u))
            {
                var name = string.Empty;
                // Blanking the field before calling its setter makes the setter see a change, so
                // the font is reloaded and the format relocalized even though the name is the
                // same.
                if (!string.IsNullOrEmpty(fontName))
                {
                    name = fontName;
                    fontName = string.Empty;
                    SetFontName(name);
                }
                if (!string.IsNullOrEmpty(textFormat))
                {
                    name = textFormat;
                    textFormat = string.Empty;
                    SetTextFormat(name);
                }
            }
            // 文本布局
            if (IsDirty(16640u))
            {
				glyphs.Clear ();
                BuildTextLayout();
            }
            // 文本绘制曲线
			if (IsDirty (20353u)) {
				// Draw commands are rebuilt from the glyphs, shifted to the absolute position,
				// then clipped to the content bounds.
				drawCommands.Clear ();
                TextLayoutEngine.AppendShiftedOptional(drawCommands, glyphs, AbsolutePosition(), false);
                TextLayoutEngine.ClipAll(drawCommands, ContentBounds());
            }
            if (IsDirty(20357u))
            {
				// Each command's blend mode becomes its glyph's blend mode multiplied by
				// wireColor, matched by index. The loop therefore relies on drawCommands and
				// glyphs lining up entry for entry.
				var count = drawCommands.GetCount ();
                for (int i = 0; i < count; i++)
					drawCommands.GetAt (i).SetBlendMode (glyphs.GetAt (i).GetBlendMode () * wireColor);
            }
        }

        /// <summary>
        /// Fills the format with theArgs and shows the result while keeping textFormat. A later
        /// SetTextFormat call with the same format then replaces the result with the plain
        /// localized text.
        /// </summary>
        public void SetFormattedText(params object[] theArgs)
        {
            Text = LocalizationCatalog.Instance.TranslateText(textFormat, theArgs);
        }

    }

	#endregion Text

	#region RichText

	/// <summary>
	/// Adds token expansion against a FormatSpec. The expanded string kept in renderedText is what
	/// gets laid out and measured.
	/// </summary>
	public class RichTextBlock : TextBlock
	{
		/// <summary>
		/// 控件类型
		/// </summary>
		public const string RichTextTypeName = "richtext";

        protected string renderedText;

        protected FormatSpec document;

		/// <summary>
		/// 属性名称
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[] { StringTable.pae(44058) });
            
		/// <summary>
		/// 富文本控件
		/// </summary>
		public RichTextBlock ()
		{
            renderedText = string.Empty;
		}

        public FormatSpec GetDocument() { return document; }

        /// <summary>
        /// Marks the text dirty so the next update expands the tokens again.
        /// </summary>
        public void SetDocument(FormatSpec value)
        {
            if (document != value)
            {
                document = value;
                MarkDirty(16384u);
            }
        }

		public override string GetTypeName () { return StringTable.pae(44038); }

		public override void Expose ()
		{
			base.Expose ();
            renderedText = string.Empty;
        }

		/// <summary>
		/// Takes the source's document by direct assignment, then base.Copy copies the TextBlock
		/// fields.
		/// </summary>
		public override ICopyable Copy (ICopyable source)
		{
			var other = source as RichTextBlock;
			if (other != null) {
                document = other.GetDocument();
			}
			return base.Copy (source);
		}

		public override ICopyable Clone (){ return new RichTextBlock ().Copy (this); }

		#region Functions
		
		/// <summary>
		/// Expands displayText using a stack seeded with textFormat and the document, and stores
		/// the result in renderedText. It then grows capacity to fit and lays the result out with
		/// the rich text layout.
		/// </summary>
		protected override void BuildTextLayout()
		{
			var formats = new Stack<string>();
			formats.Push(textFormat);
            renderedText = LocalizationCatalog.Instance.ExpandTokens(displayText, formats, document);
            glyphs.SetCapacity(Math.Max(renderedText.Length, glyphs.GetCapacity()));
			TextLayoutEngine.LayoutRichText(glyphs, LocalBounds() - padding, renderedText, font, textColor, alignment, verticalAlignment, maxLines, wrap);
		}

        public override int GetAttributeIndex(string name)
        {
            int index = attributeNames.IndexOf(name);
            // The single name maps to index 22.
            if (index >= 0) return index + 22;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 22 && index < 23)
                return attributeNames.GetName(index - 22);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount() { return 23; }

        public override bool SetAttribute(int index, AttributeReader reader)
        {
            // The attribute at index 22 is accepted without reading a value, writes nothing in
            // GetAttribute, and always reports as default.
            switch ((RichTextAttribute)index)
            {
                case RichTextAttribute.font_set: return true;
                default: return base.SetAttribute(index, reader);
            }
        }

        public override bool GetAttribute(int index, AttributeWriter writer)
        {
            switch ((RichTextAttribute)index)
            {
                case RichTextAttribute.font_set: return true;
                default: return base.GetAttribute(index, writer);
            }
        }

        public override bool IsDefaultAttribute(int index)
        {
            switch ((RichTextAttribute)index)
            {
                case RichTextAttribute.font_set: return true;
            }
            return base.IsDefaultAttribute(index);
        }

		#endregion Functions

        #region Set-Get

        public override Size MeasureText(int width)
        {
            // renderedText is filled only by BuildTextLayout, so UpdateState runs first to let a
            // pending layout refresh it.
            UpdateState();
            return TextLayoutEngine.MeasureRichText(renderedText, font, maxLines, width, wrap);
        }

        public override Size GetPreferredSize(int width)
        {
            // Same padding handling as TextBlock, but measured on the expanded renderedText.
            UpdateState();
            var m = TextLayoutEngine.MeasureRichText(renderedText, font, maxLines, width - padding.SumX(), wrap);
            m.X += padding.SumX();
            m.Y += padding.SumY();
            return m;
        }

        #endregion Set-Get
    }

	#endregion RichText
}
