/*
 * Makes a widget draggable. A press on an opaque enough pixel of its image asks the tooltip
 * controller to start a drag with a DragTargetAdapter wrapping the handle. If the controller
 * accepts, the handle hides itself, runs its press script and reports Pressed. OnDragCancelled
 * shows it again, runs the release script and reports Released. OnDropCompleted runs the drag
 * script and reports Dragged without showing the handle. Source, target, offset and the three
 * script names are stored as attributes 16 to 21, and each counts as default when empty or zero.
 */
namespace App.Drawing
{
	using Geometry = global::Geometry;
	using Input = global::Input;
	public class DragHandle : ScriptedWidget, Presentation.IDragHost
	{
		public const string DragTag = "drag";

		protected string SourceName;

		protected string TargetName;

		/// <summary>
		/// Passed to the tooltip controller on press and added to shape corner 0 when drawing the
		/// wire marker; Zero is its default.
		/// </summary>
		protected Geometry.Point Offset;

		protected string PressScript;

		protected string ReleaseScript;

		protected string DragScript;

		/// <summary>
		/// Optional callback told of Pressed, Released and Dragged; Copy does not carry it over and
		/// Dispose clears it.
		/// </summary>
		protected DragStateHandler StateHandler;

		/// <summary>
		/// Names of the six own attributes in index order, 16 to 21; built once in the static
		/// constructor.
		/// </summary>
		private static readonly Data2.AttributeNameTable AttributeNames;

		public DragHandle()
			: base()
		{
			// Every string starts empty rather than null, although the script and default checks
			// also accept null through IsNullOrEmpty.
			this.SourceName = string.Empty;
			this.TargetName = string.Empty;
			this.Offset = Geometry.Point.Zero;
			this.PressScript = string.Empty;
			this.ReleaseScript = string.Empty;
			this.DragScript = string.Empty;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetSourceName()
		{
			return this.SourceName;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSourceName(string value)
		{
			this.SourceName = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetTargetName()
		{
			return this.TargetName;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetTargetName(string value)
		{
			this.TargetName = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public Geometry.Point GetOffset()
		{
			return this.Offset;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetOffset(Geometry.Point value)
		{
			this.Offset = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetPressScript2()
		{
			return this.PressScript;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPressScript2(string value)
		{
			this.PressScript = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetReleaseScript2()
		{
			return this.ReleaseScript;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetReleaseScript2(string value)
		{
			this.ReleaseScript = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetDragScript2()
		{
			return this.DragScript;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetDragScript2(string value)
		{
			this.DragScript = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public DragStateHandler GetStateHandler()
		{
			return this.StateHandler;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetStateHandler(DragStateHandler handler)
		{
			this.StateHandler = handler;
		}

		public override string GetTypeName()
		{
			return db.StringTable.pae(36104);
		}

		public override void Dispose()
		{
			base.Dispose();
			// Clearing the handler after base disposal stops any later state notification from
			// reaching the old callback.
			this.StateHandler = null;
		}

		public override void Expose()
		{
			base.Expose();
			// Locked and selectable start false, which is what IsDefaultAttribute counts as
			// default for those two kinds.
			this.LockedFlag.Base = false;
			this.SelectableFlag.Base = false;
			this.SetSourceName(string.Empty);
			this.SetTargetName(string.Empty);
			this.SetOffset(Geometry.Point.Zero);
			this.SetPressScript2(string.Empty);
			this.SetReleaseScript2(string.Empty);
			this.SetDragScript2(string.Empty);
		}

		public override Data2.ICopyable Copy(Data2.ICopyable source)
		{
			// A source of another type skips the own fields and only goes through base.Copy;
			// StateHandler is never copied, so a clone starts with no callback.
			DragHandle other = source as DragHandle;
			if (other != null)
			{
				this.SetSourceName(other.SourceName);
				this.SetTargetName(other.TargetName);
				this.SetOffset(other.Offset);
				this.SetPressScript2(other.PressScript);
				this.SetDragScript2(other.DragScript);
				this.SetReleaseScript2(other.ReleaseScript);
			}
			return base.Copy(source);
		}

		public override Data2.ICopyable Clone()
		{
			return new DragHandle().Copy(this);
		}

		public override void OnEngaged(Input.PointerEvent pointer, Geometry.Vector22 point)
		{
			// Base handling runs first. The press script and the Pressed state follow only when
			// the controller reports that it accepted the drag, so a refused drag leaves the
			// handle visible.
			base.OnEngaged(pointer, point);
			if (Presentation.TooltipController.Instance.Show(this, new DragTargetAdapter(this), this.ImageTexture, this.ResolveAlignment(), this.Offset))
			{
				this.RaisePress();
			}
		}

		public override bool AcceptsPoint(Geometry.Vector22 point)
		{
			// A base rejection returns before any texture work; otherwise the point must also land
			// on the image's visible pixels.
			if (!base.AcceptsPoint(point))
			{
				return false;
			}
			return this.IsPointInside(point);
		}

		protected override void OnDrawWire(Core2.ShapeRenderer renderer, Core2.Color2 color)
		{
			base.OnDrawWire(renderer, color);
			// Marks the offset point: Offset is added to local corner 0 and mapped by the world
			// matrix, then drawn as a circle of radius 2. With corner 0 at (0,0) and Offset (5,3),
			// the marker sits at the world image of (5,3).
			renderer.DrawCircle((Geometry.Vector22)((Geometry.Matrix2)this.WorldMatrix * (this.Offset + (Geometry.Point)this.Shape.GetCornerAt(0))), 2f, color);
		}

		public override int GetAttributeIndex(string name)
		{
			// A name at table position p maps to index p + 16, so the third name gives 18; unknown
			// names fall through to base.
			int index = DragHandle.AttributeNames.IndexOf(name);
			if (index >= 0)
			{
				return index + 16;
			}
			return base.GetAttributeIndex(name);
		}

		public override string GetAttributeName(int index)
		{
			// The range 16 to 21 covers exactly the six table names, and GetAttributeCount returns
			// 22 = 16 + 6, so a new name needs both bounds and the count moved together.
			if (index >= 16 && index < 22)
			{
				return DragHandle.AttributeNames.GetName(index - 16);
			}
			return base.GetAttributeName(index);
		}

		public override int GetAttributeCount()
		{
			return 22;
		}

		public override bool SetAttribute(int index, Serialization.AttributeReader reader)
		{
			// Each case reads one value and returns true; the DragAttribute values have to line up
			// with the 16-based indexes above for names and values to match.
			switch ((DragAttribute)index)
			{
				case DragAttribute.Source:
				{
					this.SourceName = Serialization.ReaderExtensions.ReadString(reader);
					return true;
				}
				case DragAttribute.Target:
				{
					this.TargetName = Serialization.ReaderExtensions.ReadString(reader);
					return true;
				}
				case DragAttribute.Offset:
				{
					this.Offset = Geometry.Point.Read(reader);
					return true;
				}
				case DragAttribute.PressScript:
				{
					this.PressScript = Serialization.ReaderExtensions.ReadString(reader);
					return true;
				}
				case DragAttribute.ReleaseScript:
				{
					this.ReleaseScript = Serialization.ReaderExtensions.ReadString(reader);
					return true;
				}
				case DragAttribute.DragScript:
				{
					this.DragScript = Serialization.ReaderExtensions.ReadString(reader);
					return true;
				}
			}
			return base.SetAttribute(index, reader);
		}

		public override bool GetAttribute(int index, Serialization.AttributeWriter writer)
		{
			switch ((DragAttribute)index)
			{
				case DragAttribute.Source:
				{
					writer.Write(this.SourceName);
					return true;
				}
				case DragAttribute.Target:
				{
					writer.Write(this.TargetName);
					return true;
				}
				case DragAttribute.Offset:
				{
					Geometry.Point.Write(writer, this.Offset);
					return true;
				}
				case DragAttribute.PressScript:
				{
					writer.Write(this.PressScript);
					return true;
				}
				case DragAttribute.ReleaseScript:
				{
					writer.Write(this.ReleaseScript);
					return true;
				}
				case DragAttribute.DragScript:
				{
					writer.Write(this.DragScript);
					return true;
				}
			}
			return base.GetAttribute(index, writer);
		}

		public override bool IsDefaultAttribute(int index)
		{
			switch ((DragAttribute)index)
			{
				case DragAttribute.Source:
				{
					return string.IsNullOrEmpty(this.SourceName);
				}
				case DragAttribute.Target:
				{
					return string.IsNullOrEmpty(this.TargetName);
				}
				case DragAttribute.Offset:
				{
					return this.Offset == Geometry.Point.Zero;
				}
				case DragAttribute.PressScript:
				{
					return string.IsNullOrEmpty(this.PressScript);
				}
				case DragAttribute.ReleaseScript:
				{
					return string.IsNullOrEmpty(this.ReleaseScript);
				}
				case DragAttribute.DragScript:
				{
					return string.IsNullOrEmpty(this.DragScript);
				}
				default:
				{
					// Indexes outside the own six are checked against the shared AttributeKind
					// cases first, where Locked and Selectable are default when false, matching
					// Expose.
					switch ((AttributeKind)index)
					{
						case AttributeKind.Locked:
						{
							return !this.LockedFlag.Base;
						}
						case AttributeKind.Selectable:
						{
							return !this.SelectableFlag.Base;
						}
						default:
						{
							return base.IsDefaultAttribute(index);
						}
					}
				}
			}
		}

		public virtual void RaisePress()
		{
			// The handle hides itself while it is being dragged, and OnDragCancelled shows it again.
			// Keep the two calls paired.
			this.SetSelfVisible(false);
			// Visibility changes before the script runs and the handler is told last, so both the
			// script and the callback already see the handle hidden.
			if (!string.IsNullOrEmpty(this.PressScript))
			{
				this.ScriptHost.RunScript(this, this.PressScript, new object[0]);
			}
			if (this.StateHandler != null)
			{
				this.StateHandler(this, DragState.Pressed);
			}
		}

		public virtual void OnDragCancelled(Presentation.ViewState view)
		{
			// Undoes the hide from RaisePress before the release script runs.
			this.SetSelfVisible(true);
			if (!string.IsNullOrEmpty(this.ReleaseScript))
			{
				this.ScriptHost.RunScript(this, this.ReleaseScript, new object[0]);
			}
			if (this.StateHandler != null)
			{
				this.StateHandler(this, DragState.Released);
			}
		}

		public virtual void OnDropCompleted(Presentation.ViewState view)
		{
			// Unlike OnDragCancelled, this leaves the handle hidden after a finished drop; the
			// drag script runs before the handler hears Dragged.
			if (!string.IsNullOrEmpty(this.DragScript))
			{
				this.ScriptHost.RunScript(this, this.DragScript, new object[0]);
			}
			if (this.StateHandler != null)
			{
				this.StateHandler(this, DragState.Dragged);
			}
		}

		public bool IsPointInside(Geometry.Vector22 point)
		{
			// Without a texture, nothing can be hit.
			if (this.ImageTexture == null)
			{
				return false;
			}
			// The rented matrix is returned at the end on both paths, and no early return sits
			// between rent and return, so the pool stays balanced.
			Geometry.Matrix3x3 matrix = Geometry.AffineSolver.RentMatrix();
			// Three matching corner pairs, 0, 3 and 1 on each side, fix the affine map from the
			// transformed shape to texture coordinates.
			Geometry.Vector22[] corners = new Geometry.Vector22[]
				{
					this.TransformedShape.corner0,
					this.TransformedShape.corner3,
					this.TransformedShape.corner1
				};
			Geometry.Vector22[] textureCorners = new Geometry.Vector22[]
				{
					this.Renderer.GetVertex0().GetExtent(),
					this.Renderer.GetVertex3().GetExtent(),
					this.Renderer.GetVertex1().GetExtent()
				};
			bool result = false;
			// If ComputeAffine reports failure, the point counts as outside; otherwise the point
			// is mapped into texture space for the alpha test.
			if (Geometry.AffineSolver.ComputeAffine(matrix, corners, textureCorners))
			{
				result = this.IsNearPath((Geometry.Matrix2)matrix * point);
			}
			Geometry.AffineSolver.ReturnMatrix(matrix);
			return result;
		}

		public bool IsNearPath(Geometry.Vector22 point)
		{
			if (this.ImageTexture == null || this.ImageTexture.Image() == null)
			{
				return false;
			}
			// Only an Interpolator image can be sampled here; any other image type returns false.
			Core2.Interpolator interpolator = this.ImageTexture.Image() as Core2.Interpolator;
			if (interpolator == null)
			{
				return false;
			}
			// Alpha above 0.05 counts as a hit: a pixel sampled at 0.04 is ignored, while one at
			// 0.06 accepts the press.
			return interpolator.ComputeFromPoint(point).AlphaFraction() > 0.05f;
		}

		static DragHandle()
		{
			// The order of these names sets each attribute's index: position 0 becomes 16 and
			// position 5 becomes 21.
			DragHandle.AttributeNames = new Data2.AttributeNameTable(new string[]
						{
					      db.StringTable.pae(36116), 
					      db.StringTable.pae(36128), 
					      db.StringTable.pae(36142), 
					      db.StringTable.pae(36160), 
					      db.StringTable.pae(36196), 
					      db.StringTable.pae(36234)
						});
		}
	}
}
