/*
 * Batches 2D lines, filled quads and textured quads into one vertex list, then draws them with
 * immediate-mode GL using a material taken from a 4×14 table. Each OnDraw* call compares its
 * primitive kind and bound textures with the current batch, and any difference flushes the pending
 * vertices first. Blend and clip changes flush too, so one GL.Begin/End run always shares one
 * primitive, one texture pair and one material. Flush picks the material from BlendMode, the
 * stroke mode, the bound textures and whether a render target is bound. ApplySurface and
 * OnBeginDraw switch between a render texture and the screen, pairing GL.PushMatrix with
 * GL.PopMatrix. Attach must run before drawing so the materials exist.
 */
using System;
using UnityEngine;

namespace App.Rendering {
	using Geometry = global::Geometry;
	public class QuadBatchRenderer : Core2.ShapeRenderer
	{
		#region Members

		/// <summary>
		/// Passed to the vertex list's constructor.
		/// </summary>
		protected const int BatchCapacity = 2048;
		/// <summary>
		/// Indexed as [(int)BlendMode][column]. The 4 rows of 14 match ShaderNames, and a slot
		/// stays null when its shader did not load.
		/// </summary>
		protected Material[][] Materials;
		/// <summary>
		/// Pending vertices of the current batch. AddNew hands out a pooled QuadVertex that each
		/// draw method fills through Set.
		/// </summary>
		protected Enumerators.ReusableList<QuadVertex> Vertices;
		/// <summary>
		/// Textures of the current batch, compared by reference, with null meaning untextured. Only
		/// the CornerQuad path sets SecondaryTexture.
		/// </summary>
		protected Core2.Element MainTexture;
		protected Core2.Element SecondaryTexture;
		/// <summary>
		/// Primitive kind of the current batch, turned into the GL.Begin mode by ToGLPrimitive.
		/// </summary>
		protected PrimitiveKind PrimitiveMode;
		/// <summary>
		/// Last blend and clip modes seen here. A change of either flushes the batch.
		/// </summary>
		protected Core2.BlendState BlendMode;
		protected Core2.DrawMode ClipMode;

		/// <summary>
		/// Transparent black, used to clear the colour of each target bound by ApplySurface.
		/// </summary>
		protected readonly Color ClearColor;

		/// <summary>
		/// Shader resource names, one per material slot, in the same 4×14 layout as Materials.
		/// </summary>
		protected static readonly string[][] ShaderNames;

		#endregion

		#region Constructors

		//***********
		static QuadBatchRenderer( )
		{
			ShaderNames=new string[][]{
				new string[]{
					db.StringTable.Get( 47622 ),db.StringTable.Get( 47664 ),db.StringTable.Get( 47708 ),db.StringTable.Get( 47750 ),
					db.StringTable.Get( 47794 ),db.StringTable.Get( 47840 ),db.StringTable.Get( 47888 ),db.StringTable.Get( 47934 ),
					db.StringTable.Get( 47982 ),db.StringTable.Get( 48028 ),db.StringTable.Get( 48076 ),db.StringTable.Get( 48122 ),
					db.StringTable.Get( 48170 ),db.StringTable.Get( 48216 )
				},
				new string[]{
					db.StringTable.Get( 48264 ),db.StringTable.Get( 48312 ),db.StringTable.Get( 48362 ),db.StringTable.Get( 48410 ),
					db.StringTable.Get( 48460 ),db.StringTable.Get( 48512 ),db.StringTable.Get( 48566 ),db.StringTable.Get( 48618 ),
					db.StringTable.Get( 48672 ),db.StringTable.Get( 48724 ),db.StringTable.Get( 48778 ),db.StringTable.Get( 48830 ),
					db.StringTable.Get( 48884 ),db.StringTable.Get( 48936 )
				},
				new string[]{
					db.StringTable.Get( 48990 ),db.StringTable.Get( 49034 ),db.StringTable.Get( 49080 ),db.StringTable.Get( 49124 ),
					db.StringTable.Get( 49170 ),db.StringTable.Get( 49218 ),db.StringTable.Get( 49268 ),db.StringTable.Get( 49316 ),
					db.StringTable.Get( 49366 ),db.StringTable.Get( 49414 ),db.StringTable.Get( 49464 ),db.StringTable.Get( 49512 ),
					db.StringTable.Get( 49562 ),db.StringTable.Get( 49610 )
				},
				new string[]{
					db.StringTable.Get( 49660 ),db.StringTable.Get( 49702 ),db.StringTable.Get( 49746 ),db.StringTable.Get( 49788 ),
					db.StringTable.Get( 49832 ),db.StringTable.Get( 49878 ),db.StringTable.Get( 49926 ),db.StringTable.Get( 49972 ),
					db.StringTable.Get( 50020 ),db.StringTable.Get( 50066 ),db.StringTable.Get( 50114 ),db.StringTable.Get( 50160 ),
					db.StringTable.Get( 50208 ),db.StringTable.Get( 50254 )
				}
			};
		}

		//***********
		public QuadBatchRenderer(Viewport2.DisplayViewport a):base( a )
		{
			// Every slot starts null, and LoadShaders fills those whose shader exists.
			Materials=new Material[][]{
				new Material[14] { null, null, null, null, null, null, null, null, null, null, null, null, null, null },
				new Material[14] { null, null, null, null, null, null, null, null, null, null, null, null, null, null },
				new Material[14] { null, null, null, null, null, null, null, null, null, null, null, null, null, null },
				new Material[14] { null, null, null, null, null, null, null, null, null, null, null, null, null, null }
			};
			Vertices=new Enumerators.ReusableList<QuadVertex>( BatchCapacity );
			ClearColor=new Color( 0.0f,0.0f,0.0f,0.0f );
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the materials and sets the pixel matrix for the current target.
		/// GL.InvalidateState makes Unity drop its cached render state after these direct GL calls.
		/// </summary>
		public override void Attach( )
		{
			base.Attach( );

			LoadShaders( );
			UpdateViewport( );

			GL.InvalidateState( );
		}

		/// <summary>
		/// Destroys every material and nulls the table. Any later Flush then resolves no material
		/// and drops its batch.
		/// </summary>
		public override void Dispose( )
		{
			base.Dispose( );

			DestroyMaterials( );
		}

		/// <summary>
		/// Viewport events are ignored. The pixel matrix is only recomputed on Attach and on target
		/// switches.
		/// </summary>
		public override void OnSourceEvent( Viewport2.DisplayViewport screen,Viewport2.ViewportChange channel )
		{
		}

		public override bool ApplySurface( Core2.ContextBase surface )
		{
			// Vertices queued for the previous target are drawn there before the switch.
			Flush( );

			// Saves the current matrix. OnBeginDraw pops it, so every ApplySurface needs a
			// matching OnBeginDraw.
			GL.PushMatrix( );

			BindTarget( surface );
			// Clears only the colour of the newly bound target, to transparent black, and leaves
			// depth untouched.
			GL.Clear( false,true,ClearColor );

			// The queue is empty after the flush, so the recorded textures are reset to match it.
			// The next textured draw records its own.
			MainTexture=null;
			SecondaryTexture=null;

			return true;
		}

		public override void OnBeginDraw( )
		{
			// Draws whatever is still queued for the render target, restores the matrix saved by
			// ApplySurface, then binds the screen again before the base class runs.
			Flush( );
			GL.PopMatrix( );

			BindTarget( null );

			base.OnBeginDraw( );
		}

		public override void OnFillChanged( Core2.BlendState pass )
		{
			// The queued vertices are drawn with the old blend row before BlendMode changes. The
			// base class hears of the new state only after that batch is out.
			if( pass!=BlendMode ) {
				Flush( );

				BlendMode=pass;
			}
			base.OnFillChanged( pass );
		}

		public override void OnStrokeChanged( Core2.DrawMode mask )
		{
			// As with blending, the old batch is drawn before the clip mode and the base class's
			// stroke state move on.
			if( mask!=ClipMode ) {
				Flush( );

				ClipMode=mask;
			}
			base.OnStrokeChanged( mask );
		}

		protected override void OnDrawSegment( Geometry.Vector22 p,Geometry.Vector22 v,Core2.Color2 color )
		{
			// A segment needs an untextured LINES batch. Otherwise the current batch is drawn
			// first and the state is switched. Each segment adds two vertices.
			if( PrimitiveMode!=PrimitiveKind.Lines || MainTexture!=null || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Lines;
				MainTexture=null;
				SecondaryTexture=null;
			}

			Vertices.AddNew( ).Set( p,color );
			Vertices.AddNew( ).Set( v,color );
		}

		protected override void OnDrawRect( Geometry.Rect2 a,Core2.Color2 color )
		{
			if( PrimitiveMode!=PrimitiveKind.Lines || MainTexture!=null || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Lines;
				MainTexture=null;
				SecondaryTexture=null;
			}

			// GL.LINES takes vertex pairs, so the outline becomes four separate edges with corners
			// repeated: Min→TopRight, TopRight→Max, Max→BottomLeft and BottomLeft→Min, eight
			// vertices in all.
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.Min,color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.GetTopRight( ),color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.GetTopRight( ),color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.Max,color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.Max,color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.GetBottomLeft( ),color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.GetBottomLeft( ),color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.Min,color );
		}

		protected override void OnDrawQuad( Geometry.Quad a,Core2.Color2 color )
		{
			if( PrimitiveMode!=PrimitiveKind.Lines || MainTexture!=null || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Lines;
				MainTexture=null;
				SecondaryTexture=null;
			}
			// Same pairing for an arbitrary quad: edges 0→1, 1→2, 2→3 and 3→0.
			Vertices.AddNew( ).Set( a.corner0,color );
			Vertices.AddNew( ).Set( a.corner1,color );
			Vertices.AddNew( ).Set( a.corner1,color );
			Vertices.AddNew( ).Set( a.corner2,color );
			Vertices.AddNew( ).Set( a.corner2,color );
			Vertices.AddNew( ).Set( a.corner3,color );
			Vertices.AddNew( ).Set( a.corner3,color );
			Vertices.AddNew( ).Set( a.corner0,color );
		}

		protected override void OnDrawFilledRect( Geometry.Rect2 a,Core2.Color2 color )
		{
			// Filled shapes share an untextured QUADS batch, four vertices per rectangle in
			// outline order.
			if( PrimitiveMode!=PrimitiveKind.Quads || MainTexture!=null || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Quads;
				MainTexture=null;
				SecondaryTexture=null;
			}

			// Corners go Min, TopRight, Max, BottomLeft, so consecutive vertices trace the
			// rectangle's edge.
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.Min,color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.GetTopRight( ),color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.Max,color );
			Vertices.AddNew( ).Set( (Geometry.Vector22)a.GetBottomLeft( ),color );
		}

		protected override void OnDrawFilledQuad( Geometry.Quad a,Core2.Color2 color )
		{
			if( PrimitiveMode!=PrimitiveKind.Quads || MainTexture!=null || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Quads;
				MainTexture=null;
				SecondaryTexture=null;
			}
			Vertices.AddNew( ).Set( a.corner0,color );
			Vertices.AddNew( ).Set( a.corner1,color );
			Vertices.AddNew( ).Set( a.corner2,color );
			Vertices.AddNew( ).Set( a.corner3,color );
		}

		protected override void OnDrawItem( Geometry2.ClipRegion a )
		{
			// The object casts compare identity, bypassing any overloaded equality, so only the
			// very same viewport instance continues the batch.
			if( PrimitiveMode!=PrimitiveKind.Quads || (object)MainTexture!=(object)a.GetViewport( ) || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Quads;
				MainTexture=a.GetViewport( );
				SecondaryTexture=null;
			}
			// x and y run start/start, end/start, end/end, start/end, tracing the rectangle
			// spanned by the two states. U comes from ExactX, and V is flipped as 1 − ExactY
			// because the pixel matrix puts y = 0 at the top while texture V starts at the bottom.
			// GetBlendMode() gives every vertex its colour.
			Vertices.AddNew( ).Set(
				(float)a.GetStartState( ).PixelX,
				(float)a.GetStartState( ).PixelY,
				a.GetBlendMode( ),
				a.GetStartState( ).ExactX,
				1.0f - a.GetStartState( ).ExactY
			);
			Vertices.AddNew( ).Set(
				(float)a.GetEndState( ).PixelX,
				(float)a.GetStartState( ).PixelY,
				a.GetBlendMode( ),
				a.GetEndState( ).ExactX,
				1.0f - a.GetStartState( ).ExactY
			);
			Vertices.AddNew( ).Set(
				(float)a.GetEndState( ).PixelX,
				(float)a.GetEndState( ).PixelY,
				a.GetBlendMode( ),
				a.GetEndState( ).ExactX,
				1.0f - a.GetEndState( ).ExactY
			);
			Vertices.AddNew( ).Set(
				(float)a.GetStartState( ).PixelX,
				(float)a.GetEndState( ).PixelY,
				a.GetBlendMode( ),
				a.GetStartState( ).ExactX,
				1.0f - a.GetEndState( ).ExactY
			);
		}

		protected override void OnDrawItem( Geometry2.Quad a)
		{
			// Batches by GetContext() identity, the same way the ClipRegion overload batches by
			// viewport.
			if( PrimitiveMode!=PrimitiveKind.Quads || (object)MainTexture!=(object)a.GetContext( ) || SecondaryTexture!=null ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Quads;
				MainTexture=a.GetContext( );
				SecondaryTexture=null;
			}

			// Vertices 0 to 3 go in as given, with V flipped as 1 − ExtentY.
			Vertices.AddNew( ).Set(
				a.GetVertex0( ).PosX,
				a.GetVertex0( ).PosY,
				a.GetVertex0( ).Style,
				a.GetVertex0( ).ExtentX,
				1.0f - a.GetVertex0( ).ExtentY
			);
			Vertices.AddNew( ).Set(
				a.GetVertex1( ).PosX,
				a.GetVertex1( ).PosY,
				a.GetVertex1( ).Style,
				a.GetVertex1( ).ExtentX,
				1.0f - a.GetVertex1( ).ExtentY
			);
			Vertices.AddNew( ).Set(
				a.GetVertex2( ).PosX,
				a.GetVertex2( ).PosY,
				a.GetVertex2( ).Style,
				a.GetVertex2( ).ExtentX,
				1.0f - a.GetVertex2( ).ExtentY
			);
			Vertices.AddNew( ).Set(
				a.GetVertex3( ).PosX,
				a.GetVertex3( ).PosY,
				a.GetVertex3( ).Style,
				a.GetVertex3( ).ExtentX,
				1.0f - a.GetVertex3( ).ExtentY
			);

		}

		protected override void OnDrawItem( Geometry2.CornerQuad a )
		{
			// Both textures key the batch, so a quad with the same primary texture but a different
			// secondary one still flushes.
			if( PrimitiveMode!=PrimitiveKind.Quads || (object)MainTexture!=(object)a.GetPrimary( ) || (object)SecondaryTexture!=(object)a.GetSecondary( ) ) {
				Flush( );
				PrimitiveMode=PrimitiveKind.Quads;
				MainTexture=a.GetPrimary( );
				SecondaryTexture=a.GetSecondary( );
			}

			// The corners go in slot order. Every filler (SetFromPointQuad, SetSize, the QuadAccess
			// setters, TexturedMesh's cell corners) keeps them in outline order, the third slot BR
			// and the fourth BL whatever their names, so QUADS draws a filled rectangle, as the
			// other quad paths do.
			Vertices.AddNew( ).Set(
				a.GetTopLeft( ).PositionX,
				a.GetTopLeft( ).PositionY,
				a.GetTopLeft( ).Color,
				a.GetTopLeft( ).SizeX,
				1.0f - a.GetTopLeft( ).SizeY,
				a.GetTopLeft( ).OriginX,
				1.0f - a.GetTopLeft( ).OriginY
			);
			// Size fills the first UV pair (texture unit 0) and Origin the second (unit 1), both
			// with V flipped.
			Vertices.AddNew( ).Set(
				a.GetTopRight( ).PositionX,
				a.GetTopRight( ).PositionY,
				a.GetTopRight( ).Color,
				a.GetTopRight( ).SizeX,
				1.0f - a.GetTopRight( ).SizeY,
				a.GetTopRight( ).OriginX,
				1.0f - a.GetTopRight( ).OriginY
			);
			Vertices.AddNew( ).Set(
				a.GetBottomLeft( ).PositionX,
				a.GetBottomLeft( ).PositionY,
				a.GetBottomLeft( ).Color,
				a.GetBottomLeft( ).SizeX,
				1.0f - a.GetBottomLeft( ).SizeY,
				a.GetBottomLeft( ).OriginX,
				1.0f - a.GetBottomLeft( ).OriginY
			);
			Vertices.AddNew( ).Set(
				a.GetBottomRight( ).PositionX,
				a.GetBottomRight( ).PositionY,
				a.GetBottomRight( ).Color,
				a.GetBottomRight( ).SizeX,
				1.0f - a.GetBottomRight( ).SizeY,
				a.GetBottomRight( ).OriginX,
				1.0f - a.GetBottomRight( ).OriginY
			);
		}

		/// <summary>
		/// Each missing shader leaves its slot null. HideAndDontSave keeps the materials out of the
		/// hierarchy and out of scene saving, so only DestroyMaterials frees them.
		/// </summary>
		protected void LoadShaders( )
		{
			for( int i=0;i<4;i++ ) {
				for( int j=0;j<14;j++ ) {
					Shader sh=UnityEngine.Resources.Load( ShaderNames[i][j] ) as Shader;

					if( sh!=null ) {
						Material mat=new Material( sh );

						Materials[i][j]=mat;

						mat.hideFlags=HideFlags.HideAndDontSave;
					}
				}
			}
		}

		protected void DestroyMaterials( )
		{
			for( int i=0;i<4;i++ ) {
				for( int j=0;j<14;j++ ) {
					Material m=Materials[i][j];

					if( m!=null ) {
						// Object.Destroy takes effect at the end of the current frame, not
						// immediately.
						UnityEngine.Object.Destroy( m );
					}

					Materials[i][j]=null;
				}
			}
		}

		/// <summary>
		/// Returns true only when vertices were drawn. An empty queue returns false without
		/// touching GL. When no material resolves, the queue is still cleared, so that batch is
		/// discarded rather than carried into the next.
		/// </summary>
		protected bool Flush( )
		{
			bool ret=false;

			if( Vertices.GetCount( )<=0 )
				return ret;

			Material material=ResolveMaterial( );

			if( material!=null ) {

				// Binds the material's first pass for the GL calls in DrawBatch.
				material.SetPass( 0 );

				DrawBatch( );
				ret=true;
			}

			Vertices.Clear( );

			return ret;
		}

		protected Material ResolveMaterial( )
		{
			// Column = channel × 2, plus 1 when a render target is bound. Channel 0 is untextured
			// and 1 has a main texture. With a second texture, the stroke mode picks 1 to 6, and
			// an unlisted mode keeps the earlier value. For example, both textures with Additive
			// into a render target give 2 × 2 + 1 = 5, and untextured to the screen gives 0.
			// Columns span 0 to 13.
			int channel=0;

			if( MainTexture!=null ) {
				channel=1;
			}
			if ( SecondaryTexture != null ) {
				switch( GetStroke( ) ) {
				case Core2.DrawMode.Normal:
					channel=1;
				break;
				case Core2.DrawMode.Additive:
					channel=2;
				break;
				case Core2.DrawMode.Subtractive:
					channel=3;
				break;
				case Core2.DrawMode.Multiply:
					channel=4;
				break;
				case Core2.DrawMode.Screen:
					channel=5;
				break;
				case Core2.DrawMode.Overlay:
					channel=6;
				break;
				}
			}

			channel*=2;
			if( Surface!=null ) {
				channel++;
			}

			// The row is (int)BlendMode, so only blend values that cast to 0 to 3 index a row.
			Material ret=Materials[(int)BlendMode][channel];

			if( ret==null ) {
				return null;
			}

			// A material serves every batch that resolves to its slot, so both textures are
			// reassigned on each resolve, and null clears a slot.
			ret.SetTexture( "_MainTex",MainTexture!=null ? MainTexture.GetHandle( ) as Texture : null );
			ret.SetTexture( "_MultiTex",SecondaryTexture!=null ? SecondaryTexture.GetHandle( ) as Texture : null );

			return ret;
		}

		/// <summary>
		/// Draws the whole queue in one GL.Begin/End run. Colours are converted to 0..1 floats,
		/// U0/V0 go to texture unit 0, U1/V1 go to unit 1, and positions sit at z = 0 in the pixel
		/// space set by UpdateViewport.
		/// </summary>
		protected void DrawBatch( )
		{
			QuadVertex curr;
			int size=Vertices.GetCount( );
			Color color;

			GL.Begin( ToGLPrimitive( PrimitiveMode ) );
			for( int i=0;i<size;i++ ) {
				curr=Vertices.GetAt( i );

				color.r=curr.Color.RedFraction( );
				color.g=curr.Color.GreenFraction( );
				color.b=curr.Color.BlueFraction( );
				color.a=curr.Color.AlphaFraction( );

				GL.Color( color );
				GL.MultiTexCoord2( 0,curr.U0,curr.V0 );
				GL.MultiTexCoord2( 1,curr.U1,curr.V1 );
				GL.Vertex3( curr.X,curr.Y,0.0f );
			}
			GL.End( );
		}

		protected void ResetBatchState( )
		{
		}

		#region Helpers

		/// <summary>
		/// Any kind not listed falls back to QUADS.
		/// </summary>
		protected int ToGLPrimitive( PrimitiveKind type )
		{
			PrimitiveKind root=type;
			
			switch( root ) {
			case PrimitiveKind.Quads:
				return GL.QUADS;
			case PrimitiveKind.Triangles:
				return GL.TRIANGLES;
			case PrimitiveKind.Lines:
				return GL.LINES;
			}

			return GL.QUADS;
		}

		protected bool BindTarget(Core2.ContextBase target)
		{
			// A null target, or one whose handle is not a RenderTexture, leaves the screen bound.
			RenderTexture rt=( target==null ) ? null : ( target.GetHandle( ) as RenderTexture );

			RenderTexture.active=rt;

			// ResolveMaterial reads Surface to pick the render-target column, so it changes
			// together with the binding.
			Surface=target;

			UpdateViewport( );

			return true;
		}

		protected void UpdateViewport( )
		{
			// Both branches put the origin top-left: LoadPixelMatrix(0, w, h, 0) maps y = 0 to the
			// top edge. For the screen, the size comes from the source viewport and the GL
			// viewport from its canvas. For a 512×256 render texture, both cover Rect(0, 0, 512,
			// 256).
			if( RenderTexture.active==null ) {
				GL.LoadPixelMatrix( 0.0f,(float)Source.GetCurrentSize( ).GetX( ),(float)Source.GetCurrentSize( ).GetY( ),0.0f );
				GL.Viewport( Conversions.TypeConverters.ToUnityRect( (Geometry.Bounds)Source.GetCanvas( ) ) );
			}
			else {
				RenderTexture rt=RenderTexture.active;

				GL.LoadPixelMatrix( 0.0f,(float)rt.width,(float)rt.height,0.0f );
				GL.Viewport( new Rect( 0.0f,0.0f,(float)rt.width,(float)rt.height ) );
			}
		}

		#endregion

		#endregion
	}
}
