/*
 * Presents a branching dialog record as a form with a header, the current node's detail text and
 * one button per enabled choice. Setting the manager or the dialog marks the dialog bit dirty. On
 * the next state update RefreshLayout resolves the current node by name, runs its command script,
 * rebuilds the choice buttons from a template and then resizes the info panel and the form to the
 * content box. Clicking a choice records its title as the next node, runs the choice's script and
 * marks the dialog dirty again, so the cycle repeats. Scripts are looked up by name in the
 * dialog's script module and evaluated against the current node.
 */
using System;
using System.Globalization;
using App.DialogTree;
using App.Widgets;
using Data2;
using Dialogue;
using Execution;
using Geometry;
using Model;
using Serialization;
using db;
namespace App.Windows
{
	public enum CoreDialogFormAttribute
	{
		FormType = 16
	}

	/// <summary>
	/// Dialog form module core class.
	/// </summary>
	public class CoreDialogForm : FormWidget
	{
		public const string FormTypeName2 = "DialogForm";
		/// <summary>
		/// Bit marking the dialog content as stale; LayoutDirtyFlags contains this bit plus 0x1000
		/// and guards the resizing step.
		/// </summary>
		private const uint DialogDirtyFlag = 0x4000u;
		private const uint LayoutDirtyFlags = 0x5000u;
		private const int AttributeCount = 17;
		protected DialogManager Core;
		protected DialogRecord Dialog;
		/// <summary>
		/// Node currently shown; it enumerates as Choice entries and is the target object of every
		/// script call.
		/// </summary>
		protected DialogNode CurrentNodes;
		/// <summary>
		/// Title of the node to show next; empty means RefreshLayout takes the starting title from
		/// the manager.
		/// </summary>
		protected string SelectedNodeName;
		protected RichTextBlock HeaderLabel;
		protected RichTextBlock DetailLabel;
		protected Widget InfoPanel;
		protected FlowLayout CountBox;
		protected FlowLayout ListBox;
		protected ButtonControl ItemTemplate;
		protected ButtonControl SelectedItem;
		/// <summary>
		/// Holds the single name for attribute index 16.
		/// </summary>
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(74286) });

		public CoreDialogForm()
		{
			SelectedNodeName = string.Empty;
		}

		public DialogManager GetCore()
		{
			return Core;
		}

		public void SetCore(DialogManager a)
		{
			if (Core != a)
			{
				Core = a;
				MarkDirty(DialogDirtyFlag);
			}
		}

		public DialogRecord GetDialog()
		{
			return Dialog;
		}

		/// <summary>
		/// Changing the dialog clears the selected node name, so the new dialog starts from the
		/// title the manager returns for it.
		/// </summary>
		public void SetDialog(DialogRecord a)
		{
			if (Dialog != a)
			{
				Dialog = a;
				SelectedNodeName = string.Empty;
				MarkDirty(DialogDirtyFlag);
			}
		}

		public override string GetFormSubtype()
		{
			return StringTable.pae(73980);
		}

		public override void Dispose()
		{
			base.Dispose();

			Core = null;
			Dialog = null;
			CurrentNodes = null;
			HeaderLabel = null;
			DetailLabel = null;
			InfoPanel = null;
			CountBox = null;
			ListBox = null;
			ItemTemplate = null;
		}

		public override void Expose()
		{
			base.Expose();
		}

		public override ICopyable Clone()
		{
			return new CoreDialogForm().Copy(this);
		}

		/// <summary>
		/// Binds child widgets to fields by key as they are wired; a child whose type does not
		/// match the cast leaves its field null, and RefreshLayout skips any of its targets that
		/// are null.
		/// </summary>
		protected override void WireChildEvents(Widget a)
		{
			base.WireChildEvents(a);
			string name = a.GetKey();
			if (name == null)
			{
				return;
			}

			if (name == StringTable.pae(74004))
			{
				InfoPanel = a;
			}
			else if (name == StringTable.pae(74016))
			{
				HeaderLabel = a as RichTextBlock;
			}
			else if (name == StringTable.pae(74030))
			{
				DetailLabel = a as RichTextBlock;
			}
			else if (name == StringTable.pae(74042))
			{
				CountBox = a as FlowLayout;
			}
			else if (name == StringTable.pae(74064))
			{
				ListBox = a as FlowLayout;
			}
			else if (name == StringTable.pae(74098))
			{
				ItemTemplate = a as ButtonControl;
			}
			else if (name == StringTable.pae(74128))
			{
				SelectedItem = a as ButtonControl;
			}
		}

		/// <summary>
		/// Runs the dialog's portrait script on attach; CallScript returns false and does nothing
		/// when no script has that name.
		/// </summary>
		public override void OnAttached()
		{
			base.OnAttached();

			if (Dialog != null)
			{
				CallScript(Dialog.GetPortrait());
			}
		}

		/// <summary>
		/// Runs the dialog's sound script the same way after the base call.
		/// </summary>
		public override void OpenModuleDocs()
		{
			base.OpenModuleDocs();

			if (Dialog != null)
			{
				CallScript(Dialog.GetSound());
			}
		}

		/// <summary>
		/// Rebuilds the dialog content and sizes before the base state update runs.
		/// </summary>
		protected override void OnStateUpdate()
		{
			RefreshLayout();
			base.OnStateUpdate();
		}

		/// <summary>
		/// The close key hides the form and the choice loop still runs. A choice whose title equals
		/// the clicked button's key becomes the next node, its description names the script run
		/// with the title as argument, and the dialog is marked dirty; button keys are the choice
		/// titles set in RefreshLayout.
		/// </summary>
		protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
		{
			base.OnChildClicked(a, b, g);

			if (b != ButtonEventKind.Click)
			{
				return;
			}

			string name = a.GetKey();
			if (name != null && name == StringTable.pae(74154))
			{
				HideDialog();
			}

			if (CurrentNodes != null)
			{
				foreach (Choice choice in CurrentNodes)
				{
					if (choice.GetTitle() == a.GetKey())
					{
						SelectedNodeName = choice.GetTitle();
						CallScript(choice.GetDescription(), choice.GetTitle());
						MarkDirty(DialogDirtyFlag);
					}
				}
			}
		}

		/// <summary>
		/// Only index 16 falls inside this form's own range, and it gives the table's single name.
		/// </summary>
		public override string GetAttributeName(int index)
		{
			if (index >= (int)CoreDialogFormAttribute.FormType && index < AttributeCount)
			{
				return AttributeNames.GetName(index - (int)CoreDialogFormAttribute.FormType);
			}

			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return AttributeCount;
		}

		/// <summary>
		/// The form type attribute is accepted without reading the stream; GetAttribute writes
		/// nothing for it and IsDefaultAttribute always reports it as default.
		/// </summary>
		public override bool SetAttribute(int index, AttributeReader stream)
		{
			if ((CoreDialogFormAttribute)index == CoreDialogFormAttribute.FormType)
			{
				return true;
			}

			return base.SetAttribute(index, stream);
		}

		public override bool GetAttribute(int index, AttributeWriter stream)
		{
			if ((CoreDialogFormAttribute)index == CoreDialogFormAttribute.FormType)
			{
				return true;
			}

			return base.GetAttribute(index, stream);
		}

		public override bool IsDefaultAttribute(int i)
		{
			if ((CoreDialogFormAttribute)i == CoreDialogFormAttribute.FormType)
			{
				return true;
			}

			return base.IsDefaultAttribute(i);
		}

		// ==============================================================================
		// Dialog state
		protected void RefreshLayout()
		{
			// The dialog step runs only when the dialog bit is set and a dialog is present: it
			// sets the header, resolves the node, marks a required node disabled in the manager
			// under this dialog's key, runs the node's command script and sizes the detail label
			// to its preferred height.
			if (IsDirty(DialogDirtyFlag) && Dialog != null)
			{
				if (HeaderLabel != null)
				{
					HeaderLabel.SetTextFormat(Dialog.GetDescription());
				}

				if (string.IsNullOrEmpty(SelectedNodeName))
				{
					SelectedNodeName = Core.GetDialogTitle(Dialog.GetKeyValue());
				}

				CurrentNodes = Dialog.Nodes.Find(SelectedNodeName);
				if (CurrentNodes != null)
				{
					if (CurrentNodes.GetRequired())
					{
						Core.SetNodeEnabled(Dialog.GetKeyValue(), CurrentNodes.GetKey(), false);
					}

					CallScript(CurrentNodes.GetCommand());

					if (DetailLabel != null)
					{
						DetailLabel.SetTextFormat(CurrentNodes.GetTooltip());
						DetailLabel.SetHeight(DetailLabel.GetPreferredSize().GetY());
					}

					if (ItemTemplate != null && ListBox != null)
					{
						// Old choice buttons are disposed before rebuilding. Each choice the
						// manager reports enabled gets a clone of the template with the choice
						// value as subtitle and the title as key, is made visible, takes the width
						// its content prefers within the list's inner width and grows to the
						// preferred height when that is taller.
						ListBox.DisposeChildren();
						bool isOptionAdded = false;
						foreach (Choice choice in CurrentNodes)
						{
							if (Core.IsNodeEnabled(Dialog.GetKeyValue(), choice.GetTitle()))
							{
								ButtonControl item = ItemTemplate.Clone() as ButtonControl;
								if (item != null)
								{
									item.SetSubtitle(choice.GetValue());
									item.Visible = true;
									item.SetKey(choice.GetTitle());
									// Example: a list 300 wide with horizontal margins summing to
									// 20 asks the content for its size at width 280.
									Size size = item.GetContentObject().GetPreferredSize(ListBox.Width() - ListBox.GetMargin().SumX());
									item.SetWidth(size.GetX());
									if (item.Height() < size.GetY())
									{
										item.SetHeight(size.GetY());
									}

									ListBox.AddChild(item);
									AttachTo(item);
									isOptionAdded = true;
								}
							}
						}

						// Auto-hide defaults to on; a user attribute overrides it, and an
						// unparsable value makes bool.TryParse set it to false. With no enabled
						// choice and auto-hide on, the list collapses to height 0; otherwise it
						// takes its preferred height.
						bool isAutoHide = true;
						string value;
						if (TryGetUserAttribute(StringTable.pae(74180), out value))
						{
							bool.TryParse(value, out isAutoHide);
						}

						ListBox.SetHeight(isOptionAdded || !isAutoHide ? ListBox.GetPreferredSize().GetY() : 0);
					}
				}
			}

			// Refreshes the content box, sizes it to its preferred height, sets the info panel to
			// that height minus an optional integer user attribute and makes the form as tall as
			// the box. Example: preferred 200 and attribute 40 give a panel of 160 and a form of
			// 200; a missing or unparsable attribute leaves the adjustment at 0.
			if (IsDirty(LayoutDirtyFlags) && CountBox != null)
			{
				CountBox.UpdateState();
				int adjust = 0;
				string textHeight;
				if (InfoPanel != null && InfoPanel.TryGetUserAttribute(StringTable.pae(74224), out textHeight))
				{
					Int32.TryParse(textHeight, NumberStyles.Any, CultureInfo.InvariantCulture, out adjust);
				}

				CountBox.SetHeight(CountBox.GetPreferredSize().GetY());

				if (InfoPanel != null)
				{
					InfoPanel.SetHeight(CountBox.Height() - adjust);
				}

				SetHeight(CountBox.Height());
			}
		}

		/// <summary>
		/// Returns false when there is no dialog, the name is null or empty, or the script module
		/// has no such procedure; otherwise returns the evaluator's result for calling it on
		/// CurrentNodes, which may still be null before the first refresh.
		/// </summary>
		protected bool CallScript(string name, params object[] args)
		{
			if (Dialog == null || string.IsNullOrEmpty(name))
			{
				return false;
			}

			Procedure procedure = Dialog.ScriptModule.FindScript(name);
			if (procedure == null)
			{
				return false;
			}

			return StandardEvaluator.Instance.CallMethod(CurrentNodes, procedure, args);
		}

		/// <summary>
		/// Shows the form through the slide manager with a fade, and the setup callback hands it
		/// the manager and the dialog, which marks it dirty for its first refresh. Returns null
		/// when no page module comes back or its form is not a CoreDialogForm.
		/// </summary>
		public static CoreDialogForm Show(DialogManager theCore, DialogRecord theDialog)
		{
			PageModule module = SlideFormManager.Instance.ShowForm<CoreDialogForm>(StringTable.pae(74238), SlideFormManager.SlidePosition.Fade, false, theModule =>
			{
				CoreDialogForm form = (CoreDialogForm)theModule.Form;
				form.SetCore(theCore);
				form.SetDialog(theDialog);
			});
			if (module == null)
			{
				return null;
			}

			return module.Form as CoreDialogForm;
		}

		/// <summary>
		/// Static, so it acts through the slide manager's named form rather than on a particular
		/// instance.
		/// </summary>
		public static void HideDialog()
		{
			SlideFormManager.Instance.ShowOrSlide(StringTable.pae(74262), SlideFormManager.SlidePosition.Fade);
		}
	}

}
