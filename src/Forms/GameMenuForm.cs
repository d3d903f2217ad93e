/*
 * Maps clicks on child buttons to actions by each button's string key, looked up in the string
 * table. A key can close this form through FormManager, open another form by name, or load a scene
 * through the session. While children are wired, one keyed button is hidden before the base class
 * sees it. The attribute methods add one local attribute after the inherited ones; it is reported
 * as handled and default but stores no value. The remaining overrides only forward to the base
 * class.
 */
using System;

using App.Widgets;
using awp = Forms.GameMenuAttribute;

namespace Forms
{
    /// <summary>
    /// In-game menu whose buttons close it, open other forms or load scenes.
    /// </summary>
    public class GameMenuForm : FormWidget
    {
        public const string GameMenuFormName = "GameMenu";

        /// <summary>
        /// Holds the single local attribute name, at position 0, which GetAttributeName reaches
        /// through index awp.lxu.
        /// </summary>
        static readonly Data2.AttributeNameTable AttributeNames= new Data2.AttributeNameTable(new string[]
        {
            db.StringTable.pae(59218),
        });

        public GameMenuForm()
            : base()
        { }

        public override String GetFormSubtype()
        {
            return db.StringTable.pae(58830);
        }

        public override Data2.ICopyable Copy(Data2.ICopyable a)
        {
            return base.Copy(a);
        }

        public override Data2.ICopyable Clone()
        {
            // A new instance is filled from this one by Copy, which only forwards to the base, so
            // this class adds no state of its own to copy.
            return new GameMenuForm().Copy(this);
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void OnAttached()
        {
            base.OnAttached();
        }

        protected override void WireChildEvents(Widget a)
        {
            var key_A= a.GetKey();
            // A child with this key is hidden before the base class wires it, so that button never
            // shows in this menu.
            if (key_A != null && key_A == db.StringTable.pae(58850))
            { a.Visible = false; }

            base.WireChildEvents(a);
        }

        protected override void OnUpdate(float a)
        {
            base.OnUpdate(a);
        }

        protected override void OnStateUpdate()
        {
            base.OnStateUpdate();
        }

        protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
        {
            // The base handler runs first for every event, including clicks whose key is matched
            // below.
            base.OnChildClicked(a, b, g);

            switch (b)
            {
                // Only one button event kind is handled; every other kind is left to the base
                // handler.
                case ButtonEventKind.jhp:
                    {
                        var key_A= a.GetKey();
                        // The keys are tested in order and the first match wins; a key that
                        // matches none of the six does nothing.
                        if (key_A == db.StringTable.pae(58888))
                        {
                            // This assumes Module is a PageModule; any other module type makes the
                            // cast throw.
                            FormManager.Instance.CloseForm((PageModule) this.Module);
                        }
                        else if (key_A == db.StringTable.pae(58916))
                        {
                            FormManager.Instance.OpenForm(db.StringTable.pae(59068));
                        }
                        else if (key_A == db.StringTable.pae(58946))
                        {
                            FormManager.Instance.OpenForm(db.StringTable.pae(59098));
                        }
                        else if (key_A == db.StringTable.pae(58982))
                        {
                            // The empty second argument is passed in the position where other
                            // LoadScene calls give a spawn point name.
                            Sessions.Session.Instance.LoadScene(db.StringTable.pae(59130), string.Empty);
                        }
                        else if (key_A == db.StringTable.pae(59006))
                        {
                            // Unlike the branch above, this load passes a second table string
                            // instead of an empty one.
                            Sessions.Session.Instance.LoadScene(db.StringTable.pae(59150), db.StringTable.pae(59172));
                        }
                        else if (key_A == db.StringTable.pae(59044))
                        {
                            FormManager.Instance.OpenForm(db.StringTable.pae(59198));
                        }

                        break;
                    }
            }
        }

        protected override void OnChildTimeline(CheckBox a, ControlEventKind b)
        {
            base.OnChildTimeline(a, b);
        }

        /// <summary>
        /// With lxu = 16, index 16 maps to name 0 of AttributeNames, while 15 and 17 fall through
        /// to the base.
        /// </summary>
        public override String GetAttributeName(int a)
        {
            // Only the single index awp.lxu is local; every other index goes to the base class.
            if (a >= (int)awp.lxu && a < (int)awp.lxu + 1)
            { return AttributeNames.GetName(a - (int)awp.lxu); }

            return base.GetAttributeName(a);
        }

        public override int GetAttributeCount()
        {
            // This gives 16 + 1 = 17 and must stay equal to the inherited count plus the length of
            // AttributeNames.
            return (int) awp.lxu + 1;
        }

        public override bool SetAttribute(int a, Serialization.AttributeReader b)
        {
            switch ((awp)a)
            {
                // The local attribute stores nothing and always reports as default.
                case awp.lxu:
                    {
                        return true;
                    }
            }

            return base.SetAttribute(a, b);
        }

        /// <summary>
        /// Nothing is written to the writer for the local attribute, although it reports success.
        /// </summary>
        public override bool GetAttribute(int a, Serialization.AttributeWriter b)
        {
            switch ((awp)a)
            {
                case awp.lxu:
                    {
                        return true;
                    }
            }

            return base.GetAttribute(a, b);
        }

        /// <summary>
        /// Because the local attribute always counts as default, it holds no value that would need
        /// writing.
        /// </summary>
        public override bool IsDefaultAttribute(int a)
        {
            switch ((awp)a)
            {
                case awp.lxu:
                    {
                        return true;
                    }
            }

            return base.IsDefaultAttribute(a);
        }
    }
}
