/*
 * Declares the audio track setting whose type name is "ambient" and which adds one attribute,
 * "processed", to the attribute set of AudioTrack. The name-to-index mapping places that attribute
 * at index 14 and maps "flags" to 9, and the count is raised to 15 so that index 14 is reachable.
 * The read, write and default checks accept "processed" without storing or emitting any value.
 * Every other index is passed to the base class. Cloning builds a fresh instance and copies this
 * one into it through the base Copy.
 */
namespace Game.Switches
{
	using App.Drawing;
	using Assets;
	using Data2;
	using Serialization;

	public class AmbientSoundSetting : AudioTrack
	{
		public AmbientSoundSetting()
		{
		}

		public override string GetTypeName()
		{
			return AmbientSoundSetting.SettingName;
		}

		public override ICopyable Copy(ICopyable source)
		{
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new AmbientSoundSetting().Copy(this);
		}

		protected override HintPanel CreatePlayerFactory()
		{
			return AssetManager.Instance.GetBundle("ah");
		}

		/// <summary>
		/// Looks in the local table first, so "processed" (position 0) becomes 0 + 14 = 14. "flags"
		/// is then pinned to 9 before the base class is asked.
		/// </summary>
		public override int GetAttributeIndex(string name)
		{
			int num = AmbientSoundSetting.s_Attributes.IndexOf(name);
			if (num >= 0)
			{
				return num + 14;
			}
			if (name == "flags")
			{
				return 9;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			// Only index 14 is resolved locally: 14 - 14 = 0 gives "processed".
			if (index >= 14 && index < 15)
			{
				return AmbientSoundSetting.s_Attributes.GetName(index - 14);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 15;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			AmbientSoundSettingAttribute attributeIndex = (AmbientSoundSettingAttribute)index;
			// The processed attribute is consumed and reported as handled, but the reader is never
			// touched and nothing is stored.
			if (attributeIndex == AmbientSoundSettingAttribute.amtm_processed)
			{
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			AmbientSoundSettingAttribute attributeIndex = (AmbientSoundSettingAttribute)index;
			if (attributeIndex == AmbientSoundSettingAttribute.amtm_processed)
			{
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			AmbientSoundSettingAttribute attributeIndex = (AmbientSoundSettingAttribute)index;
			// The processed attribute always counts as default.
			if (attributeIndex == AmbientSoundSettingAttribute.amtm_processed)
			{
				return true;
			}
			return base.IsDefaultAttribute(index);
		}

		public const string SettingName = "ambient";

		/// <summary>
		/// Single-entry table; a name's position here is offset by 14 to form its attribute index.
		/// </summary>
		private static readonly AttributeNameTable s_Attributes = new AttributeNameTable(new string[]
		{
			"processed"
		});
	}
}
