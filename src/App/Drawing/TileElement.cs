/*
 * Draws one texture across a quad element, loading the texture by name through the resource
 * manager or taking it by direct assignment, and placing it by an origin and a scale. The setters
 * record each change as a dirty flag, and UpdateRenderer, called from the state update, turns
 * those flags into corner points, tint and texture coordinates on a reused quad renderer that
 * OnDraw submits. Two attributes extend the inherited attribute indices, and OriginState keyframes
 * let the texture origin be animated and interpolated.
 */
namespace App.Drawing
{
	using Geometry = global::Geometry;
	using global::Animation;
	using Core2;
	using Data2;
	using Elements;
	using global::Geometry;
	using Resources;
	using ResourceManager = Resources.ResourceManager;
	using Serialization;
	
	/// <summary>
	/// The tile element is a quad element which draws a single texture.
	/// The texture can be assigned by name or directly, and it is laid out across the quad by an origin and a scale.
	/// </summary>
	public class TileElement : Quad, IClothAnchor
	{
		/// <summary>
		/// The default element name.
		/// </summary>
		public const string TileTypeName = "tile";

		/// <summary>
		/// Null until a texture is loaded or assigned; OnDraw and the texture-coordinate rebuild
		/// both skip their work while it is null.
		/// </summary>
		protected Texture2 texture;
		protected string textureName = string.Empty;
		protected Vector22 origin = new Vector22();
		protected Size2 scale = new Size2();
		/// <summary>
		/// Reused quad whose first points hold the transformed corners and whose second points hold
		/// the texture rectangle; Dispose releases it.
		/// </summary>
		protected Geometry2.Quad renderer = new Geometry2.Quad();

		/// <summary>
		/// Names of this class's own attributes; a name's position in this table plus 9 gives its
		/// attribute index.
		/// </summary>
		private static readonly AttributeNameTable attributeNames = new AttributeNameTable(new[]{ db.StringTable.Get(46226), db.StringTable.Get(46240) });

		public TileElement()
		{
		}

		/// <summary>
		/// Gets the name of the attached texture.
		/// </summary>
		public string GetTextureName()
		{
			return textureName;
		}

		/// <summary>
		/// Sets the name of the attached texture and loads the texture.
		/// </summary>
		public void SetTextureName(string value)
		{
			if (textureName != value)
			{
				textureName = value;
				// The image is loaded at once on every change of name, so a resource rename or a
				// Copy also reloads the texture.
				texture = ResourceManager.Instance.LoadImage(textureName);
				MarkDirty(512u);
			}
		}

		/// <summary>
		/// Gets the attached texture.
		/// </summary>
		public Texture2 GetTexture()
		{
			return texture;
		}

		/// <summary>
		/// Sets the attached texture.
		/// </summary>
		public void SetTexture(Texture2 value)
		{
			if (texture != value)
			{
				texture = value;
				MarkDirty(512u);
			}
		}

		/// <summary>
		/// Gets the origin of the texture.
		/// </summary>
		public Vector22 GetTextureOrigin()
		{
			return origin;
		}

		/// <summary>
		/// Sets the origin of the texture.
		/// </summary>
		public void SetTextureOrigin(Vector22 value)
		{
			if (origin != value)
			{
				origin = value;
				MarkDirty(512u);
			}
		}

		/// <summary>
		/// Gets the tile size of the attached texture.
		/// </summary>
		public Size2 GetScale2()
		{
			return scale;
		}

		/// <summary>
		/// Sets the tile size of the attached texture.
		/// </summary>
		public void SetScale(Size2 value)
		{
			if (scale != value)
			{
				scale = value;
				MarkDirty(512u);
			}
		}

		/// <summary>
		/// Gets the type name of this element.
		/// </summary>
		public override string GetTypeName()
		{
			return db.StringTable.Get(46214);
		}

		/// <summary>
		/// Dispose the tile element. Clear the texture handle and its vertex buffer.
		/// </summary>
		public override void Dispose() 
		{
			base.Dispose();
			renderer.Dispose();
			texture = null;
		}

		/// <summary>
		/// Defaults are restored through the setters, so only values that actually change raise
		/// flag 512; these are the same defaults IsDefaultAttribute tests against.
		/// </summary>
		public override void Expose()
		{
			base.Expose();
			renderer.ResetVertices();
			SetTextureName(string.Empty);
			SetTextureOrigin(Vector22.Zero);
			SetScale(Size2.One);
		}

		public override ICopyable Copy(ICopyable source)
		{
			TileElement element = source as TileElement;
			if (element != null)
			{
				SetTextureOrigin(element.GetTextureOrigin());
				SetScale(element.GetScale2());
				// The texture reference is not taken from the source; setting the name reloads the
				// image by name through SetTextureName.
				SetTextureName(element.GetTextureName());
			}
			return base.Copy(source);
		}

		public override ICopyable Clone()
		{
			return new TileElement().Copy(this);
		}

		public override AnimationTrack CreateState()
		{
			// Tracks for this element hold OriginState keyframes, the type that ApplyState and
			// WriteState exchange the origin through.
			return new TypedAnimationTrack<OriginState>();
		}

		public override void ApplyState(Keyframe keyframe)
		{
			// Keyframes of any other type skip the origin and are handled only by the base class.
			OriginState state = keyframe as OriginState;
			if (state != null)
			{
				SetTextureOrigin(state.GetTextureOrigin());
			}
			base.ApplyState(keyframe);
		}

		public override void WriteState(Keyframe keyframe)
		{
			OriginState state = keyframe as OriginState;
			if (state != null)
			{
				state.SetTextureOrigin(origin);
			}
			base.WriteState(keyframe);
		}

		protected override void OnDraw(ShapeRenderer canvas)
		{
			// Without a texture nothing is drawn, not even an untextured quad.
			if (texture != null)
			{
				canvas.SetFill(Layer);
				canvas.SetStroke(DrawMode.Normal);
				canvas.DrawItem(renderer);
			}
		} 

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
			UpdateRenderer();
		}

		protected void UpdateRenderer() 
		{
			if (IsDirty(2u))
			{
				// SetTextureName ignores a name equal to the current one, so the name is cleared
				// first to force a fresh load of the same image, which also marks flag 512; this
				// happens before the flag 512 check below.
				if (!string.IsNullOrEmpty(textureName))
				{
					string rn = textureName;
					textureName = string.Empty;
					SetTextureName(rn);
				}
			}

			if (IsDirty(449u))
			{
				// Corner positions come from the shape after its transform, not from the raw
				// shape.
				renderer.SetFirstPoints(TransformedShape);
			}

			if (IsDirty(5u))
			{
				renderer.SetStyle(WorldTint);
			}

			// The texture rectangle starts from the unit bounds, takes its width and height from
			// the scale and its top-left from the origin; for example origin (0.25, 0.5) and scale
			// (2, 1) give a rectangle 2 wide and 1 high with its top-left at (0.25, 0.5).
			if (IsDirty(512u) && texture != null)
			{
				renderer.SetContext(texture);
				renderer.SetSecondPointsFromRect(Bounds.Empty);
				if (texture != null)
				{
					Bounds tm = Bounds.Unit;
					tm.SetWidth(scale.X);
					tm.SetHeight(scale.Y);
					tm.SetTopLeft(origin);
					renderer.SetSecondPointsFromRect(tm);
				}
			}
		}

		public override int GetAttributeIndex(string name) 
		{
			int index = attributeNames.IndexOf(name);
			if (index >= 0)
			{
				// For example, the second local name maps to 10; names not in the local table fall
				// through to the base class's indices below 9.
				return index + 9;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index) 
		{
			if (index >= 9 && index < 11)
			{
				// Indices 9 and 10 are shifted back to 0 and 1 in the local name table.
				return attributeNames.GetName(index - 9);
			}
			return base.GetAttributeName(index);
		}


		public override bool SetAttribute(int i, AttributeReader reader)
		{
			switch ((TileElementAttribute)i)
			{
				case TileElementAttribute.TextureName:	SetTextureName(reader.ReadString()); return true;
				// The scale goes through its setter, so a changed value raises flag 512.
				case TileElementAttribute.Scale:	SetScale((Size2)Vector22.Read(reader)); return true;

				default:		return base.SetAttribute(i, reader);
			}
		}

		public override bool GetAttribute(int i, AttributeWriter writer)
		{
			switch ((TileElementAttribute)i)
			{
				// The stored name is written even when the texture was assigned directly, in which
				// case it may be empty.
				case TileElementAttribute.TextureName:	writer.Write(textureName); return true;
				case TileElementAttribute.Scale:	Size2.WriteCoords(writer, scale); return true;

				default:		return base.GetAttribute(i, writer);
			}
		}

		public override bool IsDefaultAttribute(int name) 
		{
			switch ((TileElementAttribute)name)
			{
				case TileElementAttribute.TextureName:	return textureName == string.Empty;
				case TileElementAttribute.Scale:	return scale == new Size2(1, 1);

				default:		return base.IsDefaultAttribute(name);
			}
		}

		public override int GetAttributeCount() 
		{
			// Nine inherited attributes plus the two declared here.
			return 11;
		}

		#region Internal Messages

		protected override void OnResourceRename(ResourceKind kind, string newName, string oldName)
		{
			base.OnResourceRename(kind, newName, oldName);
			switch (kind)
			{
				// Only image renames matter here; a matching name is replaced, which reloads the
				// texture under its new name.
				case ResourceKind.Image:   if (textureName == oldName) SetTextureName(newName); break;
			}
		}
		#endregion

		Size2 IClothAnchor.GetSize()
		{
			return Shape.GetBounds().GetSize();
		}

		void IClothAnchor.SetSize(Size2 size)
		{
			// Resizing replaces the whole shape with a new quad of the given width and height.
			SetShape(new Geometry.Quad(size.GetX(), size.GetY()));
		}

		Size2 IClothAnchor.GetNaturalSize()
		{
			if (texture == null)
			{
				return Shape.GetBounds().GetSize();
			}
			// With a texture, the natural size is the pixel size of its first cell rather than the
			// current shape size.
			return (Size2)texture.CellPixelBounds(0u).GetSize();
		}
	}

        /// <summary>
        /// Keyframe that carries the texture origin for a TileElement animation track, on top of
        /// what SizedElement stores. The origin defaults to zero and is copied in Copy. Its single
        /// attribute sits at index 13, after the inherited ones, which gives a count of 14.
        /// </summary>
        internal class OriginState : SizedElement
        {
            private Vector22 origin;

            private static readonly AttributeNameTable attributeNames = new AttributeNameTable(
                new[]{ db.StringTable.Get(46262) });

            public OriginState()
            {
                origin = Vector22.Zero;
            }

            public Vector22 GetTextureOrigin() { return origin; }
            public void SetTextureOrigin(Vector22 value) { origin = value; }

            public override void Expose()
            {
                base.Expose();
                this.origin = Vector22.Zero;
            }
            public override ICopyable Copy(ICopyable source)
            {
                if (source is OriginState state)
                {
                    this.origin = state.origin;
                }
                return base.Copy(source);
            }
            public override ICopyable Clone()
            {
                return new OriginState().Copy(this);
            }
            public override bool Lerp(Keyframe previous, Keyframe next, float k)
            {
                if (previous is OriginState previousState && next is OriginState nextState)
                {
                    // Only when both neighbours are OriginState keyframes; for example k = 0.5
                    // between origins (0, 0) and (2, 4) gives (1, 2). Otherwise the origin keeps
                    // its current value.
                    this.origin = Vector22.Lerp(previousState.origin, nextState.origin, k);
                }
                return base.Lerp(previous, next, k);
            }
            public override int GetAttributeIndex(string name)
            {
                int index = attributeNames.IndexOf(name);
                if (index >= 0)
                {
                    return index + 13;
                }
                return base.GetAttributeIndex(name);
            }
            public override string GetAttributeName(int index)
            {
                if (index >= 13 && index < 14)
                {
                    return attributeNames.GetName(index - 13);
                }
                return base.GetAttributeName(index);
            }
            public override int GetAttributeCount()
            {
                return 14;
            }
            public override bool SetAttribute(int a, AttributeReader reader)
            {
                switch (a)
                {
                    // The origin is assigned directly, since a keyframe has no renderer to mark
                    // dirty.
                    case 13: this.origin = Vector22.Read(reader); return true;
                    default: return base.SetAttribute(a, reader);
                }
            }
            public override bool GetAttribute(int a, AttributeWriter writer)
            {
                switch (a)
                {
                    case 13: Vector22.Write(writer, this.origin); return true;
                    default: return base.GetAttribute(a, writer);
                }
            }
            public override bool IsDefaultAttribute(int a)
            {
                switch (a)
                {
                    // Zero matches the value set by the constructor and by Expose.
                    case 13: return this.origin == Vector22.Zero;
                    default: return base.IsDefaultAttribute(a);
                }
            }
        }
}
