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
		/// These static scratch lists are shared by every caller of the layout methods and reused
		/// across calls to avoid allocation.
		/// </summary>
		protected static ReusableList<ClipRegion> WordSequence = new ReusableList<ClipRegion>(64);
		protected static ReusableList<ClipRegion> LineSequence = new ReusableList<ClipRegion>(128);
		protected static ReusableList<ClipRegion> BlockSequence = new ReusableList<ClipRegion>(256);
		
		/// <summary>
		/// Adds one region covering rect that samples bounds of element.
		/// </summary>
		public static void AddElement(ReusableList<ClipRegion> theSequence, Rect2 rect, Element element, Bounds bounds)
		{
			ClipRegion region = theSequence.AddNew();
			region.SetCorners(rect);
			region.SetBox(bounds);
			region.SetViewport(element);
		}
		
		/// <summary>
		/// The region is sized from the texel fraction times the element size, then placed inside
		/// rect by both alignments. Any alignment not listed leaves that axis at 0, not at rect's
		/// corner.
		/// </summary>
		public static void AddAlignedElement(ReusableList<ClipRegion> theSequence, Rect2 rect, Element element, Bounds bounds, Core2.Alignment align, VerticalAlignment verticalAlign)
		{
			ClipRegion region = theSequence.AddNew();
			region.SetCorners(new Rect2(0, 0, (int)(bounds.GetWidth() * element.Width()), (int)(bounds.GetHeight() * element.Height())));
			region.SetBox(bounds);
			region.SetViewport(element);
			Point offset = Point.ZERO;
			switch (align)
			{
				case Core2.Alignment.HORIZONTAL_LEFT:
					offset.x = rect.upperLeft.x;
					break;
				
				case Core2.Alignment.HORIZONTAL_CENTER:
					// Halving with >> 1 floors toward negative infinity, so content wider than
					// rect spills one pixel further left than right when the slack is odd.
					offset.x = rect.upperLeft.x + ((rect.GetWidth() - region.GetWidth()) >> 1);
					break;
				
				case Core2.Alignment.HORIZONTAL_RIGHT:
					offset.x = rect.lowerRight.x - region.GetWidth();
					break;
			}
			switch (verticalAlign)
			{
				case VerticalAlignment.VERTICAL_TOP:
					offset.y = rect.upperLeft.y;
					break;
				
				case VerticalAlignment.VERTICAL_MIDDLE:
					offset.y = rect.upperLeft.y + ((rect.GetHeight() - region.GetHeight()) >> 1);
					break;
				
				case VerticalAlignment.VERTICAL_BOTTOM:
					offset.y = rect.lowerRight.y - region.GetHeight();
					break;
			}
			region.Offset(offset);
		}
		
		public static void AddScaledElement(ReusableList<ClipRegion> theSequence, Rect2 rect, Color2 color)
		{
			ClipRegion region = theSequence.AddNew();
			region.SetCorners(rect);
			region.SetBlendMode(color);
		}
		
		/// <summary>
		/// A zero border emits one plain quad. Otherwise it emits nine quads, corners unstretched
		/// and edges and centre stretched. The border is given once in texel units for the UVs and
		/// once in pixels for the rect.
		/// </summary>
		public static void AddNineSliceMeshes(ReusableList<ClipRegion> theMeshes, Rect2 rect, Element element, Bounds bounds, Geometry.Alignment border, Color2 color)
		{
			if (!border.IsZero())
			{
				// Capacity is reserved for all nine slices up front so AddNew does not grow the
				// list part-way.
				if (theMeshes.GetCapacity() - theMeshes.GetCount() < 9)
				{
					theMeshes.SetCapacity(theMeshes.GetCount() + 9);
				}
				Bounds outerBounds = bounds;
				Bounds innerBounds = outerBounds - border * bounds.GetTexelSize();
				Rect2 outerRect = rect;
				Rect2 innerRect = outerRect - (Defaults)(border * new Size2(element.Width() * bounds.GetWidth(), element.Height() * bounds.GetHeight()));

				var xs = new[] { outerRect.upperLeft.x, innerRect.upperLeft.x, innerRect.lowerRight.x, outerRect.lowerRight.x };
				var ys = new[] { outerRect.upperLeft.y, innerRect.upperLeft.y, innerRect.lowerRight.y, outerRect.lowerRight.y };
				var us = new[] { outerBounds.min.u, innerBounds.min.u, innerBounds.max.u, outerBounds.max.u };
				var vs = new[] { outerBounds.min.v, innerBounds.min.v, innerBounds.max.v, outerBounds.max.v };
				// Slice (row, column) spans grid lines column..column+1 and row..row+1 on both the
				// position and UV grids, which keeps the UVs aligned with the corners.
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
		
		public static void ScaleAll(ReusableList<ClipRegion> theSequence, Color2 color)
		{
			ClipRegion region = null;
			for (int count = theSequence.GetCount(), i = 0; i < count; i++)
			{
				region = theSequence.GetAt(i);
				region.SetBlendMode(region.GetBlendMode() * color);
			}
		}
		
		public static void ScaleAll(ReusableList<Quad> theSequence, Color2 color)
		{
			Quad quad = null;
			for (int count = theSequence.GetCount(), i = 0; i < count; i++)
			{
				quad = theSequence.GetAt(i);
				quad.SetStyle(quad.GetStyle() * color);
			}
		}
		
		/// <summary>
		/// An empty clip rect drops every region instead of clipping each one to nothing.
		/// </summary>
		public static void ClipAll(ReusableList<ClipRegion> theSequence, Rect2 rect)
		{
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
		/// The source is always cleared after the copy, so it works as a move. LineSequence and
		/// WordSequence rely on this to start empty for the next word or line.
		/// </summary>
		public static void AppendShifted(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, Point offset)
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
			theSrcSequence.Clear();
		}
		
		/// <summary>
		/// The destination is cleared first, so this is a full copy. Unlike AppendShifted, the
		/// source is kept.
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
		/// Shifts only horizontally. Left or any other value gives 0. contentWidth larger than
		/// width gives a negative offset, so the content overhangs on the left.
		/// </summary>
		public static void AlignAndAppend(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, int width, int contentWidth, Core2.Alignment align)
		{
			Point offset = new Point(0, 0);
			switch (align)
			{
				case Core2.Alignment.HORIZONTAL_CENTER:
					offset.x = (width - contentWidth) >> 1;
					break;
				
				case Core2.Alignment.HORIZONTAL_RIGHT:
					offset.x = width - contentWidth;
					break;
			}
			AppendShifted(theDstSequence, theSrcSequence, offset);
		}
		
		/// <summary>
		/// origin is a copy, so shifting its x does not affect the caller's block position.
		/// </summary>
		public static void AlignAndAppendAt(ReusableList<ClipRegion> theDstSequence, ReusableList<ClipRegion> theSrcSequence, Point origin, int width, int contentWidth, Core2.Alignment align)
		{
			switch (align)
			{
				case Core2.Alignment.HORIZONTAL_CENTER:
					origin.x = origin.x + ((width - contentWidth) >> 1);
					break;
				
				case Core2.Alignment.HORIZONTAL_RIGHT:
					origin.x = origin.x + (width - contentWidth);
					break;
			}
			AppendShifted(theDstSequence, theSrcSequence, origin);
		}
		
		public static void LayoutWrappedText(ReusableList<ClipRegion> theSequence, Rect2 rect, string text, FontAsset font, Color2 color, Core2.Alignment align, VerticalAlignment verticalAlign, int leading, bool wrap)
		{
			if (font == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			BlockSequence.Clear();
			WordSequence.Clear();
			Point cursor = new Point(0, 0);
			cursor.y = cursor.y + font.Size();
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
				if (current == '\n')
				{
					if (WordSequence.GetCount() > 0)
					{
						cursor.x = cursor.x + spacing;
						AppendShifted(LineSequence, WordSequence, cursor);
						cursor.x = cursor.x + word.x;
						word.Set(0, 0);
					}
					if (LineSequence.GetCount() > 0)
					{
						AlignAndAppend(BlockSequence, LineSequence, rect.GetWidth(), cursor.x, align);
					}
					cursor.y = cursor.y + (font.Size() + leading);
					cursor.x = 0;
					spacing = 0;
				}
				else
				{
					glyph = font.FindEntry(current);
					if (glyph != null)
					{
						if ((cursor.x > 0 || word.x > 0) && cursor.x + word.x + glyph.Advance2() + spacing > rect.GetWidth() && !char.IsWhiteSpace(current) && wrap)
						{
							// If the first word overflows while the line is still empty, it is
							// committed to this line before the break, so an over-long word
							// becomes its own line instead of being carried forward.
							if (WordSequence.GetCount() > 0 && LineSequence.GetCount() == 0)
							{
								AppendShifted(LineSequence, WordSequence, cursor);
								cursor.x = cursor.x + word.x;
								word.Set(0, 0);
							}
							if (LineSequence.GetCount() > 0)
							{
								AlignAndAppend(BlockSequence, LineSequence, rect.GetWidth(), cursor.x, align);
							}
							cursor.y = cursor.y + (font.Size() + leading);
							cursor.x = 0;
							spacing = 0;
						}
						else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(current))
						{
							cursor.x = cursor.x + spacing;
							AppendShifted(LineSequence, WordSequence, cursor);
							cursor.x = cursor.x + word.x;
							word.Set(0, 0);
							spacing = 0;
						}
						if (char.IsWhiteSpace(current))
						{
							// Runs of whitespace add up as pending spacing and are only placed
							// before the next word. Trailing spaces at a line break are therefore
							// dropped from the line width.
							spacing += glyph.Advance2();
						}
						else
						{
							mesh = WordSequence.AddNew();
							mesh.SetViewport(font);
							mesh.SetBlendMode(color);
							// Glyph y is word.y minus the glyph's vertical offset, so a positive
							// offset raises the glyph relative to the word baseline.
							mesh.GetStartState().PixelX = word.x + glyph.Offset2().x;
							mesh.GetStartState().PixelY = word.y - glyph.Offset2().y;
							mesh.GetStartState().ExactX = glyph.Bounds2().min.u;
							mesh.GetStartState().ExactY = glyph.Bounds2().min.v;
							mesh.GetEndState().PixelX = mesh.GetStartState().PixelX + glyph.Fill2().GetWidth();
							mesh.GetEndState().PixelY = mesh.GetStartState().PixelY + glyph.Fill2().GetHeight();
							mesh.GetEndState().ExactX = glyph.Bounds2().max.u;
							mesh.GetEndState().ExactY = glyph.Bounds2().max.v;
							// The pen advances by XAdvance, not by glyph width, so kerning space
							// and side bearings come from the font.
							word.x = word.x + glyph.Advance2();
						}
					}
				}
				index++;
				previous = current;
			}
			// The last word has no trailing whitespace to flush it, so it is committed here after
			// the loop.
			if (WordSequence.GetCount() > 0)
			{
				cursor.x = cursor.x + spacing;
				AppendShifted(LineSequence, WordSequence, cursor);
				cursor.x = cursor.x + word.x;
				word.Set(0, 0);
				spacing = 0;
			}
			else if (spacing > 0)
			{
				cursor.x = cursor.x + spacing;
				spacing = 0;
			}
			if (LineSequence.GetCount() > 0)
			{
				AlignAndAppend(BlockSequence, LineSequence, rect.GetWidth(), cursor.x, align);
			}
			if (BlockSequence.GetCount() > 0)
			{
				// The total height is the sum of line heights and leading, minus the baseline.
				// Example: 3 lines, line height 20, leading 4, baseline 5 gives 20+24+24-5 = 63.
				cursor.y = cursor.y - font.Descent();
				Point shift = new Point(0, 0);
				switch (verticalAlign)
				{
					case VerticalAlignment.VERTICAL_MIDDLE:
						// Integer halving rounds down, so an odd slack leaves the extra pixel
						// below the text.
						shift.y = (rect.GetHeight() - cursor.y) >> 1;
						break;

					case VerticalAlignment.VERTICAL_BOTTOM:
						shift.y = rect.GetHeight() - cursor.y;
						break;
				}
				// The result goes into theSequence only at the end, and the shared static buffers
				// are cleared by AppendShifted. This method is not re-entrant and must not run on
				// two threads at once.
				AppendShifted(theSequence, BlockSequence, rect.GetPosition() + shift);
			}
		}
		
		/// <summary>
		/// This must follow the same wrap and spacing rules as LayoutWrappedText so that measured
		/// and drawn sizes agree. Empty text still counts as one line of height.
		/// </summary>
		public static Size MeasureText(string text, FontAsset font, int leading, int maxWidth, bool wrap)
		{
			if (font == null)
			{
				return Size.ZERO;
			}
			// For empty text the height is line height plus baseline. For non-empty text it is
			// line height minus baseline, because of the final subtraction below.
			Size size = new Size(0, font.Size() + font.Descent());
			if (string.IsNullOrEmpty(text))
			{
				return size;
			}
			Point cursor = new Point(0, 0);
			cursor.y = cursor.y + font.Size();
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
					if (word.x > 0)
					{
						cursor.x = cursor.x + spacing;
						cursor.x = cursor.x + word.x;
						word.Set(0, 0);
					}
					if (size.width < cursor.x)
					{
						size.width = cursor.x;
					}
					cursor.y = cursor.y + (font.Size() + leading);
					cursor.x = 0;
					spacing = 0;
				}
				else
				{
					Glyph glyph = font.FindEntry(current);
					if (glyph != null)
					{
						if ((cursor.x > 0 || word.x > 0) && cursor.x + word.x + glyph.Advance2() + spacing > maxWidth && !char.IsWhiteSpace(current) && wrap)
						{
							// This mirrors the layout rule: an over-long first word is counted on
							// its own line before the break.
							if (word.x > 0 && cursor.x == 0)
							{
								cursor.x = cursor.x + word.x;
								word.Set(0, 0);
							}
							if (size.width < cursor.x)
							{
								size.width = cursor.x;
							}
							cursor.y = cursor.y + (font.Size() + leading);
							cursor.x = 0;
							spacing = 0;
						}
						else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(current))
						{
							cursor.x = cursor.x + spacing;
							cursor.x = cursor.x + word.x;
							if (size.width < cursor.x)
							{
								size.width = cursor.x;
							}
							word.Set(0, 0);
							spacing = 0;
						}
						if (char.IsWhiteSpace(current))
						{
							spacing += glyph.Advance2();
						}
						else
						{
							word.x = word.x + glyph.Advance2();
						}
					}
				}
				index++;
				previous = current;
			}
			if (word.x > 0)
			{
				cursor.x = cursor.x + spacing;
				cursor.x = cursor.x + word.x;
				word.Set(0, 0);
				spacing = 0;
				if (size.width < cursor.x)
				{
					size.width = cursor.x;
				}
			}
			else if (spacing > 0)
			{
				cursor.x = cursor.x + spacing;
				spacing = 0;
				if (size.width < cursor.x)
				{
					size.width = cursor.x;
				}
			}
			size.height = cursor.y - font.Descent();
			return size;
		}
		
		/// <summary>
		/// Reads one token at offset and returns how many characters it used: 1 for a plain
		/// character, the whole tag length including &lt; and &gt; for markup, or 0 at the end. An
		/// opening tag pushes the current state on the stack. A closing tag pops back to the
		/// matching entry.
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
				// A '<' with no closing '>' falls through and is drawn as a normal glyph.
				int end = text.IndexOf('>', offset);
				if (end >= 0)
				{
					string tag = text.Substring(offset + 1, end - offset - 1);
					string[] parts = tag.Split(new char[]{' '});
					string[] pair = parts[0].Split(new char[]{'='});
					string name = pair[0];
					if (tag.StartsWith(StringTable.Get(42288)))
					{
						name = tag.Substring(1);
						int depth = 0;
						// Stack enumeration runs from top to bottom, so depth counts entries down
						// to and including the first one with this name. If no name matches, depth
						// equals Count and nothing is popped, which protects the root state.
						foreach (ItemRecord entry in theStateStack)
						{
							depth++;
							if (entry.GetName() == name)
							{
								break;
							}
						}
						if (depth != theStateStack.Count)
						{
							for (int i = 0; i < depth; i++)
							{
								theStateStack.Pop();
							}
							// After the pops the top is the state that was in force before the
							// closed tag, because each push stored the state before its change.
							state = theStateStack.Peek();
						}
					}
					else if (name == StringTable.Get(42294))
					{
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
							state.SetIndex(Convert.ToInt32(pair[1]));
						}
						state.SetName(name);
						theStateStack.Push(state);
					}
					else if (name == StringTable.Get(42472))
					{
						if (pair.Length > 1)
						{
							// This tag emits a space of the given pixel width with zero height,
							// and pushes no state.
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
							cursor.SetPosition(Convert.ToInt32(pair[1]));
						}
						// This tag forces a line break. The number passed to the cursor is stored
						// but is not read in this class.
						cursor.SetCurrent('\n');
					}
					else if (name == StringTable.Get(42524))
					{
						int offsetY = 0;
						uint frame = 0u;
						VerticalAlignment imageAlign = VerticalAlignment.VERTICAL_TOP;
						Color2 tint = Color2.White;
						Size imageSize = Size.ZERO;
						bool fitLine = false;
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
									imageSize.width = Convert.ToInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42612))
								{
									imageSize.height = Convert.ToInt32(attribute[1]);
								}
								else if (key == StringTable.Get(42628))
								{
									fitLine = Convert.ToInt32(attribute[1]) != 0;
								}
							}
						}
						Texture2 image = pair.Length > 1 ? ResourceManager.Instance.LoadImage(pair[1]) : null;
						if (image != null)
						{
							ClipRegion imageMesh = cursor.GetBuffer();
							Bounds region = image.CellBounds(frame);
							if (imageSize.width == 0)
							{
								imageSize.width = image.PixelWidth();
							}
							if (imageSize.height == 0)
							{
								imageSize.height = image.PixelHeight();
							}
							switch (imageAlign)
							{
								case VerticalAlignment.VERTICAL_MIDDLE:
									// Middle and bottom shift the image against the current font's
									// line height. Example: image 32 high, line 20 gives offsetY
									// += 6 for middle and 12 for bottom.
									offsetY += (imageSize.height - state.GetFrame().Size()) >> 1;
									break;

								case VerticalAlignment.VERTICAL_BOTTOM:
									offsetY += imageSize.height - state.GetFrame().Size();
									break;
							}
							imageMesh.SetViewport(image);
							imageMesh.SetBlendMode(tint);
							imageMesh.SetBox(region);
							imageMesh.SetCorners(new Rect2(Point.ZERO, imageSize));
							// The image is drawn upward from the baseline, so its top sits at
							// offsetY - height.
							imageMesh.Offset(0, offsetY - imageSize.height);
							// The reported height is either one line, when the fit flag is set, or
							// the image height less the offset. This height is used for line
							// height.
							imageSize.height = fitLine ? state.GetFrame().Size() : imageSize.height - offsetY;
							cursor.SetKind(imageSize);
						}
						state.SetName(name);
					}
					// When the closing '>' exists, every tag, known or unknown, is consumed
					// without being drawn.
					return end - offset + 1;
				}
			}
			Glyph glyph = state.GetFrame().FindEntry(letter);
			if (glyph != null)
			{
				ClipRegion glyphMesh = cursor.GetBuffer();
				glyphMesh.SetViewport(state.GetFrame());
				glyphMesh.SetBlendMode(state.GetWeight());
				glyphMesh.GetStartState().PixelX = glyph.Offset2().x;
				glyphMesh.GetStartState().PixelY = -glyph.Offset2().y;
				glyphMesh.GetStartState().ExactX = glyph.Bounds2().min.u;
				glyphMesh.GetStartState().ExactY = glyph.Bounds2().min.v;
				glyphMesh.GetEndState().PixelX = glyphMesh.GetStartState().PixelX + glyph.Fill2().GetWidth();
				glyphMesh.GetEndState().PixelY = glyphMesh.GetStartState().PixelY + glyph.Fill2().GetHeight();
				glyphMesh.GetEndState().ExactX = glyph.Bounds2().max.u;
				glyphMesh.GetEndState().ExactY = glyph.Bounds2().max.v;
				// Glyphs report advance and font line height. Unknown characters report nothing,
				// so the caller skips them.
				cursor.SetKind(new Size(glyph.Advance2(), state.GetFrame().Size()));
			}
			return 1;
		}
		
		/// <summary>
		/// Works like LayoutWrappedText, but each line's height is the tallest token on it and
		/// per-line state sets alignment and leading. The wrap flag is stored in state but not
		/// checked here. Visibility gates wrapping.
		/// </summary>
		public static void LayoutRichText(ReusableList<ClipRegion> theSequence, Rect2 rect, string text, FontAsset font, Color2 color, Core2.Alignment align, VerticalAlignment verticalAlign, int leading, bool wrap)
		{
			if (font == null || string.IsNullOrEmpty(text))
			{
				return;
			}
			Stack<ItemRecord> stack = new Stack<ItemRecord>();
			ItemRecord state = new ItemRecord(StringTable.Get(42638), font, color, align, verticalAlign, leading, wrap);
			ItemRecord lineState = state;
			stack.Push(state);
			BlockSequence.Clear();
			WordSequence.Clear();
			LineSequence.Clear();
			Point word = Point.ZERO;
			Point line = Point.ZERO;
			Point block = Point.ZERO;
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
				index += ParseToken(cursor, stack, ref state, ref text, index);
				if (cursor.GetCurrent() == '\n')
				{
					if (WordSequence.GetCount() > 0)
					{
						line.x = line.x + spacing;
						AppendShifted(LineSequence, WordSequence, line);
						// lineState records the state when the last word joined the line. Its
						// alignment and leading apply to the whole line.
						lineState = state;
						line.x = line.x + word.x;
						word = Point.ZERO;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (LineSequence.GetCount() > 0)
					{
						// block.y is moved down by the line height before placing, so line origins
						// sit at baselines.
						block.y = block.y + lineHeight;
						AlignAndAppendAt(BlockSequence, LineSequence, block, rect.GetWidth(), line.x, lineState.GetMode());
						block.y = block.y + lineState.GetIndex();
						line = Point.ZERO;
						spacing = 0;
						lineHeight = 0;
					}
					else
					{
						// An empty line advances by the current font's line height plus leading.
						block.y = block.y + (state.GetFrame().Size() + state.GetIndex());
					}
				}
				else if (!cursor.IsKindValid())
				{
					if ((line.x > 0 || word.x > 0) && line.x + word.x + cursor.GetKind().GetWidth() + spacing > rect.GetWidth() && !char.IsWhiteSpace(cursor.GetCurrent()) && state.GetVisible())
					{
						if (WordSequence.GetCount() > 0 && LineSequence.GetCount() == 0)
						{
							line.x = line.x + spacing;
							AppendShifted(LineSequence, WordSequence, line);
							lineState = state;
							line.x = line.x + word.x;
							word = Point.ZERO;
							if (lineHeight < wordHeight)
							{
								lineHeight = wordHeight;
							}
							wordHeight = 0;
						}
						if (LineSequence.GetCount() > 0)
						{
							block.y = block.y + lineHeight;
							AlignAndAppendAt(BlockSequence, LineSequence, block, rect.GetWidth(), line.x, lineState.GetMode());
							block.y = block.y + lineState.GetIndex();
							line = Point.ZERO;
							spacing = 0;
							lineHeight = 0;
						}
					}
					else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(cursor.GetCurrent()))
					{
						line.x = line.x + spacing;
						AppendShifted(LineSequence, WordSequence, line);
						lineState = state;
						line.x = line.x + word.x;
						word = Point.ZERO;
						spacing = 0;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (char.IsWhiteSpace(cursor.GetCurrent()))
					{
						spacing += cursor.GetKind().GetWidth();
					}
					else
					{
						mesh = WordSequence.AddNew();
						mesh.CopyFrom(cursor.GetBuffer());
						mesh.Offset(word);
						word.x = word.x + cursor.GetKind().GetWidth();
						if (wordHeight < cursor.GetKind().GetHeight())
						{
							wordHeight = cursor.GetKind().GetHeight();
						}
					}
				}
				previous = cursor.GetCurrent();
			}
			if (WordSequence.GetCount() > 0)
			{
				line.x = line.x + spacing;
				AppendShifted(LineSequence, WordSequence, line);
				lineState = state;
				line.x = line.x + word.x;
				word = Point.ZERO;
				spacing = 0;
				if (lineHeight < wordHeight)
				{
					lineHeight = wordHeight;
				}
				wordHeight = 0;
			}
			if (spacing > 0)
			{
				line.x = line.x + spacing;
				spacing = 0;
			}
			if (LineSequence.GetCount() > 0)
			{
				block.y = block.y + lineHeight;
				AlignAndAppendAt(BlockSequence, LineSequence, block, rect.GetWidth(), line.x, lineState.GetMode());
			}
			if (BlockSequence.GetCount() > 0)
			{
				block.y = block.y - state.GetFrame().Descent();
				Point shift = new Point(0, 0);
				// Vertical alignment comes from the state of the last line, not from the
				// verticalAlign argument, except through the root state.
				switch (lineState.GetFlags())
				{
					case VerticalAlignment.VERTICAL_MIDDLE:
						shift.y = (rect.GetHeight() - block.y) >> 1;
						break;

					case VerticalAlignment.VERTICAL_BOTTOM:
						shift.y = rect.GetHeight() - block.y;
						break;
				}
				AppendShifted(theSequence, BlockSequence, rect.GetPosition() + shift);
			}
		}
		
		/// <summary>
		/// This mirrors LayoutRichText's measuring without producing meshes. When the result is
		/// wider than maxWidth, because a single word could not wrap, it measures again using that
		/// width.
		/// </summary>
		public static Size MeasureRichText(string text, FontAsset font, int leading, int maxWidth, bool wrap)
		{
			if (font == null)
			{
				return Size.ZERO;
			}
			Size size = new Size(0, font.Size() + font.Descent());
			if (string.IsNullOrEmpty(text))
			{
				return size;
			}
			Stack<ItemRecord> stack = new Stack<ItemRecord>();
			ItemRecord state = new ItemRecord(StringTable.Get(42650), font, Color2.White, Core2.Alignment.HORIZONTAL_LEFT, VerticalAlignment.VERTICAL_TOP, leading, wrap);
			ItemRecord lineState = state;
			stack.Push(state);
			Point word = Point.ZERO;
			Point line = Point.ZERO;
			Point block = Point.ZERO;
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
					if (word.x > 0)
					{
						line.x = line.x + spacing;
						// On a newline this path moves quads from the shared WordSequence into
						// LineSequence, which then keeps them. Measuring after layout can
						// therefore leave data in the static lists.
						AppendShifted(LineSequence, WordSequence, line);
						lineState = state;
						line.x = line.x + word.x;
						word = Point.ZERO;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (line.x > 0)
					{
						if (size.width < line.x)
						{
							size.width = line.x;
						}
						block.y = block.y + lineHeight;
						block.y = block.y + lineState.GetIndex();
						line = Point.ZERO;
						spacing = 0;
						lineHeight = 0;
					}
					else
					{
						block.y = block.y + (state.GetFrame().Size() + state.GetIndex());
					}
				}
				else if (!cursor.IsKindValid())
				{
					if ((line.x > 0 || word.x > 0) && line.x + word.x + cursor.GetKind().GetWidth() + spacing > maxWidth && !char.IsWhiteSpace(cursor.GetCurrent()) && state.GetVisible())
					{
						if (word.x > 0 && line.x == 0)
						{
							line.x = line.x + spacing;
							lineState = state;
							line.x = line.x + word.x;
							word = Point.ZERO;
							if (lineHeight < wordHeight)
							{
								lineHeight = wordHeight;
							}
							wordHeight = 0;
						}
						if (line.x > 0)
						{
							if (size.width < line.x)
							{
								size.width = line.x;
							}
							block.y = block.y + lineHeight;
							block.y = block.y + lineState.GetIndex();
							line = Point.ZERO;
							spacing = 0;
							lineHeight = 0;
						}
					}
					else if (!char.IsWhiteSpace(previous) && char.IsWhiteSpace(cursor.GetCurrent()))
					{
						line.x = line.x + spacing;
						lineState = state;
						line.x = line.x + word.x;
						word = Point.ZERO;
						spacing = 0;
						if (lineHeight < wordHeight)
						{
							lineHeight = wordHeight;
						}
						wordHeight = 0;
					}
					if (char.IsWhiteSpace(cursor.GetCurrent()))
					{
						spacing += cursor.GetKind().GetWidth();
					}
					else
					{
						word.x = word.x + cursor.GetKind().GetWidth();
						if (wordHeight < cursor.GetKind().GetHeight())
						{
							wordHeight = cursor.GetKind().GetHeight();
						}
					}
				}
				previous = cursor.GetCurrent();
			}
			if (word.x > 0)
			{
				line.x = line.x + spacing;
				lineState = state;
				line.x = line.x + word.x;
				word = Point.ZERO;
				spacing = 0;
				if (lineHeight < wordHeight)
				{
					lineHeight = wordHeight;
				}
				wordHeight = 0;
			}
			if (spacing > 0)
			{
				line.x = line.x + spacing;
				spacing = 0;
			}
			if (line.x > 0)
			{
				block.y = block.y + lineHeight;
				if (size.width < line.x)
				{
					size.width = line.x;
				}
			}
			size.height = block.y - font.Descent();
			if (size.GetWidth() > maxWidth)
			{
				// The recursive call gets a limit equal to the measured width, so it no longer
				// exceeds it and stops after one extra pass.
				return MeasureRichText(text, font, leading, size.GetWidth(), wrap);
			}
			return size;
		}
	}
}
