namespace Pools
{
    /// <summary>
    /// The module NodePool starts with: allocates the particle scene nodes by their element
    /// names.
    /// </summary>
    public class NodeFactory : Components2.Registry< Effects2.SceneNode >
    {
        public NodeFactory( ) : base( nameof( NodeFactory ) )
        {
            RegisterType< Effects2.RootModule >( Effects2.RootModule.RootTag );
            RegisterType< Effects2.ParticleEmitter >( Effects2.ParticleEmitter.EmitterName );
            RegisterType< Effects2.PolygonEmitter >( Effects2.PolygonEmitter.PolygonEmitterName );
            RegisterType< Effects2.LineEmitter >( Effects2.LineEmitter.LineEmitterName );
            RegisterType< Effects2.CircleEmitter >( Effects2.CircleEmitter.CircleEmitterName );
        }
    }
}
