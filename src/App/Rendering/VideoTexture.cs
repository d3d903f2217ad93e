/*
 * Adapts a MovieTexture to the movie-clip interface, forwarding playback calls to it before the
 * base class. Paused is tracked separately, because a paused movie is not playing, which lets
 * IsActive count it as active. The Start, Stop, Pause and Resume overrides use Movie without a
 * null check, so they need a movie to be set.
 */
using UnityEngine;

namespace App.Rendering {
	public class VideoTexture : Core2.MovieClip
	{
		#region Members

		protected MovieTexture Movie;

		protected bool Paused;

		#endregion

		#region Constructor / Destructor

		//****************************
		public VideoTexture(MovieTexture a)
		{
			Movie=a;
		}

		#endregion

		#region Properties

		//****************
		public override bool IsValid
		{
			get
			{
				return Movie!=null;
			}
		}

		//********************
		public override bool IsLooping( )
		{
			return Movie!=null ? Movie.loop : false;
		}

		//********************
		public override bool IsPlaying( )
		{
			return Movie!=null && Movie.isPlaying;
		}

		//********************
		public override bool IsActive( )
		{
			return Movie!=null && (Movie.isPlaying || Paused);
		}

		//**********************
		public override bool IsPaused( )
		{
			return Paused;
		}

		//*******************
		public override float Duration( )
		{
			return Movie!=null ? Movie.duration : 0.0f;
		}

		//*****************
		public override int Width( )
		{
			return Movie!=null ? Movie.width : 0;
		}
		//******************
		public override int Height( )
		{
			return Movie!=null ? Movie.height : 0;
		}

		//******************
		public override object GetHandle( )
		{
			return Movie;
		}

		//******************
		public override void SetHandle( object value )
		{
			Movie = value as MovieTexture;
		}

		#endregion

		#region Methods

		//************************************************
		protected override bool StartPlayback( bool restartIfOn )
		{
			// The restartIfOn argument becomes the loop flag, and playback starts clearing any
			// pause.
			Movie.loop=restartIfOn;
			Paused=false;
			Movie.Play( );

			return base.StartPlayback( restartIfOn );
		}

		//****************************
		protected override bool StopPlayback( )
		{
			Movie.Stop( );

			return base.StopPlayback( );
		}

		//*****************************
		protected override bool PausePlayback( )
		{
			Paused=true;
			// Pause is sent only while playing, but the Paused flag is set either way.
			if( Movie.isPlaying ) {
				Movie.Pause( );
			}

			return base.PausePlayback( );
		}

		//******************************
		protected override bool ResumePlayback( )
		{
			Paused=false;
			// Play is sent only when the movie is not already running.
			if( !Movie.isPlaying ) {
				Movie.Play( );
			}

			return base.ResumePlayback( );
		}

		//**************************
		protected override void DisposeRaw( )
		{
			if( Movie!=null ) {
				// Unloads the movie asset and then any unused assets, and nulling Movie makes a
				// repeat call do nothing.
				UnityEngine.Resources.UnloadAsset( Movie );
				Movie=null;

				UnityEngine.Resources.UnloadUnusedAssets( );
			}

			base.DisposeRaw( );
		}

		#endregion
	}
}
