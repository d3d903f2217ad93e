/*
 * Runs a swap-to-match board on top of FieldGrid. Pointer handlers pick two neighbouring cells,
 * and TrySwapTiles exchanges their visuals and queues a TilePair. UpdateCells later releases each
 * pair once neither visual is highlighted and scans both cells for runs. ScanTileChains,
 * CountChainLength and BuildChain gather runs of three or more into pooled chains, and FlushChains
 * processes them longest first. HasMatchAt tests the per-mode MatchPattern set for a swap that
 * would make a run and stores it in ActivePair, which drives a rotated highlight.
 */
using System;
using System.Collections.Generic;
using Bits;
using Core2;
using Data2;
using Enumerators;
using Geometry;
using Input;
using Serialization;

namespace CellGrid
{
	/// <summary>
	/// Board where neighbouring tiles are swapped to form matching runs
	/// </summary>
	public class TileBoard : FieldGrid
	{
		/// <summary>
		/// Swaps waiting for their animations; ProcessPendingPairs removes an entry once both
		/// visuals stop being highlighted and hands it back to PairPool.
		/// </summary>
		protected List<TilePair> PendingPairs;
		protected ObjectPool<TilePair> PairPool;
		/// <summary>
		/// Runs found since the last flush; only FlushChains empties it, returning each array to
		/// ChainPool.
		/// </summary>
		protected List<ResizableArray<Cell>> Chains;
		protected ObjectPool<ResizableArray<Cell>> ChainPool;
		/// <summary>
		/// Patterns tested by HasMatchAt; refilled by the Load*Patterns methods from Expose and
		/// whenever dirty bit 16 is set.
		/// </summary>
		protected ReusableList<MatchPattern> PatternPool;
		/// <summary>
		/// FirstTile is the selected cell (flags two and four set); SecondTile is the cell it was
		/// dragged into, kept until a drag-back or OnCellHeld.
		/// </summary>
		protected Cell FirstTile;
		protected Cell SecondTile;
		/// <summary>
		/// Hinted swap set by ApplyPatternMatch and cleared in OnBusyEnded.
		/// </summary>
		protected TilePair ActivePair;
		/// <summary>
		/// BaseTransform is sized from the skin's first cell; CurrentTransform is that shape
		/// rotated and moved to the hint pair's midpoint.
		/// </summary>
		protected Geometry.Quad BaseTransform;
		protected Geometry.Quad CurrentTransform;
		protected Geometry2.Quad Highlight;
		protected Color2 DrawMode;

		private static readonly AttributeNameTable AttributeNames;

		static TileBoard() {
			AttributeNames = new AttributeNameTable(new string[] { db.StringTable.pae(80896) });
		}

		public TileBoard() {
			PendingPairs = new List<TilePair>();
			PairPool = new ObjectPool<TilePair>(2);
			Chains = new List<ResizableArray<Cell>>();
			ChainPool = new ObjectPool<ResizableArray<Cell>>(2);
			PatternPool = new ReusableList<MatchPattern>(8);
			ActivePair = new TilePair();
			BaseTransform = Geometry.Quad.Empty;
			CurrentTransform = Geometry.Quad.Empty;
			Highlight = new Geometry2.Quad();
			DrawMode = Color2.White;
		}

		public override void Dispose() {
			base.Dispose();

			PairPool.Dispose();
			ActivePair.Reset();
			Highlight.Dispose();
		}

		/// <summary>
		/// Loads the standard patterns whatever Mode is; OnStateUpdate swaps in the mode's set when
		/// dirty bit 16 is raised.
		/// </summary>
		public override void Expose() {
			base.Expose();

			Highlight.ResetVertices();
			LoadStandardPatterns();
			BaseTransform = Geometry.Quad.Empty;
			DrawMode = Color2.White;
		}

		/// <summary>
		/// Own names are numbered after the base attributes from 27; the table holds one name, so
		/// it maps to exactly 27, which matches GetAttributeName's range and a total count of 28.
		/// </summary>
		public override int GetAttributeIndex(string a) {
			int index = AttributeNames.IndexOf(a);
			if (index >= 0) {
				return index + 27;
			}
			return base.GetAttributeIndex(a);
		}

		public override string GetAttributeName(int a) {
			if (a >= 27 && a < 28) {
				return AttributeNames.GetName(a - 27);
			}
			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount() {
			return 28;
		}

		public override bool SetAttribute(int a, AttributeReader b) {
			BoardAttribute attribute = (BoardAttribute)a;

			// PatternSet is reported as handled without reading anything; every other attribute
			// falls through to the base.
			if (attribute == BoardAttribute.PatternSet) {
				return true;
			}
			return base.SetAttribute(a, b);
		}

		public override bool GetAttribute(int a, AttributeWriter b) {
			BoardAttribute attribute = (BoardAttribute)a;

			if (attribute == BoardAttribute.PatternSet) {
				return true;
			}
			return base.GetAttribute(a, b);
		}

		public override bool IsDefaultAttribute(int a) {
			BoardAttribute attribute = (BoardAttribute)a;

			if (attribute == BoardAttribute.PatternSet) {
				return true;
			}
			return base.IsDefaultAttribute(a);
		}

		protected override void OnDraw(ShapeRenderer renderer) {
			base.OnDraw(renderer);

			// The highlight is drawn only while both hint cells are set and the board is busy.
			if (ActivePair.First() != null && ActivePair.Second() != null
				&& IsBusy()) {
				renderer.DrawItem(Highlight);
			}
		}

		protected override void OnStateUpdate() {
			base.OnStateUpdate();

			// Bit 16 reloads the pattern set for the current Mode; any other mode keeps the set
			// already loaded.
			if ((DirtyFlags & 16u) != 0u) {
				switch (Mode) {
					case BoardPhase.InterleavedAlt:
						LoadExtendedPatterns();
						break;
					case BoardPhase.BottomUp:
						LoadStandardPatterns();
						break;
					case BoardPhase.Interleaved:
						LoadFallbackPatterns();
						break;
				}
			}

			// Bit 128 rebuilds BaseTransform from the skin's first cell bounds; if the asset is
			// not loaded yet, nothing changes.
			if ((DirtyFlags & 128u) != 0u) {
				Texture2 texture = Skin8.GetLoadedAsset();
				if (texture != null) {
					Rect2 bounds = texture.CellPixelBounds(0u);
					BaseTransform = new Geometry.Quad(bounds.GetWidth(), bounds.GetHeight());
					Highlight.SetContext((Element)texture);
					Highlight.SetSecondPointsFromRect(texture.CellBounds(0u));
				}
			}
			// Mask 192 combines bit 64, raised by ApplyPatternMatch, and bit 128, so the transform
			// is redone when either the hint pair or the skin changes.
			if ((DirtyFlags & 192u) != 0u) {
				if (ActivePair.First() != null && ActivePair.Second() != null) {
					float angle = Vector22.Angle(
						ActivePair.Second().CellSize() - ActivePair.First().CellSize());
					Vector22 middlePoint = Vector22.Lerp(
						ActivePair.First().CellSize()
						, ActivePair.Second().CellSize(), 0.5f);

					// The rented matrix rotates by the angle between the two cells and then
					// translates to their midpoint; it must be returned after the product is
					// taken.
					Matrix3x3 rotation = AffineSolver.RentMatrix().SetIdentity();
					rotation.Rotate(angle);
					rotation.Translate(middlePoint);
					CurrentTransform = (Matrix2)rotation * BaseTransform;
					AffineSolver.ReturnMatrix(rotation);
				}
				else {
					CurrentTransform = BaseTransform;
				}
			}
			// Mask 199 covers bits 64 and 128 plus the low bits 1, 2 and 4, so the highlight
			// vertices are re-projected on any of them.
			if ((DirtyFlags & 199u) != 0u) {
				Geometry2.Quad.Transform(Highlight, NextMap, ref CurrentTransform);
			}
		}

		/// <summary>
		/// On press, a cell already selected is deselected and scanned for runs through
		/// OnCellSkipped. If the newly pressed cell is its neighbour and the swap succeeds, nothing
		/// stays selected; otherwise the pressed cell becomes the new selection.
		/// </summary>
		public override void OnCellChanging(PointerEvent pointer, Vector22 position) {
			base.OnCellChanging(pointer, position);

			Point location = Mover.PixelToCell((Point)position);
			Cell clicked = Cells[location.Y, location.X];
			// The press is ignored on cells with flag one, flag four or stock two/three, and on
			// visuals that are locked, disabled or highlighted but not hovering.
			if (clicked == null || clicked.IsFlagOneSet() || clicked.HasStockTwo()
				|| clicked.HasStockThree() || clicked.IsFlagFourSet()) {
				return;
			}
			BoardElement element = clicked.Visual();
			if (element == null || element.IsLocked() || element.IsDisabled()
				|| (element.IsHighlighted() && element.GetAnimationState() != AnimationState.Hovering)) {
				return;
			}
			Cell selected = FirstTile;
			FirstTile = null;

			if (selected != null) {
				selected.SetFlagTwo(false);
				selected.SetFlagFour(false);
				OnCellSkipped(selected);
				// Pressing the selected cell again falls through and reselects it, since
				// TrySwapTiles refuses identical cells.
				if (Mover.AreNeighbours(selected.Location, clicked.Location)
					&& TrySwapTiles(selected, clicked, true)) {
					return;
				}
			}

			FirstTile = clicked;
			FirstTile.SetFlagTwo(true);
			FirstTile.SetFlagFour(true);
			SecondTile = null;
			PlayGameOverSound(FirstTile);
		}

		public override void OnCellReleased(Vector22 position) {
			if (FirstTile == null) {
				return;
			}
			Point location = Mover.PixelToCell((Point)position);
			Cell target = Cells[location.Y, location.X];
			if (target == null || target.IsFlagOneSet() || target.HasStockTwo()
				|| target.HasStockThree()) {
				return;
			}
			BoardElement element = target.Visual();
			if (element == null || element.IsLocked() || element.IsDisabled()
				|| (element.IsHighlighted() && element.GetAnimationState() != AnimationState.Hovering)) {
				return;
			}

			// Dragging onto a different neighbour swaps at once and records it as SecondTile. Both
			// cells then keep flag two, so TryResolve returns early until OnCellHeld clears the
			// flags.
			if (SecondTile == null && !object.ReferenceEquals(FirstTile, target)
				&& Mover.AreNeighbours(FirstTile.Location, target.Location)
				&& TrySwapTiles(FirstTile, target, true)) {
				SecondTile = target;
				SecondTile.SetFlagTwo(true);
				return;
			}

			// Dragging back onto FirstTile swaps the pair back with reverse false, so no further
			// undo is attempted.
			if (SecondTile != null && object.ReferenceEquals(FirstTile, target)
				&& TrySwapTiles(SecondTile, FirstTile, false)) {
				SecondTile.SetFlagTwo(false);
				SecondTile = null;
			}
		}

		public override void OnCellHeld(PointerEvent pointer, Vector22 position) {
			base.OnCellHeld(pointer, position);

			// Ends a drag-swap by clearing the selection flags. It resolves the pair only if
			// neither visual is busy.
			if (SecondTile != null) {
				FirstTile.SetFlagFour(false);
				FirstTile.SetFlagTwo(false);
				SecondTile.SetFlagTwo(false);

				BoardElement first = FirstTile.Visual();
				BoardElement second = SecondTile.Visual();

				FirstTile = null;
				SecondTile = null;

				if (!first.IsBusy() && !second.IsBusy()) {
					TryResolve(first.GetOwnerScene(), second.GetOwnerScene(), true);
				}
			}
		}

		/// <summary>
		/// Pending pairs are handled first so cells freed this frame are resolved before settling.
		/// Each later step rechecks IsIdle because the step before it may have queued new work.
		/// </summary>
		protected override void UpdateCells(float deltaTime) {
			ProcessPendingPairs();

			switch (Mode) {
				case BoardPhase.InterleavedAlt:
					SettleInterleavedAlt();
					break;
				case BoardPhase.BottomUp:
					SettleBottomUp();
					break;
				case BoardPhase.Interleaved:
					SettleInterleaved();
					break;
			}
			CleanupHeld();

			bool paused = HasFlag(FieldFlag.Paused);
			if (!paused) {
				if (IsIdle()) {
					PlanMoves();
				}
				if (IsIdle() && ScanAllTiles()) {
					FlushChains();
				}
				if (IsIdle() && HasFlag(FieldFlag.ApplyDominant)) {
					ApplyDominantKind();
				}
			}
		}

		/// <summary>
		/// Runs are scanned before the base handler sees the skipped cell.
		/// </summary>
		protected override void OnCellSkipped(Cell cell) {
			if (cell != null && ScanTileChains(cell, int.MinValue)) {
				FlushChains();
			}

			base.OnCellSkipped(cell);
		}

		/// <summary>
		/// Elements in Spawned state are locked and disabled, which makes TrySwapTiles and
		/// CanChainContinue skip them.
		/// </summary>
		public override void OnPieceEntered(BoardElement element) {
			base.OnPieceEntered(element);

			AnimationState state = element.GetAnimationState();
			if (state != AnimationState.Spawned) {
				return;
			}
			MarkMatched(element);
		}

		protected override void OnBusyStarted() {
			base.OnBusyStarted();
		}

		/// <summary>
		/// Clearing ActivePair stops OnDraw from drawing the highlight.
		/// </summary>
		protected override void OnBusyEnded() {
			ActivePair.Reset();
			base.OnBusyEnded();
		}

		public override bool IsIdle() {
			return base.IsIdle()
				&& PendingPairs.Count == 0;
		}

		public override bool CanSettle() {
			return HasAvailableMatch();
		}

		/// <summary>
		/// Maps run length to a tile value, with 65535 meaning none: 3 gives 65535, 4 gives 0, 5
		/// gives 1, and 6 or more gives 2.
		/// </summary>
		public override ushort GetCellTile(int length) {
			if (length <= 3) {
				return 65535;
			}
			if (length <= 4) {
				return 0;
			}
			if (length <= 5) {
				return 1;
			}
			return 2;
		}

		protected void MarkMatched(BoardElement element) {
			element.SetLocked(true);
			element.SetDisabled(true);
		}

		/// <summary>
		/// Unlocks and enables both visuals, then resolves the swap.
		/// </summary>
		protected void ReleasePair(Cell first, Cell second, bool reverse) {
			first.Visual().SetLocked(false);
			second.Visual().SetLocked(false);
			first.Visual().SetDisabled(false);
			second.Visual().SetDisabled(false);
			TryResolve(first, second, reverse);
		}

		/// <summary>
		/// Returns false only while either cell still has flag two set, as during a held drag.
		/// </summary>
		protected bool TryResolve(Cell first, Cell second, bool reverse) {
			if (first.IsFlagTwoSet() || second.IsFlagTwoSet()) {
				return false;
			}
			if (reverse) {
				bool found = ScanTileChains(first, int.MinValue);
				// The second scan comes first in the expression so || cannot skip it after the
				// first scan finds a run.
				found = ScanTileChains(second, int.MinValue) || found;
				if (found) {
					FlushChains();
				}
				else {
					// No run on either side undoes the swap; reverse false keeps the undo from
					// being undone again.
					TrySwapTiles(second, first, false);
				}
			}
			else {
				bool found = ScanTileChains(first, int.MinValue);
				found = ScanTileChains(second, int.MinValue) || found;
				if (found) {
					FlushChains();
				}
			}
			return true;
		}

		protected void ProcessPendingPairs() {
			if (PendingPairs.Count == 0) {
				return;
			}
			// Iterating downward keeps RemoveAt from skipping entries. Any pair that ReleasePair
			// queues is appended above pairNo and waits for the next frame.
			for (int pairNo = PendingPairs.Count - 1; pairNo >= 0; pairNo--) {
				TilePair pair = PendingPairs[pairNo];
				if (!pair.First().Visual().IsHighlighted()
					&& !pair.Second().Visual().IsHighlighted()) {
					PendingPairs.RemoveAt(pairNo);
					ReleasePair(pair.First(), pair.Second(), pair.GetIsReversed());
					PairPool.Return(pair);
				}
			}
		}

		/// <summary>
		/// Refuses the swap for identical cells, flag-one cells, and missing, locked or highlighted
		/// visuals; on success both visuals start animating and a pair is queued.
		/// </summary>
		protected bool TrySwapTiles(Cell first, Cell second, bool reverse) {
			if (object.ReferenceEquals(first, second)) {
				return false;
			}
			if (first.IsFlagOneSet() || second.IsFlagOneSet()
				|| first.Visual() == null || second.Visual() == null
				|| first.Visual().IsLocked() || second.Visual().IsLocked()) {
				return false;
			}
			BoardElement firstElement = first.Visual();
			if (firstElement.IsHighlighted()) {
				return false;
			}
			firstElement.ResetMovers();
			BoardElement secondElement = second.Visual();
			if (secondElement.IsHighlighted()) {
				return false;
			}
			secondElement.ResetMovers();

			// Both cells are emptied first, so at no step does one cell receive a visual while the
			// other still holds it.
			second.SetVisual(null);
			first.SetVisual(null);
			second.SetVisual(firstElement);
			first.SetVisual(secondElement);
			// Each visual is offset by old cell minus new cell, so it starts at its previous
			// place. For example, with first at (0,0) and second at (32,0), the visual moved into
			// second gets (-32,0).
			second.Visual().SetPosition(first.CellSize() - second.CellSize());
			first.Visual().SetPosition(second.CellSize() - first.CellSize());
			second.Visual().BeginDisappear();
			first.Visual().BeginDisappear();

			PendingPairs.Add(PairPool.Take().Assign(first, second, reverse));
			return true;
		}

		/// <summary>
		/// Scans every enabled cell not already in a chain (flag eight), and does not stop at the
		/// first hit.
		/// </summary>
		protected bool ScanAllTiles() {
			bool found = false;
			for (int count = Cells.Count, cellNo = 0; cellNo < count; cellNo++) {
				Cell cell = Cells.ItemAt(cellNo);
				if (cell.IsEnabled() && !cell.IsFlagOneSet() && !cell.HasStockTwo()
					&& !cell.IsFlagEightSet()) {
					found = ScanTileChains(cell, int.MinValue) || found;
				}
			}
			return found;
		}

		/// <summary>
		/// except is the direction of the run that led here; int.MinValue skips nothing.
		/// </summary>
		protected bool ScanTileChains(Cell cell, int except) {
			if (cell == null) {
				return false;
			}
			bool found = false;
			// Half the directions cover each line once, since CountChainLength walks both ways.
			// Settled visuals scan all directions.
			int directions = Mover.DirectionCount() >> 1;
			if (cell.Visual() != null && cell.Visual().IsSettled()) {
				directions = Mover.DirectionCount();
			}
			// If except is out of range for a halved scan, it is halved too: with 3 directions, 4
			// becomes 2.
			if (except >= directions) {
				except >>= 1;
			}
			for (int direction = 0; direction < directions; direction++) {
				if (except == direction) {
					continue;
				}
				int length = CountChainLength(cell.Location, direction);
				if (length >= 3) {
					ResizableArray<Cell> chain = ChainPool.Take();
					if (BuildChain(cell.Location, direction, chain)) {
						Chains.Add(chain);
						// Link 0 is the start cell, so recursion starts at 1. Null links from
						// cells already in a chain return at once.
						for (int linkNo = 1; linkNo < chain.Count; linkNo++) {
							ScanTileChains(chain[linkNo], direction);
						}
					}
					else {
						ChainPool.Return(chain);
					}
					// A length of three or more counts as found even if BuildChain produced
					// nothing.
					found = true;
				}
			}
			return found;
		}

		/// <summary>
		/// Counts the start cell, then the cells ahead of it, then the cells behind it. Both walks
		/// share kind, so the first unsettled plain element fixes the layer for the whole line.
		/// Returns 0 when the start cannot chain.
		/// </summary>
		protected int CountChainLength(Point start, int direction) {
			int length = 0;
			Point position = start;
			uint kind = 65535u;
			while (CanChainContinue(Cells[position.Y, position.X], ref kind)) {
				position = Mover.Step(position,
					Mover.GetDirection(direction), 1);
				length++;
			}
			if (length == 0) {
				return 0;
			}
			// The opposite direction is direction plus half the count, modulo the count: with 6
			// directions, 1 becomes 4.
			int directions = Mover.DirectionCount();
			direction += directions >> 1;
			direction %= directions;
			position = Mover.Step(start,
				Mover.GetDirection(direction), 1);
			while (CanChainContinue(Cells[position.Y, position.X], ref kind)) {
				position = Mover.Step(position,
					Mover.GetDirection(direction), 1);
				length++;
			}
			return length;
		}

		/// <summary>
		/// Walks like CountChainLength but records cells and sets flag eight on each.
		/// </summary>
		protected bool BuildChain(Point start, int direction, ResizableArray<Cell> theChain) {
			Point position = start;
			uint kind = 65535u;
			while (true) {
				Cell cell = Cells[position.Y, position.X];
				if (!CanChainContinue(cell, ref kind)) {
					break;
				}
				// Cells already in another chain are stored as null: they still count toward this
				// chain's length but are processed only once.
				theChain.Append(cell.IsFlagEightSet() ? null : cell);
				cell.SetFlagEight(true);
				position = Mover.Step(position,
					Mover.GetDirection(direction), 1);
			}
			int directions = Mover.DirectionCount();
			direction += directions >> 1;
			direction %= directions;
			position = Mover.Step(start,
				Mover.GetDirection(direction), 1);
			while (true) {
				Cell cell = Cells[position.Y, position.X];
				if (!CanChainContinue(cell, ref kind)) {
					break;
				}
				theChain.Append(cell.IsFlagEightSet() ? null : cell);
				cell.SetFlagEight(true);
				position = Mover.Step(position,
					Mover.GetDirection(direction), 1);
			}
			return theChain.Count != 0;
		}

		/// <summary>
		/// kind 65535 means unset. The first unsettled element of kind 0 fixes it to that element's
		/// layer index; unsettled elements on another layer end the run, while settled elements
		/// pass whatever kind holds.
		/// </summary>
		protected bool CanChainContinue(Cell cell, ref uint kind) {
			if (cell == null || !cell.IsEnabled() || cell.IsFlagOneSet()
				|| cell.IsFlagTwoSet() || cell.HasStockTwo()) {
				return false;
			}
			BoardElement element = cell.Visual();
			if (element == null || element.IsLocked() || element.IsHighlighted()
				|| element.IsDisabled() || element.IsInTransition()) {
				return false;
			}
			if (kind == 65535u && !element.IsSettled() && (ushort)element.GetKind() == 0) {
				kind = element.GetLayerIndex();
			}
			if (element.GetLayerIndex() != kind && !element.IsSettled()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Longest chains are processed first, and each gets one tile from GetCellTile.
		/// </summary>
		public bool FlushChains() {
			if (Chains.Count == 0) {
				return false;
			}
			Chains.Sort((theChain0, theChain1) => theChain1.Count.CompareTo(theChain0.Count));
			foreach (ResizableArray<Cell> chain in Chains) {
				uint tile = GetCellTile(chain.Count);
				using (ArrayEnumerator<Cell> links = chain.GetFastEnumerator()) {
					while (links.MoveNext()) {
						Cell cell = links.Current;
						if (cell == null) {
							continue;
						}
						cell.SetFlagEight(false);
						cell.ResetMover();
						// The first link that advances, has landed and finds the board Locked
						// receives the tile; resetting tile to 65535 keeps the other links from
						// getting one.
						if (TryAdvanceCell(cell) && tile != 65535u
							&& cell.Visual().GetAnimationState() == AnimationState.Landed && Locked) {
							cell.Visual().SetHidden(true);
							cell.Visual().SetElementId(BitOps.CombineWords(2, (ushort)tile));
							tile = 65535u;
						}
					}
				}
				PlayClearSoundOnce(chain.Count);
			}
			// Each array goes back to ChainPool only after all chains are processed.
			Chains.ForEach(theChain => ChainPool.Return(theChain));
			Chains.Clear();
			return true;
		}

		/// <summary>
		/// Each entry packs eight flags into Mask and adds start and end indices. The fallback set
		/// loads the same eight entries, and the extended set adds six more.
		/// </summary>
		protected void LoadStandardPatterns() {
			PatternPool.Clear();
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 0, 0, 1, 0, 0 }), 5, 1);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 0, 0, 0, 1, 0 }), 6, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 1, 0, 1, 0, 0, 0 }), 4, 0);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 0, 0, 0, 1, 1, 0 }), 0, 4);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 0, 1, 0, 1, 1, 0, 0 }), 2, 6);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 0, 0, 1, 0, 1, 0 }), 1, 5);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 1, 0, 0, 0, 0 }), 3, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 1, 0, 0, 0, 0 }), 0, 1);
		}

		protected void LoadFallbackPatterns() {
			PatternPool.Clear();
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 0, 0, 1, 0, 0 }), 5, 1);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 0, 0, 0, 1, 0 }), 6, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 1, 0, 1, 0, 0, 0 }), 4, 0);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 0, 0, 0, 1, 1, 0 }), 0, 4);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 0, 1, 0, 1, 1, 0, 0 }), 2, 6);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 0, 0, 1, 0, 1, 0 }), 1, 5);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 1, 0, 0, 0, 0 }), 3, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 1, 0, 0, 0, 0 }), 0, 1);
		}

		protected void LoadExtendedPatterns() {
			PatternPool.Clear();
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 0, 0, 1, 0, 0 }), 5, 1);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 0, 0, 0, 1, 0 }), 6, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 1, 0, 1, 0, 0, 0 }), 4, 0);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 0, 0, 0, 1, 1, 0 }), 0, 4);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 0, 1, 0, 1, 1, 0, 0 }), 2, 6);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 0, 0, 1, 0, 1, 0 }), 1, 5);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 1, 0, 0, 0, 0 }), 3, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 1, 0, 0, 0, 0 }), 0, 1);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 0, 1, 0, 1, 0, 0, 0 }), 4, 1);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 1, 1, 0, 0, 0, 1, 0, 0 }), 5, 2);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 0, 1, 1, 1, 0, 0, 0 }), 4, 1);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 1, 0, 0, 0, 1, 1, 0 }), 1, 4);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 0, 0, 1, 1, 1, 0, 0 }), 3, 6);
			PatternPool.AddNew().Set(BitOps.PackBits(new byte[] { 0, 0, 1, 0, 1, 0, 1, 0 }), 2, 5);
		}

		/// <summary>
		/// Stops at the first cell with a match. As a side effect, ApplyPatternMatch updates
		/// ActivePair, so CanSettle also refreshes the hint.
		/// </summary>
		protected bool HasAvailableMatch() {
			for (int cellNo = Cells.Count - 1; cellNo >= 0; cellNo--) {
				if (HasMatchAt(Cells.ItemAt(cellNo).Location)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tries half the directions and the patterns in pool order; the first match wins and is
		/// applied.
		/// </summary>
		protected bool HasMatchAt(Point position) {
			for (int directions = Mover.DirectionCount() >> 1, direction = 0;
				direction < directions; direction++) {
				for (int patternNo = 0; patternNo < PatternPool.GetCount(); patternNo++) {
					if (MatchesPattern(position, PatternPool.GetAt(patternNo), direction)) {
						ApplyPatternMatch(position, PatternPool.GetAt(patternNo), direction);
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reads a 2x4 window: the outer loop moves 0 or 1 step along direction+1, and the inner
		/// loop walks four cells along direction. That gives bit = outer*4 + inner, the same layout
		/// as PackCell.
		/// </summary>
		protected bool MatchesPattern(Point position, MatchPattern pattern, int direction) {
			ushort kind = 65535;
			int bit = 0;
			for (int column = 0; column < 2; column++) {
				Point current = Mover.Step(position,
					Mover.GetDirection(direction + 1), column);
				for (int row = 0; row < 4; row++, bit++) {
					Cell cell = Cells[current.Y, current.X];
					current = Mover.Step(current,
						Mover.GetDirection(direction), 1);
					if (!MatchesCell(cell, pattern, bit, ref kind)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Bits outside Mask pass, except EndIndex, which must be an enabled cell with a visual and
		/// without stock two or three.
		/// </summary>
		protected bool MatchesCell(Cell cell, MatchPattern pattern, int bit, ref ushort kind) {
			if (!pattern.HasCell(bit)) {
				if (pattern.GetEndIndex() != bit) {
					return true;
				}
				return cell != null && cell.IsEnabled() && !cell.HasNoVisual()
					&& !cell.HasStockTwo() && !cell.HasStockThree();
			}
			if (cell == null || !cell.IsEnabled() || cell.HasNoVisual() || cell.HasStockTwo()) {
				return false;
			}
			// The cell at StartIndex must also lack stock three.
			if (pattern.GetStartIndex() == bit && cell.HasStockThree()) {
				return false;
			}
			BoardElement element = cell.Visual();
			// Settled elements match any kind; otherwise only kind-0 elements on the layer fixed
			// by the first one match.
			if (element.IsSettled()) {
				return true;
			}
			if ((ushort)element.GetKind() != 0) {
				return false;
			}
			if (kind == 65535) {
				kind = element.GetLayerIndex();
				return true;
			}
			return kind == element.GetLayerIndex();
		}

		/// <summary>
		/// Turns each index into steps: CellColumn along direction and CellRow along direction+1.
		/// StartIndex 5 gives one step along each; EndIndex 1 gives one step along direction only.
		/// </summary>
		protected void ApplyPatternMatch(Point position, MatchPattern pattern, int direction) {
			Point current = position;
			current = Mover.Step(current,
				Mover.GetDirection(direction), MatchPattern.CellColumn(pattern.GetStartIndex()));
			current = Mover.Step(current,
				Mover.GetDirection(direction + 1), MatchPattern.CellRow(pattern.GetStartIndex()));
			ActivePair.SetFirst(Cells[current.Y, current.X]);

			current = position;
			current = Mover.Step(current,
				Mover.GetDirection(direction), MatchPattern.CellColumn(pattern.GetEndIndex()));
			current = Mover.Step(current,
				Mover.GetDirection(direction + 1), MatchPattern.CellRow(pattern.GetEndIndex()));
			ActivePair.SetSecond(Cells[current.Y, current.X]);

			// Bit 64 makes OnStateUpdate rebuild CurrentTransform for the new pair.
			MarkDirty(64u);
		}
	}
}
