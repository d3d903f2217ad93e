/*
 * Provides one shared VariableContainer instance, created in the static constructor. The protected
 * constructor means only subclasses can create further instances.
 */
namespace Services {
    using VariableScopes;
    
    public class Singleton : VariableContainer {
        
        protected bool IsReady;
        
        public static readonly Singleton Instance;
        
        protected Singleton() {
        }
        
        static Singleton() {
            Singleton.Instance = new Singleton();
        }
    }
}
