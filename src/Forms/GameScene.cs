using App.Drawing;
using App.FileSystem;
using App.Widgets;
using App.Windows;
using CommandKind = App.Windows.CommandKind;
using Core2;
using Data2;
using Effects;
using Game.Saves;
using Game.Switches;
using Geometry;
using Serialization2;
using db;

namespace Forms
{
	/// <summary>
	/// Base of the playable scene screens. It finds the effect group, the carrier and the informer
	/// among its widgets, turns picked scene items into TryEnterGame, and keeps the scene's saved
	/// state in the current profile's folder while auto-save is on.
	/// </summary>
	public class GameScene : SceneFormBase
	{
		/// <summary>Dirty bit that makes widgets re-read the profile (see RefreshFlags).</summary>
		public const uint RefreshFlag = 0x4000u;

		protected EffectGroup dispatcher;

		protected CarrierModule layer;

		protected InformerLayer informer;

		protected bool autoSave;

		public GameScene()
		{
			autoSave = true;
		}

		/// <summary>
		/// Auto-save: while false, SaveScene leaves the saved scene as it is.
		/// </summary>
		public bool IsActive
		{
			get { return autoSave; }
			set { autoSave = value; }
		}

		public override void Dispose()
		{
			base.Dispose();
			dispatcher = null;
			layer = null;
			informer = null;
		}

		public override void Expose()
		{
			base.Expose();
			autoSave = true;
		}

		public override ICopyable Copy(ICopyable a)
		{
			GameScene b = a as GameScene;
			if (b != null)
			{
				autoSave = b.autoSave;
			}
			return base.Copy(a);
		}

		public override ICopyable Clone()
		{
			return new GameScene().Copy(this);
		}

		protected override void WireChildEvents(Widget a)
		{
			base.WireChildEvents(a);
			if (a is EffectGroup)
			{
				dispatcher = (EffectGroup)a;
			}
			else if (a is CarrierModule)
			{
				layer = (CarrierModule)a;
				layer.SetItemHandler(layer.GetItemHandler() + OnDialogResult);
			}
			else if (a is InformerLayer)
			{
				informer = (InformerLayer)a;
			}
			else if (a is SlotControl)
			{
				((SlotControl)a).StateChanged3 += OnSlotChanged;
			}
		}

		/// <summary>
		/// A picked scene item is taken like the TakeItemEx command: its index is the item id, its
		/// tag the hint, and it flies from where it lay with its own picture.
		/// </summary>
		protected virtual void HandleRecordEvent(ScriptObject a)
		{
			TryEnterGame(a.GetIndex(), a.GetTag2(), a.GetWorldFacing(), a.GetTexture());
		}

		/// <summary>
		/// A handle that is released without being dropped on a target counts as a cancelled drop.
		/// </summary>
		protected virtual void OnActionTriggered(DragHandle a, DragState b)
		{
			if (b == DragState.Released)
			{
				OnDropCancelled(a.GetWorldFacing());
			}
		}

		protected virtual void OnDropCancelled(Vector22 a)
		{
		}

		protected virtual void OnDialogResult(CarrierModule a, CommandKind b, EffectPlayer g)
		{
		}

		public virtual void OnSlotChanged(SlotControl a, MarkerEventKind b, Presentation.ViewState g)
		{
		}

		/// <summary>
		/// Takes item a (hint b) found at g with picture o. A scene without an inventory takes
		/// nothing; the screens override it.
		/// </summary>
		public virtual bool TryEnterGame(uint a, string b, Vector22 g, Texture2 o)
		{
			return false;
		}

		/// <summary>Starts the named effect at the point.</summary>
		public void DispatchEvent(Vector22 a, string b)
		{
			if (dispatcher != null)
			{
				dispatcher.AddEffect((Point)a, b);
			}
		}

		/// <summary>Shows the text on the informer layer (the ShowInformerText command).</summary>
		public void PlaySound(string a)
		{
			if (informer != null)
			{
				informer.CreateNode(a);
			}
		}

		/// <summary>
		/// Marks every widget of the form with RefreshFlag, so that each re-reads the profile (for
		/// example after the difficulty changed) on its next update.
		/// </summary>
		public void RefreshFlags()
		{
			ForEachNodePreorder(node => node.MarkDirty(RefreshFlag));
		}

		/// <summary>
		/// The file that holds scene a for the current profile, or null without a profile.
		/// </summary>
		protected string GetSavedScenePath(string a)
		{
			Profile profile = SaveManager.Instance.GetCurrentProfile();
			if (profile == null || string.IsNullOrEmpty(a))
			{
				return null;
			}
			return PathUtil.CombineNormalized(PathUtil.CombineNormalized(profile.SlotPath, GetBasePath()), string.Format(StringTable.Get(24828), a));
		}

		/// <summary>
		/// A copy saved under the current profile is loaded in place of the shared scene.
		/// </summary>
		public override bool LoadScene(string a)
		{
			string path = GetSavedScenePath(a);
			if (Scene == null || path == null || !FileOperations.FileExists(PathUtil.ReplaceExtension(path, FormatRegistry.Instance.DefaultPath)))
			{
				return base.LoadScene(a);
			}
			SceneNameValue = a;
			if (!Scene.LoadScene(path))
			{
				SceneNameValue = string.Empty;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Saves into the current profile's folder, and only while auto-save is on.
		/// </summary>
		public override bool SaveScene(string a)
		{
			string path = GetSavedScenePath(a);
			if (!autoSave || Scene == null || path == null)
			{
				return false;
			}
			string folder = PathUtil.GetDirectory(path);
			if (!FileSystemHelper.DirectoryExists(folder))
			{
				FileSystemHelper.CreateDirectory(folder);
			}
			return Scene.HasElement(path);
		}

		/// <summary>
		/// Deletes the current scene's saved copy, so that the next load starts it afresh.
		/// </summary>
		public bool TryDeployResources()
		{
			string path = GetSavedScenePath(SceneNameValue);
			if (path == null)
			{
				return false;
			}
			path = PathUtil.ReplaceExtension(path, FormatRegistry.Instance.DefaultPath);
			return FileOperations.FileExists(path) && FileOperations.DeleteFile(path);
		}
	}
}
