namespace Resources
{
	// Attribute indices of the resource classes, from each class's name table and offset.
	public enum ResourceAttribute { ShortName = 0, File, Tags }
	public enum ResourceGroupAttribute { Name = 0 }
	public enum ImageAttribute { Format = 3, Height, Width, SourceName }
	public enum SoundAttribute { Volume = 3, Pan, Streaming }
	public enum MovieAttribute { ExtendFrame = 3 }
	public enum AtlasAttribute { Atlas = 3 }
	public enum FontAttribute { Asset = 3 }
	public enum CursorAttribute { Asset = 3 }
}
