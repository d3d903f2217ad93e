/*
 * Keeps a sorted list of keyframes and converts between time and frame numbers using a per-frame
 * duration. Add and Insert re-sort the list after every successful insert, and the binary-search
 * lookups (HasKeyAtFrame, FindKeyAtFrame, RemoveKeyAtFrame, FindKeysAround) depend on that order.
 * A single static probe key carries the frame being searched for. uint.MaxValue marks an invalid
 * frame, and the time-to-frame conversions return it. Track name, frame duration and wrap mode are
 * serialized as attribute indexes 0 to 2, and TypedAnimationTrack fixes the concrete keyframe type
 * that new keys are created as.
 */
namespace Animation
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Reflection;
	using Components;
	using Containers;
	using Serialization;
	using Data2;


	/// <summary>Resource object tween frames.</summary>
	[DefaultMember("Item")]
	public partial class AnimationTrack : TypedItemCollection<Keyframe>, ICopyable, IAttributed, IKeyedCollection, IContainer, IChildNode, IResettable, IDisposable, IEnumerable
	{
		// Constant
		public const string AnimationName = "animation";

		// Attributes
		protected object parentObject; // parent
		protected string trackName; // 动画gameobject名字
		protected Distance frameDuration; // 每帧时长
		protected TrackMode wrapMode; // 运行模式

		#region 写死表
		/// <summary>
		/// Names for attribute indexes 0, 1 and 2 in that order; GetAttributeIndex and
		/// GetAttributeName translate through this table.
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new string[]
		{
			db.StringTable.Get(45766),
			db.StringTable.Get(45778),
			db.StringTable.Get(45794)
		});
		#endregion

		public AnimationTrack() : this(AnimationName)
		{
		}

		/// <summary>Constructor.</summary>
		public AnimationTrack(string name) : base(name)
		{
			trackName= db.StringTable.Get(45632);
			frameDuration= defaultFrameDuration;
			// Expose is virtual, so a subclass override runs here before the subclass constructor
			// body. It resets the fields and adds a key at frame 0, so a new track starts with one
			// key whenever allocation succeeds.
			Expose();
		}
		ICopyable IChildNode.Parent
		{
			get { return  parentObject as ICopyable; }
			set {  parentObject = value; }
		}
		public object GetParent()
		{
			return  parentObject;
		}
		public void SetParent(object parent)
		{
			parentObject= parent;
		}
		public string GetTrackName()
	 {
			return  trackName; }
		public void SetTrackName(string name)
	 {
			 trackName= name; }
		public TrackMode GetWrapMode()
		{
			 return  wrapMode;
		}
		public void SetWrapMode(TrackMode mode)
		{
			 wrapMode= mode;
		}

		public Keyframe GetKeyByFrame(uint frm)
		{
			return  GetKeyAtFrame(frm);
		}
		/// <summary>
		/// Copies frame's contents into the key already at frm; when there is no key at that frame,
		/// nothing is added or changed.
		/// </summary>
		public void SetKeyByFrame(uint frm, Keyframe frame)
		{
			Keyframe frame2= GetKeyAtFrame(frm);
			if (frame2 != null)
			{
				frame2.Copy(frame);
			}
		}
		/// <summary>first frame</summary>
		public Keyframe GetFirstKey()
	 {
			if (Items.Count <= 0)
		 {
				return null; }
			return Items[0];
		}
		/// <summary>last frame.</summary>
		public Keyframe GetLastKey()
	 {
			if (Items.Count <= 0)
		 {
				return null; }
			return Items[Items.Count - 1];
		}
		public Distance GetFrameDuration()
	 {
			 return  frameDuration; }
		public void SetFrameDuration(Distance duration)
	 {
			 frameDuration= duration; }
		/// <summary>
		/// Rate is the reciprocal of the per-frame duration: a duration of 0.04 gives 25, and
		/// SetFrameRate(25) stores 0.04.
		/// </summary>
		public Distance GetFrameRate()
	 {
			return Distance.One / frameDuration;
		}
		public void SetFrameRate(Distance rate)
	 {
			frameDuration= Distance.One / rate;
		}
		public void SetFps(Distance rate)
		{
			SetFrameRate(rate);
		}
		public Distance GetDuration()
		{
			if (Count == 0)
		 {
				return Distance.Zero; }
			// Length runs to the last key's frame, not one past it: a last key at frame 24 with
			// duration 0.5 gives 12.
			return (int)GetLastKey().Frame * frameDuration;
		}
		public override string ToString()
	 {
			return string.Format(db.StringTable.Get(45650), TypeName, trackName);
		}

		// virtual functions
		public virtual void Expose()
		{
			// Restores the defaults that Reset relies on; AddKeyAtFrame(0) adds nothing if a key
			// at frame 0 already exists.
			trackName= db.StringTable.Get(45718);
			frameDuration= new Distance(0, new int[]{2});
			wrapMode= default(TrackMode);
			AddKeyAtFrame(0u);
		}
		public override ICopyable Copy(ICopyable src)
		{
			// Only the track settings are copied here; the keys themselves are left to the base
			// Copy.
			AnimationTrack other= src as AnimationTrack;
			if (other != null)
			{
				SetTrackName(other.trackName);
				SetFrameDuration(other.frameDuration);
				SetWrapMode(other.wrapMode);
			}
			return base.Copy(src);
		}
		public override ICopyable Clone()
		{
			// The fresh track already holds the frame-0 key from Expose before Copy runs.
			return new AnimationTrack().Copy(this);
		}
		public override bool Add(ICopyable value)
		{
			if (!base.Add(value))
			{
				return false;
			}
			// Sorting after each successful add keeps Items ordered for the binary searches, at
			// the cost of a full sort per insertion.
			Items.Sort();
			return true;
		}
		public override bool Insert(int index, ICopyable value)
		{
			if (!base.Insert(index, value))
			{
				return false;
			}
			// The sort overrides the requested position: the key ends up wherever its order puts
			// it, whatever index was passed.
			Items.Sort();
			return true;
		}
		public override int GetAttributeIndex(string name)
		{
			int num= attributeNames.IndexOf(name);
			if (num >= 0)
			{
				return num;
			}
			// A second accepted name for the wrap-mode attribute, index 2.
			if (name == db.StringTable.Get(45736))
			{
				return 2;
			}
			return base.GetAttributeIndex(name);
		}
		public override string GetAttributeName(int idx)
		{
			if (idx >= 0 && idx < 3)
			{
				return attributeNames.GetName(idx);
			}
			return base.GetAttributeName(idx);
		}
		public override int GetAttributeCount()
		{
			return 3;
		}
		public override bool SetAttribute(int index, AttributeReader input)
		{
			switch (index)
			{
			case 0:
				SetTrackName(ReaderExtensions.ReadString(input));
				break;
			case 1:
			{
				Distance d= ReaderExtensions.ReadParsableRecord(input);
				// Values under 10 are stored unchanged and larger ones are divided by 1000, so 0.5
				// stays 0.5 while 40 becomes 0.04.
				if (d < (Distance)10)
				{
					SetFrameDuration(d);
				}
				else
				{
					SetFrameDuration(d / 1000);
				}
				return true;
			}
			case 2:
				SetWrapMode((TrackMode)ReaderExtensions.ReadInt32(input));
				return true;
			}
			return base.SetAttribute(index, input);
		}
		public override bool GetAttribute(int index, AttributeWriter output)
		{
			switch (index)
			{
			case 0:
				output.Write(trackName);
				return true;
			case 1:
				output.Write(GetFrameDuration());
				return true;
			case 2:
				output.Write((int)wrapMode);
				return true;
			default:
				return base.GetAttribute(index, output);
			}
		}
		public override bool IsDefaultAttribute(int index)
		{
			switch (index)
			{
			case 0:
				return trackName == db.StringTable.Get(45748);
			case 1:
				return frameDuration.Equals(defaultFrameDuration);
			case 2:
				return wrapMode == default(TrackMode);
			default:
				return base.IsDefaultAttribute(index);
			}
		}
		#region IKeyedCollection接口定制
		/// <summary>
		/// The collection key is the frame number as uint; every member below unboxes key with
		/// (uint), so a boxed int or any other type throws InvalidCastException.
		/// </summary>
		Type IKeyedCollection.GetKeyType()
		{
			return typeof(uint);
		}
		int IKeyedCollection.GetKeyIndex()
		{
			return 0;
		}
		bool IKeyedCollection.IsValidKey(object key)
		{
			return IsValidFrame((uint)key);
		}
		bool IKeyedCollection.ContainsKey(object key)
		{
			return HasKeyAtFrame((uint)key);
		}
		bool IKeyedCollection.RemoveKey(object key)
		{
			return RemoveKeyAtFrame((uint)key);
		}
		ICopyable IKeyedCollection.Find(object key)
		{
			return FindKeyAtFrame((uint)key);
		}
		#endregion

		/// <summary>
		/// One probe shared by every track; its Frame is set right before each binary search, and
		/// it is the only field these searches set.
		/// </summary>
		private static readonly Keyframe searchKey= new Keyframe();
		private static readonly Distance defaultFrameDuration= new Distance(0, new int[]{2});

		public void Reset()
		{
			// Dispose runs before Expose, so the defaults and the frame-0 key are applied after
			// whatever the base Dispose clears.
			Dispose();
			Expose();
		}
		public bool IsValidFrame(uint frm)
		{
			// uint.MaxValue is the one invalid frame; TimeToFrame and TimeToFrameCeiling return it
			// for a negative time or a zero frame duration.
			return frm != uint.MaxValue;
		}
		public uint TimeToFrame(Distance time)
		{
			if (time < Distance.Zero || frameDuration == Distance.Zero)
			{
				return uint.MaxValue;
			}
			// The quotient counts frames since time zero: time 1.2 with duration 0.5 gives 2.4
			// before the conversion to uint.
			return (uint)(time / frameDuration);
		}
		public uint TimeToFrameCeiling(Distance time)
		{
			if (time < Distance.Zero || frameDuration == Distance.Zero)
			{
				return uint.MaxValue;
			}
			// Adding one frame less Epsilon before dividing pushes a partial frame up to the next
			// one. When the conversion drops the fraction, 1.2 with duration 0.5 gives about 3.4,
			// so frame 3, while exactly 1.0 gives just under 3, so frame 2.
			return (uint)((time + frameDuration - Distance.Epsilon) / frameDuration);
		}
		public Distance FrameToTime(uint frm)
		{
			// Inverse of TimeToFrame: frame 3 with duration 0.5 is time 1.5.
			return frameDuration * (int)frm;
		}
		public void SortKeys()
		{
			Items.Sort();
		}
		public bool HasKeyAtFrame(uint frm)
		{
			searchKey.Frame= frm;
			// BinarySearch returns a non-negative index only on a match, and its answers are right
			// only while Items is sorted.
			return Items.BinarySearch(searchKey) >= 0;
		}
		public Keyframe FindKeyAtFrame(uint frm)
		{
			searchKey.Frame= frm;
			int num= Items.BinarySearch(searchKey);
			if (num < 0)
			{
				return null;
			}
			return Items[num];
		}
		public Keyframe GetNextKey(Keyframe frame)
		{
			// IndexOf searches the whole list for this exact key rather than by frame number; a
			// key that isn't in this track gives null.
			int num= Items.IndexOf(frame);
			if (num < 0)
			{
				return null;
			}
			num++;
			if (num >= Items.Count)
			{
				return null;
			}
			return Items[num];
		}
		public Keyframe GetPreviousKey(Keyframe frame)
		{
			int num= Items.IndexOf(frame);
			if (num < 0)
			{
				return null;
			}
			num--;
			if (num < 0)
			{
				return null;
			}
			return Items[num];
		}
		public bool AddKeyAtFrame(uint frm)
		{
			if (HasKeyAtFrame(frm))
			{
				return false;
			}
			// An empty name asks Allocate for the default key type; TypedAnimationTrack answers
			// with a new TKey, and a null result makes the add fail.
			Keyframe frame= Allocate(string.Empty) as Keyframe;
			if (frame == null)
			{
				return false;
			}
			frame.Frame= frm;
			return Add(frame);
		}
		public bool RemoveKeyAtFrame(uint frm)
		{
			searchKey.Frame= frm;
			int num= Items.BinarySearch(searchKey);
			if (num < 0)
			{
				return false;
			}
			// Removing an element keeps the others in order, so no re-sort is needed.
			Items.RemoveAt(num);
			return true;
		}
		public bool AddKeyAtFrame(uint frm, Keyframe frame)
		{
			if (HasKeyAtFrame(frm))
			{
				return false;
			}
			// The passed key's own Frame is overwritten before it is added.
			frame.Frame= frm;
			return Add(frame);
		}
		public Keyframe GetKeyAtFrame(uint frm)
		{
			return FindKeyAtFrame(frm);
		}
		public Keyframe GetKeyAtIndex(int idx)
		{
			return Items[idx];
		}
		/// <summary>find closed image frame</summary>
		public Keyframe FindKeyBefore(uint frm)
		{
			if (Items.Count == 0 || frm == uint.MaxValue)
			{
				return null;
			}
			if (Items.Count == 1)
			{
				return Items[0];
			}
			// From frm down to 0, each frame is probed with a binary search, so the cost grows
			// with the gap to the nearest earlier key; null when no key lies at or below frm.
			int num= (int)frm;
			while (num >= 0)
			{
				Keyframe key = GetKeyAtFrame((uint)num);
				if (key != null)
				{
					return key;
				}
				num--;
			}
			return null;
		}
		/// <summary>find closed image frame</summary>
		public Keyframe FindKeyAfter(uint frm)
		{
			if (Items.Count == 0 || frm == uint.MaxValue)
			{
				return null;
			}
			// Nothing lies past the last key, so the upward walk is bounded by that key's frame.
			uint frame= GetLastKey().Frame;
			if (frame < frm)
			{
				return null;
			}
			uint num= frm;
			while (num <= frame)
			{
				Keyframe key = GetKeyAtFrame(num);
				if (key != null)
				{
					return key;
				}
				num++;
			}
			return null;
		}
		public void ForEachKey<TKey>(Action<TKey> theAction)
			where TKey : Keyframe
		{
			int num= Items.Count;
			for (int i = 0; i < num; i++)
			{
				// Keys that are not TKey are skipped, so choosing TKey filters the visit to one
				// subtype.
				TKey tKey = Items[i] as TKey;
				if (!(tKey == null))
				{
					theAction(tKey);
				}
			}
		}
		public bool FindKeysAround(Distance time, out Keyframe begin, out Keyframe end)
		{
			begin= null;
			end= null;
			// Returns false only for an empty track. Otherwise begin and end bracket time: before
			// the first key only end is set, after the last key only begin is set, and at an exact
			// key time both point to that key.
			Keyframe key= GetFirstKey();
			if (key == null)
			{
				return false;
			}
			Distance keyTime= frameDuration * (int)key.Frame;
			if (time < keyTime)
			{
				end= key;
				return true;
			}
			if (time == keyTime)
			{
				end= key;
				begin= key;
				return true;
			}
			key= GetLastKey();
			keyTime= frameDuration * (int)key.Frame;
			if (time > keyTime)
			{
				begin= key;
				return true;
			}
			if (time == keyTime)
			{
				end= key;
				begin= key;
				return true;
			}
			begin= GetFirstKey();
			end= GetLastKey();
			int num= 0;
			int num2= Items.Count - 1;
			// The binary search over indexes keeps the low and high index on either side of time
			// until they are adjacent. With keys at frames 0, 10, 20 and 30, duration 1 and time
			// 15: mid 1 (frame 10) sets begin and the low index, then mid 2 (frame 20) sets end
			// and the high index, leaving begin at 10 and end at 20.
			while (num2 - num > 1)
			{
				// The shift halves the span without adding the two indexes together.
				int num3= num + (num2 - num >> 1);
				key= GetKeyAtIndex(num3);
				keyTime= frameDuration * (int)key.Frame;
				if (time == keyTime)
				{
					end= key;
					begin= key;
					return true;
				}
				if (time < keyTime)
				{
					end= key;
					num2= num3;
				}
				else
				{
					begin= key;
					num= num3;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// A track whose Allocate creates TKey keys, so keys added by frame number all share that
	/// concrete type.
	/// </summary>
	public class TypedAnimationTrack<TKey> : AnimationTrack where TKey : Keyframe, new()
	{
		public TypedAnimationTrack()
		{
		}
		public TypedAnimationTrack(string name) : base(name)
		{
		}
		public override ICopyable Allocate(string n)
		{
			// Only a null or empty name, or this one table name, creates a key; any other name
			// gets null, and AddKeyAtFrame then returns false.
			if (n == db.StringTable.Get(45806) || string.IsNullOrEmpty(n))
			{
				return new TKey();
			}
			return null;
		}
		public override ICopyable Clone()
		{
			return new TypedAnimationTrack<TKey>().Copy(this);
		}
	}
}
