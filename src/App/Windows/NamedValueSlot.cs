/*
 * Pairs a name with an animation track; CopyFrom takes the other slot's name and passes its track
 * to this slot's existing track's Copy, so Data must already be set.
 */
using Animation;
namespace App.Windows
{
	public class NamedValueSlot
	{
		protected string Name;
		protected AnimationTrack Data;

		public NamedValueSlot()
		{
		}

		public string GetName()
		{
			return Name;
		}

		public void SetName(string a)
		{
			Name = a;
		}

		public AnimationTrack GetData()
		{
			return Data;
		}

		public void SetData(AnimationTrack a)
		{
			Data = a;
		}

		public NamedValueSlot CopyFrom(NamedValueSlot a)
		{
			Name = a.Name;
			Data.Copy(a.Data);
			return this;
		}
	}
}
