/*
 * Declares the audio track setting whose type name is "voice" and which adds a "processed"
 * attribute at index 14 on top of AudioTrack's attributes. It also maps "flags" to index 9 and
 * reports 15 attributes in total. The read, write and default checks accept "processed" as handled
 * but store and write nothing for it. All other indices go to the base class. Clone creates a new
 * instance and copies this one into it.
 */
namespace Game.Switches
{
	using App.Drawing;
	using Assets;
	using Data2;
	using Serialization;

	public class VoiceSoundSetting : AudioTrack
	{
		public VoiceSoundSetting()
		{
		}

		public override string GetTypeName()
		{
			return "voice";
		}

		public override ICopyable Copy(ICopyable source)
		{
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new VoiceSoundSetting().Copy(this);
		}

		protected override HintPanel CreatePlayerFactory()
		{
			return AssetManager.Instance.GetBundle("ah");
		}

		public override int GetAttributeIndex(string name)
		{
			// "processed" is at table position 0, so it maps to 0 + 14 = 14; "flags" maps to 9
			// before falling back to the base lookup.
			int num = VoiceSoundSetting.s_Attributes.IndexOf(name);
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
			// The range 14 to 14 covers only the single local name, read at position index - 14.
			if (index >= 14 && index < 15)
			{
				return VoiceSoundSetting.s_Attributes.GetName(index - 14);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 15;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			VoiceSoundSettingAttribute attributeIndex = (VoiceSoundSettingAttribute)index;
			// Returning true without reading marks the attribute as handled, so the base class
			// never sees it.
			if (attributeIndex == VoiceSoundSettingAttribute.vtm_processed)
			{
				return true;
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			VoiceSoundSettingAttribute attributeIndex = (VoiceSoundSettingAttribute)index;
			if (attributeIndex == VoiceSoundSettingAttribute.vtm_processed)
			{
				return true;
			}
			return base.GetAttribute(index, writer);
		}

		/// <summary>
		/// The processed attribute is always reported as default.
		/// </summary>
		public override bool IsDefaultAttribute(int index)
		{
			VoiceSoundSettingAttribute attributeIndex = (VoiceSoundSettingAttribute)index;
			if (attributeIndex == VoiceSoundSettingAttribute.vtm_processed)
			{
				return true;
			}
			return base.IsDefaultAttribute(index);
		}

		public const string SettingName = "voice";

		private static readonly AttributeNameTable s_Attributes = new AttributeNameTable(new string[]
		{
			"processed"
		});
	}
}
