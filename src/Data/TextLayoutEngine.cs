/*
 * Lays out plain and tagged text as lists of clip regions, one per drawn glyph or image, and
 * measures how big such text would be. It also has helpers that build, shift, tint, clip and copy
 * region lists. Layout builds glyph regions into a word list, moves each finished word onto a line
 * list, aligns each finished line into a block list, and finally shifts the block into the
 * caller's list. AppendShifted empties its source, and that is what resets the word and line lists
 * after each flush. Rich text is read one character or one angle-bracket tag at a time through
 * ParseToken, which keeps a stack of state records: opening tags push them and closing tags pop
 * them.
 */
using System;
using ResourceManager = Resources.ResourceManager;
using Quad = Geometry2.Quad;
using System.Collections.Generic;
using System.Globalization;
using Core2;
using db;
using Enumerators;
using Geometry;
using Geometry2;
using Resources;

namespace Data
{
	public class TextLayoutEngine
	{
		/// <summary>
		/// Scratch lists for the word, line and block being built. They are static, so every call
		/// shares them: the layout methods clear them at the start and drain them into the caller's
		/// list, and their contents mean something only during one call. The numbers are initial
		/// capacities.
		/// </summary>
		protected static ReusableList<ClipRegion> WordSequence = new ReusableList<ClipRegion>(64);
		protected static ReusableList<ClipRegion> LineSequence = new ReusableList<ClipRegion>(128);
		protected static ReusableList<ClipRegion> BlockSequence = new ReusableList<ClipRegion>(256);
		
		/// <summary>
		/// Adds one region that covers rect and shows the bounds area of element.
		/// </summary>
		public static void AddElement(ReusableList<ClipRegion> theSequence, Rect2 rect, Element element, Bounds bounds)
		{
			ClipRegion region = theSequence.AddNew();
			region.SetCorners(rect);
			region.SetBox(bounds);
			region.SetViewport(element);
		}
		
		public static void AddAlignedElement(ReusableList<ClipRegion> theSequence, Rect2 rect, Element element, Bounds bounds, Core2.Alignment align, VerticalAlignment verticalAlign)
		{
			ClipRegion region = theSequence.AddNew();
			// The region's size is bounds' fraction of element's pixel size, truncated: a bounds
			// width of 0.25 on a 256-wide element gives 64 pixels. The region is built at the
			// origin and then moved inside rect by the two alignments.
			region.SetCorners(new Rect2(0, 0, (int)(bounds.GetWidth() * element.Width()), (int)(bounds.GetHeight() * element.Height())));
			region.SetBox(bounds);
			region.SetViewport(element);
			Point offset = Point.Zero;
			// Example for centre: rect starts at X 10 and is 100 wide, region is 40 wide, so X is
			// 10 + (60 >> 1) = 40. Alignment values other than the three listed leave X at 0, not
			// at rect.Min.X.
			switch (align)
			{
				case Core2.Alignment.HORIZONTAL_LEFT:
					offset.X = rect.Min.X;
					break;
				
				case Core2.Alignment.HORIZONTAL_CENTER:
					offset.X = rect.Min.X + ((rect.GetWidth() - region.GetWidth()) >> 1);
					break;
				
				case Core2.Alignment.HORIZONTAL_RIGHT:
					offset.X = rect.Max.X - region.GetWidth();
					break;
			}
			// Same pattern vertically. A region taller than rect gives a negative margin, and the
			// shift rounds it toward negative infinity.
			switch (verticalAlign)
			{
				case VerticalAlignment.VERTICAL_TOP:
					offset.Y = rect.Min.Y;
					break;
				
				case VerticalAlignment.VERTICAL_MIDDLE:
					offset.Y = rect.Min.Y + ((rect.GetHeight() - region.GetHeight()) >> 1);
					break;
				
				case VerticalAlignment.VERTICAL_BOTTOM:
					offset.Y = rect.Max.Y - region.GetHeight();
					break;
			}
			region.Offset(offset);
		}
		
		/// <summary>
		/// Sets only corners and blend mode; no element or bounds are assigned.
		/// </summary>
		public static void AddScaledElement(ReusableList<ClipRegion> theSequence, Rect2 rect, Color2 color)
		{
			ClipRegion region = theSequence.AddNew();
			region.SetCorners(rect);
			region.SetBlendMode(color);
		}
		
		/// <summary>
		/// With a non-empty border, splits rect into a 3x3 grid of regions, added row by row
		/// starting top-left. Corner slices are sized from the border fractions, so they keep the
		/// texture area's pixel proportions while edges and centre stretch. With an empty border,
		/// adds one plain region.
		/// </summary>
		public static void AddNineSliceMeshes(ReusableList<ClipRegion> theMeshes, Rect2 rect, Element element, Bounds bounds, Geometry.Alignment border, Color2 color)
		{
			if (!border.IsEmpty())
			{
				// Reserves room for all nine slices up front, so the list grows at most once here.
				if (theMeshes.GetCapacity() - theMeshes.GetCount() < 9)
				{
					theMeshes.SetCapacity(theMeshes.GetCount() + 9);
				}
				Bounds outerBounds = bounds;
				// innerBounds shrinks the texture area by border scaled to the bounds size.
				// innerRect shrinks rect by border scaled to the pixel size that bounds covers in
				// element. Both therefore cut at the same border fractions.
				Bounds innerBounds = outerBounds - border * bounds.GetSize();
				Rect2 outerRect = rect;
				Rect2 innerRect = outerRect - (Defaults)(border * new Size2(element.Width() * bounds.GetWidth(), element.Height() * bounds.GetHeight()));

				// Cut positions along each axis: outer edge, inner edge, inner edge, outer edge.
				// Slice (row, column) spans index column to column+1 across and row to row+1 down,
				// in pixels (xs, ys) and texture coordinates (us, vs) alike. Row 0, column 2 is
				// the top-right corner.
				var xs = new[] { outerRect.Min.X, innerRect.Min.X, innerRect.Max.X, outerRect.Max.X };
				var ys = new[] { outerRect.Min.Y, innerRect.Min.Y, innerRect.Max.Y, outerRect.Max.Y };
				var us = new[] { outerBounds.Min.X, innerBounds.Min.X, innerBounds.Max.X, outerBounds.Max.X };
				var vs = new[] { outerBounds.Min.Y, innerBounds.Min.Y, innerBounds.Max.Y, outerBounds.Max.Y };
				for (int row = 0; row < 3; row++)
				{
					for (int column = 0; column < 3; column++)
					{
						ClipRegion slice = theMeshes.AddNew();
						slice.SetViewport(element);
						slice.SetBlendMode(color);
						slice.GetStartState().PixelX = xs[column];
						slice.GetStartState().PixelY = ys[row];
						slice.GetStartState().ExactX = us[column];
						slice.GetStartState().ExactY = vs[row];
						slice.GetEndState().PixelX = xs[column + 1];
						slice.GetEndState().PixelY = ys[row + 1];
						slice.GetEndState().ExactX = us[column + 1];
						slice.GetEndState().ExactY = vs[row + 1];
					}
				}
				return;
			}

			// No border: the whole rect maps to bounds as a single region.
			ClipRegion single = theMeshes.AddNew();
			single.SetCorners(rect);
			single.SetBox(bounds);
			single.SetViewport(element);
			single.SetBlendMode(color);
		}
		
		public static void OffsetAll(ReusableList<ClipRegion> theSequence, Point offset)
		{
			for (int count = theSequence.GetCount(), i = 0; i < count; i++)
			{
				theSequence.GetAt(i).Offset(offset);
			}
		}
		
		/// <summary>
		/// Multiplies each region's existing blend mode by color. Repeated calls compound rather
		/// than replace.
		/// </summary>
		public static void ScaleAll(ReusableList<ClipRegion> theSequence, Color2 color)
		{
			ClipRegion region = null;
			for (int count = theSequence.GetCount(), i = 0; i < count; i++)
			{
				region = theSequence.GetAt(i);
				region.SetBlendMode(region.GetBlendMode() * color);
			}
		}
		
		/// <summary>
		/// Same multiplication for quad lists, applied to each quad's style.
		/// </summary>
		public static void ScaleAll(ReusableList<Quad> theSequence, Color2 color)
		{
			Quad quad = null;
			for (int count = theSequence.GetCount(), i = 0; i < count; i++)
			{
				quad = theSequence.GetAt(i);
				quad.SetStyle(quad.GetStyle() * color);
			}
		}
		
		public static void ClipAll(ReusableList<ClipRegion> theSequence, Rect2 rect)
		{
			// An empty clip rectangle removes every region instead of clipping each one down to
			// nothing.
			if (rect.IsEmpty())
			{
				theSequence.Clear();
				return;
			}
			for (int count = theSequence.GetCount(), i = 0; i < count; i++)
			{
				theSequence.GetAt(i).ClipTo(rect);
			}
		}
		
		public static void ClipAt(ReusableList<ClipRegion> theSequence, int index, Rect2 rect)
		{
			theSequence.GetAt(index).ClipTo(rect);
		}
		
		/// <summary>
		/// Copies each source region into the destination, moved by offset, then empties the
		/// source. The layout code relies on this emptying: appending the word list to the line
		/// list leaves the word list ready for the next word.
		/// </summary>
		public static void AppendShifted(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, Point offset)
		{
			// Grows capacity once so the whole source fits after the existing entries.
			if (theDstSequence.GetCapacity() - theDstSequence.GetCount() < theSrcSequence.GetCount())
			{
				theDstSequence.SetCapacity(theDstSequence.GetCount() + theSrcSequence.GetCount());
			}
			ClipRegion source = null;
			ClipRegion target = null;
			for (int count = theSrcSequence.GetCount(), i = 0; i < count; i++)
			{
				source = theSrcSequence.GetAt(i);
				target = theDstSequence.AddNew();
				target.CopyFrom(source);
				target.Offset(offset);
			}
			theSrcSequence.Clear();
		}
		
		/// <summary>
		/// Makes the destination a copy of the source. Unlike AppendShifted, nothing is offset and
		/// the source keeps its regions.
		/// </summary>
		public static void ReplaceWith(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence)
		{
			if (theDstSequence.GetCapacity() < theSrcSequence.GetCount())
			{
				theDstSequence.SetCapacity(theSrcSequence.GetCount());
			}
			theDstSequence.Clear();
			ClipRegion source = null;
			ClipRegion target = null;
			for (int count = theSrcSequence.GetCount(), i = 0; i < count; i++)
			{
				source = theSrcSequence.GetAt(i);
				target = theDstSequence.AddNew();
				target.CopyFrom(source);
			}
		}
		
		/// <summary>
		/// When clearSource is false, the source keeps its regions and can be appended again.
		/// </summary>
		public static void AppendShiftedOptional(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, Point offset, bool clearSource)
		{
			if (theDstSequence.GetCapacity() - theDstSequence.GetCount() < theSrcSequence.GetCount())
			{
				theDstSequence.SetCapacity(theDstSequence.GetCount() + theSrcSequence.GetCount());
			}
			ClipRegion source = null;
			ClipRegion target = null;
			for (int count = theSrcSequence.GetCount(), i = 0; i < count; i++)
			{
				source = theSrcSequence.GetAt(i);
				target = theDstSequence.AddNew();
				target.CopyFrom(source);
				target.Offset(offset);
			}
			if (clearSource)
			{
				theSrcSequence.Clear();
			}
		}
		
		/// <summary>
		/// Converts each region into a quad through ClipRegion.ExportTo with matrix. The source is
		/// emptied only when clearSource is true.
		/// </summary>
		public static void AppendAsBlocks(ReusableList<Quad> theDstSequence, Matrix2 matrix, ReusableList<ClipRegion> theSrcSequence, bool clearSource)
		{
			if (theDstSequence.GetCapacity() - theDstSequence.GetCount() < theSrcSequence.GetCount())
			{
				theDstSequence.SetCapacity(theDstSequence.GetCount() + theSrcSequence.GetCount());
			}
			ClipRegion source = null;
			Quad target = null;
			for (int count = theSrcSequence.GetCount(), i = 0; i < count; i++)
			{
				source = theSrcSequence.GetAt(i);
				target = theDstSequence.AddNew();
				ClipRegion.ExportTo(target, matrix, source);
			}
			if (clearSource)
			{
				theSrcSequence.Clear();
			}
		}
		
		/// <summary>
		/// Appends a finished line shifted sideways inside a box of width; left and any other
		/// alignment add no shift. Width 200 and content 150 give 25 for centre and 50 for right.
		/// Content wider than width gives a negative shift.
		/// </summary>
		public static void AlignAndAppend(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, int width, int contentWidth, Core2.Alignment align)
		{
			Point offset = new Point(0, 0);
			switch (align)
			{
				case Core2.Alignment.HORIZONTAL_CENTER:
					offset.X = (width - contentWidth) >> 1;
					break;
				
				case Core2.Alignment.HORIZONTAL_RIGHT:
					offset.X = width - contentWidth;
					break;
			}
			AppendShifted(theDstSequence, theSrcSequence, offset);
		}
		
		/// <summary>
		/// Like AlignAndAppend but starts from origin, so the line's vertical position comes along.
		/// The rich layout passes its running block position here.
		/// </summary>
		public static void AlignAndAppendAt(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, Point origin, int width, int contentWidth, Core2.Alignment align)
		{
			switch (align)
			{
				case Core2.Alignment.HORIZONTAL_CENTER:
					origin.X = origin.X + ((width - contentWidth) >> 1);
					break;
				
				case Core2.Alignment.HORIZONTAL_RIGHT:
					origin.X = origin.X + (width - contentWidth);
					break;
			}
			AppendShifted(theDstSequence, theSrcSequence, origin);
		}
		
		/// <summary>
		/// Lays out plain text inside rect with wrapping, alignment and leading, appending one
		/// region per drawn glyph to theSequence. Characters the font has no entry for are skipped,
		/// except '\n', which always breaks the line. A null font or empty text adds nothing.
		/// </summary>
		public static void LayoutWrappedText(ReusableList<ClipRegion> theSequence, Rect2 rect, string text, FontAsset font, Color2 color, Core2.Alignment align, VerticalAlignment verticalAlign, int leading, bool wrap)
		{
			if (font == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			// Starts from empty scratch lists so regions left from earlier use do not leak into
			// this layout.
			BlockSequence.Clear();
			WordSequence.Clear();
			Point cursor = new Point(0, 0);
			// cursor.Y is the current line's baseline, so the first line sits one font size below
			// the top. cursor.X is the width already committed to the line, word.X is the width of
			// the word being built, and spacing is the whitespace advance waiting between them.
			cursor.Y = cursor.Y + font.Size();
			LineSequence.Clear();
			Point word = new Point(0, 0);
			char previous = '\0';
			char current = '\0';
			int spacing = 0;
			int index = 0;
			Glyph glyph;
			ClipRegion mesh;
			while (index < text.Length)
			{
				current = text[index];
				// A newline flushes the pending word (with the spaces before it) and then the
				// line, and moves down by font size plus leading. An empty line still moves down.
				// Pending spacing is dropped.
				if (current == '\n')
				{
					if (WordSequence.GetCount() > 0)
					{
						cursor.X = cursor.X + spacing;
						AppendShifted(LineSequence, WordSequence, cursor);
						cursor.X = cursor.X + word.X;
						word.SetXY(0, 0);
					}
					if (LineSequence.GetCount() > 0)
					{
						AlignAndAppend(BlockSequence, LineSequence, rect.GetWidth(), cursor.X, align);
					}
					cursor.Y = cursor.Y + (font.Size() + leading);
					cursor.X = 0;
					spacing = 0;
				}
				else
				{
					glyph = font.FindEntry(current);
					if (glyph != null)
					{
						// Wraps when all of these hold: something is already on the line, the next
						// glyph plus pending spaces would pass rect's width, the glyph is not
						// whitespace, and wrap is on. Example: width 100, cursor.X 60, word.X 30,
						// spacing 5 and advance 8 give 103 > 100, so the line ends and the whole
						// word moves down.
						if ((cursor.X > 0 || word.X > 0) && cursor.X + word.X + glyph.GetAdvance() + spacing > rect.GetWidth() && !char.IsWhiteSpace(current) && wrap)
						{
							// A word with nothing before it on the line cannot move down, so it is
							// cut here. The glyphs built so far stay on this line and the rest of
							// the word continues on the next.
							if (WordSequence.GetCount() > 0 && LineSequence.GetCount() == 0)
							{
								AppendShifted(LineSequence, WordSequence, cursor);
								cursor.X = cursor.X + word.X;
								word.SetXY(0, 0);
							}
							// Trailing spaces are not yet in cursor.X, so they do not count toward
							// the line's alignment width. Resetting spacing drops leading spaces
							// on the new line.
							if (LineSequence.GetCount() > 0)
							{
								AlignAndAppend(BlockSequence, LineSequence, rect.GetWidth(), cursor.X, align);
							}
							cursor.Y = cursor.Y + (font.Size() + leading);
							cursor.X = 0;
							spacing = 0;
						}
						else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(current))
						{
							// The first whitespace after a non-space ends a word. The word is
							// placed after the pending spacing, and cursor.X moves past it.
							cursor.X = cursor.X + spacing;
							AppendShifted(LineSequence, WordSequence, cursor);
							cursor.X = cursor.X + word.X;
							word.SetXY(0, 0);
							spacing = 0;
						}
						// Whitespace only adds to the pending gap and makes no region, so a run of
						// spaces becomes one gap of their summed advance.
						if (char.IsWhiteSpace(current))
						{
							spacing += glyph.GetAdvance();
						}
						else
						{
							// Glyph regions are placed relative to the word's start, and the whole
							// word is moved onto the line when it ends. Y is the baseline minus
							// the glyph's offset. Texture coordinates come from the glyph's
							// bounds.
							mesh = WordSequence.AddNew();
							mesh.SetViewport(font);
							mesh.SetBlendMode(color);
							mesh.GetStartState().PixelX = word.X + glyph.GetOffset().X;
							mesh.GetStartState().PixelY = word.Y - glyph.GetOffset().Y;
							mesh.GetStartState().ExactX = glyph.GetBounds().Min.X;
							mesh.GetStartState().ExactY = glyph.GetBounds().Min.Y;
							mesh.GetEndState().PixelX = mesh.GetStartState().PixelX + glyph.GetFill().GetX();
							mesh.GetEndState().PixelY = mesh.GetStartState().PixelY + glyph.GetFill().GetY();
							mesh.GetEndState().ExactX = glyph.GetBounds().Max.X;
							mesh.GetEndState().ExactY = glyph.GetBounds().Max.Y;
							word.X = word.X + glyph.GetAdvance();
						}
					}
				}
				index++;
				previous = current;
			}
			// End of text flushes the last word the same way a space would.
			if (WordSequence.GetCount() > 0)
			{
				cursor.X = cursor.X + spacing;
				AppendShifted(LineSequence, WordSequence, cursor);
				cursor.X = cursor.X + word.X;
				word.SetXY(0, 0);
				spacing = 0;
			}
			else if (spacing > 0)
			{
				// With no last word, trailing spaces are added to the line width, so they do shift
				// a centred or right-aligned final line.
				cursor.X = cursor.X + spacing;
				spacing = 0;
			}
			if (LineSequence.GetCount() > 0)
			{
				AlignAndAppend(BlockSequence, LineSequence, rect.GetWidth(), cursor.X, align);
			}
			// Total height is the last baseline minus font.Descent(). Middle and bottom move the
			// whole block by the free height: rect height 100 and total 40 give 30 for middle and
			// 60 for bottom. Top and other values give 0.
			if (BlockSequence.GetCount() > 0)
			{
				cursor.Y = cursor.Y - font.Descent();
				Point shift = new Point(0, 0);
				switch (verticalAlign)
				{
					case VerticalAlignment.VERTICAL_MIDDLE:
						shift.Y = (rect.GetHeight() - cursor.Y) >> 1;
						break;

					case VerticalAlignment.VERTICAL_BOTTOM:
						shift.Y = rect.GetHeight() - cursor.Y;
						break;
				}
				// Moves the block from its own origin to rect's top-left plus that shift and
				// drains it into theSequence.
				AppendShifted(theSequence, BlockSequence, rect.GetTopLeft() + shift);
			}
		}
		
		/// <summary>
		/// Follows the same word, wrap and newline steps as LayoutWrappedText, with maxWidth as the
		/// box width, but builds no regions. Returns the widest line's width and the total height.
		/// A null font gives zero size; empty text gives zero width and a height of font.Size() +
		/// font.Descent().
		/// </summary>
		public static Size MeasureText(string text, FontAsset font, int leading, int maxWidth, bool wrap)
		{
			if (font == null)
			{
				return Size.Zero;
			}
			Size size = new Size(0, font.Size() + font.Descent());
			if (string.IsNullOrEmpty(text))
			{
				return size;
			}
			Point cursor = new Point(0, 0);
			cursor.Y = cursor.Y + font.Size();
			Point word = new Point(0, 0);
			char previous = '\0';
			char current = '\0';
			int spacing = 0;
			int index = 0;
			while (index < text.Length)
			{
				current = text[index];
				if (current == '\n')
				{
					// With no regions built, a nonzero word.X is what shows a word is pending.
					if (word.X > 0)
					{
						cursor.X = cursor.X + spacing;
						cursor.X = cursor.X + word.X;
						word.SetXY(0, 0);
					}
					// size.X keeps the largest cursor.X seen at a word end, a wrap, a newline or
					// the end of text.
					if (size.X < cursor.X)
					{
						size.X = cursor.X;
					}
					cursor.Y = cursor.Y + (font.Size() + leading);
					cursor.X = 0;
					spacing = 0;
				}
				else
				{
					Glyph glyph = font.FindEntry(current);
					if (glyph != null)
					{
						if ((cursor.X > 0 || word.X > 0) && cursor.X + word.X + glyph.GetAdvance() + spacing > maxWidth && !char.IsWhiteSpace(current) && wrap)
						{
							// Same cut of an overlong word as in layout: with nothing else on the
							// line, the part measured so far counts toward this line's width.
							if (word.X > 0 && cursor.X == 0)
							{
								cursor.X = cursor.X + word.X;
								word.SetXY(0, 0);
							}
							if (size.X < cursor.X)
							{
								size.X = cursor.X;
							}
							cursor.Y = cursor.Y + (font.Size() + leading);
							cursor.X = 0;
							spacing = 0;
						}
						else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(current))
						{
							cursor.X = cursor.X + spacing;
							cursor.X = cursor.X + word.X;
							if (size.X < cursor.X)
							{
								size.X = cursor.X;
							}
							word.SetXY(0, 0);
							spacing = 0;
						}
						if (char.IsWhiteSpace(current))
						{
							spacing += glyph.GetAdvance();
						}
						else
						{
							word.X = word.X + glyph.GetAdvance();
						}
					}
				}
				index++;
				previous = current;
			}
			if (word.X > 0)
			{
				cursor.X = cursor.X + spacing;
				cursor.X = cursor.X + word.X;
				word.SetXY(0, 0);
				spacing = 0;
				if (size.X < cursor.X)
				{
					size.X = cursor.X;
				}
			}
			else if (spacing > 0)
			{
				cursor.X = cursor.X + spacing;
				spacing = 0;
				if (size.X < cursor.X)
				{
					size.X = cursor.X;
				}
			}
			// Height is the last baseline minus the font's descent, the same block height
			// LayoutWrappedText aligns with.
			size.Y = cursor.Y - font.Descent();
			return size;
		}
		
		/// <summary>
		/// Reads one token at offset: either a tag from '&lt;' to the next '&gt;', or a single
		/// character. Results go through cursor: the current character, a region in its buffer, and
		/// an advance and height through SetKind. Some tags set the current character to '\n' or '
		/// ' so the caller treats them as a line break or a space. Returns the number of characters
		/// consumed, which is 0 only at or past the end of text.
		/// </summary>
		private static int ParseToken(TokenCursor cursor, Stack<ItemRecord> theStateStack, ref ItemRecord state, ref string text, int offset)
		{
			if (offset >= text.Length)
			{
				return 0;
			}
			char letter = text[offset];
			cursor.SetCurrent(letter);
			if (letter == '<')
			{
				// A '<' with no later '>' is not a tag; it falls through and is drawn as an
				// ordinary character.
				int end = text.IndexOf('>', offset);
				if (end >= 0)
				{
					// The tag text without brackets is split on spaces into a name part and
					// attributes. The name part is split on '=', so pair[1], when present, is the
					// tag's value. Example: "x=5 y=2" gives pair ["x", "5"] and parts[1] "y=2".
					string tag = text.Substring(offset + 1, end - offset - 1);
					string[] parts = tag.Split(new char[]{' '});
					string[] pair = parts[0].Split(new char[]{'='});
					string name = pair[0];
					// Closing tag: its name is the tag text without its first character, searched
					// on the stack from the top down.
					if (tag.StartsWith(StringTable.Get(42288)))
					{
						name = tag.Substring(1);
						int depth = 0;
						foreach (ItemRecord entry in theStateStack)
						{
							depth++;
							if (entry.GetName() == name)
							{
								break;
							}
						}
						// depth counts entries from the top down to and including the first match.
						// If the match comes before the bottom entry, everything down to it is
						// popped and state becomes the new top. An unknown name, or one that
						// matches only the bottom entry, leaves the stack unchanged, so the base
						// state is never popped. Example: stack [b, a, base] from the top and
						// closing a give depth 2, pop b and a, and make state base.
						if (depth != theStateStack.Count)
						{
							for (int i = 0; i < depth; i++)
							{
								theStateStack.Pop();
							}
							state = theStateStack.Peek();
						}
					}
					else if (name == StringTable.Get(42294))
					{
						// Opening tags set their field on state, record their name for the closing
						// search, and push it. They push even without a value, so their closing
						// tag still finds them.
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42304))
					{
						if (pair.Length > 1)
						{
							state.SetWeight(Color2.ParseHex(pair[1], CultureInfo.InvariantCulture));
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42318))
					{
						if (pair.Length > 1)
						{
							// If the named font fails to load, the current one is kept.
							FontAsset font = ResourceManager.Instance.LoadSprite(pair[1]);
							if (font != null)
							{
								state.SetFrame(font);
							}
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42330))
					{
						if (pair.Length > 1)
						{
							// Values other than the three recognised ones leave the setting
							// unchanged; the same holds for the next tag.
							if (pair[1] == StringTable.Get(42344))
							{
								state.SetMode(Core2.Alignment.HORIZONTAL_LEFT);
							}
							else if (pair[1] == StringTable.Get(42356))
							{
								state.SetMode(Core2.Alignment.HORIZONTAL_CENTER);
							}
							else if (pair[1] == StringTable.Get(42372))
							{
								state.SetMode(Core2.Alignment.HORIZONTAL_RIGHT);
							}
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42386))
					{
						if (pair.Length > 1)
						{
							if (pair[1] == StringTable.Get(42402))
							{
								state.SetFlags(VerticalAlignment.VERTICAL_TOP);
							}
							else if (pair[1] == StringTable.Get(42412))
							{
								state.SetFlags(VerticalAlignment.VERTICAL_MIDDLE);
							}
							else if (pair[1] == StringTable.Get(42428))
							{
								state.SetFlags(VerticalAlignment.VERTICAL_BOTTOM);
							}
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42444))
					{
						if (pair.Length > 1)
						{
							// Convert.ToInt32 throws a FormatException on a value that is not a
							// number.
							state.SetIndex(Convert.ToInt32(pair[1]));
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42472))
					{
						if (pair.Length > 1)
						{
							// This tag is not pushed. It becomes a space whose advance is the
							// given number, so layout adds it to the pending gap.
							cursor.SetKind(new Size(Convert.ToInt32(pair[1]), 0));
						}
						state.SetName(name);
						cursor.SetCurrent(' ');
					}
					else if (name == StringTable.Get(42488))
					{
						if (pair.Length > 1)
						{
							state.SetVisible(pair[1] == StringTable.Get(42508));
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42516))
					{
						if (pair.Length > 1)
						{
							// Also not pushed: after setting cursor's position from the value, it
							// turns into a line break through cursor's current character.
							cursor.SetPosition(Convert.ToInt32(pair[1]));
						}
						cursor.SetCurrent('\n');
					}
					else if (name == StringTable.Get(42524))
					{
						int offsetY = 0;
						uint frame = 0u;
						VerticalAlignment imageAlign = VerticalAlignment.VERTICAL_TOP;
						Color2 tint = Color2.White;
						Size imageSize = Size.Zero;
						bool fitLine = false;
						// Image attributes come from the remaining space-separated parts as
						// key=value pairs; keys that match none of these are ignored.
						if (parts.Length > 1)
						{
							string key = string.Empty;
							string[] attribute = null;
							for (int i = 1; i < parts.Length; i++)
							{
								attribute = parts[i].Split(new char[]{'='});
								key = attribute[0];
								if (key == StringTable.Get(42538))
								{
									offsetY = Convert.ToInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42554))
								{
									frame = Convert.ToUInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42568))
								{
									tint = Color2.ParseHex(attribute[1], CultureInfo.InvariantCulture);
								}
								else if (key == StringTable.Get(42582))
								{
									imageAlign = (VerticalAlignment)Convert.ToInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42598))
								{
									imageSize.X = Convert.ToInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42612))
								{
									imageSize.Y = Convert.ToInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42628))
								{
									fitLine = Convert.ToInt32(attribute[1]) != 0;
								}
							}
						}
						// The image name is the tag's own value. With no value, or if loading
						// fails, the tag consumes its text and produces nothing.
						Texture2 image = pair.Length > 1 ? ResourceManager.Instance.LoadImage(pair[1]) : null;
						if (image != null)
						{
							ClipRegion imageMesh = cursor.GetBuffer();
							Bounds region = image.CellBounds(frame);
							// A width or height of zero, including when no attribute was given,
							// means the image's own pixel size.
							if (imageSize.X == 0)
							{
								imageSize.X = image.PixelWidth();
							}
							if (imageSize.Y == 0)
							{
								imageSize.Y = image.PixelHeight();
							}
							// Middle and bottom lower the image relative to the current font size.
							// A 32-pixel image with a 20-pixel font gets 6 more for middle and 12
							// for bottom.
							switch (imageAlign)
							{
								case VerticalAlignment.VERTICAL_MIDDLE:
									offsetY += (imageSize.Y - state.GetFrame().Size()) >> 1;
									break;

								case VerticalAlignment.VERTICAL_BOTTOM:
									offsetY += imageSize.Y - state.GetFrame().Size();
									break;
							}
							imageMesh.SetViewport(image);
							imageMesh.SetBlendMode(tint);
							imageMesh.SetBox(region);
							imageMesh.SetCorners(new Rect2(Point.Zero, imageSize));
							// The image spans from offsetY minus its height to offsetY relative to
							// the baseline, so with no offset it sits on the baseline. The
							// reported height is the font size when fitLine is set; otherwise it
							// is the part above the baseline, 32 - 6 = 26 in the middle example.
							imageMesh.Offset(0, offsetY - imageSize.Y);
							imageSize.Y = fitLine ? state.GetFrame().Size() : imageSize.Y - offsetY;
							cursor.SetKind(imageSize);
						}
						state.SetName(name);
					}
					// Every tag that has a closing bracket, recognised or not, consumes its whole
					// text including both brackets, so an unknown tag is not drawn.
					return end - offset + 1;
				}
			}
			// Ordinary character: it is looked up in the current state's font and its region is
			// built at the origin for the caller to move. The reported size is the glyph's advance
			// wide by the font size high.
			Glyph glyph = state.GetFrame().FindEntry(letter);
			if (glyph != null)
			{
				ClipRegion glyphMesh = cursor.GetBuffer();
				glyphMesh.SetViewport(state.GetFrame());
				glyphMesh.SetBlendMode(state.GetWeight());
				glyphMesh.GetStartState().PixelX = glyph.GetOffset().X;
				glyphMesh.GetStartState().PixelY = -glyph.GetOffset().Y;
				glyphMesh.GetStartState().ExactX = glyph.GetBounds().Min.X;
				glyphMesh.GetStartState().ExactY = glyph.GetBounds().Min.Y;
				glyphMesh.GetEndState().PixelX = glyphMesh.GetStartState().PixelX + glyph.GetFill().GetX();
				glyphMesh.GetEndState().PixelY = glyphMesh.GetStartState().PixelY + glyph.GetFill().GetY();
				glyphMesh.GetEndState().ExactX = glyph.GetBounds().Max.X;
				glyphMesh.GetEndState().ExactY = glyph.GetBounds().Max.Y;
				cursor.SetKind(new Size(glyph.GetAdvance(), state.GetFrame().Size()));
			}
			// A character without a glyph still consumes one position but fills no region.
			return 1;
		}
		
		/// <summary>
		/// Lays out tagged text into theSequence. Each line's height is its tallest word, so larger
		/// fonts or images push lines apart. Alignment and the line gap come from the state in
		/// effect when the line's last word was committed. Wrapping follows state.GetVisible()
		/// rather than the wrap argument directly.
		/// </summary>
		public static void LayoutRichText(ReusableList<ClipRegion> theSequence, Rect2 rect, string text, FontAsset font, Color2 color, Core2.Alignment align, VerticalAlignment verticalAlign, int leading, bool wrap)
		{
			if (font == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			Stack<ItemRecord> stack = new Stack<ItemRecord>();
			// The base record built from the arguments sits at the bottom of the stack, where
			// ParseToken's closing search never pops it.
			ItemRecord state = new ItemRecord(StringTable.Get(42638), font, color, align, verticalAlign, leading, wrap);
			// lineState is the state as of the last word placed on the current line, so a style
			// change in mid-line decides that whole line's alignment.
			ItemRecord lineState = state;
			stack.Push(state);
			BlockSequence.Clear();
			WordSequence.Clear();
			LineSequence.Clear();
			Point word = Point.Zero;
			Point line = Point.Zero;
			Point block = Point.Zero;
			int spacing = 0;
			int lineHeight = 0;
			int wordHeight = 0;
			TokenCursor cursor = new TokenCursor();
			char previous = '\0';
			int index = 0;
			ClipRegion mesh;
			while (index < text.Length)
			{
				cursor.ResetState();
				// ParseToken consumes at least one character while index < text.Length, so this
				// loop always ends.
				index += ParseToken(cursor, stack, ref state, ref text, index);
				if (cursor.GetCurrent() == '\n')
				{
					if (WordSequence.GetCount() > 0)
					{
						line.X = line.X + spacing;
						AppendShifted(LineSequence, WordSequence, line);
						lineState = state;
						line.X = line.X + word.X;
						word = Point.Zero;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (LineSequence.GetCount() > 0)
					{
						// The line's baseline goes at block.Y plus its tallest item, then
						// GetIndex() of lineState is added as the gap before the next line.
						// Example: items 20 and 26 tall, GetIndex 4, start 0: baseline at 26, next
						// line starts from 30.
						block.Y = block.Y + lineHeight;
						AlignAndAppendAt(BlockSequence, LineSequence, block, rect.GetWidth(), line.X, lineState.GetMode());
						block.Y = block.Y + lineState.GetIndex();
						line = Point.Zero;
						spacing = 0;
						lineHeight = 0;
					}
					else
					{
						// An empty line advances by the current font's size plus the current
						// GetIndex().
						block.Y = block.Y + (state.GetFrame().Size() + state.GetIndex());
					}
				}
				else if (!cursor.IsKindValid())
				{
					// Only tokens for which IsKindValid() is false are measured and placed; others
					// are ignored, except line breaks. The wrap test is the same as in
					// LayoutWrappedText, using each token's advance.
					if ((line.X > 0 || word.X > 0) && line.X + word.X + cursor.GetKind().GetX() + spacing > rect.GetWidth() && !char.IsWhiteSpace(cursor.GetCurrent()) && state.GetVisible())
					{
						// An overlong word with nothing before it is cut here, as in
						// LayoutWrappedText.
						if (WordSequence.GetCount() > 0 && LineSequence.GetCount() == 0)
						{
							line.X = line.X + spacing;
							AppendShifted(LineSequence, WordSequence, line);
							lineState = state;
							line.X = line.X + word.X;
							word = Point.Zero;
							if (lineHeight < wordHeight)
							{
								lineHeight = wordHeight;
							}
							wordHeight = 0;
						}
						if (LineSequence.GetCount() > 0)
						{
							block.Y = block.Y + lineHeight;
							AlignAndAppendAt(BlockSequence, LineSequence, block, rect.GetWidth(), line.X, lineState.GetMode());
							block.Y = block.Y + lineState.GetIndex();
							line = Point.Zero;
							spacing = 0;
							lineHeight = 0;
						}
					}
					else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(cursor.GetCurrent()))
					{
						line.X = line.X + spacing;
						AppendShifted(LineSequence, WordSequence, line);
						lineState = state;
						line.X = line.X + word.X;
						word = Point.Zero;
						spacing = 0;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (char.IsWhiteSpace(cursor.GetCurrent()))
					{
						spacing += cursor.GetKind().GetX();
					}
					else
					{
						// Each item's region is copied out of cursor's buffer, which ParseToken
						// refills for each token, and moved to the word's running width.
						// wordHeight tracks the tallest item in the word.
						mesh = WordSequence.AddNew();
						mesh.CopyFrom(cursor.GetBuffer());
						mesh.Offset(word);
						word.X = word.X + cursor.GetKind().GetX();
						if (wordHeight < cursor.GetKind().GetY())
						{
							wordHeight = cursor.GetKind().GetY();
						}
					}
				}
				// previous is the token's current character, so a space tag followed by text ends
				// a word just as a real space does.
				previous = cursor.GetCurrent();
			}
			if (WordSequence.GetCount() > 0)
			{
				line.X = line.X + spacing;
				AppendShifted(LineSequence, WordSequence, line);
				lineState = state;
				line.X = line.X + word.X;
				word = Point.Zero;
				spacing = 0;
				if (lineHeight < wordHeight)
				{
					lineHeight = wordHeight;
				}
				wordHeight = 0;
			}
			// Trailing spaces left after the last flush widen the final line for alignment.
			if (spacing > 0)
			{
				line.X = line.X + spacing;
				spacing = 0;
			}
			if (LineSequence.GetCount() > 0)
			{
				block.Y = block.Y + lineHeight;
				AlignAndAppendAt(BlockSequence, LineSequence, block, rect.GetWidth(), line.X, lineState.GetMode());
			}
			if (BlockSequence.GetCount() > 0)
			{
				// Block height subtracts the descent of the font in effect at the end. Vertical
				// placement uses the flags of the last line's state, with the same free-height
				// arithmetic as LayoutWrappedText.
				block.Y = block.Y - state.GetFrame().Descent();
				Point shift = new Point(0, 0);
				switch (lineState.GetFlags())
				{
					case VerticalAlignment.VERTICAL_MIDDLE:
						shift.Y = (rect.GetHeight() - block.Y) >> 1;
						break;

					case VerticalAlignment.VERTICAL_BOTTOM:
						shift.Y = rect.GetHeight() - block.Y;
						break;
				}
				AppendShifted(theSequence, BlockSequence, rect.GetTopLeft() + shift);
			}
		}
		
		/// <summary>
		/// Follows the token, wrap and line-height steps of LayoutRichText for maxWidth and returns
		/// the widest line and total height, without adding regions to any caller's list. A null
		/// font gives zero size; empty text gives zero width and a height of font.Size() +
		/// font.Descent().
		/// </summary>
		public static Size MeasureRichText(string text, FontAsset font, int leading, int maxWidth, bool wrap)
		{
			if (font == null)
			{
				return Size.Zero;
			}
			Size size = new Size(0, font.Size() + font.Descent());
			if (string.IsNullOrEmpty(text))
			{
				return size;
			}
			Stack<ItemRecord> stack = new Stack<ItemRecord>();
			// The base record gets white, left and top; none of these enters the size arithmetic
			// below.
			ItemRecord state = new ItemRecord(StringTable.Get(42650), font, Color2.White, Core2.Alignment.HORIZONTAL_LEFT, VerticalAlignment.VERTICAL_TOP, leading, wrap);
			ItemRecord lineState = state;
			stack.Push(state);
			Point word = Point.Zero;
			Point line = Point.Zero;
			Point block = Point.Zero;
			int spacing = 0;
			int lineHeight = 0;
			int wordHeight = 0;
			TokenCursor cursor = new TokenCursor();
			char previous = '\0';
			int index = 0;
			while (index < text.Length)
			{
				cursor.ResetState();
				index += ParseToken(cursor, stack, ref state, ref text, index);
				if (cursor.GetCurrent() == '\n')
				{
					if (word.X > 0)
					{
						line.X = line.X + spacing;
						AppendShifted(LineSequence, WordSequence, line);
						lineState = state;
						line.X = line.X + word.X;
						word = Point.Zero;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					// A nonzero line.X marks a line with content. Its width is checked against the
					// widest so far before the line's height and gap are added.
					if (line.X > 0)
					{
						if (size.X < line.X)
						{
							size.X = line.X;
						}
						block.Y = block.Y + lineHeight;
						block.Y = block.Y + lineState.GetIndex();
						line = Point.Zero;
						spacing = 0;
						lineHeight = 0;
					}
					else
					{
						block.Y = block.Y + (state.GetFrame().Size() + state.GetIndex());
					}
				}
				else if (!cursor.IsKindValid())
				{
					if ((line.X > 0 || word.X > 0) && line.X + word.X + cursor.GetKind().GetX() + spacing > maxWidth && !char.IsWhiteSpace(cursor.GetCurrent()) && state.GetVisible())
					{
						// An overlong word with nothing before it counts toward this line's width,
						// matching the cut in layout.
						if (word.X > 0 && line.X == 0)
						{
							line.X = line.X + spacing;
							lineState = state;
							line.X = line.X + word.X;
							word = Point.Zero;
							if (lineHeight < wordHeight)
							{
								lineHeight = wordHeight;
							}
							wordHeight = 0;
						}
						if (line.X > 0)
						{
							if (size.X < line.X)
							{
								size.X = line.X;
							}
							block.Y = block.Y + lineHeight;
							block.Y = block.Y + lineState.GetIndex();
							line = Point.Zero;
							spacing = 0;
							lineHeight = 0;
						}
					}
					else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(cursor.GetCurrent()))
					{
						line.X = line.X + spacing;
						lineState = state;
						line.X = line.X + word.X;
						word = Point.Zero;
						spacing = 0;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (char.IsWhiteSpace(cursor.GetCurrent()))
					{
						spacing += cursor.GetKind().GetX();
					}
					else
					{
						word.X = word.X + cursor.GetKind().GetX();
						if (wordHeight < cursor.GetKind().GetY())
						{
							wordHeight = cursor.GetKind().GetY();
						}
					}
				}
				previous = cursor.GetCurrent();
			}
			if (word.X > 0)
			{
				line.X = line.X + spacing;
				lineState = state;
				line.X = line.X + word.X;
				word = Point.Zero;
				spacing = 0;
				if (lineHeight < wordHeight)
				{
					lineHeight = wordHeight;
				}
				wordHeight = 0;
			}
			if (spacing > 0)
			{
				line.X = line.X + spacing;
				spacing = 0;
			}
			// The last line adds its tallest item but no trailing gap.
			if (line.X > 0)
			{
				block.Y = block.Y + lineHeight;
				if (size.X < line.X)
				{
					size.X = line.X;
				}
			}
			// Height uses the descent of the font argument.
			size.Y = block.Y - font.Descent();
			// If the widest line came out wider than maxWidth, the text is measured again with the
			// limit raised to that width, and that second result is returned.
			if (size.GetX() > maxWidth)
			{
				return MeasureRichText(text, font, leading, size.GetX(), wrap);
			}
			return size;
		}
	}
}
