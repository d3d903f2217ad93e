namespace CellGrid
{
	/// <summary>Cell layout of a field; each value picks the board that moves on it.</summary>
	public enum BoardPhase
	{
		Square,
		Offset,
		Hex,
		BottomUp = Square,
		Interleaved = Offset,
		InterleavedAlt = Hex,
	}

	/// <summary>Step directions, clockwise from up; the index into each board's offset table.</summary>
	public enum Heading
	{
		Up,
		UpRight,
		Right,
		DownRight,
		Down,
		DownLeft,
		Left,
		UpLeft,
	}

	/// <summary>The counter task a cell is running; the field reads it as landed, scored or cleared.</summary>
	public enum CellKind
	{
		None,
		StockOne,
		StockTwo,
		StockThree,
		Cleared = StockOne,
		Landed = StockTwo,
		Scored = StockThree,
	}

	/// <summary>Whether a cell's flash draws behind or above its counters.</summary>
	public enum MoveKind
	{
		Background,
		Foreground,
	}

	[System.Flags]
	public enum CellFlag : uint
	{
		One = 1,
		Two = 2,
		Four = 4,
		Eight = 8,
	}

	[System.Flags]
	public enum FieldFlag : uint
	{
		Busy = 1,
		AwaitingMatch = 2,
		Paused = Busy,
		ApplyDominant = AwaitingMatch,
	}

	[System.Flags]
	public enum ElementFlag : uint
	{
		Highlighted = 1,
		Locked = 2,
		Disabled = 4,
		Hidden = 8,
	}

	/// <summary>
	/// Kind of a piece: 0 is the plain coloured piece; Vertical/Simple is the wildcard that joins any run,
	/// Horizontal/Hive and Cross/Onion are in transition and join none.
	/// </summary>
	public enum ElementKind
	{
		Void,
		Hive,
		Simple,
		Onion,
		Plain = Void,
		Horizontal = Hive,
		Vertical = Simple,
		Cross = Onion,
	}

	/// <summary>
	/// The tween a piece runs; the field reads the same states under the names of what it does on them.
	/// </summary>
	public enum AnimationState
	{
		Clear,
		Fall,
		Move,
		Fade,
		Interrupt,
		Dim,
		Glow,
		Holding = Fall,
		Pressing = Move,
		Moving = Fade,
		Spawned = Interrupt,
		Clearing = Dim,
		Landed = Dim,
		Highlighted = Glow,
		Hovering = Glow,
	}

	public enum AttributeSlot
	{
		Mode, Speed, ColorCount, Locked, Weight1, Weight2, Weight3, Weight4, Weight5,
		Skin0, Skin1, Skin2, Skin3, Skin4, Skin5, Skin6, Skin7, Skin8,
		ClearSound, LandSound, MergeSound, ScoreSound, GameOverSound,
		HeaderText, FooterText, LeftLabel, RightLabel,
	}

	public enum BoardAttribute { PatternSet = 27 }
	public enum CellAttribute { Size = 3 }
	public enum CellAttribute2 { Enabled, StockOne, StockTwo, StockThree }
	public enum CellStyleAttribute { Position = 6, Scale, Angle, Anchor }
	public enum ElementAttribute { Type, UniqueId, Group, Position }
}
