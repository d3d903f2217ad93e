/*
 * Describes one sound by volume, pan and streaming flag, and loads it on demand through
 * Assets.AssetManager from the resource's group value. Volume and pan setters also update a loaded
 * sound, while the streaming flag matters only at the next Load, which passes it to LoadFromPath.
 * The attribute methods add three slots, indices 3 to 5, after the base resource's, and treat
 * volume 1, pan 0 and streaming off as defaults, matching a new instance.
 */
namespace Resources
{
using UnityEngine;
using System;

public class SoundResource : Resource
{
	public const string SoundTypeKey = "sound";

	public const string SoundDefaultName = "DEFAULT_SOUND";

	/// <summary>
	/// Starts at 1 in the constructor; Pan keeps the float default 0.
	/// </summary>
	protected float Volume;

	protected float Pan;

	/// <summary>
	/// Read only by Load, so changing it on a loaded sound has no effect until Unload and Load.
	/// </summary>
	protected bool Streaming;

	protected Assets.Sound LoadedSound;

	private static readonly Data2.AttributeNameTable AttributeNames;

	static SoundResource()
	{
		SoundResource.AttributeNames = new Data2.AttributeNameTable(new string[]
		{
			db.StringTable.pae(45096),
			db.StringTable.pae(45112),
			db.StringTable.pae(45122)
		});
	}

	public SoundResource()
		: base()
	{
		// Volume 1 is what IsDefaultAttribute checks, so keep the two in step.
		this.Volume = 1f;
		this.resourceType = ResourceKind.Sound;
	}

	public float GetVolume()
	{
		return this.Volume;
	}

	public void SetVolume(float volume)
	{
		this.Volume = volume;
		if (this.LoadedSound != null) {
			this.LoadedSound.Volume = volume;
		}
	}

	public float GetPan()
	{
		return this.Pan;
	}

	public void SetPan(float pan)
	{
		this.Pan = pan;
		if (this.LoadedSound != null) {
			this.LoadedSound.Pan = pan;
		}
	}

	public bool IsStreaming()
	{
		return this.Streaming;
	}

	public void SetStreaming(bool streaming)
	{
		this.Streaming = streaming;
	}

	public Assets.Sound GetLoadedSound()
	{
		return this.LoadedSound;
	}

	public void SetLoadedSound(Assets.Sound sound)
	{
		this.LoadedSound = sound;
	}

	/// <summary>
	/// An already loaded sound returns true without reapplying settings. On success volume, pan and
	/// the key as tag are copied onto the sound, so values set before loading take effect.
	/// </summary>
	public override bool Load()
	{
		if (this.IsLoaded()) {
			return true;
		}
		this.LoadedSound = Assets.AssetManager.Instance.LoadFromPath(this.group, this.Streaming);
		if (this.LoadedSound == null) {
			return false;
		}
		this.LoadedSound.Volume = this.Volume;
		this.LoadedSound.Pan = this.Pan;
		this.LoadedSound.SetTag(this.key);
		return true;
	}

	public override bool IsLoaded()
	{
		return !(this.LoadedSound == null);
	}

	public override bool Unload()
	{
		if (this.LoadedSound != null) {
			// Players are released before the reference is dropped; Unload returns true even when
			// nothing was loaded.
			this.LoadedSound.ReleasePlayers();
			this.LoadedSound = null;
		}
		return true;
	}

	public override object GetAsset()
	{
		return this.LoadedSound;
	}

	public override string GetTypeName()
	{
		return "Sound";
	}

	/// <summary>
	/// Streaming is copied along with volume and pan. Fields are set
	/// directly, so a loaded sound on this copy keeps its old volume and pan.
	/// </summary>
	public override Data2.ICopyable Copy(Data2.ICopyable source)
	{
		SoundResource soundResource = source as SoundResource;
		if (soundResource != null) {
			this.Volume = soundResource.Volume;
			this.Pan = soundResource.Pan;
			this.Streaming = soundResource.Streaming;
		}
		return base.Copy(source);
	}

	public override Data2.ICopyable Clone()
	{
		return new SoundResource().Copy(this);
	}

	/// <summary>
	/// The table's three names map to 3, 4 and 5; any other name goes to the base lookup.
	/// </summary>
	public override int GetAttributeIndex(string name)
	{
		int num = SoundResource.AttributeNames.IndexOf(name);
		if (num >= 0) {
			return num + 3;
		}
		return base.GetAttributeIndex(name);
	}

	public override string GetAttributeName(int index)
	{
		if (index >= 3 && 6 > index) {
			return SoundResource.AttributeNames.GetName(index - 3);
		}
		return base.GetAttributeName(index);
	}

	public override int GetAttributeCount()
	{
		return 6;
	}

	/// <summary>
	/// Volume and pan go through the setters, so reading attributes into a loaded resource also
	/// updates the loaded sound.
	/// </summary>
	public override bool SetAttribute(int index, Serialization.AttributeReader reader)
	{
		switch ((SoundAttribute)(index))
		{
		case SoundAttribute.Volume:
		{
			this.SetVolume(Serialization.ReaderExtensions.ReadSingle(reader));
			return true;
		}
		case SoundAttribute.Pan:
		{
			this.SetPan(Serialization.ReaderExtensions.ReadSingle(reader));
			return true;
		}
		case SoundAttribute.Streaming:
		{
			this.SetStreaming(Serialization.ReaderExtensions.ReadBool(reader));
			return true;
		}
		}
		return base.SetAttribute(index, reader);
	}

	public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
	{
		switch ((SoundAttribute)(index))
		{
		case SoundAttribute.Volume:
		{
			writer.Write(this.Volume);
			return true;
		}
		case SoundAttribute.Pan:
		{
			writer.Write(this.Pan);
			return true;
		}
		case SoundAttribute.Streaming:
		{
			writer.Write(this.Streaming);
			return true;
		}
		}
		return base.GetAttribute(index, writer);
	}

	/// <summary>
	/// Compares floats exactly, so a volume of 0.999 does not count as default.
	/// </summary>
	public override bool IsDefaultAttribute(int index)
	{
		switch ((SoundAttribute)(index))
		{
		case SoundAttribute.Volume:
		{
			return this.Volume.Equals(1f);
		}
		case SoundAttribute.Pan:
		{
			return this.Pan.Equals(0f);
		}
		case SoundAttribute.Streaming:
		{
			return !this.Streaming;
		}
		}
		return base.IsDefaultAttribute(index);
	}
}
}
