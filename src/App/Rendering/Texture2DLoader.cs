/*
 * Loads images as texture surfaces, first from Unity Resources and then from the file system, and
 * creates render targets on request. Load(string) tries Resources with the extension stripped. If
 * nothing is found there, it resolves a file name, opens it and hands the stream to Load(Stream),
 * which decodes it into a new Texture2D. Every failure returns null, and most also write a message
 * to the default log sink.
 */
using System.IO;
using UnityEngine;

namespace App.Rendering {
	public class Texture2DLoader : Core2.ResourceLoader
	{
		#region Things

		//filter-to-extension
		static protected readonly string[] FileExtensions=new string[6] {
			db.StringTable.Get( 50558 ),
			db.StringTable.Get( 50568 ),
			db.StringTable.Get( 50578 ),
			db.StringTable.Get( 50588 ),
			db.StringTable.Get( 50598 ),
			db.StringTable.Get( 50608 )
		};

		#endregion

		#region Methods

		//**********************************************
		public override Core2.Interpolator Load(string fn)
		{
			string fn0=App.FileSystem.PathUtil.GetPathWithoutExtension( fn );

			Texture2D tex=UnityEngine.Resources.Load( fn0,typeof(Texture2D) ) as Texture2D;

			Core2.Interpolator ret=null;

			if( tex!=null ) {
				ret=new Texture2DSurface( tex );

				// A texture found in Resources but invalid returns null at once, without trying
				// the file system.
				if( !ret.IsValid ) {
                    App.Logging2.LogSinkRegistry.WriteFormatToDefault(
						db.StringTable.Get( 50302 ),
						new object[]{ fn }
					);
					return null;
				}

				return ret;
			}
			

			fn0=fn;
			int i;

			// When there is no extension, each FileExtensions entry is appended after a separator
			// string and the first existing file wins. A name that already has an extension is
			// opened as given.
			if( App.FileSystem.PathUtil.GetExtension( fn )==string.Empty ) {
				for( i=0; i<FileExtensions.Length; i++ ) {
					fn0=fn+db.StringTable.Get( 50378 )
						+FileExtensions[i];

					if( App.FileSystem.FileOperations.FileExists( fn0 ) ) {
						break;
					}
				}

				// i reaches FileExtensions.Length only when the loop ends without finding a file.
				if( i>=FileExtensions.Length ) {
                    App.Logging2.LogSinkRegistry.WriteFormatToDefault(
						db.StringTable.Get( 50384 ),
						new object[]{ fn }
					);
					return null;
				}
			}

			Stream stream=App.FileSystem.FileOperations.OpenRead( fn0 );
			if( stream==null ) {
                App.Logging2.LogSinkRegistry.WriteFormatToDefault(
					db.StringTable.Get( 50436 ),
					new object[]{ fn }
				);

				return null;
			}

			ret=Load( stream );
			stream.Dispose( );

			return ret;
		}

		//********************************************
		public override Core2.Interpolator Load( Stream stream )
		{
			if( stream==null ) {
				return null;
			}

			byte[] data;
			using( BinaryReader b=new BinaryReader( stream ) ) {
				// Reads the whole stream in one call, so the stream must report its Length.
				// Disposing the reader also closes the stream.
				data=b.ReadBytes( (int)stream.Length );
			}

			// The 2×2 size is a placeholder, since LoadImage replaces the size and contents with
			// the decoded image. On failure, the texture is destroyed so no unused texture object
			// remains.
			Texture2D tex=new Texture2D( 2,2,TextureFormat.ARGB32,false );
			if( !tex.LoadImage( data ) ) {
				Texture.Destroy( tex );

				return null;
			}
			// Uploads the decoded pixels to the GPU.
			tex.Apply( );

			Texture2DSurface ret=new Texture2DSurface( tex );

			if( !ret.IsValid ) {
                App.Logging2.LogSinkRegistry.WriteFormatToDefault(
					db.StringTable.Get( 50488 ),
					new object[0]
				);
				return null;
			}

			return ret;
		}

		//************************************************
		public override Core2.ContextBase LoadAt(int w,int h)
		{
			// Returns a w×h render target rather than a readable texture.
			return new RenderTargetSurface( w,h );
		}

		#endregion
	}
}
