/*
 * Adds a curtain state to a form widget. Each open, close, pause or reset call first sets State,
 * then tells the registered StateHandler which transition finished, passing this form. Expose puts
 * the form back at Starting without an event, and Dispose drops the handler. The class reserves
 * one attribute slot at index 16 for TransitionOut, which is accepted, written and reported as
 * default without holding any value.
 */
using Data2;
using Serialization;

namespace App.Widgets
{
    public class CurtainForm : FormWidget
    {
        public CurtainForm()
        {
        }

        public CurtainState GetState()
        {
            return this.State;
        }

        public CurtainEvent GetStateHandler()
        {
            return this.StateHandler;
        }

        public void SetStateHandler(CurtainEvent value)
        {
            this.StateHandler = value;
        }

        /// <summary>
        /// Always true here; an override can return false to report an open that did not happen.
        /// </summary>
        public virtual bool TryOpenCurtain()
        {
            this.OpenCurtain();
            return true;
        }

        public virtual bool TryPauseCurtain()
        {
            this.PauseCurtain();
            return true;
        }

        /// <summary>
        /// State is set before the handler runs, so a handler that calls GetState already sees
        /// Middle.
        /// </summary>
        public virtual void OpenCurtain()
        {
            this.State = CurtainState.Middle;
            if (this.StateHandler != null)
            {
                this.StateHandler(this, CurtainEventKind.MiddleComplete);
            }
        }

        public virtual void CloseCurtain()
        {
            this.State = CurtainState.Starting;
            if (this.StateHandler != null)
            {
                this.StateHandler(this, CurtainEventKind.StartingComplete);
            }
        }

        /// <summary>
        /// Pausing sets Normal but reports TransitionInComplete to the handler.
        /// </summary>
        public virtual void PauseCurtain()
        {
            this.State = CurtainState.Normal;
            if (this.StateHandler != null)
            {
                this.StateHandler(this, CurtainEventKind.TransitionInComplete);
            }
        }

        public virtual void ResetCurtain()
        {
            this.State = CurtainState.Starting;
            if (this.StateHandler != null)
            {
                this.StateHandler(this, CurtainEventKind.Reset);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Clearing the handler after base disposal means later state changes on this object
            // call no handler.
            this.StateHandler = null;
        }

        public override void Expose()
        {
            base.Expose();
            // Resets the state to Starting without raising any handler event, unlike ResetCurtain.
            this.State = CurtainState.Starting;
        }

        public override ICopyable Clone()
        {
            return new CurtainForm().Copy(this);
        }

        public override ICopyable Copy(ICopyable a)
        {
            return base.Copy(a);
        }

        public override string GetFormSubtype()
        {
            return "CurtainForm";
        }

        /// <summary>
        /// This class's attribute names are numbered from 16 upward: the single TransitionOut name
        /// maps to 16. Unknown names fall through to the base table.
        /// </summary>
        public override int GetAttributeIndex(string a)
        {
            int num = CurtainForm.AttributeNames.IndexOf(a);
            if (num >= 0)
            {
                return num + 16;
            }
            return base.GetAttributeIndex(a);
        }

        public override string GetAttributeName(int a)
        {
            // Only index 16 belongs to this class; the count of 17 below covers indices 0 to 16.
            if (a >= 16 && a < 17)
            {
                return CurtainForm.AttributeNames.GetName(a - 16);
            }
            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            return 17;
        }

        public override bool SetAttribute(int a, AttributeReader b)
        {
            CurtainAttribute attribute = (CurtainAttribute)a;
            // TransitionOut is acknowledged without reading from the reader, so setting it never
            // changes form state.
            if (attribute == CurtainAttribute.TransitionOut)
            {
                return true;
            }
            return base.SetAttribute(a, b);
        }

        public override bool GetAttribute(int a, AttributeWriter b)
        {
            CurtainAttribute attribute = (CurtainAttribute)a;
            if (attribute == CurtainAttribute.TransitionOut)
            {
                return true;
            }
            return base.GetAttribute(a, b);
        }

        public override bool IsDefaultAttribute(int a)
        {
            CurtainAttribute attribute = (CurtainAttribute)a;
            if (attribute == CurtainAttribute.TransitionOut)
            {
                return true;
            }
            return base.IsDefaultAttribute(a);
        }

        public const string CurtainFormName = "CurtainForm";

        protected CurtainState State = CurtainState.Starting;

        protected CurtainEvent StateHandler;

        private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[]
        {
            "TransitionOut"
        });
    }
}
