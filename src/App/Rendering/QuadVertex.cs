/*
 * A mutable vertex record holding a position, a colour and two UV pairs. DrawBatch sends U0/V0 to
 * texture unit 0 and U1/V1 to unit 1. Vertices are pooled and reused, so every constructor, Set
 * overload and Reset writes all seven fields. Any texture coordinates not passed in are zeroed,
 * which means a reused vertex keeps nothing from an earlier draw.
 */
namespace App.Rendering {
	using Geometry = global::Geometry;
	public class QuadVertex : Components.IResettable
	{
		//*****
		public float
		X;

		//*****
		public float
		Y;

		/// <summary>
		/// Per-vertex tint. DrawBatch converts it to 0..1 channel fractions before calling
		/// GL.Color.
		/// </summary>
		public Core2.Color2
		Color;
		//**************
		public float
		U0;

		//**************
		public float
		V0;

		//**************
		public float
		U1;

		//**************
		public float
		V1;

		#region Constructors

		//****************
		public QuadVertex( )
		{
			X=0.0f;
			Y=0.0f;

			// White with zero UVs is the neutral default that Reset also restores.
			Color=Core2.Color2.White;

			U0=0.0f;
			V0=0.0f;

			U1=0.0f;
			V1=0.0f;
		}

		//***************************************************************************************
		public QuadVertex( Geometry.Vector22 pos,Core2.Color2 color,float texCoordU,float texCoordV,float maskU,float maskV )
		{
			X=pos.GetX( );
			Y=pos.GetY( );

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=maskU;
			V1=maskV;
		}

		//**************************************************************************
		public QuadVertex( Geometry.Vector22 pos,Core2.Color2 color,float texCoordU,float texCoordV )
		{
			X=pos.GetX( );
			Y=pos.GetY( );

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=0.0f;
			V1=0.0f;
		}

		//**************************************
		public QuadVertex( Geometry.Vector22 pos,Core2.Color2 color )
		{
			X=pos.GetX( );
			Y=pos.GetY( );

			Color=color;

			U0=0.0f;
			V0=0.0f;

			U1=0.0f;
			V1=0.0f;
		}

		//***************************************************************************************
		public QuadVertex( float coordX,float coordY,Core2.Color2 color,float texCoordU,float texCoordV,float maskU,float maskV )
		{
			X=coordX;
			Y=coordY;

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=maskU;
			V1=maskV;
		}

		//**************************************************************************
		public QuadVertex( float coordX,float coordY,Core2.Color2 color,float texCoordU,float texCoordV )
		{
			X=coordX;
			Y=coordY;

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=0.0f;
			V1=0.0f;
		}

		//**************************************
		public QuadVertex( float coordX,float coordY,Core2.Color2 color )
		{
			X=coordX;
			Y=coordY;

			Color=color;

			U0=0.0f;
			V0=0.0f;

			U1=0.0f;
			V1=0.0f;
		}

		#endregion

		#region Methods

		//************************
		public override string ToString( )
		{
			// Always returns an empty string.
			return string.Empty;
		}

		//****************
		public void Reset( )
		{
			// Restores the constructor defaults so the pool can hand the vertex out again.
			X=0.0f;
			Y=0.0f;
			
			Color=Core2.Color2.White;
			
			U0=0.0f;
			V0=0.0f;
			
			U1=0.0f;
			V1=0.0f;
		}
		//***************************
		public void CopyFrom( QuadVertex other )
		{
			// Copies every field. A null other throws NullReferenceException on the first read.
			X=other.X;
			Y=other.Y;

			Color=other.Color;

			U0=other.U0;
			V0=other.V0;

			U1=other.U1;
			V1=other.V1;
		}
		//**********************************
		public void Set( Geometry.Vector22 pos,Core2.Color2 color,float texCoordU,float texCoordV,float maskU,float maskV )
		{
			X=pos.GetX( );
			Y=pos.GetY( );

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=maskU;
			V1=maskV;
		}

		//*************************************************************
		public void Set( Geometry.Vector22 pos,Core2.Color2 color,float texCoordU,float texCoordV )
		{
			X=pos.GetX( );
			Y=pos.GetY( );

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=0.0f;
			V1=0.0f;
		}

		//*********************************
		public void Set( Geometry.Vector22 pos,Core2.Color2 color )
		{
			// The overload used for untextured lines and fills, so both UV pairs end up 0.
			X=pos.GetX( );
			Y=pos.GetY( );

			Color=color;

			U0=0.0f;
			V0=0.0f;

			U1=0.0f;
			V1=0.0f;
		}

		//****************************************************************
		public void Set( float coordX,float coordY,Core2.Color2 color,float texCoordU,float texCoordV,float maskU,float maskV )
		{
			X=coordX;
			Y=coordY;

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=maskU;
			V1=maskV;
		}

		//*************************************************************
		public void Set( float coordX,float coordY,Core2.Color2 color,float texCoordU,float texCoordV )
		{
			X=coordX;
			Y=coordY;

			Color=color;

			U0=texCoordU;
			V0=texCoordV;

			U1=0.0f;
			V1=0.0f;
		}

		//***********************************
		public void Set( float coordX,float coordY,Core2.Color2 color )
		{
			X=coordX;
			Y=coordY;

			Color=color;

			U0=0.0f;
			V0=0.0f;

			U1=0.0f;
			V1=0.0f;
		}
		#endregion
	}
}
