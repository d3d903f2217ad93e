/*
 * Shows a message with two buttons and records which one closed the form. The message widget is
 * bound by key as children are wired. The Yes and No keys set Answer and then close the form's
 * page module through FormManager, so callers read GetAnswer once the form has closed. Answer
 * starts as No, the enum's zero value.
 */
using App.Widgets;
using Data2;
using Serialization;
using db;
namespace App.Windows
{
	public enum YesNoDialogResult
	{
		No,
		Yes
	}

	public enum YesNoDialogAttribute
	{
		FormType = 16
	}

	public class YesNoDialogForm : FormWidget
	{
		public const string DialogName = "YesNoDialog";
		private const int AttributeCount = 17;
		protected RichTextBlock MessageText;
		protected YesNoDialogResult Answer;
		private static readonly AttributeNameTable AttributeNames = new AttributeNameTable(new string[] { StringTable.pae(74386) });

		public YesNoDialogForm()
		{
		}

		/// <summary>
		/// Text and the message accessors both target the bound rich text block, Text through its
		/// plain text and GetMessage and SetMessage through its format string; before binding,
		/// reads give an empty string and writes are dropped.
		/// </summary>
		public string Text
		{
			get
			{
				return MessageText == null ? string.Empty : MessageText.Text;
			}

			set
			{
				if (MessageText != null)
				{
					MessageText.Text = value;
				}
			}
		}

		public string GetMessage()
		{
			return MessageText == null ? string.Empty : MessageText.GetTextFormat();
		}

		public void SetMessage(string a)
		{
			if (MessageText != null)
			{
				MessageText.SetTextFormat(a);
			}
		}

		public YesNoDialogResult GetAnswer()
		{
			return Answer;
		}

		public override string GetFormSubtype()
		{
			return StringTable.pae(74306);
		}

		public override void Dispose()
		{
			base.Dispose();
			MessageText = null;
		}

		public override ICopyable Copy(ICopyable a)
		{
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new YesNoDialogForm().Copy(this);
		}

		protected override void WireChildEvents(Widget a)
		{
			base.WireChildEvents(a);
			string name = a.GetKey();
			if (name != null && name == StringTable.pae(74332))
			{
				MessageText = a as RichTextBlock;
			}
		}

		public override void OnAttached()
		{
			base.OnAttached();
		}

		protected override void OnUpdate(float a)
		{
			base.OnUpdate(a);
		}

		protected override void OnStateUpdate()
		{
			base.OnStateUpdate();
		}

		/// <summary>
		/// Only Click events with a non-null key act, and Answer is set before CloseForm so it
		/// already holds the choice by the time the form closes.
		/// </summary>
		protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
		{
			base.OnChildClicked(a, b, g);

			if (b != ButtonEventKind.Click)
			{
				return;
			}

			string name = a.GetKey();
			if (name == null)
			{
				return;
			}

			if (name == StringTable.pae(74344))
			{
				Answer = YesNoDialogResult.Yes;
				FormManager.Instance.CloseForm((PageModule)Module);
			}
			else if (name == StringTable.pae(74366))
			{
				Answer = YesNoDialogResult.No;
				FormManager.Instance.CloseForm((PageModule)Module);
			}
		}

		protected override void OnChildTimeline(CheckBox a, ControlEventKind b)
		{
			base.OnChildTimeline(a, b);
		}

		protected override void OnChildEnter(Slider a, PropertyEventKind b)
		{
			base.OnChildEnter(a, b);
		}

		public override string GetAttributeName(int index)
		{
			if (index >= (int)YesNoDialogAttribute.FormType && index < AttributeCount)
			{
				return AttributeNames.GetName(index - (int)YesNoDialogAttribute.FormType);
			}

			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return AttributeCount;
		}

		/// <summary>
		/// The form type attribute is accepted without touching the stream and always counts as
		/// default, so it has no stored value.
		/// </summary>
		public override bool SetAttribute(int index, AttributeReader stream)
		{
			if ((YesNoDialogAttribute)index == YesNoDialogAttribute.FormType)
			{
				return true;
			}

			return base.SetAttribute(index, stream);
		}

		public override bool GetAttribute(int index, AttributeWriter stream)
		{
			if ((YesNoDialogAttribute)index == YesNoDialogAttribute.FormType)
			{
				return true;
			}

			return base.GetAttribute(index, stream);
		}

		public override bool IsDefaultAttribute(int i)
		{
			if ((YesNoDialogAttribute)i == YesNoDialogAttribute.FormType)
			{
				return true;
			}

			return base.IsDefaultAttribute(i);
		}
	}
}
