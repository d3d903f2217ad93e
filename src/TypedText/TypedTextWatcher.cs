/*
 * Watches typed characters and reports registered trigger strings whenever the recent input ends
 * with them. Each instance subscribes OnCharTyped to ModuleHost's CharacterTyped event when it is
 * constructed and keeps the last 16 characters in a buffer. After each character, it calls the
 * handler once for every trigger that matches the end of the buffer.
 */
namespace TypedText {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Input;
    
    public class TypedTextWatcher {
        
        protected const int MaxBufferLength = 16;
        
        protected StringBuilder TypedBuffer;
        
        protected LinkedList<string> Triggers;
        
        protected TriggerHandler2 Handler;
        
        public static readonly TypedTextWatcher Instance;
        
        public TypedTextWatcher() {
            this.TypedBuffer = new StringBuilder();
            this.Triggers = new LinkedList<string>();
            ModuleHost.Instance.CharacterTyped += new CharTypedHandler(this.OnCharTyped);
        }
        
        public TriggerHandler2 GetHandler() {
            return this.Handler;
        }
        
        public void SetHandler(TriggerHandler2 handler) {
            this.Handler = handler;
        }
        
        /// <summary>
        /// Duplicate triggers are rejected. New triggers go to the front of the list, so they are
        /// checked before older ones.
        /// </summary>
        public bool AddTrigger(string trigger) {
            if (this.Triggers.Contains(trigger)) {
                return false;
            }
            this.Triggers.AddFirst(trigger);
            return true;
        }
        
        public bool RemoveTrigger(string trigger) {
            return this.Triggers.Remove(trigger);
        }
        
        public void ClearTriggers() {
            this.Triggers.Clear();
        }
        
        /// <summary>
        /// The buffer is trimmed from the front to its last 16 characters, so a trigger longer than
        /// 16 characters can never match. Example: after 17 characters, the first one is dropped.
        /// </summary>
        protected void OnCharTyped(char character) {
            this.TypedBuffer.Append(character);
            if ((this.TypedBuffer.Length > 16)) {
                this.TypedBuffer.Remove(0, (this.TypedBuffer.Length - 16));
            }
            LinkedListNode<string> node = this.Triggers.First;
            LinkedListNode<string> current = null;
            while ((node != null)) {
                current = node;
                // Next is captured before the handler runs, so the loop can continue if the
                // handler removes the current trigger from the list.
                node = node.Next;
                // Several triggers can match the same character, and each gets its own handler
                // call; nothing is called when no handler is set.
                if ((this.EndsWithTrigger(current.Value) && (this.Handler != null))) {
                    this.Handler(this, TriggerEvent.Matched, new object[] {
                                current.Value});
                }
            }
        }
        
        /// <summary>
        /// Compares characters from the end backwards. Example: with buffer "xyabc" and trigger
        /// "abc", the loop compares c, b and a and returns true. An empty trigger matches any
        /// buffer.
        /// </summary>
        protected bool EndsWithTrigger(string trigger) {
            if ((trigger.Length > this.TypedBuffer.Length)) {
                return false;
            }
            int bufferIndex = (this.TypedBuffer.Length - 1);
            int triggerIndex = (trigger.Length - 1);
            for (; (triggerIndex >= 0); triggerIndex = (triggerIndex - 1)) {
                if ((trigger[triggerIndex] != this.TypedBuffer[bufferIndex])) {
                    return false;
                }
                bufferIndex = (bufferIndex - 1);
            }
            return true;
        }
        
        /// <summary>
        /// Creating Instance here subscribes it to the typed-character event once, when the class
        /// is first used.
        /// </summary>
        static TypedTextWatcher() {
            TypedTextWatcher.Instance = new TypedTextWatcher();
        }
    }
}
