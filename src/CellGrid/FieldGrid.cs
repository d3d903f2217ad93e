/*
 * Runs a grid of cells holding coloured pieces. It owns the cell collection, a layout-specific
 * Mover that converts between cell coordinates and pixels and steps between neighbours, a pool of
 * piece elements and a list of running overlay effects. Settings arrive through setters or the 27
 * serialised attribute slots, and setters that change geometry raise DirtyFlags bits; Tick later
 * turns those bits into recomputed transforms and cell pixel positions. Each Update advances
 * cells, runs one settle pass chosen by the layout, refills gaps from above when the field reaches
 * idle, and ticks overlays. Cell and piece enter and exit callbacks keep depth counters that
 * decide idleness, and the Busy flag and the Settled event follow from those counters. Expose must
 * run before use to add children and write defaults, and Reset runs Dispose and then Expose.
 */
using System;
using System.Collections.Generic;
using Animation;
using Assets;
using Bits;
using Components;
using Containers;
using Core2;
using Data2;
using Effects2;
using Enumerators;
using Geometry;
using Input;
using Match3.Scene;
using Resources;
using Serialization;

namespace CellGrid
{
    /// <summary>
    /// Field element that places pieces into cells, moves them through gaps and reports clears. It
    /// is a child of a BoardScene through IChildNode and can be copied, cloned and reset.
    /// </summary>
    public class FieldGrid : EntityGroup, IChildNode, IResettable
    {
        /// <summary>
        /// Tag of the field element.
        /// </summary>
        public const string FieldTag = "field";

        /// <summary>
        /// Names of this class's own attributes. A name's position in the array is the index that
        /// GetAttributeIndex returns and GetAttributeName reads, so reordering the entries changes
        /// which slot a stored name maps to.
        /// </summary>
        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            db.StringTable.pae(80124),
            db.StringTable.pae(80146),
            db.StringTable.pae(80172),
            db.StringTable.pae(80198),
            db.StringTable.pae(80230),
            db.StringTable.pae(80264),
            db.StringTable.pae(80300),
            db.StringTable.pae(80330),
            db.StringTable.pae(80366),
            db.StringTable.pae(80392),
            db.StringTable.pae(80418),
            db.StringTable.pae(80442),
            db.StringTable.pae(80470),
            db.StringTable.pae(80496),
            db.StringTable.pae(80522),
            db.StringTable.pae(80548),
            db.StringTable.pae(80582),
            db.StringTable.pae(80608),
            db.StringTable.pae(80648),
            db.StringTable.pae(80672),
            db.StringTable.pae(80696),
            db.StringTable.pae(80726),
            db.StringTable.pae(80760),
            db.StringTable.pae(80788),
            db.StringTable.pae(80814),
            db.StringTable.pae(80846),
            db.StringTable.pae(80876)
        });

        /// <summary>
        /// Grid of cells indexed as [row, column]. Expose adds it as a child, and every settle,
        /// fill and counting pass walks it.
        /// </summary>
        protected CellCollection Cells;

        /// <summary>
        /// Hosting scene, set through IChildNode.Parent. OnStateUpdate combines its world position
        /// with CurrentMap to produce NextMap.
        /// </summary>
        protected BoardScene Layer;

        /// <summary>
        /// Translation applied to CurrentMap when bit 2 of DirtyFlags is handled.
        /// </summary>
        protected Vector22 Origin;

        /// <summary>
        /// Layout object that converts between cell and pixel coordinates and steps from a cell in
        /// a Heading. SetMode replaces it, Dispose sets it to null, and Expose rebuilds it.
        /// </summary>
        protected BoardBase Mover;

        /// <summary>
        /// Board layout. It selects the Mover type and which settle pass UpdateCells runs.
        /// </summary>
        protected BoardPhase Mode;

        /// <summary>
        /// Passed to each new Mover's constructor and to SetHalfSize. Expose sets it to 48.
        /// </summary>
        protected int Speed;

        /// <summary>
        /// Number of piece colours.
        /// </summary>
        protected int ColorCount;

        protected TypedAnimationTrack<CellStyle> Listeners;

        protected TypedAnimationTrack<CellStyle> SecondaryListeners;

        protected float Weight1;

        protected float Weight2;

        protected float Weight3;

        protected float Weight4;

        protected float Weight5;

        protected bool Locked;

        /// <summary>
        /// Local map: identity plus the Origin translation, rebuilt from scratch whenever bit 2 is
        /// handled.
        /// </summary>
        protected Matrix3x3 CurrentMap;

        /// <summary>
        /// CurrentMap combined with the scene's world position, or a plain copy of CurrentMap when
        /// there is no scene. GetCurrentMap and GetBoardSize read this map, not CurrentMap.
        /// </summary>
        protected Matrix3x3 NextMap;

        /// <summary>
        /// Pending update bits gathered by MarkDirty and Tick and consumed in OnStateUpdate. Bits
        /// 1, 2 and 4 recompute the maps, and bits 8 and 16 recompute cell pixel positions. The
        /// whole set is cleared after each state update.
        /// </summary>
        protected uint DirtyFlags;

        /// <summary>
        /// Skins 0 to 3 are chosen per piece kind by GetSkinByFacing. Skins 4 to 7 are read through
        /// their own getters.
        /// </summary>
        protected AutoAsset<Texture2> Skin0;

        protected AutoAsset<Texture2> Skin1;

        protected AutoAsset<Texture2> Skin2;

        protected AutoAsset<Texture2> Skin3;

        protected AutoAsset<Texture2> Skin4;

        protected AutoAsset<Texture2> Skin5;

        protected AutoAsset<Texture2> Skin6;

        protected AutoAsset<Texture2> Skin7;

        protected AutoAsset<Texture2> Skin8;

        protected AutoAsset<Sound> ClearSound;

        protected AutoAsset<Sound> LandSound;

        protected AutoAsset<Sound> MergeSound;

        protected AutoAsset<Sound> ScoreSound;

        protected AutoAsset<Sound> GameOverSound;

        protected string HeaderText;

        protected string FooterText;

        protected string LeftLabel;

        protected string RightLabel;

        /// <summary>
        /// Topmost enabled cell of every column, where new pieces enter.
        /// </summary>
        protected List<Cell> PendingCells;

        /// <summary>
        /// Queue of pieces to drop into this field.
        /// </summary>
        protected Queue<CellAddress> DropQueue;

        /// <summary>
        /// List of animations currently running on this field.
        /// </summary>
        protected List<Effect> Overlays;

        /// <summary>
        /// Invocation lists behind the Settled, CellTriggered and PieceMoved events.
        /// </summary>
        protected SettledHandler SettledHandlers;

        protected CellHandler CellHandlers;

        protected PieceHandler PieceHandlers;

        /// <summary>
        /// Number of pieces whose enter callback has run without the matching exit. IsIdle needs
        /// this and CellDepth to both be zero.
        /// </summary>
        protected int EnterDepth;

        /// <summary>
        /// Same count for cell transitions: raised in OnCellEntered and lowered in OnCellExited.
        /// </summary>
        protected int CellDepth;

        /// <summary>
        /// Number of pieces locked by BeginPieceHold and not yet released by EndPieceHold.
        /// CleanupHeld skips its scan when this is zero or below.
        /// </summary>
        protected int HeldPieces;

        /// <summary>
        /// Sum of StockOne over enabled cells, taken at BeginRound. NotifySettled compares it with
        /// ClearedCount.
        /// </summary>
        protected int SettledCount;

        /// <summary>
        /// Number of cells that left the Cleared task since the last Expose.
        /// </summary>
        protected int ClearedCount;

        /// <summary>
        /// Per-Update guards so each of these four sounds starts at most once per Update call.
        /// Update resets them first.
        /// </summary>
        protected bool PlayedClearSound;

        protected bool PlayedLandSound;

        protected bool PlayedMergeSound;

        protected bool PlayedScoreSound;

        /// <summary>
        /// Bits of FieldFlag values, read by HasFlag and written by SetFlag.
        /// </summary>
        protected uint FlagBits;

        /// <summary>
        /// Pool that AssignPiece takes pieces from and RemovePiece returns them to.
        /// </summary>
        protected ObjectPool<BoardElement> PiecePool;

        /// <summary>
        /// Reference to the scene hosting this field.
        /// </summary>
        ICopyable IChildNode.Parent
        {
            get { return Layer; }
            set
            {
                // A parent that isn't a BoardScene becomes null here.
                BoardScene scene = value as BoardScene;
                if (!object.ReferenceEquals(scene, Layer))
                {
                    Layer = scene;
                    // Bit 1 makes the next state update recompute NextMap from the new scene's
                    // world position.
                    MarkDirty(1u);
                }
            }
        }

        public BoardScene GetLayer() { return Layer; }

        public CellCollection GetCells() { return Cells; }

        /// <summary>
        /// Returns NextMap, the map combined with the scene, not the local CurrentMap.
        /// </summary>
        public Matrix3x3 GetCurrentMap() { return NextMap; }

        public Vector22 GetOrigin() { return Origin; }

        public void SetOrigin(Vector22 a)
        {
            // Setting the same origin raises no dirty bit and so costs no update.
            if (Origin != a)
            {
                Origin = a;
                // Bit 2 rebuilds CurrentMap from Origin. Because 2 is also inside the mask 7,
                // NextMap is recomputed as well.
                MarkDirty(2u);
            }
        }

        public BoardBase GetMover() { return Mover; }

        /// <summary>
        /// Event raised when every settled piece has been cleared.
        /// </summary>
        public event SettledHandler Settled
        {
            add
            {
                // Removing before adding means a handler subscribed twice is still called once,
                // and a single remove drops it.
                SettledHandlers -= value;
                SettledHandlers += value;
            }
            remove
            {
                SettledHandlers -= value;
            }
        }

        /// <summary>
        /// Event raised when a cell has been cleared.
        /// </summary>
        public event CellHandler CellTriggered
        {
            add
            {
                // Same remove-then-add rule as Settled, so each handler appears at most once.
                CellHandlers -= value;
                CellHandlers += value;
            }
            remove
            {
                CellHandlers -= value;
            }
        }

        /// <summary>
        /// Event raised when a piece starts moving.
        /// </summary>
        public event PieceHandler PieceMoved
        {
            add
            {
                // Same remove-then-add rule, so PieceMoved calls each handler at most once per
                // move.
                PieceHandlers -= value;
                PieceHandlers += value;
            }
            remove
            {
                PieceHandlers -= value;
            }
        }

        public BoardPhase GetMode() { return Mode; }

        /// <summary>
        /// Changes the board layout and rebuilds the mover for it.
        /// </summary>
        public void SetMode(BoardPhase a)
        {
            if (Mode != a)
            {
                Mode = a;
                // A Mode outside the three cases keeps the previous Mover while Mode itself still
                // changes.
                switch (Mode)
                {
                    case BoardPhase.Square:
                        Mover = new SquareBoard(Speed);
                        break;
                    case BoardPhase.Offset:
                        Mover = new OffsetBoard(Speed);
                        break;
                    case BoardPhase.Hex:
                        Mover = new HexBoard(Speed);
                        break;
                }
                Mover.SetHalfSize(Speed);
                // Bit 16 makes the next Tick recompute every cell's pixel position through the new
                // Mover.
                MarkDirty(16u);
            }
        }

        public int GetSpeed() { return Speed; }

        public void SetSpeed(int a)
        {
            if (Speed != a)
            {
                Speed = a;
                // Mover is null before Expose and after Dispose, so the size is pushed only when a
                // Mover exists. Bit 8 still schedules RefreshCellMap either way.
                if (Mover != null)
                {
                    Mover.SetHalfSize(Speed);
                }
                MarkDirty(8u);
            }
        }

        public int GetColorCount() { return ColorCount; }

        public void SetColorCount(int a)
        {
            if (ColorCount != a)
            {
                ColorCount = a;
                MarkDirty(32u);
            }
        }

        public bool IsLocked() { return Locked; }

        public void SetLocked(bool a) { Locked = a; }

        public float GetWeight1() { return Weight1; }

        public void SetWeight1(float a) { Weight1 = a; }

        public float GetWeight2() { return Weight2; }

        public void SetWeight2(float a) { Weight2 = a; }

        public float GetWeight3() { return Weight3; }

        public void SetWeight3(float a) { Weight3 = a; }

        public float GetWeight4() { return Weight4; }

        public void SetWeight4(float a) { Weight4 = a; }

        public float GetWeight5() { return Weight5; }

        public void SetWeight5(float a) { Weight5 = a; }

        public string GetSkin0() { return Skin0.GetPath(); }

        public void SetSkin0(string a)
        {
            if (Skin0.GetPath() != a)
            {
                Skin0.SetPath(a);
                // Only cells holding a visual piece are marked, with bit 16 on the piece. Empty
                // cells are skipped.
                Cells.ForEachItem(cell =>
                {
                    if (cell.Visual() != null)
                    {
                        cell.Visual().MarkDirty(16u);
                    }
                });
            }
        }

        public string GetSkin1() { return Skin1.GetPath(); }

        public void SetSkin1(string a)
        {
            if (Skin1.GetPath() != a)
            {
                Skin1.SetPath(a);
                Cells.ForEachItem(cell =>
                {
                    if (cell.Visual() != null)
                    {
                        cell.Visual().MarkDirty(16u);
                    }
                });
            }
        }

        public string GetSkin2() { return Skin2.GetPath(); }

        public void SetSkin2(string a)
        {
            if (Skin2.GetPath() != a)
            {
                Skin2.SetPath(a);
                Cells.ForEachItem(cell =>
                {
                    if (cell.Visual() != null)
                    {
                        cell.Visual().MarkDirty(16u);
                    }
                });
            }
        }

        public string GetSkin3() { return Skin3.GetPath(); }

        public void SetSkin3(string a)
        {
            if (Skin3.GetPath() != a)
            {
                Skin3.SetPath(a);
                Cells.ForEachItem(cell =>
                {
                    if (cell.Visual() != null)
                    {
                        cell.Visual().MarkDirty(16u);
                    }
                });
            }
        }

        public string GetSkin4() { return Skin4.GetPath(); }

        public void SetSkin4(string a)
        {
            if (Skin4.GetPath() != a)
            {
                Skin4.SetPath(a);
                // Unlike skins 0 to 3, skins 4 to 7 mark the cell itself, each with its own bit.
                Cells.ForEachItem(cell => cell.MarkDirty(8u));
            }
        }

        public string GetSkin5() { return Skin5.GetPath(); }

        public void SetSkin5(string a)
        {
            if (Skin5.GetPath() != a)
            {
                Skin5.SetPath(a);
                Cells.ForEachItem(cell => cell.MarkDirty(64u));
            }
        }

        public string GetSkin6() { return Skin6.GetPath(); }

        public void SetSkin6(string a)
        {
            if (Skin6.GetPath() != a)
            {
                Skin6.SetPath(a);
                Cells.ForEachItem(cell => cell.MarkDirty(16u));
            }
        }

        public string GetSkin7() { return Skin7.GetPath(); }

        public void SetSkin7(string a)
        {
            if (Skin7.GetPath() != a)
            {
                Skin7.SetPath(a);
                Cells.ForEachItem(cell => cell.MarkDirty(256u));
            }
        }

        public string GetSkin8() { return Skin8.GetPath(); }

        public void SetSkin8(string a)
        {
            if (Skin8.GetPath() != a)
            {
                Skin8.SetPath(a);
                // Skin 8 marks the field with bit 128 instead of touching any cell.
                MarkDirty(128u);
            }
        }

        public string GetClearSound() { return ClearSound.GetPath(); }

        public void SetClearSound(string a)
        {
            // No dirty bit or cell is touched. The path is only read back when a sound is played
            // or the attribute is written.
            ClearSound.SetPath(a);
        }

        public string GetLandSound() { return LandSound.GetPath(); }

        public void SetLandSound(string a)
        {
            LandSound.SetPath(a);
        }

        public string GetMergeSound() { return MergeSound.GetPath(); }

        public void SetMergeSound(string a)
        {
            MergeSound.SetPath(a);
        }

        public string GetScoreSound() { return ScoreSound.GetPath(); }

        public void SetScoreSound(string a)
        {
            ScoreSound.SetPath(a);
        }

        public string GetGameOverSound() { return GameOverSound.GetPath(); }

        public void SetGameOverSound(string a)
        {
            GameOverSound.SetPath(a);
        }

        public string GetHeaderText() { return HeaderText; }

        public void SetHeaderText(string a)
        {
            HeaderText = a;
        }

        public string GetFooterText() { return FooterText; }

        public void SetFooterText(string a)
        {
            FooterText = a;
        }

        public string GetLeftLabel() { return LeftLabel; }

        public void SetLeftLabel(string a)
        {
            LeftLabel = a;
        }

        public string GetRightLabel() { return RightLabel; }

        public void SetRightLabel(string a)
        {
            RightLabel = a;
        }

        public AnimationTrack GetListeners() { return Listeners; }

        public AnimationTrack GetSecondaryListeners() { return SecondaryListeners; }

        /// <summary>
        /// Always returns false, whatever SetFillEnabled was given.
        /// </summary>
        public bool IsFillEnabled() { return false; }

        /// <summary>
        /// Setting this property fills every empty cell with a new piece.
        /// </summary>
        public void SetFillEnabled(bool a) { FillEmptyCells(); }

        /// <summary>
        /// Update sets Busy when the field becomes idle and clears it when a transition is running
        /// again.
        /// </summary>
        public bool IsBusy() { return HasFlag(FieldFlag.Busy); }

        public bool IsAwaitingMatch() { return HasFlag(FieldFlag.AwaitingMatch); }

        public Vector22 GetBoardSize() { return new Vector22(NextMap.M13, NextMap.M23); }

        public int GetSettledCount() { return SettledCount; }

        public int GetClearedCount() { return ClearedCount; }

        public override string GetTypeName() { return db.StringTable.pae(80060); }

        /// <summary>
        /// Destroy unused inner references. Call this method only when definitively this instance won't be used again.
        /// </summary>
        public override void Dispose()
        {
            // Base teardown runs first. Afterwards assets, tracks and the pool are disposed and
            // the lists emptied, while the object stays in place for the Expose that Reset calls
            // right after.
            base.Dispose();

            // With Mover null, RefreshCellMap and PlanMoves return false until Expose or SetMode
            // builds a new one.
            Mover = null;

            SettledHandlers = null;
            CellHandlers = null;
            PieceHandlers = null;
            Skin0.Dispose();
            Skin1.Dispose();
            Skin2.Dispose();
            Skin3.Dispose();
            Skin4.Dispose();
            Skin5.Dispose();
            Skin6.Dispose();
            Skin7.Dispose();
            Skin8.Dispose();
            ClearSound.Dispose();
            LandSound.Dispose();
            MergeSound.Dispose();
            ScoreSound.Dispose();
            GameOverSound.Dispose();
            Listeners.Dispose();
            SecondaryListeners.Dispose();

            // PendingCells must be emptied here because CollectPendingCells only appends to it.
            PendingCells.Clear();
            DropQueue.Clear();
            Overlays.Clear();
            PiecePool.Dispose();
        }

        /// <summary>
        /// Set default values to attribute fields.
        /// </summary>
        public virtual void Expose()
        {
            // Cells and both tracks are added as children before the defaults are written.
            Add(Cells);

            Add(Listeners);
            Add(SecondaryListeners);

            Listeners.Expose();
            SecondaryListeners.Expose();

            // Defaults are written straight to the fields, so no dirty bit is raised and no cell
            // is invalidated. They match what IsDefaultAttribute treats as default: Square, 48, 7,
            // unlocked, 0.5 and empty strings.
            Origin = Vector22.Zero;
            Mode = BoardPhase.Square;
            Speed = 48;
            ColorCount = 7;
            // A SquareBoard built with the default Speed matches the default Mode, so the first
            // RefreshCellMap has a Mover to use.
            Mover = new SquareBoard(Speed);
            Locked = false;

            Weight1 = 0.5f;
            Weight2 = 0.5f;
            Weight3 = 0.5f;
            Weight4 = 0.5f;
            Weight5 = 0.5f;

            HeaderText = string.Empty;
            FooterText = string.Empty;
            LeftLabel = string.Empty;
            RightLabel = string.Empty;

            // Clears Busy and AwaitingMatch along with every other flag.
            FlagBits = 0;

            // With both depths at zero, IsIdle is true until the next transition starts.
            EnterDepth = 0;
            CellDepth = 0;
            HeldPieces = 0;
            SettledCount = 0;
            ClearedCount = 0;

            // Both maps go back to identity. The Origin translation and the scene transform are
            // applied again only after bit 2 or bit 1 is marked.
            CurrentMap.SetIdentity();
            NextMap.SetIdentity();
        }

        public override ICopyable Copy(ICopyable a)
        {
            // Copying goes through the setters, so only values that differ raise dirty bits or
            // invalidate cells. A source of another type goes straight to base.Copy.
            FieldGrid source = a as FieldGrid;
            if (source != null)
            {
                SetOrigin(source.Origin);
                // SetMode builds the new Mover with this field's current Speed. The SetSpeed call
                // right after pushes the source's speed into it when the two speeds differ.
                SetMode(source.Mode);
                SetSpeed(source.Speed);
                SetColorCount(source.ColorCount);

                SetWeight1(source.Weight1);
                SetWeight2(source.Weight2);
                SetWeight3(source.Weight3);
                SetWeight4(source.Weight4);
                SetWeight5(source.Weight5);

                SetSkin0(source.Skin0.GetPath());
                SetSkin1(source.Skin1.GetPath());
                SetSkin2(source.Skin2.GetPath());
                SetSkin3(source.Skin3.GetPath());
                SetSkin4(source.Skin4.GetPath());
                SetSkin5(source.Skin5.GetPath());
                SetSkin6(source.Skin6.GetPath());
                SetSkin7(source.Skin7.GetPath());
                SetSkin8(source.Skin8.GetPath());

                SetHeaderText(source.HeaderText);
                SetFooterText(source.FooterText);
                SetLeftLabel(source.LeftLabel);
                SetRightLabel(source.RightLabel);

                SetClearSound(source.ClearSound.GetPath());
                SetLandSound(source.LandSound.GetPath());
                SetMergeSound(source.MergeSound.GetPath());
                SetScoreSound(source.ScoreSound.GetPath());
                SetGameOverSound(source.GameOverSound.GetPath());
            }
            // base.Copy runs for every argument and supplies the return value.
            return base.Copy(a);
        }

        public FieldGrid() : base(FieldTag)
        {
            // Every container and asset holder is created here so the getters and Dispose find
            // them. Default values come from Expose, not from the constructor.
            Cells = new CellCollection();
            Listeners = new TypedAnimationTrack<CellStyle>();
            SecondaryListeners = new TypedAnimationTrack<CellStyle>();
            CurrentMap = new Matrix3x3(true);
            NextMap = new Matrix3x3(true);
            Skin0 = new AutoAsset<Texture2>(); Skin1 = new AutoAsset<Texture2>(); Skin2 = new AutoAsset<Texture2>();
            Skin3 = new AutoAsset<Texture2>(); Skin4 = new AutoAsset<Texture2>(); Skin5 = new AutoAsset<Texture2>();
            Skin6 = new AutoAsset<Texture2>(); Skin7 = new AutoAsset<Texture2>(); Skin8 = new AutoAsset<Texture2>();
            ClearSound = new AutoAsset<Sound>(); LandSound = new AutoAsset<Sound>(); MergeSound = new AutoAsset<Sound>();
            ScoreSound = new AutoAsset<Sound>(); GameOverSound = new AutoAsset<Sound>();
            PendingCells = new List<Cell>();
            DropQueue = new Queue<CellAddress>();
            Overlays = new List<Effect>();
            PiecePool = new ObjectPool<BoardElement>();
        }

        public override ICopyable Clone()
        {
            // A clone is a new field with this one copied onto it through Copy.
            return new FieldGrid().Copy(this);
        }

        /// <summary>
        /// Retrieve the index where a attribute identifier is stored.
        /// </summary>
        /// <param name="a">Name of the attribute to retrieve.</param>
        /// <returns>Index of the attribute.</returns>
        public override int GetAttributeIndex(string a)
        {
            // This class's own names are looked up first. A name that isn't in the table is passed
            // to the base class.
            int index = AttributeNames.IndexOf(a);
            if (index >= 0)
            {
                return index;
            }
            return base.GetAttributeIndex(a);
        }

        /// <summary>
        /// Retrieve the name of an attribute index.
        /// </summary>
        /// <param name="a">Index of the attribute to retrieve.</param>
        /// <returns>Name of the attribute.</returns>
        public override string GetAttributeName(int a)
        {
            // Indices 0 to 26 are this class's names. Any other index is looked up by the base
            // class.
            if (a >= 0 && a < 27) { return AttributeNames.GetName(a); }
            return base.GetAttributeName(a);
        }

        /// <summary>
        /// Get number of attributes of this element.
        /// </summary>
        /// <returns>Number of attributes.</returns>
        public override int GetAttributeCount() { return 27; }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            // Each case reads the value in the type its slot stores and goes through the setter.
            // Loading a value therefore triggers the same dirty bits and cell invalidation as a
            // direct call. Unknown slots go to the base class.
            switch ((AttributeSlot)a)
            {
                // The stored integer is cast straight to BoardPhase. A value outside Square,
                // Offset and Hex keeps the previous Mover.
                case AttributeSlot.Mode: SetMode((BoardPhase)ReaderExtensions.ReadInt32(b)); return true;
                case AttributeSlot.Speed: SetSpeed(ReaderExtensions.ReadInt32(b)); return true;
                case AttributeSlot.ColorCount: SetColorCount(ReaderExtensions.ReadInt32(b)); return true;
                case AttributeSlot.Locked: SetLocked(ReaderExtensions.ReadBool(b)); return true;
                case AttributeSlot.Weight1: SetWeight1(ReaderExtensions.ReadSingle(b)); return true;
                case AttributeSlot.Weight2: SetWeight2(ReaderExtensions.ReadSingle(b)); return true;
                case AttributeSlot.Weight3: SetWeight3(ReaderExtensions.ReadSingle(b)); return true;
                case AttributeSlot.Weight4: SetWeight4(ReaderExtensions.ReadSingle(b)); return true;
                case AttributeSlot.Weight5: SetWeight5(ReaderExtensions.ReadSingle(b)); return true;
                case AttributeSlot.Skin0: SetSkin0(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin1: SetSkin1(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin2: SetSkin2(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin3: SetSkin3(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin4: SetSkin4(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin5: SetSkin5(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin6: SetSkin6(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin7: SetSkin7(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.Skin8: SetSkin8(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.ClearSound: SetClearSound(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.LandSound: SetLandSound(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.MergeSound: SetMergeSound(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.ScoreSound: SetScoreSound(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.GameOverSound: SetGameOverSound(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.HeaderText: SetHeaderText(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.FooterText: SetFooterText(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.LeftLabel: SetLeftLabel(ReaderExtensions.ReadString(b)); return true;
                case AttributeSlot.RightLabel: SetRightLabel(ReaderExtensions.ReadString(b)); return true;
                default: return base.SetAttribute(a, b);
            }
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            // Writes the same 27 slots SetAttribute reads, in matching types, so a written value
            // can be read back into another field.
            switch ((AttributeSlot)a)
            {
                case AttributeSlot.Mode: b.Write((int)Mode); return true;
                case AttributeSlot.Speed: b.Write(Speed); return true;
                case AttributeSlot.ColorCount: b.Write(ColorCount); return true;
                case AttributeSlot.Locked: b.Write(Locked); return true;
                case AttributeSlot.Weight1: b.Write(Weight1); return true;
                case AttributeSlot.Weight2: b.Write(Weight2); return true;
                case AttributeSlot.Weight3: b.Write(Weight3); return true;
                case AttributeSlot.Weight4: b.Write(Weight4); return true;
                case AttributeSlot.Weight5: b.Write(Weight5); return true;
                case AttributeSlot.Skin0: b.Write(Skin0.GetPath()); return true;
                case AttributeSlot.Skin1: b.Write(Skin1.GetPath()); return true;
                case AttributeSlot.Skin2: b.Write(Skin2.GetPath()); return true;
                case AttributeSlot.Skin3: b.Write(Skin3.GetPath()); return true;
                case AttributeSlot.Skin4: b.Write(Skin4.GetPath()); return true;
                case AttributeSlot.Skin5: b.Write(Skin5.GetPath()); return true;
                case AttributeSlot.Skin6: b.Write(Skin6.GetPath()); return true;
                case AttributeSlot.Skin7: b.Write(Skin7.GetPath()); return true;
                case AttributeSlot.Skin8: b.Write(Skin8.GetPath()); return true;
                case AttributeSlot.ClearSound: b.Write(ClearSound.GetPath()); return true;
                case AttributeSlot.LandSound: b.Write(LandSound.GetPath()); return true;
                case AttributeSlot.MergeSound: b.Write(MergeSound.GetPath()); return true;
                case AttributeSlot.ScoreSound: b.Write(ScoreSound.GetPath()); return true;
                case AttributeSlot.GameOverSound: b.Write(GameOverSound.GetPath()); return true;
                case AttributeSlot.HeaderText: b.Write(HeaderText); return true;
                case AttributeSlot.FooterText: b.Write(FooterText); return true;
                case AttributeSlot.LeftLabel: b.Write(LeftLabel); return true;
                case AttributeSlot.RightLabel: b.Write(RightLabel); return true;
                default: return base.GetAttribute(a, b);
            }
        }

        /// <summary>
        /// Tells whether the value stored in an attribute is its default value.
        /// </summary>
        /// <param name="a">Attribute to test.</param>
        /// <returns>True if the attribute is as default.</returns>
        public override bool IsDefaultAttribute(int a)
        {
            // Each case compares against the value Expose writes. The weights use exact float
            // equality, so 0.5000001 does not count as default.
            switch ((AttributeSlot)a)
            {
                case AttributeSlot.Mode: return Mode == BoardPhase.Square;
                case AttributeSlot.Speed: return Speed == 48;
                case AttributeSlot.ColorCount: return ColorCount == 7;
                case AttributeSlot.Locked: return !Locked;
                case AttributeSlot.Weight1: return GetWeight1().Equals(0.5f);
                case AttributeSlot.Weight2: return Weight2.Equals(0.5f);
                case AttributeSlot.Weight3: return Weight3.Equals(0.5f);
                case AttributeSlot.Weight4: return Weight4.Equals(0.5f);
                case AttributeSlot.Weight5: return Weight5.Equals(0.5f);
                case AttributeSlot.Skin0: return string.IsNullOrEmpty(Skin0.GetPath());
                case AttributeSlot.Skin1: return string.IsNullOrEmpty(Skin1.GetPath());
                case AttributeSlot.Skin2: return string.IsNullOrEmpty(Skin2.GetPath());
                case AttributeSlot.Skin3: return string.IsNullOrEmpty(Skin3.GetPath());
                case AttributeSlot.Skin4: return string.IsNullOrEmpty(Skin4.GetPath());
                case AttributeSlot.Skin5: return string.IsNullOrEmpty(Skin5.GetPath());
                case AttributeSlot.Skin6: return string.IsNullOrEmpty(Skin6.GetPath());
                case AttributeSlot.Skin7: return string.IsNullOrEmpty(Skin7.GetPath());
                case AttributeSlot.Skin8: return string.IsNullOrEmpty(Skin8.GetPath());
                case AttributeSlot.ClearSound: return string.IsNullOrEmpty(ClearSound.GetPath());
                case AttributeSlot.LandSound: return string.IsNullOrEmpty(LandSound.GetPath());
                case AttributeSlot.MergeSound: return string.IsNullOrEmpty(MergeSound.GetPath());
                case AttributeSlot.ScoreSound: return string.IsNullOrEmpty(ScoreSound.GetPath());
                case AttributeSlot.GameOverSound: return string.IsNullOrEmpty(GameOverSound.GetPath());
                case AttributeSlot.HeaderText: return string.IsNullOrEmpty(HeaderText);
                case AttributeSlot.FooterText: return string.IsNullOrEmpty(FooterText);
                case AttributeSlot.LeftLabel: return string.IsNullOrEmpty(LeftLabel);
                case AttributeSlot.RightLabel: return string.IsNullOrEmpty(RightLabel);
                default: return base.IsDefaultAttribute(a);
            }
        }

        /// <summary>
        /// Draw event handler.
        /// </summary>
        protected virtual void OnDraw(ShapeRenderer a)
        {
        }

        /// <summary>
        /// State update event handler.
        /// </summary>
        protected virtual void OnStateUpdate()
        {
            // Bit 2 rebuilds the local map from identity so the origin translation isn't stacked
            // on top of an earlier one.
            if ((DirtyFlags & 2u) != 0)
            {
                CurrentMap.SetIdentity();
                ApplyOrigin();
            }

            // Bits 1, 2 or 4 recompute NextMap. A copy of the old map is rented from AffineSolver
            // so the cells are marked only when the result actually differs.
            if ((DirtyFlags & 7u) != 0)
            {
                Matrix3x3 previousMap = AffineSolver.RentMatrix().CopyFrom(NextMap);
                BoardScene scene = Layer;
                if (scene != null)
                {
                    Matrix3x3.Multiply(NextMap, scene.GetWorldPosition(), CurrentMap);
                }
                else
                {
                    // Without a scene, the field's own map is the combined map.
                    NextMap.CopyFrom(CurrentMap);
                }
                if (previousMap != NextMap)
                {
                    // Each cell gets bit 4 of its own dirty set, and only when the combined map
                    // changed.
                    Cells.ForEachItem(cell => cell.MarkDirty(4u));
                }
                // The rented matrix goes back to AffineSolver on every path through this block.
                AffineSolver.ReturnMatrix(previousMap);
            }

            // Bit 8, set by SetSpeed, or bit 16, set by SetMode, recomputes the cell pixel
            // positions through the Mover.
            if ((DirtyFlags & 24u) != 0)
            {
                RefreshCellMap();
            }
        }

        /// <summary>
        /// On tick event handler.
        /// </summary>
        protected virtual void UpdateCells(float a)
        {
            // One settle pass per Update. Square visits columns left to right; Offset and Hex take
            // odd columns before even ones.
            switch (Mode)
            {
                case BoardPhase.Hex: SettleInterleavedAlt(); break;
                case BoardPhase.Square: SettleBottomUp(); break;
                case BoardPhase.Offset: SettleInterleaved(); break;
            }
            // Held pieces whose highlight ended are released before the idle checks below.
            CleanupHeld();

            // Refill runs only on the Update in which the field reaches idle. Busy is still false
            // from the last Update, and Update sets it only after this method returns.
            bool busy = HasFlag(FieldFlag.Busy);
            if (!busy)
            {
                if (IsIdle())
                {
                    PlanMoves();
                }
                // IsIdle is checked again after PlanMoves. The dominant colour is cleared only if
                // the field is still idle and AwaitingMatch is set.
                if (IsIdle() && HasFlag(FieldFlag.AwaitingMatch))
                {
                    ApplyDominantKind();
                }
            }
        }

        public virtual void OnCellChanging(PointerEvent a, Vector22 b)
        {
        }

        /// <summary>
        /// Plays the spawn animation of the piece under the tapped position.
        /// </summary>
        public virtual void OnCellTapped(Vector22 a)
        {
            // Converts the pixel position to a cell. The grid is indexed row first, so Y comes
            // before X.
            Point location = Mover.PixelToCell((Point)a);
            Cell cell = Cells[location.Y, location.X];
            // Only an enabled cell with a visual piece, no stock two or three and no flag one
            // reacts to the tap.
            if (cell != null && cell.IsEnabled() && !cell.HasStockThree() && !cell.HasStockTwo() &&
                !cell.IsFlagOneSet() && !cell.HasNoVisual())
            {
                BoardElement piece = cell.Visual();
                // A piece still busy with another animation ignores the tap.
                if (!piece.IsBusy())
                {
                    piece.PlaySpawnAnimation();
                }
            }
        }

        public virtual void OnCellReleased(Vector22 a)
        {
        }

        public virtual void OnCellHeld(PointerEvent a, Vector22 b)
        {
        }

        public virtual void OnCellEntered(Cell a)
        {
            // Every entered call must be matched by OnCellExited; otherwise CellDepth stays above
            // zero and IsIdle stays false.
            CellDepth++;
            // Only the Landed and Scored tasks react here, each with its sound and overlay.
            switch (a.CurrentTask())
            {
                default: return;
                case CellKind.Landed: OnCellLanded(a); return;
                case CellKind.Scored: OnCellScored(a); return;
            }
        }

        public virtual void OnCellExited(Cell a)
        {
            CellDepth--;
            // Only cells leaving the Cleared task count toward ClearedCount and raise
            // CellTriggered.
            CellKind kind = a.CurrentTask();
            if (kind != CellKind.Cleared) { return; }
            ClearedCount++;
            if (CellHandlers != null)
            {
                CellHandlers(this, a);
            }
        }

        public virtual void OnPieceEntered(BoardElement a)
        {
            // Every entered call needs a matching OnPieceExited. The animation state read here
            // decides the reaction.
            EnterDepth++;
            switch (a.GetAnimationState())
            {
                default: return;
                case AnimationState.Highlighted: ShowRightLabel(a); return;
                // Holding and Pressing both lock the piece and count it in HeldPieces.
                case AnimationState.Holding:
                case AnimationState.Pressing: BeginPieceHold(a); return;
                case AnimationState.Clearing: ShowHeaderOverlay(a); return;
                case AnimationState.Moving: RaisePieceMoved(a); return;
            }
        }

        public virtual void OnPieceExited(BoardElement a)
        {
            EnterDepth--;
            // Exits in any other state only lower the depth.
            switch (a.GetAnimationState())
            {
                case AnimationState.Clearing: AdvancePiece(a); return;
                case AnimationState.Moving: ReturnPiece(a); return;
            }
        }

        protected virtual void OnBusyStarted()
        {
            CanSettle();
            // Runs each time the field becomes idle. If ClearedCount has caught up with
            // SettledCount, Settled fires, so it can fire on several idle transitions in a row.
            NotifySettled();
        }

        protected virtual void OnBusyEnded()
        {
        }

        protected virtual void ApplyDominantKind()
        {
            // Clears the plain pieces of the layer index that most plain pieces share.
            ApplyKind(FindDominantKind());
        }

        protected virtual void PlayClearSoundOnce(int a)
        {
            // At most one clear sound per Update, since Update resets PlayedClearSound.
            if (ClearSound.HasAsset() && !PlayedClearSound)
            {
                // The sound is handed to AssetManager together with a string-table key.
                AssetManager.Instance.GetAssetFromSourceWithFlag(db.StringTable.pae(80074), (Sound)ClearSound, false);
                PlayedClearSound = true;
            }
        }

        protected virtual void PlayGameOverSound(Cell a)
        {
            // Unlike the other sounds, this one has no per-Update guard.
            if (GameOverSound.HasAsset())
            {
                AssetManager.Instance.GetAssetFromSourceWithFlag(db.StringTable.pae(80084), (Sound)GameOverSound, false);
            }
        }

        protected virtual void OnCellSkipped(Cell a)
        {
        }

        protected virtual void OnCellLanded(Cell a)
        {
            // Plays the merge sound at most once per Update, then shows the FooterText overlay at
            // the cell's RenderSize value.
            if (MergeSound.HasAsset() && !PlayedMergeSound)
            {
                AssetManager.Instance.GetAssetFromSourceWithFlag(db.StringTable.pae(80094), (Sound)MergeSound, false);
                PlayedMergeSound = true;
            }
            ShowOverlay(a.RenderSize(), FooterText);
        }

        protected virtual void OnCellScored(Cell a)
        {
            // Plays the score sound at most once per Update, then shows the LeftLabel overlay the
            // same way.
            if (ScoreSound.HasAsset() && !PlayedScoreSound)
            {
                AssetManager.Instance.GetAssetFromSourceWithFlag(db.StringTable.pae(80104), (Sound)ScoreSound, false);
                PlayedScoreSound = true;
            }
            ShowOverlay(a.RenderSize(), LeftLabel);
        }

        /// <summary>
        /// Tracks an animation while it runs and returns it to the pool when it finishes.
        /// </summary>
        protected virtual void OnOverlayChanged(Effect a, ActionState b)
        {
            switch (b)
            {
                default: return;
                // Started effects join Overlays, so Update ticks them and Render draws them.
                case ActionState.Started: Overlays.Add(a); return;
                case ActionState.Finished:
                    // On Finished, the effect leaves the list and this handler is unhooked, so a
                    // reused effect no longer calls back into this field. The effect then returns
                    // to ResourcePool.
                    Overlays.Remove(a);
                    a.SetStateChanged(
                        (ActionCallback)Delegate.Remove(a.GetStateChanged(), new ActionCallback(OnOverlayChanged)));
                    ResourcePool.Instance.Release(a);
                    return;
            }
        }

        /// <summary>
        /// Check whether the newly placed pieces may settle. Default implementation always returns true.
        /// </summary>
        public virtual bool CanSettle() { return true; }

        /// <summary>
        /// True when no piece or cell transition is in progress.
        /// </summary>
        public virtual bool IsIdle() { return EnterDepth == 0 && CellDepth == 0; }

        public virtual ushort GetCellTile(int a)
        {
            // Default hook: the same value is returned for every index.
            return ushort.MaxValue;
        }

        /// <summary>
        /// Clean up state and set initial state.
        /// </summary>
        public void Reset()
        {
            // Order matters: Expose, running after Dispose, rebuilds the Mover, counters, flags
            // and maps that Dispose dropped or left behind.
            Dispose();
            Expose();
        }

        /// <summary>
        /// Schedule a state update.
        /// </summary>
        public void MarkDirty(uint a)
        {
            // Bits accumulate until the next Tick; nothing is recomputed here.
            DirtyFlags |= a;
        }

        /// <summary>
        /// Set an internal flag.
        /// </summary>
        /// <param name="a">Flag to set.</param>
        /// <param name="b">New value to set.</param>
        public void SetFlag(FieldFlag a, bool b)
        {
            // Example: FlagBits 0b0110 with flag 0b0010 and false gives 0b0100; with true it stays
            // 0b0110.
            FlagBits = b
                ? (FlagBits | (uint)a)
                : (FlagBits & ~(uint)a);
        }

        /// <summary>
        /// Get whether a flag is active.
        /// </summary>
        /// <param name="a">Flag to get.</param>
        /// <returns>True if the flag is set.</returns>
        public bool HasFlag(FieldFlag a) { return (FlagBits & (uint)a) != 0; }

        /// <summary>
        /// Prepare the field for a new round.
        /// </summary>
        public void BeginRound()
        {
            // Pending cells are appended to whatever the list already holds; Dispose is what
            // empties it.
            CollectPendingCells();
            // Fills the gaps below every column top before counting.
            PlanMoves();
            // SettledCount is the StockOne total of enabled cells. Settled fires once ClearedCount
            // reaches it.
            SettledCount = CountFilledCells();
        }

        /// <summary>
        /// Draw field with given renderer.
        /// </summary>
        public void Render(ShapeRenderer a)
        {
            // Cells are drawn first, then the subclass hook, then the overlays on top in the order
            // they started.
            Cells.PrepareCells(a);
            OnDraw(a);
            foreach (Effect overlay in Overlays)
            {
                overlay.Draw(a);
            }
        }

        /// <summary>
        /// Move time on field.
        /// </summary>
        public void Update(float a)
        {
            // Sound guards are reset so each guarded sound can start once in this Update.
            PlayedClearSound = false;
            PlayedLandSound = false;
            PlayedMergeSound = false;
            PlayedScoreSound = false;
            // Cells advance by the elapsed time before pieces are settled and refilled.
            Cells.AdvanceCells(a);

            UpdateCells(a);

            // Busy tracks idleness. It is cleared, with OnBusyEnded, while a transition runs, and
            // set, with OnBusyStarted, when none does. Each hook runs only on the change.
            bool busy = HasFlag(FieldFlag.Busy);
            if (busy && !IsIdle())
            {
                SetFlag(FieldFlag.Busy, false);
                OnBusyEnded();
            }
            if (!busy && IsIdle())
            {
                SetFlag(FieldFlag.Busy, true);
                OnBusyStarted();
            }

            // Walked backwards so that an overlay removed from the list by OnOverlayChanged during
            // its tick doesn't shift the entries not yet visited.
            for (int i = Overlays.Count - 1; i >= 0; i--)
            {
                Effect overlay = Overlays[i];
                overlay.TickUpdate(a);
                overlay.Flush();
            }
        }

        /// <summary>
        /// Like Update() but no time is spent.
        /// </summary>
        public void Tick() { Tick(0u); }

        /// <summary>
        /// Like Tick() but with some more bit flags added to the update request.
        /// </summary>
        public void Tick(uint a)
        {
            // Extra bits join those from MarkDirty. The state update runs only if some bit is set,
            // and every bit is cleared afterwards, including any raised during it.
            DirtyFlags |= a;
            if (DirtyFlags != 0)
            {
                OnStateUpdate();
                DirtyFlags = 0;
            }
            // Cells finish their own update whether or not the field had work to do.
            Cells.FinishCells();
        }

        protected void ApplyOrigin()
        {
            // A zero origin leaves the identity map untouched.
            if (Origin != Vector22.Zero)
            {
                CurrentMap.Translate(Origin);
            }
        }

        protected void ShowRightLabel(BoardElement a)
        {
            ShowOverlay(a.GetWorldPosition(), RightLabel);
        }

        protected void BeginPieceHold(BoardElement a)
        {
            // The hold is counted and the piece locked. EndPieceHold undoes both and is reached
            // through CleanupHeld once the piece is no longer highlighted.
            HeldPieces++;
            a.SetLocked(true);
        }

        protected void EndPieceHold(BoardElement a)
        {
            a.SetLocked(false);
            HeldPieces--;
            a.PlayIdle();
            // A land sound plays at most once per Update when a hold ends.
            if (LandSound.HasAsset() && !PlayedLandSound)
            {
                PlayedLandSound = true;
                AssetManager.Instance.GetAssetFromSourceWithFlag(db.StringTable.pae(80114), (Sound)LandSound, false);
            }
        }

        protected void ShowHeaderOverlay(BoardElement a)
        {
            // The owning cell gives up one stock one, and each of its neighbours tries to give up
            // one stock two, before the header overlay shows at the piece.
            Cell owner = a.GetOwnerScene();
            if (owner != null)
            {
                a.GetOwnerScene().TryTakeStockOne();
                ResetNeighbours(owner);
            }
            ShowOverlay(a.GetWorldPosition(), HeaderText);
        }

        protected void AdvancePiece(BoardElement a)
        {
            // A visible piece that finishes clearing is returned to the pool. A hidden one is
            // revealed instead, with its kind and layer index unpacked from its element id.
            if (!a.IsHidden())
            {
                RemovePiece(a.GetOwnerScene());
                return;
            }
            a.SetHidden(false);
            // BitOps.LowWord of the element id becomes the kind and BitOps.HighWord the layer
            // index, and then the colour pulse starts.
            a.SetKind((ElementKind)BitOps.LowWord(a.GetElementId()));
            a.SetLayerIndex(BitOps.HighWord(a.GetElementId()));
            a.BeginColorPulse();
        }

        protected void RaisePieceMoved(BoardElement a)
        {
            if (PieceHandlers != null)
            {
                PieceHandlers(this, a);
            }
        }

        protected void ReturnPiece(BoardElement a)
        {
            // A piece that finishes moving is returned to the pool through its owning cell.
            RemovePiece(a.GetOwnerScene());
        }

        /// <summary>
        /// Retrieve the skin used for a kind of piece.
        /// </summary>
        public Texture2 GetSkinByFacing(ElementKind a)
        {
            // Only Plain, Horizontal, Vertical and Cross have a skin here; every other kind gets
            // null.
            ElementKind kind = a;
            switch (kind)
            {
                case ElementKind.Plain: return (Texture2)Skin0;
                case ElementKind.Horizontal: return (Texture2)Skin1;
                case ElementKind.Vertical: return (Texture2)Skin2;
                case ElementKind.Cross: return (Texture2)Skin3;
                default: return null;
            }
        }

        public Texture2 GetSkin4Image() { return (Texture2)Skin4; }

        public Texture2 GetSkin5Image() { return (Texture2)Skin5; }

        public Texture2 GetSkin6Image() { return (Texture2)Skin6; }

        public Texture2 GetSkin7Image() { return (Texture2)Skin7; }

        /// <summary>
        /// Recompute the pixel position of every cell.
        /// </summary>
        public bool RefreshCellMap()
        {
            // Without a Mover there is no geometry, so no cell is touched and false is returned.
            if (Mover == null)
            {
                return false;
            }
            Point location = Point.Zero;
            for (int row = 0; row < Cells.Rows; row++)
            {
                location.SetY(row);
                for (int column = 0; column < Cells.Columns; column++)
                {
                    location.SetX(column);
                    Cell cell = Cells[row, column];
                    if (cell != null)
                    {
                        // Each cell stores the pixel point the Mover gives for its row and column.
                        // CreatePieceAt and SettleCell subtract these values to get piece offsets.
                        cell.SetCellSize((Vector22)Mover.CellToPixel(location));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Borrow a piece from the pool for a cell.
        /// </summary>
        public BoardElement AssignPiece(Cell a)
        {
            // Both branches take a piece from PiecePool and set it as the cell's visual, which is
            // then returned.
            if (a.Location == new Point(4, 3))
            {
                a.SetVisual(PiecePool.Take());
            }
            else
            {
                a.SetVisual(PiecePool.Take());
            }
            return a.Visual();
        }

        /// <summary>
        /// Return the piece of a cell to the pool.
        /// </summary>
        public bool RemovePiece(Cell a)
        {
            BoardElement piece = a.Visual();
            // An empty cell returns false, and nothing goes back to the pool.
            if (piece == null) { return false; }
            // The cell lets go of the piece before it returns to the pool, so the cell no longer
            // refers to a pooled piece.
            a.SetVisual(null);
            PiecePool.Return(piece);
            return true;
        }

        /// <summary>
        /// Return every piece in the field to the pool.
        /// </summary>
        public void ReleasePieces()
        {
            Cells.ForEachItem(cell => RemovePiece(cell));
        }

        /// <summary>
        /// Collect the topmost enabled cell of every column.
        /// </summary>
        public bool CollectPendingCells()
        {
            // In each column the scan stops at the first enabled cell counting from row 0. A
            // column without one adds nothing.
            for (int column = 0; column < Cells.Columns; column++)
            {
                for (int row = 0; row < Cells.Rows; row++)
                {
                    Cell cell = Cells[row, column];
                    if (cell != null && cell.IsEnabled())
                    {
                        PendingCells.Add(cell);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Create new pieces above every gap so that they fall into it.
        /// </summary>
        public bool PlanMoves()
        {
            // With no pending columns or no Mover there is nothing to plan.
            if (PendingCells.Count == 0 || Mover == null) { return false; }
            // Only the oldest queued drop is read, and it is used for at most one piece in this
            // call.
            CellAddress drop = CellAddress.Unset;
            if (DropQueue.Count > 0)
            {
                drop = DropQueue.Peek();
            }
            List<BoardElement> created = new List<BoardElement>();
            foreach (Cell top in PendingCells)
            {
                int gap = 0;
                Point below = top.Location;
                Cell cell = top;
                // Counts the run of enabled, empty cells from the top cell downward. The scan
                // stops at a disabled or filled cell or at a null cell.
                while (cell != null && (cell.IsEnabled() && cell.HasNoVisual()))
                {
                    gap++;
                    below = Mover.Step(below, Heading.Down, 1);
                    cell = Cells[below.Y, below.X];
                }
                // Spawn points step up from the top cell while the target steps back up from where
                // the scan stopped. With gap 3, the first piece fills the lowest empty cell and
                // starts one step above the top; the last fills the top cell and starts three
                // steps above it.
                Point spawn = top.Location;
                for (int i = 0; i < gap; i++)
                {
                    spawn = Mover.Step(spawn, Heading.Up, 1);
                    below = Mover.Step(below, Heading.Up, 1);
                    cell = Cells[below.Y, below.X];
                    BoardElement piece = null;
                    if (!drop.IsUnset())
                    {
                        // The queued drop's row value is passed as the kind and its column value
                        // as the layer index. The drop is dequeued once used.
                        piece = CreatePieceAt(cell, spawn, drop.GetRow(), drop.GetColumn());
                        drop = CellAddress.Unset;
                        DropQueue.Dequeue();
                    }
                    else
                    {
                        // Otherwise a plain piece is created with a random layer index between 0
                        // and ColorCount - 1, with the bounds as RandomUtil treats them.
                        piece = CreatePieceAt(cell, spawn, ElementKind.Plain, (ushort)RandomUtil.NextIntBetween(0, ColorCount - 1));
                    }
                    if (piece != null)
                    {
                        created.Add(piece);
                    }
                }
            }
            if (created.Count == 0) { return false; }
            // The base CanSettle always returns true, so this block runs only when an override
            // rejects the new pieces.
            if (!CanSettle())
            {
                created.ForEach(piece =>
                {
                    // First retry: every new piece becomes Vertical with layer 0.
                    piece.SetKind(ElementKind.Vertical);
                    piece.SetLayerIndex(0);
                });
                if (!CanSettle())
                {
                    // If that still fails, the pieces go back to plain random colours and
                    // AwaitingMatch is set. UpdateCells then clears the dominant colour once the
                    // field is idle.
                    created.ForEach(ResetPieceMotion);
                    SetFlag(FieldFlag.AwaitingMatch, true);
                }
                else
                {
                    created.ForEach(ResetPieceMotion);
                    // Otherwise the colours are rerolled until CanSettle accepts them; the loop
                    // ends only when it returns true.
                    while (!CanSettle())
                    {
                        created.ForEach(ResetPieceMotion);
                    }
                }
            }
            created.Clear();
            return true;
        }

        /// <summary>
        /// Give a piece the plain kind and a random colour.
        /// </summary>
        protected void ResetPieceMotion(BoardElement a)
        {
            a.SetKind(ElementKind.Plain);
            // The layer index serves as the colour and is drawn between 0 and ColorCount - 1.
            a.SetLayerIndex((ushort)RandomUtil.NextIntBetween(0, ColorCount - 1));
        }

        /// <summary>
        /// Give every plain piece in the field a new random colour.
        /// </summary>
        protected void ValidateEmptyCells()
        {
            foreach (Cell cell in Cells)
            {
                // Only plain pieces are rerolled; other kinds keep their layer index.
                if (cell != null && !cell.HasNoVisual() && cell.Visual().GetKind() == ElementKind.Plain)
                {
                    ResetPieceMotion(cell.Visual());
                }
            }
        }

        /// <summary>
        /// Place a new piece in a cell, starting at the given location.
        /// </summary>
        protected BoardElement CreatePieceAt(Cell a, Point b, ElementKind g, ushort o)
        {
            // The piece is placed relative to its target cell: spawn pixel minus the cell's stored
            // pixel point. With spawn at (96, -48) and the cell at (96, 0), the piece starts at
            // (0, -48) before BeginShow runs.
            Vector22 start = (Vector22)Mover.CellToPixel(b);
            BoardElement piece = AssignPiece(a);
            piece.SetPosition(start - a.CellSize());
            piece.SetKind(g);
            piece.SetLayerIndex(o);
            piece.BeginShow();
            return piece;
        }

        /// <summary>
        /// Release held pieces that are no longer highlighted.
        /// </summary>
        protected void CleanupHeld()
        {
            // With nothing held, the scan is skipped.
            if (HeldPieces <= 0) { return; }
            for (int i = 0; i < Cells.Count; i++)
            {
                Cell cell = Cells.ItemAt(i);
                // Only locked pieces that are no longer highlighted and still in Holding or
                // Pressing are released.
                if (cell != null && cell.Visual() != null && !cell.Visual().IsHighlighted() && cell.Visual().IsLocked())
                {
                    switch (cell.Visual().GetAnimationState())
                    {
                        case AnimationState.Holding:
                        case AnimationState.Pressing: break;
                        default: continue;
                    }
                    EndPieceHold(cell.Visual());
                }
            }
        }

        /// <summary>
        /// Let pieces fall, row by row from the bottom.
        /// </summary>
        protected bool SettleBottomUp()
        {
            bool moved = false;
            // Rows are visited from the last to the first and columns left to right. A cell
            // emptied by a move is already free when the row before it is checked.
            for (int row = Cells.Rows - 1; row >= 0; row--)
            {
                for (int column = 0; column < Cells.Columns; column++)
                {
                    moved |= SettleCell(row, column);
                }
            }

            return moved;
        }

        /// <summary>
        /// Let pieces fall, odd columns before even ones.
        /// </summary>
        protected bool SettleInterleaved()
        {
            bool moved = false;
            for (int row = Cells.Rows - 1; row >= 0; row--)
            {
                // Odd columns first, then even ones, within each row from the last to the first.
                for (int column = 1; column < Cells.Columns; column += 2)
                {
                    moved |= SettleCell(row, column);
                }
                for (int column = 0; column < Cells.Columns; column += 2)
                {
                    moved |= SettleCell(row, column);
                }
            }

            return moved;
        }

        /// <summary>
        /// Let pieces fall, odd columns before even ones.
        /// </summary>
        protected bool SettleInterleavedAlt()
        {
            bool moved = false;
            for (int row = Cells.Rows - 1; row >= 0; row--)
            {
                // Same order as SettleInterleaved: odd columns, then even ones, last row first.
                for (int column = 1; column < Cells.Columns; column += 2)
                {
                    moved |= SettleCell(row, column);
                }
                for (int column = 0; column < Cells.Columns; column += 2)
                {
                    moved |= SettleCell(row, column);
                }
            }

            return moved;
        }

        /// <summary>
        /// Move the piece of a cell into a free cell below it, if any.
        /// </summary>
        protected bool SettleCell(int a, int b)
        {
            Cell cell = Cells[a, b];
            // Disabled cells, cells with flag two and cells holding stock two or three never give
            // up their piece.
            if (cell == null || !cell.IsEnabled() || cell.IsFlagTwoSet() || cell.HasStockThree() || cell.HasStockTwo())
            {
                return false;
            }
            BoardElement piece = cell.Visual();
            // Empty cells and cells with a highlighted or disabled piece stay as they are.
            if (piece == null || piece.IsHighlighted() || piece.IsDisabled())
            {
                return false;
            }

            bool moved = false;
            Cell target = null;
            // (i + 4) % 8 tries the directions in the order 4, 5, 3 and, at i = 8, 4 again. The
            // filter keeps only 3 to 5.
            for (int i = 0; i <= 8; i++)
            {
                int direction = (i + 4) % 8;
                if (direction >= 3 && direction <= 5)
                {
                    Point next = Mover.Step(cell.Location, (Heading)direction, 1);
                    target = Cells[next.Y, next.X];
                    // A target must be enabled and empty and must not have flag two.
                    if (target != null && target.IsEnabled() && target.HasNoVisual() && !target.IsFlagTwoSet())
                    {
                        // For directions 3 and 5, the move is skipped when the cell one step up
                        // from the target holds a piece that could fall into it itself. That piece
                        // gets the slot first.
                        if (direction != 4)
                        {
                            Point above = Mover.Step(next, Heading.Up, 1);
                            Cell aboveCell = Cells[above.Y, above.X];
                            if (aboveCell != null && aboveCell.IsEnabled() && !aboveCell.IsFlagTwoSet() && !aboveCell.HasStockThree() && !aboveCell.HasStockTwo() && !aboveCell.HasNoVisual() && !aboveCell.Visual().IsDisabled()) { continue; }
                        }
                        moved = true;
                        break;
                    }
                }
            }

            if (moved)
            {
                // The piece changes cells, and its position is set to the old cell's pixel point
                // minus the new one, so it starts where it was before BeginHide runs.
                cell.SetVisual(null);
                target.SetVisual(piece);
                piece.SetPosition(cell.CellSize() - target.CellSize());
                piece.BeginHide();
            }
            else if (piece.IsInTransition())
            {
                // A piece that doesn't move but is in transition checks directions 3, 4 and 5,
                // starting at 3. If none of them leads to an enabled cell, BeginColorFade starts.
                bool alone = true;
                for (int i = 0; i <= 8; i++)
                {
                    int direction = (i + 3) % 8;
                    if (direction >= 3 && direction <= 5)
                    {
                        Point next = Mover.Step(cell.Location, (Heading)direction, 1);
                        target = Cells[next.Y, next.X];
                        if (target != null && target.IsEnabled()) { alone = false; break; }
                    }
                }
                if (alone)
                {
                    piece.BeginColorFade();
                }
            }

            return moved;
        }

        /// <summary>
        /// Take one stock from a cell or start clearing its piece.
        /// </summary>
        protected bool TryAdvanceCell(Cell a)
        {
            // Flags one, four or two block the cell entirely.
            if (a.IsFlagOneSet() || a.IsFlagFourSet() || a.IsFlagTwoSet()) { return false; }
            // Stock two is taken before stock three. Only with neither does the piece start its
            // colour reset, and a missing or busy piece leaves the cell as is.
            if (a.HasStockTwo())
            {
                a.TryTakeStockTwo();
                return true;
            }
            if (a.HasStockThree())
            {
                a.TryTakeStockThree();
                return true;
            }
            if (a.HasNoVisual() || a.Visual().IsBusy()) { return false; }
            a.Visual().BeginColorReset();
            return true;
        }

        /// <summary>
        /// Clear a cell if its state allows it.
        /// </summary>
        protected bool TryMergeCell(Cell a)
        {
            // An empty cell, or one with flag four or two, can't be cleared.
            if (a.HasNoVisual() || a.IsFlagFourSet() || a.IsFlagTwoSet()) { return false; }
            // With flag one set, only a Landed or Scored task allows the clear.
            if (a.IsFlagOneSet() && a.CurrentTask() != CellKind.Landed && a.CurrentTask() != CellKind.Scored) { return false; }
            BoardElement piece = a.Visual();
            if (piece.IsDisabled() || piece.IsLocked()) { return false; }
            // A highlighted piece qualifies only while its animation state is also Highlighted.
            if (piece.IsHighlighted() && piece.GetAnimationState() != AnimationState.Highlighted) { return false; }

            // The cell's mover is reset before the advance. True is returned once the checks pass,
            // whatever TryAdvanceCell reports.
            a.ResetMover();
            TryAdvanceCell(a);
            return true;
        }

        /// <summary>
        /// Take one stock from every neighbour of a cell.
        /// </summary>
        protected bool ResetNeighbours(Cell a)
        {
            // The direction count comes from the layout's Mover, so the neighbour set follows the
            // layout.
            int count = Mover.DirectionCount();
            for (int i = 0; i < count; i++)
            {
                Point location = Mover.Step(a.Location, Mover.GetDirection(i), 1);
                Cell neighbour = Cells[location.Y, location.X];
                if (neighbour != null)
                {
                    // Missing neighbours are skipped; each present one tries to give up one stock
                    // two.
                    neighbour.TryTakeStockTwo();
                }
            }
            return true;
        }

        /// <summary>
        /// Count how many items are in field and returns this number.
        /// </summary>
        protected int CountFilledCells()
        {
            int count = 0;
            foreach (Cell cell in Cells)
            {
                // Disabled cells don't count, and the sum uses StockOne, not the number of pieces.
                if (cell != null && cell.IsEnabled())
                {
                    count += (int)cell.StockOne();
                }
            }
            return count;
        }

        /// <summary>
        /// Raise the settled event once every counted item has been cleared.
        /// </summary>
        protected void NotifySettled()
        {
            // Equal counts without a subscriber do nothing. With 12 settled and 12 cleared, every
            // subscriber is called with this field.
            if (SettledCount == ClearedCount && SettledHandlers != null)
            {
                SettledHandlers(this);
            }
        }

        /// <summary>
        /// Find the colour that most plain pieces in the field have.
        /// </summary>
        protected uint FindDominantKind()
        {
            // Counts plain pieces per colour. The array covers at least the configured colours.
            int[] counts = new int[Math.Max(ColorCount, 7)];
            foreach (Cell cell in Cells)
            {
                // Only enabled cells with a plain piece and no stock two or three are counted, by
                // layer index.
                if (cell.IsEnabled() && !cell.HasNoVisual() && !cell.HasStockTwo() && !cell.HasStockThree() && cell.Visual().GetKind() == ElementKind.Plain)
                {
                    counts[(int)cell.Visual().GetLayerIndex()]++;
                }
            }
            {
                int best = 0;
                int n = counts[best];
                // The strict comparison keeps the first maximum: counts {3, 5, 5, 1} give 1.
                for (int i = 1; i < counts.Length; i++)
                {
                    if (n < counts[i])
                    {
                        best = i;
                        n = counts[best];
                    }
                }
                return (uint)best;
            }
        }

        /// <summary>
        /// Clear every plain piece of the given colour.
        /// </summary>
        protected bool ApplyKind(uint a)
        {
            bool cleared = false;
            foreach (Cell cell in Cells)
            {
                if (cell.IsEnabled() && !cell.HasNoVisual() && !cell.HasStockTwo() && !cell.HasStockThree())
                {
                    BoardElement piece = cell.Visual();
                    // Every plain piece whose layer index equals a goes through TryMergeCell. The
                    // result is true if any of them was accepted.
                    if (piece.GetKind() == ElementKind.Plain && piece.GetLayerIndex() == a)
                    {
                        cleared = TryMergeCell(cell) ? true : cleared;
                    }
                }
            }
            return cleared;
        }

        /// <summary>
        /// Start some animation and add it to be tracked by this field.
        /// </summary>
        protected Effect ShowOverlay(Vector22 a, string b)
        {
            // A null or empty name, or a name the pool can't supply, yields null, and nothing is
            // tracked.
            if (string.IsNullOrEmpty(b)) { return null; }
            Effect overlay = ResourcePool.Instance.Acquire(b);
            if (overlay == null) { return null; }
            overlay.SetOrientation(a);
            // OnOverlayChanged is hooked before Start, so the Started and Finished reports reach
            // this field.
            overlay.SetStateChanged(
                (ActionCallback)Delegate.Combine(overlay.GetStateChanged(), new ActionCallback(OnOverlayChanged)));
            overlay.Flush();
            overlay.Start();
            return overlay;
        }

        /// <summary>
        /// Return all pieces and put a new random piece in every cell.
        /// </summary>
        public void FillEmptyCells()
        {
            // Every piece is returned first, so each cell is empty and receives a fresh plain
            // piece with a random layer index at zero offset.
            ReleasePieces();
            foreach (Cell cell in Cells)
            {
                if (cell.Visual() == null)
                {
                    BoardElement piece = AssignPiece(cell);
                    if (piece != null)
                    {
                        piece.SetKind(ElementKind.Plain);
                        piece.SetLayerIndex((ushort)RandomUtil.NextIntBetween(0, ColorCount - 1));
                        piece.SetPosition(Vector22.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Queue a piece to drop into this field.
        /// </summary>
        public void QueueDrop(ushort a, ushort b)
        {
            // Queued addresses are consumed oldest first, one per PlanMoves call.
            DropQueue.Enqueue(new CellAddress(a, b));
        }

        public delegate void PieceHandler(FieldGrid theField, BoardElement theElement);

        public delegate void CellHandler(FieldGrid theField, Cell theCell);

        public delegate void SettledHandler(FieldGrid theField);
    }
}
