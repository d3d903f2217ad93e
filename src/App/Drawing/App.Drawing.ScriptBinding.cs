/*
 * A keyframe that carries a script name alongside the eased keyframe data. Copy and Lerp handle
 * the name and then defer to base for everything else. The name is stored as attribute 8 and
 * counts as default when empty. ScriptNode's track holds these keyframes and runs the named script
 * when playback finishes.
 */
namespace App.Drawing
{
	using Animation = global::Animation;
	public class ScriptBinding : EasedKeyframe
	{
		protected string ScriptName;

		private static readonly Data2.AttributeNameTable AttributeNames;

		public ScriptBinding()
			: base()
		{
			this.ScriptName = string.Empty;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetScriptName()
		{
			return this.ScriptName;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetScriptName(string name)
		{
			this.ScriptName = name;
		}

		public override void Expose()
		{
			base.Expose();
			this.ScriptName = string.Empty;
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			ScriptBinding other = source as ScriptBinding;
			// A source of another type only goes through base.Copy and leaves the name unchanged.
			if ((Animation.Keyframe)other != (Animation.Keyframe)null)
			{
				this.ScriptName = other.GetScriptName();
			}
			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new ScriptBinding().Copy(this);
		}

		public override bool Lerp(Animation.Keyframe from, Animation.Keyframe to, float t)
		{
			ScriptBinding first = from as ScriptBinding;
			ScriptBinding second = to as ScriptBinding;
			if ((Animation.Keyframe)first != (Animation.Keyframe)null && (Animation.Keyframe)second != (Animation.Keyframe)null)
			{
				// Names cannot be blended, so the first name holds for every t below 1 and the
				// second appears only at t of 1 or more: t = 0.99 keeps the first, t = 1 gives the
				// second. If either key is not a ScriptBinding, the name is left as it was.
				this.ScriptName = (t < 1f) ? first.ScriptName : second.ScriptName;
			}
			return base.Lerp(from, to, t);
		}

		public override int GetAttributeIndex(string name)
		{
			int index = ScriptBinding.AttributeNames.IndexOf(name);
			if (index >= 0)
			{
				// The single name sits at index 8, and the count is 9 = 8 + 1.
				return index + 8;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= 8 && index < 9)
			{
				return ScriptBinding.AttributeNames.GetName(index - 8);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 9;
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			ScriptAttribute attribute = (ScriptAttribute)index;
			if (attribute == ScriptAttribute.Script)
			{
				writer.Write(this.ScriptName);
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			ScriptAttribute attribute = (ScriptAttribute)index;
			if (attribute == ScriptAttribute.Script)
			{
				this.ScriptName = Serialization.ReaderExtensions.ReadString(reader);
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool IsDefaultAttribute(int index)
		{
			ScriptAttribute attribute = (ScriptAttribute)index;
			if (attribute == ScriptAttribute.Script)
			{
				return string.IsNullOrEmpty(this.ScriptName);
			}
			return base.IsDefaultAttribute(index);
		}

		static ScriptBinding()
		{
			ScriptBinding.AttributeNames = new Data2.AttributeNameTable(new string[]
						{
					      db.StringTable.pae(36082)
						});
		}
	}
}
