/*
 * Wraps a RenderTexture as a drawable target. The two-argument constructor allocates an ARGB32
 * texture with a 32-bit depth buffer and no mipmaps. Without a texture, it reports a size of 0.
 */
using UnityEngine;

namespace App.Rendering {
	public class RenderTargetSurface : Core2.ContextBase
	{
		
		#region Members
		
		protected RenderTexture Target;
		
		#endregion
		
		#region Constructor / Destructor
		
		//***********
		public RenderTargetSurface() {
			Target=null;
		}
		
		//***********
		public RenderTargetSurface(int width,int height) {
			Target=new RenderTexture( width,height,32,RenderTextureFormat.ARGB32 );
			Target.useMipMap=false;
		}
		
		#endregion
		
		#region Properties
		
		//*****************
		public override int Width( ) {
			return Target==null ? 0 : Target.width;
		}
		
		//******************
		public override int Height( ) {
			return Target==null ? 0 : Target.height;
		}
		
		//******************
		public override object GetHandle( ) {
			return Target;
		}

		//******************
		public override void SetHandle( object value ) {
			// Any value that is not a RenderTexture leaves Target null.
			Target=value as RenderTexture;
		}
		
		#endregion
		
		#region Methods
		public override void Dispose()
		{
			if(Target!=null){
				// Release frees the GPU memory, and nulling Target makes a second Dispose do
				// nothing.
				Target.Release();
				Target=null;
			}
		}
		#endregion
	}
}
