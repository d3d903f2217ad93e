/*
 * Draws a texture stretched over a deformable grid of points, with one quad per grid cell in each
 * of three layers. Setters store values and raise dirty flags, and OnStateUpdate calls
 * RebuildLayers, which consumes those flags in stages. The stages are: reload the texture,
 * transform PointGrid into CellGrid and place every quad's corners, bind the texture, and tint by
 * Blend. The last stage assigns sub-rectangles of the HorizontalTile cell to BaseLayer and of the
 * VerticalTile cell to BlendLayer, with MainLayer taking offsets from the first and scales from
 * the second. OnDraw cross-fades BaseLayer and BlendLayer around MainLayer, and GridBlend
 * keyframes drive points, tiles and Blend.
 */
using System;
using System.Xml;

namespace App.Drawing
{
    using Animation = global::Animation;
    public class TexturedMesh : SchematicElement, global::Geometry.ICornerPoints, Elements.IClothAnchor
    {
        public const string TypeTag = "gsft";

        /// <summary>
        /// Control points, edited through SetPoints, ICornerPoints and IClothAnchor.SetSize.
        /// </summary>
        protected App.Geometry.VertexGrid<App.Geometry.Vector2Value> PointGrid = new App.Geometry.VertexGrid<App.Geometry.Vector2Value>();
        /// <summary>
        /// Copy of PointGrid passed through WorldMatrix in RebuildLayers. It supplies drawn
        /// corners, the wireframe, hit testing and Bounds.
        /// </summary>
        protected App.Geometry.VertexGrid<App.Geometry.Vector2Value> CellGrid = new App.Geometry.VertexGrid<App.Geometry.Vector2Value>();
        protected Core2.Texture2 Texture;
        protected string TexturePath = String.Empty;
        /// <summary>
        /// Texture cell that BaseLayer samples and that MainLayer takes offsets from; changes raise
        /// flag 2048.
        /// </summary>
        protected uint HorizontalTile;
        /// <summary>
        /// Texture cell that BlendLayer samples and that MainLayer takes scales from; changes raise
        /// flag 4096.
        /// </summary>
        protected uint VerticalTile;
        /// <summary>
        /// Cross-fade weight: BaseLayer alpha is 1 minus Blend and BlendLayer alpha is Blend.
        /// Changes raise flag 8192.
        /// </summary>
        protected float Blend;
        /// <summary>
        /// Per-cell quads. All three lists share one index, assigned row by row in RebuildLayers.
        /// </summary>
        protected Enumerators.ReusableList<Geometry2.Quad> BaseLayer = new Enumerators.ReusableList<Geometry2.Quad>();
        protected Enumerators.ReusableList<Geometry2.CornerQuad> MainLayer = new Enumerators.ReusableList<Geometry2.CornerQuad>();
        protected Enumerators.ReusableList<Geometry2.Quad> BlendLayer = new Enumerators.ReusableList<Geometry2.Quad>();

        public TexturedMesh()
        {
        }

        public App.Geometry.VertexGrid<App.Geometry.Vector2Value> GetPoints()
        {
            return PointGrid;
        }

        public void SetPoints(App.Geometry.VertexGrid<App.Geometry.Vector2Value> value)
        {
            // Passing this mesh's own grid does nothing.
            if (PointGrid != value)
            {
                // A change in grid dimensions also raises 512, so the texture is rebound, tints
                // are reapplied and tile rectangles are recomputed for the new cell count.
                if (PointGrid.ColumnCount() != value.ColumnCount() ||
                    PointGrid.RowCount() != value.RowCount())
                    MarkDirty(512u);
                PointGrid.CopyFrom(value);
                MarkDirty(256u);
            }
        }

        public App.Geometry.VertexGrid<App.Geometry.Vector2Value> GetCells()
        {
            return CellGrid;
        }

        public string GetTexturePath()
        {
            return TexturePath;
        }

        public void SetTexturePath(string path)
        {
            if (TexturePath != path)
            {
                TexturePath = path;
                // The texture loads immediately and replaces any texture set through SetTexture.
                Texture = Resources.ResourceManager.Instance.LoadImage(TexturePath);
                // Flag 1024 rebinds the texture on every layer and recomputes both tile mappings.
                MarkDirty(1024u);
            }
        }

        public Core2.Texture2 GetTexture()
        {
            return Texture;
        }

        public void SetTexture(Core2.Texture2 texture)
        {
            if (Texture != texture)
            {
                Texture = texture;
                MarkDirty(1024u);
            }
        }

        public uint GetHorizontalTile()
        {
            return HorizontalTile;
        }

        public void SetHorizontalTile(uint tile)
        {
            if (HorizontalTile != tile)
            {
                HorizontalTile = tile;
                MarkDirty(2048u);
            }
        }

        public uint GetVerticalTile()
        {
            return VerticalTile;
        }

        public void SetVerticalTile(uint tile)
        {
            if (VerticalTile != tile)
            {
                VerticalTile = tile;
                MarkDirty(4096u);
            }
        }

        public float GetBlend()
        {
            return Blend;
        }

        public void SetBlend(float blend)
        {
            // Equals treats NaN as equal to NaN, so repeatedly setting NaN does not keep marking
            // the mesh dirty.
            if (!Blend.Equals(blend))
            {
                Blend = blend;
                MarkDirty(8192u);
            }
        }

        public override string GetTypeName()
        {
            return db.StringTable.Get(8528);
        }

        public override void Dispose()
        {
            base.Dispose();
            PointGrid.Clear();
            CellGrid.Clear();
            BaseLayer.Clear();
            BlendLayer.Clear();
            Texture = null;
        }

        public override void Expose()
        {
            base.Expose();
            // Resetting through the setters raises the matching flags, so the next update rebuilds
            // the layers.
            SetTexturePath(String.Empty);
            SetHorizontalTile(0);
            SetVerticalTile(0);
            SetBlend(0f);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable other)
        {
            TexturedMesh mesh = other as TexturedMesh;
            if (mesh != null)
            {
                SetPoints(mesh.GetPoints());
                // The texture is copied before the path; if the paths differ, the path setter
                // reloads and replaces the copied texture.
                SetTexture(mesh.GetTexture());
                SetTexturePath(mesh.GetTexturePath());
            }
            return base.Copy(other);
        }

        public override Data2.ICopyable Clone()
        {
            return new TexturedMesh().Copy(this);
        }

        public override Animation.AnimationTrack CreateState()
        {
            // Keyframes are GridBlend, carrying a grid, two tile indices and a weight.
            return new Animation.TypedAnimationTrack<GridBlend>();
        }

        public override void ApplyState(Animation.Keyframe frame)
        {
            GridBlend blend = frame as GridBlend;
            if (blend != null)
            {
                SetPoints(blend.GetGrid());
                // GridBlend's start index drives HorizontalTile and its end index drives
                // VerticalTile.
                SetHorizontalTile(blend.GetStartIndex());
                SetVerticalTile(blend.GetEndIndex());
                SetBlend(blend.GetWeight());
            }
            base.ApplyState(frame);
        }

        public override void WriteState(Animation.Keyframe frame)
        {
            GridBlend blend = frame as GridBlend;
            if (blend != null)
            {
                blend.SetGrid(PointGrid);
                blend.SetStartIndex(GetHorizontalTile());
            }
            base.WriteState(frame);
        }

        protected override void OnDraw(Core2.ShapeRenderer renderer)
        {
            if (Texture != null)
            {
                renderer.SetFill(Layer);
                // Exact comparisons: at Blend 1 the base layer is skipped and at 0 the blend layer
                // is skipped. In between, both are drawn with complementary alpha so they
                // cross-fade, and MainLayer is drawn between them in quad mode.
                if (!Blend.Equals(1f))
                {
                    renderer.SetStroke(Core2.DrawMode.indexedgeom);
                    renderer.DrawList(BaseLayer);
                }
                renderer.SetStroke(Core2.DrawMode.quads);
                renderer.DrawList(MainLayer);
                if (!Blend.Equals(0f))
                {
                    renderer.SetStroke(Core2.DrawMode.indexedgeom);
                    renderer.DrawList(BlendLayer);
                }
            }
        }

        protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
        {
            int rows = CellGrid.LastRowIndex();
            int columns = CellGrid.LastColumnIndex();
            global::Geometry.Quad cell = global::Geometry.Quad.Empty;
            for (int i = 0; i < rows; ++i)
            {
                for (int n = 0; n < columns; ++n)
                {
                    CellGrid.TryGetCell(i, n, out cell);
                    renderer.DrawQuad(cell, color);
                }
            }
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
            RebuildLayers();
        }

        public override bool AcceptsPoint(global::Geometry.Vector22 point)
        {
            // Hit testing uses the transformed grid, not PointGrid.
            return CellGrid.ContainsPoint(point);
        }

        public override int GetAttributeIndex(string name)
        {
            int ret = AttributeNames.IndexOf(name);
            // The path attribute sits at index 10, after base indices 0 to 9.
            if (ret >= 0)
                return ret + 10;
            return base.GetAttributeIndex(name);
        }

        public override string GetAttributeName(int index)
        {
            if (index >= 10 &&
                index < 11)
                return AttributeNames.GetName(index - 10);
            return base.GetAttributeName(index);
        }

        public override int GetAttributeCount()
        {
            return 11;
        }

        public override bool SetAttribute(int index, Serialization.AttributeReader reader)
        {
            TextureAttribute at = (TextureAttribute)index;
            if (at == TextureAttribute.path)
            {
                SetTexturePath(Serialization.ReaderExtensions.ReadString(reader));
                return true;
            }
            return base.SetAttribute(index, reader);
        }

        public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
        {
            TextureAttribute at = (TextureAttribute)index;
            if (at == TextureAttribute.path)
            {
                writer.Write(TexturePath);
                return true;
            }
            return base.GetAttribute(index, writer);
        }

        public override bool IsDefaultAttribute(int index)
        {
            TextureAttribute at = (TextureAttribute)index;
            // An empty or null path counts as default.
            if (at == TextureAttribute.path)
                return String.IsNullOrEmpty(TexturePath);
            return base.IsDefaultAttribute(index);
        }

        global::Geometry.Vector22 global::Geometry.ICornerPoints.GetElementAt(int index)
        {
            return (global::Geometry.Vector22)PointGrid.GetVertex(index);
        }

        void global::Geometry.ICornerPoints.SetElementAt(int index, global::Geometry.Vector22 point)
        {
            // Setting the same coordinates returns early, so no rebuild is scheduled.
            if (PointGrid.GetVertex(index).Coordinates == point)
                return;
            PointGrid.GetVertex(index).Coordinates = point;
            MarkDirty(256u);
        }

        int global::Geometry.ICornerPoints.GetCount()
        {
            return PointGrid.VertexCount();
        }

        global::Geometry.Size2 Elements.IClothAnchor.GetSize()
        {
            UpdateState();
            return PointGrid.GetBorderPolyline().GetSize();
        }

        void Elements.IClothAnchor.SetSize(global::Geometry.Size2 size)
        {
            // Only flag 256 is raised, so corner positions are rebuilt but texture binding and
            // tile mappings are not.
            PointGrid.FillFromQuad(new global::Geometry.Quad(size.GetX(), size.GetY()));
            MarkDirty(256u);
        }

        global::Geometry.Size2 Elements.IClothAnchor.GetNaturalSize()
        {
            UpdateState();
            // Natural size prefers the pixel size of the texture's first cell and falls back to
            // the grid's border size.
            if (Texture != null)
                return (global::Geometry.Size2)Texture.CellPixelBounds(0).GetSize();
            return PointGrid.GetBorderPolyline().GetSize();
        }

        public void RebuildLayers()
        {
            // Flag 2 forces a reload: the path is blanked first so that SetTexturePath's
            // inequality check passes and the texture is loaded again.
            if (IsDirty(2u))
            {
                string path = TexturePath;
                TexturePath = String.Empty;
                SetTexturePath(path);
            }

            if (IsDirty(256u | 128u | 64u | 1u))
            {
                // Corner positions follow the world matrix, so point edits and transform changes
                // re-place every quad.
                App.Geometry.VertexGrid<App.Geometry.Vector2Value>.Transform(CellGrid, WorldMatrix, PointGrid);
                Bounds = CellGrid.GetBorderPolyline();
                // All three lists are trimmed with the grid's cell count, keeping one slot per
                // cell under a shared index.
                BaseLayer.TrimTo(CellGrid.CellCount());
                MainLayer.TrimTo(CellGrid.CellCount());
                BlendLayer.TrimTo(CellGrid.CellCount());
                int rows = CellGrid.LastRowIndex();
                int columns = CellGrid.LastColumnIndex();
                if (BaseLayer.GetCount() > 0)
                {
                    Geometry2.Quad baseQuad;
                    Geometry2.Quad blendQuad = null;
                    Geometry2.CornerQuad mainQuad = null;
                    int index = 0;
                    // index walks the cells row by row, and each cell's four corners are written
                    // to the same slot in all three layers.
                    for (int x = 0; x < rows; ++x)
                    {
                        for (int y = 0; y < columns; ++y)
                        {
                            baseQuad = BaseLayer.GetAt(index);
                            mainQuad = MainLayer.GetAt(index);
                            blendQuad = BlendLayer.GetAt(index);
                            for (int ni = 0; ni < 4; ++ni)
                            {
                                App.Geometry.Vector2Value p = CellGrid.GetCellCorner(x, y, ni);
                                Geometry2.Vertex av = baseQuad[ni];
                                av.SetPosition(p.GetCoordinates());
                                av = blendQuad[ni];
                                av.SetPosition(p.GetCoordinates());
                                Geometry2.Placement corner = mainQuad.GetCorner(ni);
                                corner.Position = p.GetCoordinates();
                            }
                            ++index;
                        }
                    }
                }
            }

            if (IsDirty(512u | 1024u))
            {
                // Rebinding happens on a texture change (1024) or a grid resize (512). MainLayer
                // samples the same texture as both primary and secondary.
                int count = PointGrid.CellCount();
                for (int i = 0; i < count; ++i)
                {
                    BaseLayer.GetAt(i).SetContext(Texture);
                    MainLayer.GetAt(i).SetPrimary(Texture);
                    MainLayer.GetAt(i).SetSecondary(Texture);
                    BlendLayer.GetAt(i).SetContext(Texture);
                }
            }

            if (IsDirty(8192u | 512u | 4u | 1u))
            {
                Core2.Color2 baseTint = Core2.Color2.White;
                Core2.Color2 blendTint = Core2.Color2.White;
                // Example: Blend 0.25 gives base alpha 0.75 and blend alpha 0.25, each multiplied
                // by WorldTint, while MainLayer takes WorldTint unchanged.
                baseTint.AlphaFraction(1 - Blend);
                baseTint = WorldTint * baseTint;
                blendTint.AlphaFraction(Blend);
                blendTint = WorldTint * blendTint;
                int count = PointGrid.CellCount();
                for (int i = 0; i < count; ++i)
                {
                    BaseLayer.GetAt(i).SetStyle(baseTint);
                    MainLayer.GetAt(i).SetAllTints(WorldTint);
                    BlendLayer.GetAt(i).SetStyle(blendTint);
                }
            }

            // The guard keeps rows and columns positive, so the divisions below never divide by
            // zero.
            if (IsDirty(2048u | 1024u | 512u) && CellGrid.LastRowIndex() > 0 && CellGrid.LastColumnIndex() > 0)
            {
                int rows = CellGrid.LastRowIndex();
                int columns = CellGrid.LastColumnIndex();
                // Without a texture, Bounds.Empty is used, so every cell rectangle is taken from
                // it.
                global::Geometry.Bounds tileRect = Texture != null ? Texture.CellBounds(HorizontalTile) : global::Geometry.Bounds.Empty;
                // The tile's texture rectangle is split evenly across the cells. Example: a tile 0
                // to 1 wide over 4 columns gives cellWidth 0.25, so the third column samples 0.5
                // to 0.75.
                float cellWidth = tileRect.GetWidth() / columns;
                float cellHeight = tileRect.GetHeight() / rows;
                int index = 0;
                global::Geometry.Bounds rect = tileRect;
                for (int x = 0; x < rows; ++x)
                {
                    // Each row fixes its bottom edge and restarts at the tile's left side, and
                    // Min.Y advances once the row is done.
                    rect.Max.Y = rect.Min.Y + cellHeight;
                    rect.Min.X = tileRect.GetLeft();
                    for (int y = 0; y < columns; ++y)
                    {
                        rect.Max.X = rect.Min.X + cellWidth;
                        BaseLayer.GetAt(index).SetSecondPointsFromRect(rect);
                        // MainLayer gets its offsets from the horizontal tile here and its scales
                        // from the vertical tile in the next block.
                        MainLayer.GetAt(index).ApplyQuadAccessOffsets(rect);
                        rect.Min.X = rect.Min.X + cellWidth;
                        ++index;
                    }
                    rect.Min.Y = rect.Min.Y + cellHeight;
                }
            }

            // Same walk as above, but over the VerticalTile cell, feeding BlendLayer and
            // MainLayer's scales.
            if (IsDirty(4096u | 1024u | 512u) && CellGrid.LastRowIndex() > 0 && CellGrid.LastColumnIndex() > 0)
            {
                int rows = CellGrid.LastRowIndex();
                int columns = CellGrid.LastColumnIndex();
                global::Geometry.Bounds tileRect = Texture != null ? Texture.CellBounds(VerticalTile) : global::Geometry.Bounds.Empty;
                float cellWidth = tileRect.GetWidth() / columns;
                float cellHeight = tileRect.GetHeight() / rows;
                int index = 0;
                global::Geometry.Bounds rect = tileRect;
                for (int x = 0; x < rows; ++x)
                {
                    rect.Max.Y = rect.Min.Y + cellHeight;
                    rect.Min.X = tileRect.GetLeft();
                    for (int y = 0; y < columns; ++y)
                    {
                        rect.Max.X = rect.Min.X + cellWidth;
                        BlendLayer.GetAt(index).SetSecondPointsFromRect(rect);
                        MainLayer.GetAt(index).ApplyQuadAccessScales(rect);
                        rect.Min.X = rect.Min.X + cellWidth;
                        ++index;
                    }
                    rect.Min.Y = rect.Min.Y + cellHeight;
                }
            }
        }

        #region Attributes

        private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(new[] { db.StringTable.Get(8540) });

        #endregion Attributes
    }
}
