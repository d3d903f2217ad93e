namespace App.Drawing
{
    using Geometry = global::Geometry;
    using Animation = global::Animation;
    /// <summary>
    /// Implements image widgets, used to display texture pictures.
    /// </summary>
    public class ImageWidget : Quad, Elements.IClothAnchor
    {
        /// <summary>
        /// Type name of the image widget
        /// </summary>
        public const string ImageTypeName = "image";
        /// <summary>
        /// Invalid item index
        /// </summary>
        public const uint NoIndex = 0xffffffffU;
        /// <summary>
        /// Current texture of the image
        /// </summary>
        protected Core2.Texture2 ImageTexture;
        /// <summary>
        /// Name of the image texture
        /// </summary>
        // An empty name means no texture is loaded until a name is set.
        protected string CaptionText = string.Empty;
        /// <summary>
        /// Index of the item in the texture
        /// </summary>
        protected uint ItemIndex;
        /// <summary>
        /// Area of the texture used when no item index is set
        /// </summary>
        protected Geometry.Bounds AlignmentMode = Geometry.Bounds.Empty;
        /// <summary>
        /// Geometry used to render the image
        /// </summary>
        protected Geometry2.Quad Renderer = new Geometry2.Quad();
        /// <summary>
        /// Attribute names of the image's member variables
        /// </summary>
        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new string[] { db.StringTable.pae(35022) });
        /// <summary>
        /// Creates an image widget.
        /// </summary>
        public ImageWidget()
        {
        }
        /// <summary>
        /// Texture associated with current image
        /// </summary>
        public Core2.Texture2 GetTexture()
        {
            return ImageTexture;
        }
        /// <summary>
        /// Sets the texture associated with current image
        /// </summary>
        public void SetTexture(Core2.Texture2 value)
        {
            // Reference comparison keeps a reassignment of the same texture from marking the
            // geometry dirty again.
            if (!object.ReferenceEquals(ImageTexture, value))
            {
                ImageTexture = value;
                // Flag 512 makes RefreshFromSources reapply the texture and the texture area on
                // the next state update.
                MarkDirty(512u);
            }
        }
        /// Name of the texture.
        public string GetText()
        {
            return CaptionText;
        }
        /// Sets the name of the texture.
        public void SetText(string value)
        {
            if (CaptionText != value)
            {
                CaptionText = value;
                // Flag 1024 is inside mask 1026 tested in RefreshFromSources, so a new name causes
                // the texture to be reloaded by that name.
                MarkDirty(1024u);
            }
        }
        /// <summary>
        /// Index of the item in the texture.
        /// </summary>
        public uint GetItemIndex()
        {
            return ItemIndex;
        }
        /// <summary>
        /// Sets the index of the item in the texture.
        /// </summary>
        public void SetItemIndex(uint value)
        {
            if (ItemIndex != value)
            {
                ItemIndex = value;
                // The same flag as a texture change, because the item index selects which area of
                // the texture is drawn.
                MarkDirty(512u);
            }
        }
        /// Area of the texture used when no item index is set.
        public Geometry.Bounds GetAlignment()
        {
            return AlignmentMode;
        }
        /// Sets the area of the texture used when no item index is set.
        public void SetAlignment(Geometry.Bounds value)
        {
            if (AlignmentMode != value)
            {
                AlignmentMode = value;
                // The alignment only matters while the item index is uint.MaxValue, but it is
                // always marked dirty so a later switch to that mode draws the right area.
                MarkDirty(512u);
            }
        }

        #region ScriptBase 虚方法
        /// <summary>
        /// Shut down the widget.
        /// </summary>
        public override void Dispose()
        {
            // The base is shut down first; the quad geometry is then disposed and the texture
            // reference dropped, not disposed, since the texture may be shared.
            base.Dispose();
            Renderer.Dispose();
            ImageTexture = null;
        }
        /// <summary>
        /// Expose the member variables of the widget.
        /// </summary>
        public override void Expose()
        {
            base.Expose();
            // The vertices are cleared before the setters run, so the geometry stays empty until
            // the next state update fills it.
            Renderer.ResetVertices();
            SetText(string.Empty);
            // Index 0 selects the first item; uint.MaxValue would instead select the alignment
            // area.
            SetItemIndex(0u);
            SetAlignment(Geometry.Bounds.Empty);
        }
        /// <summary>
        /// Copy member variables from a matching widget.
        /// </summary>
        /// <param name="srcObject">Matching widget to copy member variables from.</param>
        /// <returns></returns>
        public override Data2.ICopyable Copy(Data2.ICopyable srcObject)
        {
            ImageWidget source = srcObject as ImageWidget;
            if (source != null)
            {
                // The alignment area is not copied, so a copy keeps its own alignment.
                SetTexture(source.GetTexture());
                SetText(source.GetText());
                SetItemIndex(source.GetItemIndex());
            }
            // Own members are copied before the base call; the return value of the base is what
            // the caller receives.
            return base.Copy(srcObject);
        }
        /// <summary>
        /// Create a new widget and copy member variables.
        /// </summary>
        /// <returns>A new widget instance.</returns>
        public override Data2.ICopyable Clone()
        {
            return new ImageWidget().Copy(this);
        }
        #endregion

        #region ScriptWidget虚方法
        /// <summary>
        /// Create the corresponding animation track.
        /// </summary>
        /// <returns>The created animation track.</returns>
        public override Animation.AnimationTrack CreateState()
        {
            return new Animation.TypedAnimationTrack<StyledElement>();
        }
        /// <summary>
        /// Synchronize member variables from a keyframe.
        /// </summary>
        /// <param name="widgetComponent">Keyframe to be synchronized with the member variable.</param>
        public override void ApplyState(Animation.Keyframe widgetComponent)
        {
            StyledElement styled = widgetComponent as StyledElement;
            if (styled != null)
            {
                // When the shadow area reports itself by IsDegenerate, the tint is taken as an item index;
                // otherwise the widget switches to alignment mode.
                if (styled.GetShadow().IsDegenerate())
                {
                    SetItemIndex(styled.GetTint());
                }
                else if (ImageTexture != null)
                {
                    // uint.MaxValue marks alignment mode, in which ResolveAlignment uses
                    // AlignmentMode instead of an item.
                    SetItemIndex(uint.MaxValue);
                    SetAlignment(styled.GetShadow());
                }
            }
            base.ApplyState(widgetComponent);
        }
        /// <summary>
        /// Synchronize member variables to a keyframe.
        /// </summary>
        /// <param name="widgetComponent">Keyframe to be synchronized with the member variable.</param>
        public override void WriteState(Animation.Keyframe widgetComponent)
        {
            StyledElement styled = widgetComponent as StyledElement;
            if (styled != null)
            {
                // In alignment mode the tint is written as 0 and the shadow area is set to the
                // alignment.
                if (ItemIndex == uint.MaxValue)
                {
                    styled.SetTint(0u);
                    styled.SetShadow(AlignmentMode);
                }
                else
                {
                    styled.SetTint(ItemIndex);
                    styled.SetShadow(Geometry.Bounds.Empty);
                }
            }
            base.WriteState(widgetComponent);
        }
        /// <summary>
        /// Render the widget
        /// </summary>
        /// <param name="batch">Widget batch.</param>
        protected override void OnDraw(Core2.ShapeRenderer batch)
        {
            // Nothing is drawn until a valid texture context has been set on the quad.
            if (Renderer.GetContext() != null && Renderer.GetContext().IsValid)
            {
                batch.SetFill(Layer);
                batch.SetStroke(Core2.DrawMode.Normal);
                batch.DrawItem(Renderer);
            }
        }
        /// <summary>
        /// Update the status of the widget.
        /// </summary>
        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            // The base update runs first so the transformed shape and tint are current before they
            // are copied into the quad.
            RefreshFromSources();
        }
        #endregion

        #region ScriptBase 虚方法
        /// <summary>
        /// Get the member variable index corresponding to the index string.
        /// </summary>
        /// <param name="key">Index of member variable.</param>
        /// <returns>Member variable index.</returns>
        public override int GetAttributeIndex(string key)
        {
            int num = AttributeNames.IndexOf(key);
            if (num >= 0)
            {
                // Own attributes start at 9, after the attribute indices of the base type.
                return num + 9;
            }
            if (key == db.StringTable.pae(35004))
            {
                // A second name is accepted for index 9, so data saved under either name loads
                // into the texture name.
                return 9;
            }
            return base.GetAttributeIndex(key);
        }
        /// <summary>
        /// Get the member variable name corresponding to the index value.
        /// </summary>
        /// <param name="index">Member variable index.</param>
        /// <returns>Member variable name.</returns>
        public override string GetAttributeName(int index)
        {
            // Only index 9 belongs to this type; GetAttributeCount returns 10 to match.
            if (index >= 9 && index < 10)
            {
                return AttributeNames.GetName(index - 9);
            }
            return base.GetAttributeName(index);
        }
        /// <summary>
        /// Get number of member variables
        /// </summary>
        /// <returns>Total number of member variables</returns>
        public override int GetAttributeCount()
        {
            return 10;
        }
        /// <summary>
        /// Set the value of the member variable.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <param name="field">Member variable text representation.</param>
        /// <returns>Whether the setting was successful.</returns>
        public override bool SetAttribute(int attribute, Serialization.AttributeReader field)
        {
            if (attribute == 9)
            {
                // Using SetText instead of the field marks the name dirty, so the texture is
                // reloaded after loading.
                SetText(Serialization.ReaderExtensions.ReadString(field));
                return true;
            }
            return base.SetAttribute(attribute, field);
        }
        /// <summary>
        /// Get the value of the member variable.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <param name="field">Member variable text representation.</param>
        /// <returns>Whether the acquisition was successful.</returns>
        public override bool GetAttribute(int attribute, Serialization.AttributeWriter field)
        {
            if (attribute == 9)
            {
                field.Write(CaptionText);
                return true;
            }
            return base.GetAttribute(attribute, field);
        }
        /// <summary>
        /// Whether the member variable is a default value.
        /// </summary>
        /// <param name="attribute">Member variable index.</param>
        /// <returns>true is the default value, false is not the default value.</returns>
        public override bool IsDefaultAttribute(int attribute)
        {
            if (attribute == 9)
            {
                // Both null and empty count as the default, so neither is written out.
                return string.IsNullOrEmpty(CaptionText);
            }
            return base.IsDefaultAttribute(attribute);
        }
        /// <summary>
        /// Resource renamed callback
        /// </summary>
        /// <param name="resourceType">Resource type</param>
        /// <param name="newName">The changed name</param>
        /// <param name="oldName">The name before the change</param>
        protected override void OnResourceRename(Resources.ResourceKind resourceType, string newName, string oldName)
        {
            base.OnResourceRename(resourceType, newName, oldName);
            // Only image renames that match the current texture name change it; SetText then
            // triggers a reload under the new name.
            if (resourceType != Resources.ResourceKind.Image)
            {
                return;
            }
            if (CaptionText != oldName)
            {
                return;
            }
            SetText(newName);
        }
        #endregion

        #region 虚 接口
        /// <summary>
        /// Get type name.
        /// </summary>
        /// <returns>Type name</returns>
        public override string GetTypeName()
        {
            return db.StringTable.pae(34990);
        }
        /// <summary>
        /// Resolve the area of the texture to display.
        /// </summary>
        protected virtual Geometry.Bounds ResolveAlignment()
        {
            if (ImageTexture != null)
            {
                // uint.MaxValue selects the alignment area; any other value selects the item of
                // that index.
                if (ItemIndex != uint.MaxValue)
                {
                    return ImageTexture.CellBounds(ItemIndex);
                }
                return ImageTexture.MapToParent(AlignmentMode);
            }
            // With no texture the default area is used.
            return Geometry.Bounds.Empty;
        }
        #endregion
        /// <summary>
        /// Obtain the default size.
        /// </summary>
        /// <returns>Default size.</returns>
        public Geometry.Size2 GetSize()
        {
            return Shape.GetBounds().GetSize();
        }
        /// <summary>
        /// Set the shape of the image to the given size.
        /// </summary>
        /// <param name="size">Image size.</param>
        public void SetSize(Geometry.Size2 size)
        {
            SetShape(new Geometry.Quad(size.GetX(), size.GetY()));
        }
        /// <summary>
        /// Obtain the natural size of the texture.
        /// </summary>
        /// <returns>Texture size.</returns>
        public Geometry.Size2 GetNaturalSize()
        {
            // The state is updated first so that a changed texture name is loaded before its size
            // is read.
            UpdateState();
            if (ImageTexture == null)
            {
                return Shape.GetBounds().GetSize();
            }
            // The size of item 0 of the texture is taken as its natural size.
            return (Geometry.Size2)ImageTexture.CellPixelBounds(0u).GetSize();
        }
        /// <summary>
        /// Update the render geometry from the texture and the widget state.
        /// </summary>
        protected void RefreshFromSources()
        {
            // Mask 1026 covers the name flag 1024 plus flag 2; a successful load calls SetTexture,
            // which sets flag 512 so the block below also runs in this pass.
            if (IsDirty(1026u))
            {
                Resources.ResourceManager manager = Resources.ResourceManager.Instance;
                if (manager != null)
                {
                    // LoadImage is called even for an empty name; whatever it returns becomes the
                    // texture.
                    SetTexture(manager.LoadImage(CaptionText));
                }
            }
            if (IsDirty(449u))
            {
                Renderer.SetFirstPoints(TransformedShape);
            }
            if (IsDirty(5u))
            {
                Renderer.SetStyle(WorldTint);
            }
            // This block must stay after the load above so that it sees the texture just loaded.
            if (IsDirty(512u))
            {
                Renderer.SetContext((Core2.Element)ImageTexture);
                Renderer.SetSecondPointsFromRect(ResolveAlignment());
            }
        }
        /// <summary>
        /// Resize the image to the natural size of its texture.
        /// </summary>
        public void ApplyCurrentSelection()
        {
            SetSize(GetNaturalSize());
        }
    }
}
