/*
 * Wraps a Texture2D as a surface that reports its size, reads and writes single pixels, and
 * samples bilinearly. Y is counted from the top, so the texture's bottom-up rows are flipped on
 * every access. Without a texture, it reads as white, ignores writes and reports a size of 0.
 */
using System;
using UnityEngine;

namespace App.Rendering {
	using Geometry = global::Geometry;
	public class Texture2DSurface : Core2.Interpolator {
		#region Members

		protected Texture2D Texture;

		#endregion

		#region Constructor / Destructor

		//*************
		public Texture2DSurface( )
		{
			Texture=null;
		}

		//*************
		public Texture2DSurface( Texture2D tex )
		{
			Texture=tex;
		}

		//*************
		public Texture2DSurface( int width,int height )
		{
			Texture=new Texture2D( width,height );
		}

		#endregion

		#region Properties

		//*****************
		public override int Width( ) {
			return Texture == null ? 0 : Texture.width;
		}

		//******************
		public override int Height( ) {
			return Texture==null ? 0 : Texture.height;
		}

		//******************
		public override object GetHandle( ) {
			return Texture;
		}

		//******************
		public override void SetHandle( object value ) {
			Texture=value as Texture2D;
		}

		#endregion

		#region Methods

		//**********************************************
		public override Core2.Color2 ComputeFromExtent( Geometry.Point pixel )
		{
			// Example: with a height of 256, pixel.Y = 0 reads row 255, the top row.
			return Texture==null 
				? Core2.Color2.White 
					: Conversions.TypeConverters.FromUnityColor(
						Texture.GetPixel( pixel.X,Texture.height-1-pixel.Y )
					);
		}

		//*************************************************
		public override void StoreForExtent( Geometry.Point pixel,Core2.Color2 color )
		{
			if( Texture==null ) {
				return;
			}

			// SetPixel only changes the CPU copy, and it reaches the GPU only after Apply.
			Texture.SetPixel( pixel.X,Texture.height-1-pixel.Y,Conversions.TypeConverters.ToUnityColor( color ) );
		}

		//**********************************************
		public override Core2.Color2 ComputeFromPoint( Geometry.Vector22 coordinate )
		{
			// Coordinates are normalised 0..1. Y is flipped as 1 − Y, so 0 samples the top edge.
			return Texture==null
				? Core2.Color2.White
					: Conversions.TypeConverters.FromUnityColor(
						Texture.GetPixelBilinear( coordinate.X,1-coordinate.Y )
					);
		}

		//********************
		public override void Dispose( )
		{
			if( Texture != null ) {
				// An unnamed texture is destroyed as a runtime object, while a named one is
				// unloaded as an asset.
				if( string.IsNullOrEmpty( Texture.name ) ) {
					UnityEngine.Object.Destroy( Texture );
				}
				else {
					UnityEngine.Resources.UnloadAsset( Texture );
				}
				Texture=null;

				// Nulling Texture makes a second Dispose do nothing.
				UnityEngine.Resources.UnloadUnusedAssets( );
			}
		}

		#endregion

		#region Operators

		//*********************************************************
		public static implicit operator UnityEngine.Texture( Texture2DSurface texture )
		{
            // A null surface converts to null, and so does a handle that is not a Texture.
            return texture == null ? null : texture.GetHandle( ) as UnityEngine.Texture;
		}

		#endregion
	}
}
