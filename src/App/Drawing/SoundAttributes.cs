/*
 * Extends AudioTrack with one named attribute at index 14, after the base attributes. Reading,
 * writing and default checks for it all succeed without storing any value. The player factory
 * comes from a bundle fetched through AssetManager, and Clone copies this instance into a new one.
 */
namespace App.Drawing
{
	using Assets;
	using Bootstrap;
	using Data2;
	using db;
	using Serialization;

	/// <summary>
	/// サウンドクラス。
	/// </summary>
	public class SoundAttributes : AudioTrack
	{
		/// <summary>
		/// XMLのタグ。
		/// </summary>
		public const string SoundTypeName2 = "sound";

		/// <summary>
		/// 静的な属性のコレクション。
		/// </summary>
		private static readonly AttributeNameTable attributeNames;

		/// <summary>
		/// インスタンスの初期化を行う。
		/// </summary>
		public SoundAttributes()
		{
			Bootstrap.Ensure();
		}

		public override string GetTypeName()
		{
			return StringTable.GetString(46044);
		}

		public override ICopyable Copy(ICopyable a)
		{
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			SoundAttributes holder = new SoundAttributes();

			return holder.Copy(this);
		}

		protected override HintPanel CreatePlayerFactory()
		{
			return AssetManager.Instance.GetBundle(StringTable.GetString(46058));
		}

		public override int GetAttributeIndex(string name)
		{
			int index = attributeNames.IndexOf(name);

			// jump offsetを求める
			if (index >= 0)
			{
				// Names in the static table map from 14 onward, so the single name gives index 14;
				// any other name falls back to the base.
				return (index + 14);
			}

			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int a)
		{
			if (a >= 14 && a < 15)
			{
				return attributeNames.GetName(a - 14);
			}

			return base.GetAttributeName(a);
		}

		public override int GetAttributeCount()
		{
			// One past the highest index, 14.
			return 15;
		}

		public override bool SetAttribute(int index, AttributeReader reader)
		{
			SoundAttribute target = (SoundAttribute)index;

			switch (target)
			{
				// Accepted as handled without reading from the reader. GetAttribute and
				// IsDefaultAttribute likewise report this case as handled without writing
				// anything.
				case SoundAttribute.Magnification:
					return (true);
			}

			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, AttributeWriter writer)
		{
			SoundAttribute target = (SoundAttribute)index;

			switch (target)
			{
				case SoundAttribute.Magnification:
					return (true);
			}

			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			SoundAttribute target = (SoundAttribute)index;

			switch (target)
			{
				case SoundAttribute.Magnification:
					return (true);
			}

			return base.IsDefaultAttribute(index);
		}

		static SoundAttributes()
		{
			Bootstrap.Ensure();

			// Built once per type; GetAttributeIndex and GetAttributeName translate its single
			// name.
			attributeNames = new AttributeNameTable(new string[] { StringTable.GetString(46068) });
		}
	}
}
