namespace Beams
{
	// Attribute indices of the Beams scene objects: each class numbers its name table from its
	// own offset (see its GetAttributeIndex), in the order of the table.
	public enum BeamBlockAttribute { Enabled = 11, EnterFunction, ExitFunction }
	public enum BeamSourceAttribute { Direction = 14, MaxBounces }
	public enum CellGridAttribute { MaterialName = 10, Frame, OnPressAction, OnReleaseAction }
	public enum CollisionMaskAttribute { OnEnter = 10, OnExit, OnHit }
	public enum ConveyorAnchorAttribute { Pressed = 17, Order }
	public enum ConveyorBeltAttribute { StartAnchor = 10, AnchorName, StepCount, OnComplete, OnPartial, OnSelect, OnStep }
	public enum GearAttribute { radius = 10, isDriver, axisName, isFixed, homePosition, onEngaged, onReleased, onStarted, onStopped, onMeshed, onUnmeshed }
	public enum GearBoxAttribute { bounds = 10, anchorName }
	public enum GearBindingAttribute { Axis = 10 }
	public enum LeverAttribute { groupKey = 10, hintTarget, pressScript }
	public enum MazeAttribute { ActivationScript = 10, Speed, FirstHandler, SecondHandler }
	public enum NeuroNetAttribute { Script = 10, Last }
	public enum NeuronAttribute { NeuronValue = 17, ModuleName, Last }
	public enum NeuronLinkAttribute { Kind = 17, Flipped }
	public enum PuzzleBoardAttribute { Base = 10, Descriptor, GridCountX, GridCountY, Arranged, ColourFillCenter, ColourFillBorder, Border, EventArranged, EventCheckBefore, EventCheckAfter, EventCheckValid }
	public enum PuzzleElementAttribute { Base = 9, QuadUI, PosUI, Transparent }
	public enum RotatorAttribute { StageName = 10, Last }
	public enum RotatorCellAttribute { ModuleName = 10, Step, Last }
	public enum RotatorElementAttribute { Step = 10, Last }
	public enum RotatorHandleAttribute { Circular = 10, Last }
	public enum MazeSliderAttribute { Range = 17, Position }
	public enum SummandAttribute { Value = 22 }
	public enum SummerAttribute { Event = 18 }
	public enum SwapTriggerAttribute { TargetFrame = 10, Enabled, StartScript, StopScript, HitScript, SwapScript }
	public enum ValveAttribute { Open = 9, OpenAction, CloseAction }
	public enum ValveStatesAttribute { States = 8 }
	/// <summary>SlideElement's attributes.</summary>
	public enum SlideElementAttribute { IsPaused = 17, Order, Caption }
	/// <summary>SlideCell's attributes.</summary>
	public enum SlideCellAttribute { ElementName = 10, Index }
	/// <summary>Slide's attributes.</summary>
	public enum SlideAttribute { ScriptName = 10 }
	/// <summary>SpotLight's attributes.</summary>
	public enum SpotLightAttribute { OverlayImageName = 9, BaseImageName, IsVisible }

	/// <summary>
	/// Kind of a neuron link: a neutral link passes the signal both ways; an excitatory or
	/// inhibitory one blocks the signal entering from its own side (phase 0 or 1).
	/// </summary>
	public enum NeuronKind : short
	{
		Neutral,
		Excitatory,
		Inhibitory,
		Both = Neutral,
		Phase0 = Excitatory,
		Phase1 = Inhibitory,
	}
}
