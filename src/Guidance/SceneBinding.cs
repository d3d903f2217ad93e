/*
 * Pairs a PointList with a SceneKind. The binding owns its list: the constructor and SetState copy
 * the argument's contents into that list. GetState returns the internal list itself, so changes
 * made through it alter the binding.
 */
namespace Guidance {
    using Geometry;
    
    public class SceneBinding {
        
        protected PointList State;
        
        protected SceneKind Kind;
        
        public SceneBinding() {
            this.State = new PointList();
        }
        
        public SceneBinding(PointList state, SceneKind kind) {
            this.State = new PointList();
            this.State.CopyFrom(state);
            this.Kind = kind;
        }
        
        public PointList GetState() {
            return this.State;
        }
        
        public void SetState(PointList value) {
            this.State.CopyFrom(value);
        }
        
        public SceneKind GetKind() {
            return this.Kind;
        }
        
        public void SetKind(SceneKind value) {
            this.Kind = value;
        }
    }
}
