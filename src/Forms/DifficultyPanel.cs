/*
 * Keeps one difficulty level chosen through four check boxes that act as a single exclusive
 * choice, and saves it to the current profile. WireChildEvents stores the check boxes and buttons
 * by their keys, so it must run before OnAttached: ApplyDifficulty would throw on null toggles
 * otherwise. OnAttached loads the profile's Difficulty2 into CurrentDifficulty and checks the
 * matching box. Each toggle leaves exactly one box checked and re-derives CurrentDifficulty. One
 * button writes the choice back, refreshes the GameScene and closes a window; another closes a
 * window without saving.
 */
using App.Widgets;
using Data2;
using db;
using Game.Saves;
using Serialization;

namespace Forms
{
	public class DifficultyPanel : FormWidget
	{
		public const string DifficultyForm = "DifficultyForm";
		
		protected CheckBox NormalToggle;
		
		protected CheckBox HardToggle;
		
		protected CheckBox EasyToggle;
		
		protected CheckBox ExpertToggle;
		
		protected ButtonControl HintBadge;
		
		protected ButtonControl HintCaption;
		
		protected Difficulty CurrentDifficulty;
		
		private static readonly string[] AttributeNames;
		
		public override string GetFormSubtype()
		{
			return StringTable.Get(52818);
		}
		
		public override void Expose()
		{
			base.Expose();
			// Normal is the starting value; it is kept only when no profile is loaded at attach
			// time.
			CurrentDifficulty = Difficulty.Normal;
		}
		
		public override ICopyable Copy(ICopyable a)
		{
			// Copy adds nothing of its own and defers entirely to the base form's copy.
			return base.Copy(a);
		}
		
		public override ICopyable Clone()
		{
			return new DifficultyPanel().Copy(this);
		}
		
		protected override void WireChildEvents(Widget a)
		{
			base.WireChildEvents(a);
			string text;
			// Children with no key are ignored; every other key is compared against six
			// string-table entries, and a key that matches none leaves all fields unchanged.
			if ((text = a.GetKey()) == null)
			{
				return;
			}
			if (text == StringTable.Get(52850))
			{
				// The "as" cast leaves the field null when a child with this key is not a
				// CheckBox.
				NormalToggle = (a as CheckBox);
			}
			else if (text == StringTable.Get(52878))
			{
				HardToggle = (a as CheckBox);
			}
			else if (text == StringTable.Get(52910))
			{
				EasyToggle = (a as CheckBox);
			}
			else if (text == StringTable.Get(52938))
			{
				ExpertToggle = (a as CheckBox);
			}
			else if (text == StringTable.Get(52976))
			{
				HintBadge = (a as ButtonControl);
			}
			else if (text == StringTable.Get(52996))
			{
				HintCaption = (a as ButtonControl);
			}
		}
		
		public override void OnAttached()
		{
			base.OnAttached();
			// Without a profile, CurrentDifficulty keeps the value set in Expose.
			if (SaveManager.Instance.GetCurrentProfile() != null)
			{
				CurrentDifficulty = SaveManager.Instance.GetCurrentProfile().Difficulty2;
			}
			ApplyDifficulty();
		}
		
		protected override void OnChildClicked(ButtonControl a, ButtonEventKind b, DragArgs g)
		{
			base.OnChildClicked(a, b, g);
			ButtonEventKind kind = b;
			if (kind != ButtonEventKind.Clicked)
			{
				return;
			}
			string text;
			if ((text = a.GetKey()) == null)
			{
				return;
			}
			string text2;
			// The first key saves: it reads the boxes, writes the level into the profile if one
			// exists, and asks the open GameScene to refresh its flags before the window closes.
			if (text == StringTable.Get(53024))
			{
				UpdateDifficulty();
				if (SaveManager.Instance.GetCurrentProfile() != null)
				{
					SaveManager.Instance.GetCurrentProfile().Difficulty2 = CurrentDifficulty;
				}
				GameScene scene = WindowManager.Instance.FindForm<GameScene>();
				if (scene != null)
				{
					scene.RefreshFlags();
				}
				text2 = StringTable.Get(53072);
			}
			else if (text == StringTable.Get(53044))
			{
				text2 = StringTable.Get(53104);
			}
			else
			{
				return;
			}
			WindowManager.Instance.CloseWindow(text2);
		}
		
		protected override void OnChildTimeline(CheckBox a, ControlEventKind b)
		{
			base.OnChildTimeline(a, b);
			if (b == ControlEventKind.Toggled)
			{
				// Forcing the clicked box back to checked means clicking an already-checked box
				// cannot leave all four clear. For example, clicking Hard sets Hard true and the
				// other three to !true = false, so UpdateDifficulty yields Hard.
				a.SetChecked(true);
				if (a == NormalToggle)
				{
					HardToggle.SetChecked(!NormalToggle.IsChecked());
					EasyToggle.SetChecked(!NormalToggle.IsChecked());
					ExpertToggle.SetChecked(!NormalToggle.IsChecked());
					UpdateDifficulty();
				}
				if (a == HardToggle)
				{
					NormalToggle.SetChecked(!HardToggle.IsChecked());
					EasyToggle.SetChecked(!HardToggle.IsChecked());
					ExpertToggle.SetChecked(!HardToggle.IsChecked());
					UpdateDifficulty();
				}
				if (a == EasyToggle)
				{
					NormalToggle.SetChecked(!EasyToggle.IsChecked());
					HardToggle.SetChecked(!EasyToggle.IsChecked());
					ExpertToggle.SetChecked(!EasyToggle.IsChecked());
					UpdateDifficulty();
				}
				if (a == ExpertToggle)
				{
					NormalToggle.SetChecked(!ExpertToggle.IsChecked());
					HardToggle.SetChecked(!ExpertToggle.IsChecked());
					EasyToggle.SetChecked(!ExpertToggle.IsChecked());
					UpdateDifficulty();
				}
			}
		}
		
		public override string GetAttributeName(int a)
		{
			// Only index 16 is named here; every other index goes to the base form.
			if (a >= 16 && a < 17)
			{
				return AttributeNames[a - 16];
			}
			return base.GetAttributeName(a);
		}
		
		public override int GetAttributeCount()
		{
			// Returns 17 so that indices up to 16 are counted, including this panel's one
			// attribute.
			return 17;
		}
		
		public override bool SetAttribute(int a, AttributeReader b)
		{
			DifficultyAttribute attribute = (DifficultyAttribute)a;
			// The Difficulty attribute is reported as handled here and is kept from reaching the
			// base form.
			if (attribute == DifficultyAttribute.Difficulty)
			{
				return true;
			}
			return base.SetAttribute(a, b);
		}
		
		public override bool GetAttribute(int a, AttributeWriter b)
		{
			DifficultyAttribute attribute = (DifficultyAttribute)a;
			if (attribute == DifficultyAttribute.Difficulty)
			{
				return true;
			}
			return base.GetAttribute(a, b);
		}
		
		public override bool IsDefaultAttribute(int a)
		{
			DifficultyAttribute attribute = (DifficultyAttribute)a;
			if (attribute == DifficultyAttribute.Difficulty)
			{
				return true;
			}
			return base.IsDefaultAttribute(a);
		}
		
		/// <summary>
		/// Checks the boxes in the order Normal, Hard, Easy, and the first one checked wins. If
		/// none of those three is checked, the result is Expert.
		/// </summary>
		protected void UpdateDifficulty()
		{
			if (NormalToggle.IsChecked())
			{
				CurrentDifficulty = Difficulty.Normal;
			}
			else if (HardToggle.IsChecked())
			{
				CurrentDifficulty = Difficulty.Hard;
			}
			else if (EasyToggle.IsChecked())
			{
				CurrentDifficulty = Difficulty.Easy;
			}
			else
			{
				CurrentDifficulty = Difficulty.Expert;
			}
		}
		
		protected void ApplyDifficulty()
		{
			// Clears all four boxes first, so that at most one ends up checked. A value matching
			// none of the four cases leaves every box clear.
			NormalToggle.SetChecked(false);
			HardToggle.SetChecked(false);
			EasyToggle.SetChecked(false);
			ExpertToggle.SetChecked(false);
			Difficulty difficulty = CurrentDifficulty;
			switch (difficulty)
			{
			default:
				return;
			case Difficulty.Normal:
				NormalToggle.SetChecked(true);
				return;
			case Difficulty.Hard:
				HardToggle.SetChecked(true);
				break;
			case Difficulty.Easy:
				EasyToggle.SetChecked(true);
				break;
			case Difficulty.Expert:
				ExpertToggle.SetChecked(true);
				break;
			}
		}
		
		static DifficultyPanel()
		{
			// Holds the name of attribute index 16, which GetAttributeName reads at position 0.
			AttributeNames = new string[]
			{
				StringTable.Get(53136)
			};
		}
	}
}
