namespace App.Drawing
{
	using Vector22 = global::Geometry.Vector22;
	using PointerEvent = global::Input.PointerEvent;

	public delegate void ChangeHandler(SceneObject sender);
	public delegate void ObjectChangeHandler(SceneObject sender, SceneObject other);
	public delegate void ObjectPointHandler(SceneObject sender, Vector22 point);
	public delegate void HitHandler(SceneObject sender, PointerEvent pointerEvent, Vector22 point);
	public delegate void SteppedHandler(SceneObject sender, PointerEvent pointerEvent, Vector22 point, int step);
	public delegate void StartedHandler(Sequence sender);
	public delegate void ChangedHandler(Sequence sender, string name);
	public delegate void ItemAttachedHandler(Sequence sender, SceneObject item);
	public delegate void ItemReplacedHandler(Sequence sender, SceneObject current, SceneObject previous);
	public delegate void TriggerHandler(Portal sender, PortalEvent reason);
	public delegate void TriggerCallback(TriggerObject sender, TriggerEvent phase);
	public delegate void DragStateHandler(DragHandle sender, DragState state);
	public delegate void ButtonHandler(ButtonWidget sender, ButtonEvent kind);

	public enum PortalEvent { Default }
	public enum TriggerEvent { Changed, Arrived }

	/// <summary>
	/// ButtonWidget raises Hold on every update while held and Click on release; forms close on jco.
	/// </summary>
	public enum ButtonEvent { Click, Hold, jco = Click }

	/// <summary>
	/// DragHandle.OnDropCompleted reports a finished drop as Dragged; the forms read it as Dropped.
	/// </summary>
	public enum DragState { Pressed, Released, Dragged, Dropped = Dragged }
}
