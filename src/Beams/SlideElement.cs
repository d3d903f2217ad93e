/*
 * Builds a board of slots and movable pieces. A Slide holds a list of its SlideCell children and a
 * script name. Each SlideCell names the SlideElement it holds and links to other cells, and each
 * SlideElement animates between cells. Releasing a pointer on an attached, enabled element runs
 * the script named by its Caption, then asks the parent Slide to play the element toward the first
 * linked cell that has no element name. While the track plays, StyleState keyframes feed the
 * element's tint offset into its local matrix; when it stops, cell names change and the Slide
 * marks 256. On its next state update the Slide re-enables only pieces with an empty neighbour
 * and, once every cell resolves, runs the script named by ScriptName.
 */
using System;
using System.Collections.Generic;
using App.Drawing;
using Geometry;
using Links;
using Serialization;
using Elements;
using db;
using Data2;
using Animation;
using Input;
using Execution;
using Appearance;
namespace Beams
{
	/// <summary>
	/// 转盘元素节点[引擎层][可扩展]
	/// </summary>
	public class SlideElement : ScriptedWidget
	{
		///<summary>插件标识名</summary>
		public const String ElementKey="slideron.element";
		/// <summary>
		/// 所属转盘通讯组件
		/// </summary>
		protected Slide Behavior;
		/// <summary>
		/// Set in SlideCell.UpdateLinks when the element's Order equals the cell's Index, and it
		/// takes priority over every other case in ComputeStateCode.
		/// </summary>
		protected bool isPaused=false;
		protected String Caption=String.Empty;
		/// <summary>
		/// int.MinValue is the unset value that Expose restores and IsDefaultAttribute tests;
		/// IsResolved compares Order with the holding cell's Index.
		/// </summary>
		protected int Order=int.MinValue;
		/// <summary>
		/// Offset added on top of the local matrix; Zero is the default that UpdateLocalMatrix
		/// skips.
		/// </summary>
		protected Vector22 Tint2=Vector22.Zero;
		/// <summary>
		/// 动画效果
		/// </summary>
		protected SequencePlayer Connector=new SequencePlayer();
		/// <summary>
		/// Cell the element sits in, set by SlideCell.UpdateLinks and read by Slide.ConnectElement
		/// to find the links leading out of it.
		/// </summary>
		protected SlideCell ActiveCell;
		/// <summary>
		/// Target chosen by TryActivateCell; it is only acted on when the player raises Stopped, in
		/// OnBindingRefreshed.
		/// </summary>
		protected SlideCell PendingCell;
		/// <summary>
		/// Names for attribute indices 17 to 19, in the SlideElementAttribute order IsPaused, Order, Caption.
		/// </summary>
		private static readonly AttributeNameTable AttributeNames=new AttributeNameTable(new String[]{StringTable.pae(76324),StringTable.pae(76342),StringTable.pae(76356)});

		public bool GetIsPaused()
		{
			return isPaused;
		}

		public void SetIsPaused(bool value)
		{
			isPaused=value;
		}

		public int GetOrder()
		{
			return Order;
		}

		public void SetOrder(int value)
		{
			Order=value;
		}

		public String GetCaption()
		{
			return Caption;
		}

		public void SetCaption(String value)
		{
			Caption=value;
		}

		public Vector22 GetTint4()
		{
			return Tint2;
		}

		public void SetTint(Vector22 value)
		{
			// Marks 128 only on a real change, so feeding the same offset on every animation tick
			// causes no extra refresh.
			if(Tint2!=value)
			{
				Tint2=value;
				MarkDirty(128U);
			}
		}
		/// <summary>
		/// 动画配置
		/// </summary>
		public AnimationTrack GetBinding2()
		{
			return Connector.Track();
		}

		public void SetBinding(AnimationTrack value)
		{
			Connector.Track(value);
		}

		public SlideCell GetActiveCell()
		{
			return ActiveCell;
		}

		public void SetActiveCell(SlideCell value)
		{
			ActiveCell=value;
		}

		public override String GetTypeName()
		{
			return StringTable.pae(76288);
		}

		public override void Dispose()
		{
			base.Dispose();
			Connector.ClearState();
		}

		public override void Expose()
		{
			base.Expose();
			LockedFlag.Base=false;
			SelectableFlag.Base=false;
			SetIsPaused(false);
			SetOrder(int.MinValue);
			SetCaption(String.Empty);
			Connector.Reset();
			// Handlers are attached after Reset on each Expose: Changed drives the tint offset and
			// Stopped commits the move to the pending cell.
			Connector.Changed+=OnBindingChanged;
			Connector.Stopped+=OnBindingRefreshed;
		}
		public override ICopyable Copy(ICopyable source)
		{
			SlideElement other=source as SlideElement;
			if(other!=null)
			{
				SetIsPaused(other.GetIsPaused());
				SetOrder(other.Order);
				SetCaption(other.GetCaption());
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new SlideElement().Copy(this);
		}

		protected override void OnUpdate(float deltaTime)
		{
			base.OnUpdate(deltaTime);
			// Advances the animation player by the frame time; the player's events are handled by
			// OnBindingChanged and OnBindingRefreshed.
			Connector.Advance(deltaTime);
		}

		protected override void OnStateUpdate()
		{
			UpdateWorldState();
			RefreshGeometry();
			UpdateTransformedShape();
			RefreshFlags();
			RefreshFromSources();
		}

		protected override void UpdateLocalMatrix()
		{
			base.UpdateLocalMatrix();
			// A zero offset skips the translate; e.g. a tint of (12,0) shifts the element 12 units
			// along X after the base matrix is built.
			if(Tint2!=Vector22.Zero)
			{
				LocalMatrix.Translate(Tint2);
			}
		}

		public override void OnAttached(SceneObject parent)
		{
			base.OnAttached(parent);
			// Attach, detach, engage and disengage all mark 2048, which lies inside the 2064 mask
			// tested by RefreshFlags, so the state code is recomputed.
			MarkDirty(2048U);
		}

		public override void OnDetached(SceneObject parent)
		{
			base.OnDetached(parent);
			MarkDirty(2048U);
		}

		public override void OnEngaged(PointerEvent pointer,Vector22 position)
		{
			base.OnEngaged(pointer,position);
			MarkDirty(2048U);
		}

		public override void OnDisengaged(PointerEvent pointer,Vector22 position)
		{
			base.OnDisengaged(pointer,position);
			MarkDirty(2048U);
			// The script and the move only run if the element is still attached and enabled at
			// release.
			if(IsAttached&&WorldEnabled)
			{
				InvokeScript();
			}
		}

		protected virtual uint ComputeStateCode()
		{
			// Order of checks decides ties: a paused, disabled element returns 2, not 3; an
			// unpaused, enabled, attached element returns 1; anything else returns 0.
			if(isPaused)
			{
				return 2U;
			}
			else if(!WorldEnabled)
			{
				return 3U;
			}
			else if(IsAttached)
			{
				return 1U;
			}
			return 0U;
		}

		public override int GetAttributeIndex(String name)
		{
			// A name at table position 1 maps to 18; names not in the table fall through to the
			// base class.
			int index=AttributeNames.IndexOf(name);
			if(index>=0)
			{
				return (int)index+17;
			}
			return base.GetAttributeIndex(name);
		}

		public override String GetAttributeName(int index)
		{
			if(index>=17&&index<17+3)
			{
				return AttributeNames.GetName(index-17);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			// 17 inherited indices plus the three added here.
			return 20;
		}

		public override bool SetAttribute(int index,AttributeReader reader)
		{
			// Any index outside the three cases here falls through to the base reader.
			SlideElementAttribute attribute=(SlideElementAttribute)index;
			switch(attribute)
			{
			case SlideElementAttribute.IsPaused:
			{
				SetIsPaused(ReaderExtensions.ReadBool(reader));
				return true;
			}
			case SlideElementAttribute.Order:
			{
				SetOrder(ReaderExtensions.ReadInt32(reader));
				return true;
			}
			case SlideElementAttribute.Caption:
			{
				SetCaption(ReaderExtensions.ReadString(reader));
				return true;
			}
			}
			return base.SetAttribute(index,reader);
		}

		public override bool GetAttribute(int index,AttributeWriter writer)
		{
			SlideElementAttribute attribute=(SlideElementAttribute)index;
			switch(attribute)
			{
			case SlideElementAttribute.IsPaused:
			{
				writer.Write(GetIsPaused());
				return true;
			}
			case SlideElementAttribute.Order:
			{
				writer.Write(Order);
				return true;
			}
			case SlideElementAttribute.Caption:
			{
				writer.Write(Caption);
				return true;
			}
			}
			return base.GetAttribute(index,writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			SlideElementAttribute attribute=(SlideElementAttribute)index;
			// Default means equal to what Expose sets: not paused, Order int.MinValue, null or
			// empty Caption, and Locked and Selectable off.
			switch(attribute)
			{
			case SlideElementAttribute.IsPaused:
			{
				return !isPaused;
			}
			case SlideElementAttribute.Order:
			{
				return Order==int.MinValue;
			}
			case SlideElementAttribute.Caption:
			{
				return String.IsNullOrEmpty(Caption);
			}
			default:
			{
				switch((AttributeKind)index)
				{
				case AttributeKind.Locked:
				{
					return !LockedFlag.Base;
				}
				case AttributeKind.Selectable:
				{
					return !SelectableFlag.Base;
				}
				default:
				{
					return base.IsDefaultAttribute(index);
				}
				}
			}
			}
		}

		protected void RefreshFlags()
		{
			// 2064 is 2048 plus 16; the state code is written to the item index only when one of
			// those flags is dirty.
			if(IsDirty(2064U))
			{
				SetItemIndex(ComputeStateCode());
			}
		}

		protected void InvokeScript()
		{
			// The script runs before the parent Slide is asked to start a move; an element whose
			// parent is not a Slide only runs its script.
			ScriptHost.RunScript(this,Caption,new object[0]);
			Slide slide=GetParent() as Slide;
			if(slide!=null)
			{
				slide.ConnectElement(this);
			}
		}

		public bool TryActivateCell(SlideCell cell)
		{
			// A null cell is refused without touching PendingCell or the player.
			if(cell==null)
			{
				return false;
			}
			PendingCell=cell;
			// Returns what PlayForward reports; the move itself is committed later in
			// OnBindingRefreshed.
			return Connector.PlayForward();
		}

		protected void OnBindingChanged(SequencePlayer player)
		{
			// Keys that are not StyleState leave the tint unchanged.
			StyleState state=Connector.CurrentKey() as StyleState;
			if(state!=null)
			{
				SetTint(state.GetValue());
			}
		}

		protected void OnBindingRefreshed(SequencePlayer player)
		{
			// The old cell is emptied before the pending one is set, and the parent Slide is then
			// asked to mark 256 so its next UpdateScript re-checks occupancy and resolution.
			if(ActiveCell!=null)
			{
				ActiveCell.SetElementName(String.Empty);
			}
			if(PendingCell!=null)
			{
				PendingCell.SetElementName(key);
			}
			Slide slide=GetParent() as Slide;
			if(slide!=null)
			{
				slide.RequestRefresh(this);
			}
		}
	}

	/// <summary>
	/// 转盘元素通讯组件[可扩展]
	/// </summary>
	public class SlideCell : SchematicElement
	{
		///<summary>插件标识名</summary>
		public const String CellKey="slideron.cell";
		/// <summary>
		/// Links to other cells; ConnectElement and UpdateCellOccupancy walk them in order and stop
		/// at the first target with no element name.
		/// </summary>
		protected ChildList<SlideCell,NeuronList> Connections=new ChildList<SlideCell,NeuronList>(256U);
		/// <summary>
		/// 关联对象
		/// </summary>
		protected SlideElement Element;
		/// <summary>
		/// 关联对象名称
		/// </summary>
		protected String ElementName=String.Empty;
		/// <summary>
		/// 关联对象索引
		/// </summary>
		protected int Index=int.MinValue;
		/// <summary>
		/// Names for attribute indices 10 and 11, in the SlideCellAttribute order ElementName, Index.
		/// </summary>
		private static readonly AttributeNameTable AttributeNames=new AttributeNameTable(new String[]{StringTable.pae(76424),StringTable.pae(76442)});

		public ChildList<SlideCell,NeuronList> GetConnections()
		{
			return Connections;
		}
		/// <summary>
		/// 关联对象
		/// </summary>
		public SlideElement GetElement()
		{
			return Element;
		}

		public void SetElement(SlideElement value)
		{
			Element=value;
		}
		/// <summary>
		/// 关联对象名称
		/// </summary>
		public String GetElementName()
		{
			return ElementName;
		}

		public void SetElementName(String value)
		{
			if(ElementName!=value)
			{
				ElementName=value;
				// 257 is 256 plus 1: flag 256 makes UpdateLinks re-own the connections, and the
				// 257 mask also makes it re-resolve the element.
				MarkDirty(257U);
			}
		}
		/// <summary>
		/// 关联对象索引
		/// </summary>
		public int GetIndex()
		{
			return Index;
		}

		public void SetIndex(int value)
		{
			Index=value;
		}

		public bool HasNoElementName()
		{
			// Null and empty count the same; an empty cell is what ConnectElement and
			// UpdateCellOccupancy look for.
			return String.IsNullOrEmpty(ElementName);
		}
		/// <summary>
		/// 关联数据是否有效
		/// </summary>
		public bool IsResolved()
		{
			// Resolved means empty with no element, or holding a named element whose Order equals
			// Index; e.g. Index 3 with an element of Order 3 passes, Order 4 fails, and a name
			// whose search found nothing fails.
			return (Element==null&&String.IsNullOrEmpty(ElementName))||
				   (Element!=null&&!String.IsNullOrEmpty(ElementName)&&Element.GetOrder()==Index);
		}

		public override String GetTypeName()
		{
			return StringTable.pae(76394);
		}

		public override void Dispose()
		{
			base.Dispose();
			Element=null;
		}

		public override void Expose()
		{
			Add(Connections);
			base.Expose();
			SelfVisibleFlag.Base=false;
			WorldEnabled=false;
			SetElementName(String.Empty);
			SetIndex(int.MinValue);
		}
		public override ICopyable Copy(ICopyable source)
		{
			SlideCell other=source as SlideCell;
			if(other!=null)
			{
				SetElementName(other.ElementName);
				SetIndex(other.Index);
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new SlideCell().Copy(this);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			// Base state update runs first, then the link step.
			UpdateLinks();
		}

		public override int GetAttributeIndex(String name)
		{
			int index=AttributeNames.IndexOf(name);
			if(index>=0)
			{
				return (int)index+10;
			}
			return base.GetAttributeIndex(name);
		}

		public override String GetAttributeName(int index)
		{
			if(index>=10&&index<10+2)
			{
				return AttributeNames.GetName(index-10);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			// 10 inherited indices plus ElementName and Index.
			return 12;
		}

		public override bool SetAttribute(int index,AttributeReader reader)
		{
			SlideCellAttribute attribute=(SlideCellAttribute)index;
			switch(attribute)
			{
			case SlideCellAttribute.ElementName:
			{
				SetElementName(ReaderExtensions.ReadString(reader));
				return true;
			}
			case SlideCellAttribute.Index:
			{
				// Index is assigned directly, so reading it marks nothing dirty, unlike
				// ElementName.
				Index=ReaderExtensions.ReadInt32(reader);
				return true;
			}
			}
			return base.SetAttribute(index,reader);
		}

		public override bool GetAttribute(int index,AttributeWriter writer)
		{
			SlideCellAttribute attribute=(SlideCellAttribute)index;
			switch(attribute)
			{
			case SlideCellAttribute.ElementName:
			{
				writer.Write(ElementName);
				return true;
			}
			case SlideCellAttribute.Index:
			{
				writer.Write(Index);
				return true;
			}
			}
			return base.GetAttribute(index,writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			SlideCellAttribute attribute=(SlideCellAttribute)index;
			switch(attribute)
			{
			case SlideCellAttribute.ElementName:
			{
				return String.IsNullOrEmpty(ElementName);
			}
			case SlideCellAttribute.Index:
			{
				return Index==int.MinValue;
			}
			default:
			{
				AttributeKind kind=(AttributeKind)index;
				switch(kind)
				{
				case AttributeKind.Visible:
				{
					// Visible counts as default when the cell's own visibility is off, as Expose
					// sets it.
					return !SelfVisibleFlag.Base;
				}
				default:
				{
					return base.IsDefaultAttribute(index);
				}
				}
			}
			}
		}

		public bool IsLinkedToElement()
		{
			// Linked means both sides are empty, or the held element's key equals ElementName; any
			// mismatch makes UpdateLinks search again.
			return (Element==null&&String.IsNullOrEmpty(ElementName))||
				   (Element!=null&&Element.GetKey()==ElementName);
		}

		protected void UpdateLinks()
		{
			if(IsDirty(256U))
			{
				// A parent that is not a SceneObject is skipped, leaving the link owners as they
				// were.
				SceneObject parent=GetParent() as SceneObject;
				if(parent!=null)
				{
					Connections.SetOwnerOnItems(parent);
				}
			}
			if(IsDirty(257U)&&!IsLinkedToElement())
			{
				// Searches the parent's descendants by ElementName; a failed search leaves Element
				// null, which IsResolved rejects while a name is set.
				Element=GetParent().FindDescendantByName<SlideElement>(ElementName);
				if(Element!=null)
				{
					// The found element is stopped and snapped to this cell: origin copied, tint,
					// shift and angle zeroed, paused when its Order equals Index, and this cell
					// made its active cell.
					Element.Halt();
					Element.SetOrigin(Origin);
					Element.SetTint(Vector22.Zero);
					Element.SetShift(Vector22.Zero);
					Element.SetAngle(0f);
					Element.SetIsPaused(Element.GetOrder()==Index);
					Element.SetActiveCell(this);
					Element.ForEachChild();
				}
			}
		}
	}

	/// <summary>
	/// 转盘通讯组件[可扩展]
	/// </summary>
	public class Slide : SchematicElement,IScriptable
	{
		///<summary>插件标识名</summary>
		public const String SlideKey="slideron";
		/// <summary>
		/// 逻辑交互组件
		/// </summary>
		protected Model.ScriptContainer ScriptHost=new Model.ScriptContainer();
		/// <summary>
		/// Filled only by RebuildCells from the children visited by ForEachChild that are
		/// SlideCell; other children are skipped.
		/// </summary>
		protected List<SlideCell> Cells=new List<SlideCell>();
		protected String ScriptName=String.Empty;
		private static readonly AttributeNameTable AttributeNames=new AttributeNameTable(new String[]{StringTable.pae(76476)});

		public Model.ScriptContainer ScriptModule
		{
			get
			{
				return ScriptHost;
			}
		}
		/// <summary>
		/// 转盘执行参数
		/// </summary>
		public String GetScriptName()
		{
			return ScriptName;
		}
	
		public void SetScriptName(String value)
		{
			ScriptName=value;
		}

		public override String GetTypeName()
		{
			return StringTable.pae(76456);
		}

		public override void Dispose()
		{
			base.Dispose();
			Cells.Clear();
		}

		public override void Expose()
		{
			Add(ScriptHost);
			base.Expose();
			SetScriptName(String.Empty);
		}
		public override ICopyable Copy(ICopyable source)
		{
			Slide other=source as Slide;
			if(other!=null)
			{
				SetScriptName(other.ScriptName);
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new Slide().Copy(this);
		}

		/// <summary>
		/// 当节点被添加到父节点时被调用
		/// </summary>
		public override void OnAddedToParent()
		{
			base.OnAddedToParent();
			// Cells are rebuilt on joining a parent, and 256 is marked so the next state update
			// runs UpdateScript.
			RebuildCells();
			MarkDirty(256U);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			UpdateScript();
		}

		public override int GetAttributeIndex(String name)
		{
			int index=AttributeNames.IndexOf(name);
			if(index>=0)
			{
				return (int)index+10;
			}
			return base.GetAttributeIndex(name);
		}

		public override String GetAttributeName(int index)
		{
			if(index>=10&&index<10+1)
			{
				return AttributeNames.GetName(index-10);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			// 10 inherited indices plus ScriptName.
			return 11;
		}

		public override bool SetAttribute(int index,AttributeReader reader)
		{
			SlideAttribute attribute=(SlideAttribute)index;
			switch(attribute)
			{
			case SlideAttribute.ScriptName:
			{
				// Assigned directly, so loading the script name does not mark the Slide dirty.
				ScriptName=ReaderExtensions.ReadString(reader);
				return true;
			}
			}
			return base.SetAttribute(index,reader);
		}

		public override bool GetAttribute(int index,AttributeWriter writer)
		{
			SlideAttribute attribute=(SlideAttribute)index;
			switch(attribute)
			{
			case SlideAttribute.ScriptName:
			{
				writer.Write(ScriptName);
				return true;
			}
			}
			return base.GetAttribute(index,writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			SlideAttribute attribute=(SlideAttribute)index;
			switch(attribute)
			{
			case SlideAttribute.ScriptName:
			{
				return String.IsNullOrEmpty(ScriptName);
			}
			}
			return base.IsDefaultAttribute(index);
		}

		protected void RebuildCells()
		{
			Cells.Clear();
			ForEachChild(CollectCell);
		}

		protected void UpdateScript()
		{
			if(IsDirty(256U))
			{
				// Occupancy is updated before the resolution check, and the script runs only when
				// every cell resolves; with no cells the check passes and the script runs.
				UpdateCellOccupancy();
				if(AllCellsResolved())
				{
					ScriptHost.RunScript(this,ScriptName,new object[0]);
				}
			}
		}

		public void ConnectElement(SlideElement element)
		{
			// Elements not placed in a cell are ignored.
			SlideCell cell=element.GetActiveCell();
			if(cell==null)
			{
				return;
			}
			foreach(NeuronList link in cell.GetConnections())
			{
				SlideCell target=link.LinkedEntity();
				// Only the first link that leads to an empty cell is used; its template becomes
				// the element's track before playback starts.
				if(target!=null&&target.HasNoElementName())
				{
					element.SetBinding(link.GetTemplate());
					element.TryActivateCell(target);
					break;
				}
			}
		}

		public void RequestRefresh(SlideElement element)
		{
			// The element argument is not consulted; any call just marks 256.
			MarkDirty(256U);
		}
		/// <summary>
		/// 当前转盘配置是否完整
		/// </summary>
		public bool AllCellsResolved()
		{
			foreach(SlideCell cell in Cells)
			{
				// Each cell is refreshed before it is tested, and the loop returns at the first
				// unresolved cell, so later cells are not refreshed in that pass.
				cell.UpdateState();
				if(!cell.IsResolved())
				{
					return false;
				}
			}
			return true;
		}

		public void UpdateCellOccupancy()
		{
			foreach(SlideCell cell in Cells)
			{
				cell.UpdateState();
				if(cell.GetElement()!=null)
				{
					// The held element's enabled override is set false, then true if at least one
					// linked cell is empty; e.g. a piece whose only neighbour is occupied stays
					// false.
					cell.GetElement().SetEnabledOverride(false);
					foreach(NeuronList link in cell.GetConnections())
					{
						SlideCell target=link.LinkedEntity();
						if(target!=null&&target.HasNoElementName())
						{
							cell.GetElement().SetEnabledOverride(true);
							break;
						}
					}
				}
			}
		}

		private void CollectCell(SceneNode node)
		{
			SlideCell cell=node as SlideCell;
			if(cell!=null)
			{
				Cells.Add(cell);
			}
		}
	}
}
namespace Appearance
{
	/// <summary>
	/// 转盘元素动画[可扩展]
	/// </summary>
	public class StyleState : Keyframe
	{
		/// <summary>
		/// Offset carried by this keyframe; OnBindingChanged copies the current key's value into
		/// the element's tint.
		/// </summary>
		protected Vector22 Value=Vector22.Zero;
		private static readonly AttributeNameTable AttributeNames=new AttributeNameTable(new String[]{StringTable.pae(76508)});

		public Vector22 GetValue()
		{
			return Value;
		}

		public void SetValue(Vector22 value)
		{
			Value=value;
		}

		public override void Expose()
		{
			base.Expose();
			Value=Vector22.Zero;
		}
		public override ICopyable Copy(ICopyable source)
		{
			StyleState other=source as StyleState;
			if(other!=null)
			{
				Value=other.GetValue();
			}
			return base.Copy(source);
		}
		public override ICopyable Clone()
		{
			return new StyleState().Copy(this);
		}

		public override bool Lerp(Keyframe from,Keyframe to,float amount)
		{
			StyleState start=from as StyleState;
			StyleState end=to as StyleState;
			if(start!=null&&end!=null)
			{
				// Interpolates only when both ends are StyleState; e.g. from (0,0) to (10,4) at
				// 0.5 gives (5,2). Otherwise Value is left as is, and the base result is returned
				// either way.
				Vector22.Lerp(out Value,ref start.Value,ref end.Value,amount);
			}
			return base.Lerp(from,to,amount);
		}

		public override int GetAttributeIndex(String name)
		{
			int index=AttributeNames.IndexOf(name);
			if(index>=0)
			{
				return (int)index+6;
			}
			return base.GetAttributeIndex(name);
		}

		public override String GetAttributeName(int index)
		{
			if(index>=6&&index<6+1)
			{
				return AttributeNames.GetName(index-6);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			// 6 inherited indices plus Value.
			return 7;
		}

		public override bool SetAttribute(int index,AttributeReader reader)
		{
			StyleStateAttribute attribute=(StyleStateAttribute)index;
			switch(attribute)
			{
			case StyleStateAttribute.Value:
			{
				Value=Vector22.Read(reader);
				return true;
			}
			}
			return base.SetAttribute(index,reader);
		}

		public override bool GetAttribute(int index,AttributeWriter writer)
		{
			StyleStateAttribute attribute=(StyleStateAttribute)index;
			switch(attribute)
			{
			case StyleStateAttribute.Value:
			{
				Vector22.Write(writer,Value);
				return true;
			}
			}
			return base.GetAttribute(index,writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			StyleStateAttribute attribute=(StyleStateAttribute)index;
			switch(attribute)
			{
			case StyleStateAttribute.Value:
			{
				return Value==Vector22.Zero;
			}
			}
			return base.IsDefaultAttribute(index);
		}
	}
}
