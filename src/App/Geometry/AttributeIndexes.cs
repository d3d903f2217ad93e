namespace App.Geometry
{
	/// <summary>Attribute index of Vector2Value; its attributes start at 0.</summary>
	public enum VectorAttr
	{
		Coordinates = 0
	}

	/// <summary>Attribute index of Vector2Tagged, after the one of Vector2Value.</summary>
	public enum StyleAttr
	{
		Style = 1
	}

	/// <summary>Attribute index of Stroke, after the two of Vector2Tagged.</summary>
	public enum StrokeAttribute
	{
		EndPoint = 2
	}

	/// <summary>Attribute index of ExtendedStroke, after the three of Stroke.</summary>
	public enum ExtendedStrokeAttribute
	{
		ExtraPoint = 3
	}

	/// <summary>Attribute indices of VertexGrid.</summary>
	public enum VertexGridAttribute
	{
		RowCount, ColumnCount
	}
}
