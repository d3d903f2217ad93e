/*
 * Numbers the Effects2 attributes by index; after each enum's first value, every member is one
 * more than the one before.
 */
namespace Effects2
{
	// Attribute indexes of the Effects2 nodes and keyframes, after the indexes their base classes keep.

	public enum AttributeIndex
	{
		/// <summary>
		/// For example, from BlendMode at 11 the run ends with Twist at 24.
		/// </summary>
		BlendMode = 11,
		Opacity,
		Brightness,
		Contrast,
		Rate,
		Offset,
		Spread,
		Hue,
		Saturation,
		Lightness,
		Tint,
		Scale,
		Skew,
		Twist,
	}

	public enum ColorAttribute
	{
		Alpha = 6,
		Red,
		Green,
		Blue,
		ColorMode,
		Index,
	}

	public enum EmitterPlacementAttribute
	{
		Origin = 6,
		Offset,
		Direction,
		Angle,
		Color,
	}

	public enum CircleEmitterAttribute
	{
		/// <summary>
		/// Starting at EmitterAttribute.Count means an added emitter attribute moves Radius and
		/// EmitMode up with it.
		/// </summary>
		Radius = EmitterAttribute.Count,
		EmitMode,
	}

	public enum LineEmitterAttribute
	{
		Length = EmitterAttribute.Count,
		EmitMode,
	}

	public enum PolygonEmitterAttribute
	{
		Points = EmitterAttribute.Count,
		EmitMode,
	}

	public enum ResourceAttribute
	{
		RelativeToModel = SceneNodeAttribute.Count,
	}

	public enum AttributeKind
	{
		Body = 1,
	}
}
