/*
 * Connects valves into a network through ValveLink children and decides for each valve whether it
 * is powered, which means an open valve can be reached from it through links that are active in
 * both directions. A change of power marks the linked valves dirty and runs OpenAction or
 * CloseAction, so a change spreads one hop per state update. Link activity is stored in
 * ValveStates keyframes by WriteState and restored in OnHostFinished.
 */
namespace Beams
{
	using System;
	using System.Collections.Generic;
	using db;
	using Links;
	using Connections;
	using Animation;
	using Serialization;
	using App.Drawing;
	using Elements;
	using Data2;
	using Enumerators;
	using Execution;
	using Model;
	
	public class Valve : SceneObject, IScriptable
	{
		public const string ValveName = "valve";
		
		protected ScriptContainer ScriptModuleObject = new ScriptContainer();
		protected ChildList<Valve, ValveLink> Links = new ChildList<Valve, ValveLink>(128u);
		protected bool Powered;
		protected bool Open;
		protected string OpenAction = string.Empty;
		protected string CloseAction = string.Empty;
		/// <summary>
		/// Shared scratch list for FindPoweredSource; RecomputePowered clears it before each search
		/// so valves are not visited twice and cycles end.
		/// </summary>
		protected List<Valve> visited = new List<Valve>();
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(76586), StringTable.pae(76602), StringTable.pae(76636) });
		
		public Valve()
		{
		}
		
		public ScriptContainer ScriptModule
		{
			get
			{
				return ScriptModuleObject;
			}
		}
		
		public ChildList<Valve, ValveLink> GetLinks()
		{
			return Links;
		}
		
		public bool GetOpen()
		{
			return Open;
		}
		
		public void SetOpen(bool a)
		{
			Open = a;
		}
		
		public string GetOpenAction()
		{
			return OpenAction;
		}
		
		public void SetOpenAction(string a)
		{
			OpenAction = a;
		}
		
		public string GetCloseAction()
		{
			return CloseAction;
		}
		
		public void SetCloseAction(string a)
		{
			CloseAction = a;
		}
		
		public override string GetTypeName()
		{
			return StringTable.pae(76572);
		}
		
		public override void Dispose()
		{
			base.Dispose();
			visited.Clear();
		}
		
		public override void Expose()
		{
			// The children are registered before the base Expose runs, unlike the usual base-first
			// order.
			this.Add(ScriptModuleObject);
			this.Add(Links);
			base.Expose();
			LockedFlag.Base = SelectableFlag.Base = false;
			Powered = false;
			SetOpen(false);
			SetOpenAction(string.Empty);
			SetCloseAction(string.Empty);
			// Bit 128 makes the next ProcessDirty assign the root scene object as owner of the
			// links.
			MarkDirty(128u);
		}
		
		public override ICopyable Copy(ICopyable a)
		{
			Valve srcBase = a as Valve;
			if (srcBase != null)
			{
				SetOpen(srcBase.GetOpen());
				SetOpenAction(srcBase.OpenAction);
				SetCloseAction(srcBase.CloseAction);
			}
			return base.Copy(a);
		}
		
		public override ICopyable Clone()
		{
			return new Valve().Copy(this);
		}
		
		public override AnimationTrack CreateState()
		{
			return new TypedAnimationTrack<ValveStates>();
		}
		
		public override void ApplyState(Keyframe a)
		{
			base.ApplyState(a);
		}
		
		public override void WriteState(Keyframe a)
		{
			ValveStates states = a as ValveStates;
			if (states != null)
			{
				// Only the first min(stored states, links) links are recorded; for example, 3
				// stored states and 5 links record links 0 to 2.
				for (int i = Math.Min(states.GetStates().Count, Links.Count), j = 0; j < i; j++)
				{
					states.GetStates()[j] = Links.ItemAt(j).GetActive() ? (byte)1 : (byte)0;
				}
			}
			base.WriteState(a);
		}
		
		public override void OnAddedToParent()
		{
			// Bit 256 forces a recomputation of power once the valve sits under a parent.
			MarkDirty(256u);
			base.OnAddedToParent();
		}
		
		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			ProcessDirty();
		}
		
		/// <summary>
		/// Link states are restored from the current keyframe on each Finished event. Only links
		/// whose state actually changed mark their neighbours dirty, which stops unchanged keys
		/// from triggering recomputes across the whole network.
		/// </summary>
		protected override void OnHostFinished(SequencePlayer a)
		{
			base.OnHostFinished(a);
			bool flag = false;
			ValveStates states = Director.CurrentKey() as ValveStates;
			if (states != null)
			{
				for (int i = Math.Min(states.GetStates().Count, Links.Count), j = 0; j < i; j++)
				{
					ValveLink g = Links.ItemAt(j);
					bool flag2 = states.GetStates()[j] != 0;
					if (g.GetActive() != flag2)
					{
						flag = true;
						g.SetActive(flag2);
						if (g.LinkedEntity() != null)
						{
							g.LinkedEntity().MarkDirty(256u);
						}
					}
				}
				if (flag)
				{
					// Marking itself dirty makes the next state update recompute this valve's own
					// power from the restored links.
					MarkDirty(256u);
				}
			}
		}
		
		public override int GetAttributeIndex(string a)
		{
			int num = AttributeNames.IndexOf(a);
			if (num >= 0)
			{
				// The three local names take indices 9 to 11, one lower than the base used by the
				// grid and gear types.
				return num + 9;
			}
			return base.GetAttributeIndex(a);
		}
		
		public override string GetAttributeName(int a)
		{
			if (a >= 9 && a < 12)
			{
				return AttributeNames.GetName(a - 9);
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			return 12;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			switch ((ValveAttribute)a)
			{
				case ValveAttribute.Open:
					// Open is assigned without raising bit 256, so power is only recomputed when
					// something else marks the valve dirty.
					Open = ReaderExtensions.ReadBool(b);
					return true;
				case ValveAttribute.OpenAction:
					OpenAction = ReaderExtensions.ReadString(b);
					return true;
				case ValveAttribute.CloseAction:
					CloseAction = ReaderExtensions.ReadString(b);
					return true;
				default:
					return base.SetAttribute(a, b);
			}
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			switch ((ValveAttribute)a)
			{
				case ValveAttribute.Open:
					b.Write(Open);
					return true;
				case ValveAttribute.OpenAction:
					b.Write(OpenAction);
					return true;
				case ValveAttribute.CloseAction:
					b.Write(CloseAction);
					return true;
				default:
					return base.GetAttribute(a, b);
			}
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			switch ((ValveAttribute)a)
			{
				case ValveAttribute.Open:
					return !Open;
				case ValveAttribute.OpenAction:
					return string.IsNullOrEmpty(OpenAction);
				case ValveAttribute.CloseAction:
					return string.IsNullOrEmpty(CloseAction);
				default:
					switch ((AttributeKind)a)
					{
						case AttributeKind.Locked:
							return !LockedFlag.Base;
						case AttributeKind.Selectable:
							return !SelectableFlag.Base;
						default:
							return base.IsDefaultAttribute(a);
					}
			}
		}
		
		public void MarkLinkedValvesDirty()
		{
			for (int i = Links.Count, j = 0; j < i; j++)
			{
				ValveLink g = Links.ItemAt(j);
				if (g.LinkedEntity() != null)
				{
					g.LinkedEntity().MarkDirty(256u);
				}
			}
		}
		
		protected void ProcessDirty()
		{
			if (IsDirty(128u))
			{
				SceneObject pc = Root as SceneObject;
				if (pc != null)
				{
					Links.SetOwnerOnItems(pc);
				}
			}
			if (IsDirty(256u))
			{
				RecomputePowered();
			}
		}
		
		protected void RecomputePowered()
		{
			visited.Clear();
			// Power is only rechecked; scripts and neighbour updates follow only when the result
			// differs from the stored value.
			bool flag = FindPoweredSource(this) != null;
			if (Powered != flag)
			{
				Powered = flag;
				MarkLinkedValvesDirty();
				// Runs OpenAction when the valve becomes powered and CloseAction when it loses
				// power.
				ScriptModuleObject.RunScript(this, Powered ? OpenAction : CloseAction, new object[0]);
			}
		}
		
		protected Valve FindPoweredSource(Valve a)
		{
			// An open valve is its own source, so a valve that is itself open is always powered.
			if (a.GetOpen())
			{
				return a;
			}
			visited.Add(a);
			Valve result = null;
			for (int i = a.GetLinks().Count, j = 0; j < i; j++)
			{
				ValveLink link = a.GetLinks().ItemAt(j);
				Valve other = link.LinkedEntity();
				// A link counts only when it is active, leads to a valve and that valve has not
				// been visited yet.
				if (link.GetActive() && other != null && visited.IndexOf(other) < 0)
				{
					// The link back from the other valve is found by this valve's key and must
					// also be active. For example, B reaches open valve A only if B's link to A
					// and A's link named with B's key are both active.
					ValveLink g = other.GetLinks().FindItemByName(a.GetKey());
					if (g != null && g.GetActive())
					{
						result = FindPoweredSource(other);
						if (result != null)
						{
							break;
						}
					}
				}
			}
			return result;
		}
	}
}
