namespace Game.Switches
{
	/// <summary>
	/// ItemSwitch's attribute follows SensorObject's 17; None is the count.
	/// </summary>
	public enum ItemSwitchAttribute
	{
		Last = 17,
		None,
	}

	/// <summary>
	/// VoiceSoundSetting's attribute follows AudioTrack's 14.
	/// </summary>
	public enum VoiceSoundSettingAttribute
	{
		vtm_processed = 14,
	}

	/// <summary>
	/// AmbientSoundSetting's attribute follows AudioTrack's 14.
	/// </summary>
	public enum AmbientSoundSettingAttribute
	{
		amtm_processed = 14,
	}

	/// <summary>
	/// ScriptObject.Activated: the item that was picked.
	/// </summary>
	public delegate void ItemActivatedHandler(ScriptObject item);
}
