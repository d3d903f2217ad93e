/*
 * Looks up a MovieTexture in Resources by the path without its extension and wraps it as a
 * VideoTexture. It returns null when nothing is found, and logs and returns null when the wrapper
 * reports invalid.
 */
using UnityEngine;

namespace App.Rendering {
	public class VideoLoader : Core2.ResourceProvider {

		#region Methods

		//************************
		public override Core2.MovieClip FindResource( string fn )
		{
			string fn0=App.FileSystem.PathUtil.GetPathWithoutExtension( fn );

			MovieTexture movieRaw=UnityEngine.Resources.Load( fn0,typeof(MovieTexture) ) as MovieTexture;

			if( movieRaw==null ) {
				return null;
			}

			VideoTexture ret=new VideoTexture( movieRaw );
			if( !ret.IsValid ) {
				App.Logging2.LogSinkRegistry.WriteFormatToDefault( db.StringTable.Get( 47490 ), new object[]{ fn } );
				return null;
			}

			return ret;
		}

		#endregion
	}
}
