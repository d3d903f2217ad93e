/*
 * Hosts one root FormWidget and routes pointer, key and character input to its widgets. Pointer
 * moves set PointerFlag. OnFlushed then re-hit-tests Position through FindWidgetAt, which first
 * checks the OccupiedRects rebuilt on layout changes, and hands the result to SetFocusedWidget.
 * Presses pick the nearest Solid widget as PressedWidget, which then receives keys, characters and
 * scroll, while ClickedWidget and HoverWidget track the press for release and drag events.
 * CachedWidget with IsCacheValid allows at most one hit test per update, since OnUpdate clears the
 * flag, and the Raise methods run the enter and exit scripts stored as attributes.
 */
using Geometry;
using db;

namespace App.Widgets
{
	using Geometry = global::Geometry;
	using Input = global::Input;
	// 视窗插件
	public class PageModule : Elements.Element, Execution.IScriptable
	{
		// 主体键值
		public const string BodyName = "body";

		// 状态标记
		private const uint StateFlag = 1u;
		/// <summary>
		/// SetLocation adds this only when the point changes; OnStateUpdate then marks
		/// FormLocationFlag on the root, as StateFlag maps to FormStateFlag.
		/// </summary>
		private const uint LocationFlag = 2u;
		/// <summary>
		/// A pending LayoutFlag makes OnFlushed mark the Scene dirty and rebuild OccupiedRects and
		/// DirtyRect before any hit test.
		/// </summary>
		private const uint LayoutFlag = 4u;
		/// <summary>
		/// With LayoutFlag or PointerFlag pending, OnFlushed hit-tests Position if the cache is
		/// stale and moves FocusedWidget to the result, but only while the pointer is inside or no
		/// Scene is set, so a page without a Scene always follows the pointer.
		/// </summary>
		private const uint PointerFlag = 8u;

		// 表单状态标记
		private const uint FormLocationFlag = 512u;
		private const uint FormStateFlag = 1024u;

		// 特性索引
		private const int EnterScriptAttribute = 1;
		/// <summary>
		/// Attribute indices 1 to 3 follow the order of the AttributeNames table: a name found at
		/// position 0 maps to 1, and indices outside 1..3 go to the base class.
		/// </summary>
		private const int ExitScriptAttribute = 2;
		private const int CaptionAttribute = 3;
		private const int AttributeCount = 4;

		protected FormEventHandler ActivatedHandler;
		protected string Description;
		protected Model.ScriptContainer ScriptEngine = new Model.ScriptContainer();
		protected Geometry.Point Location;
		protected string FormName;
		protected WindowManager Scene;
		protected bool IsLocked;
		protected bool IsDisabled;
		protected bool IsFocused;
		/// <summary>
		/// The widget under the pointer; SetFocusedWidget tells the old one OnEditEnded and the new
		/// one OnEditStarted, and points the tooltip at it.
		/// </summary>
		protected Widget FocusedWidget;
		/// <summary>
		/// Receives the forwards from OnScroll, OnKeyDown, OnKeyUp, OnMouseWheel and OnCharInput;
		/// SetPressedWidget, OnPointerLeave and RemoveWidget change it with OnMouseEntered and
		/// OnMouseExited calls.
		/// </summary>
		protected Widget PressedWidget;
		/// <summary>
		/// Set on a press when no drag is active and cleared by OnDragEnd after OnDragEnded; while
		/// set, pointer moves reach it through OnSizeChanged, and FocusedWidget gets
		/// OnPositionChanged only when it is a different widget.
		/// </summary>
		protected Widget HoverWidget;
		/// <summary>
		/// Holds the first pressed widget until OnMouseUp, which clears it in every case. The
		/// release reaches it through OnDragged when g is 1 and it is still FocusedWidget, or
		/// whenever g is above 1; g of 0 or less passes nothing.
		/// </summary>
		protected Widget ClickedWidget;
		/// <summary>
		/// Last hit-test result, valid only while IsCacheValid; OnUpdate resets that each update,
		/// so HasWidgetAt and OnFlushed share one lookup per update.
		/// </summary>
		protected Widget CachedWidget;
		/// <summary>
		/// This list holds the bounds of visible widgets whose IsClickThrough() is false. FindWidgetAt
		/// returns null unless the point lies inside one of them.
		/// </summary>
		protected Enumerators.ResizableArray<Geometry.Rect2> OccupiedRects;
		/// <summary>
		/// Union of the ContentBounds of every WorldVisible widget seen by CollectWidgetRect; stays
		/// Empty if none is visible, since the first visible bounds replace the degenerate rect and
		/// later ones are included.
		/// </summary>
		protected Geometry.Rect2 DirtyRect;
		protected bool IsCacheValid;
		/// <summary>
		/// Set by pointer enter, move and press, and cleared by OnLeavePosition; gates the focus
		/// update in OnFlushed.
		/// </summary>
		protected bool IsPointerInside;
		protected Geometry.Point Position;
		protected string EnterScript;
		protected string ExitScript;
		protected string Caption;

		// 特性名字
		private static readonly Data2.AttributeNameTable AttributeNames = new Data2.AttributeNameTable(StringTable.pae(25278), StringTable.pae(25310), StringTable.pae(25346));

		// 构造函数
		public PageModule()
		{
			// 构造成员
			Scene = null;
			FocusedWidget = null;
			HoverWidget = null;
			PressedWidget = null;
			CachedWidget = null;
			DirtyRect = Geometry.Rect2.Empty;
			Position = new Geometry.Point();
			OccupiedRects = new Enumerators.ResizableArray<Geometry.Rect2>(4, default(Geometry.Rect2));
			EnterScript = string.Empty;
			ExitScript = string.Empty;
			Caption = string.Empty;
		}

		// 脚本插件
		public Model.ScriptContainer ScriptModule
		{
			get
			{
				return ScriptEngine;
			}
		}

		// 进入脚本
		public string GetEnterScript()
		{
			return EnterScript;
		}

		// 设置进入脚本
		public void SetEnterScript(string a)
		{
			EnterScript = a;
		}

		// 退出脚本
		public string GetExitScript()
		{
			return ExitScript;
		}

		// 设置退出脚本
		public void SetExitScript(string a)
		{
			ExitScript = a;
		}

		// 标题
		public string GetCaption()
		{
			return Caption;
		}

		// 设置标题
		public void SetCaption(string a)
		{
			Caption = a;
		}

		// 表单名字
		public string GetDescription()
		{
			return Description;
		}

		// 设置表单名字
		public void SetDescription(string a)
		{
			Description = a;
		}

		// 主表单位置
		public Geometry.Point GetLocation()
		{
			return Location;
		}

		// 设置主表单位置
		public void SetLocation(Geometry.Point a)
		{
			// 检测变化
			if (Location != a)
			{
				// 设置变量
				Location = a;

				// 更新状态
				AddPendingFlags(LocationFlag);
			}
		}

		// 相对矩形
		public Geometry.Rect2 GetRectangle()
		{
			// 返回矩形
			return new Geometry.Rect2(Location, displayMode);
		}

		// 表单对象
		public FormWidget Form
		{
			get
			{
				// Null when the root is not a FormWidget, in which case the Form helpers below do
				// nothing or return false or Point.Zero.
				return rootNode as FormWidget;
			}
		}

		// 所在菜单
		public WindowManager GetScene()
		{
			return Scene;
		}

		// 设置所在菜单
		public void SetScene(WindowManager a)
		{
			// 设置变量
			Scene = a;
		}

		// 是否锁定
		public bool GetIsLocked()
		{
			return IsLocked;
		}

		// 设置是否锁定
		public void SetIsLocked(bool a)
		{
			IsLocked = a;
		}

		// 是否禁用
		public bool GetIsDisabled()
		{
			return IsDisabled;
		}

		// 设置是否禁用
		public void SetIsDisabled(bool a)
		{
			IsDisabled = a;
		}

		// 是否可见
		public bool GetFormVisible()
		{
			return Form != null && Form.Visible;
		}

		// 设置是否可见
		public void SetFormVisible(bool a)
		{
			// 检测合法
			if (Form != null)
			{
				// 设置可见
				Form.Visible = a;
			}
		}

		// 定位自身
		public Geometry.Point GetFormPosition()
		{
			// 检测合法
			if (Form == null)
			{
				return Geometry.Point.Zero;
			}

			// 返回参数
			return Form.Position();
		}

		// 设置定位自身
		public void SetFormPosition(Geometry.Point a)
		{
			// 检测合法
			if (Form != null)
			{
				// 设置参数
				Form.SetPosition(a);
			}
		}

		// 是否获得焦点
		public bool GetIsFocused()
		{
			return IsFocused;
		}

		// 是否有焦点控件
		public bool HasFocusedWidget()
		{
			return FocusedWidget != null;
		}

		// 是焦点下控件
		public bool IsFocusedWidgetSet()
		{
			return FocusedWidget != null;
		}

		// 焦点下控件
		public Widget GetFocusedWidget()
		{
			return FocusedWidget;
		}

		// 窗口焦点控件
		public Widget GetPressedWidget()
		{
			return PressedWidget;
		}

		// 通知处理
		public event FormEventHandler Activated
		{
			// Removing before adding keeps one copy of a delegate, so subscribing the same handler
			// twice still calls it once per event.
			add
			{
				// 先移除事件
				ActivatedHandler -= value;

				// 再添加事件
				ActivatedHandler += value;
			}

			remove
			{
				// 移除事件
				ActivatedHandler -= value;
			}
		}

		// 相对位置
		public Geometry.Point GetPosition()
		{
			return Position;
		}

		// 相对矩形
		public Geometry.Rect2 GetDirtyRect()
		{
			return DirtyRect;
		}

		// 获取类型名字
		public override string GetTypeName()
		{
			return "View";
		}

		// 销毁
		public override void Dispose()
		{
			// 检测合法
			if (rootNode != null)
			{
				// 清空父模块
				rootNode.SetModule(null);
			}

			// 清空焦点
			FocusedWidget = null;

			// 清空焦点
			HoverWidget = null;

			// 清空焦点
			PressedWidget = null;

			// 清空焦点
			ClickedWidget = null;

			// 清空回调
			ActivatedHandler = null;

			// 清空矩形
			OccupiedRects.Clear();

			// 预先处理
			base.Dispose();
		}

		// 曝光对象
		public override void Expose()
		{
			// 预先处理
			base.Expose();

			// 检测表单
			if (rootNode == null)
			{
				// 创建表单
				rootNode = new FormWidget();
			}

			// 添加插件
			Add(ScriptEngine);
			// The script container and the root both become children, and the root is exposed
			// after being added, then keyed and bound to this page.
			Add(rootNode);

			// 曝光对象
			rootNode.Expose();

			// 设置类型
			rootNode.SetKey("Body");

			// 设置模块
			rootNode.SetModule(this);

			// 设置变量
			Description = string.Empty;
			FormName = "<script />";
			IsLocked = false;
			IsDisabled = false;
			IsFocused = false;
			Position = Geometry.Point.Zero;

			// 设置属性
			SetEnterScript(string.Empty);
			// Empty strings here match IsDefaultAttribute, so a freshly exposed page reports all
			// three attributes as default.
			SetExitScript(string.Empty);
			SetCaption(string.Empty);
		}

		// 渲染句柄
		public override Components2.RenderHandle __n356e0e7bbe58dcee242169c5()
		{
			return Catalogs.TextureCatalog.Instance;
		}

		// 克土隆体
		public override Data2.ICopyable Copy(Data2.ICopyable a)
		{
			// 获取拷贝子
			PageModule b = a as PageModule;

			// 检测合法
			if (b != null)
			{
				// 拷贝值
				SetEnterScript(b.EnterScript);
				// Copying goes through the setters before base.Copy handles inherited state.
				SetExitScript(b.ExitScript);
				SetCaption(b.Caption);
			}

			// 返回对象
			return base.Copy(a);
		}

		// 克隆一份
		public override Data2.ICopyable Clone()
		{
			return new PageModule().Copy(this);
		}

		// 每次更新
		protected override void OnUpdate(float a)
		{
			// 重置变量
			IsCacheValid = false;

			// 预先处理
			base.OnUpdate(a);
		}

		// 状态更新
		protected override void OnStateUpdate()
		{
			// 检测表单
			if (rootNode != null)
			{
				// 位置改变
				if ((pendingFlags & LocationFlag) != 0)
				{
					// 设置状态
					rootNode.MarkDirty(FormLocationFlag);
				}

				// 状态改变
				if ((pendingFlags & StateFlag) != 0)
				{
					// 设置状态
					rootNode.MarkDirty(FormStateFlag);
				}
			}
		}

		// 状态更新
		protected override void OnFlushed()
		{
			// 检测布局状态改变
			if ((pendingFlags & LayoutFlag) != 0)
			{
				// 检测是菜单
				if (Scene != null)
				{
					// 重置位置
					Scene.MarkDirty();
				}

				// 重建矩形缓存
				RebuildRectCache();
			}

			// 检测状态改变
			if ((pendingFlags & (LayoutFlag | PointerFlag)) != 0)
			{
				// 检测变量重置
				if (!IsCacheValid)
				{
					// 设置矩形
					CachedWidget = FindWidgetAt(Position);

					// 设置变量
					IsCacheValid = true;
				}

				// 检测合法
				if (IsPointerInside || Scene == null)
				{
					// 检测控件
					SetFocusedWidget(CachedWidget);
				}
			}
		}

		// 加载完毕
		public virtual void OnFocusEnter()
		{
			// 设置状态
			IsFocused = true;
		}

		// 卸载完毕
		public virtual void OnPointerLeave()
		{
			// 设置状态
			IsFocused = false;

			// 检测控件
			if (PressedWidget != null)
			{
				// 重置完毕
				PressedWidget.OnMouseExited();

				// 清空控件
				PressedWidget = null;
			}
		}

		// 指针进入
		public virtual void OnEnterPosition(Geometry.Point a)
		{
			// 设置状态
			IsPointerInside = true;

			// 设置相对位置
			Position = a;

			// 设置选中
			SetFocusedWidget(CachedWidget);
		}

		// 指针移出
		public virtual void OnLeavePosition(Geometry.Point a)
		{
			// 设置状态
			IsPointerInside = false;

			// 设置相对位置
			Position = a;

			// 清除选中
			SetFocusedWidget(null);
		}

		// 指针悬浮
		public virtual void OnPositionChanged(Geometry.Point a)
		{
			// 设置状态
			IsPointerInside = true;

			// 存储当前位置
			Position = a;

			// 状态改变
			AddPendingFlags(PointerFlag);

			// 检测控件
			if (FocusedWidget != null && HoverWidget != FocusedWidget)
			{
				// 传递事件
				FocusedWidget.OnPositionChanged(Position);
			}

			// 检测焦点
			if (HoverWidget != null)
			{
				// 传递事件
				HoverWidget.OnSizeChanged(Position);
			}
		}

		// 指针按下
		public virtual void OnMouseDown(Input.PointerEvent a, Geometry.Point b)
		{
			// 设置状态
			IsPointerInside = true;

			// 检测数据
			if (Position != b)
			{
				// 设置参数
				Position = b;

				// 状态改变
				AddPendingFlags(PointerFlag);
			}

			// 提升控件
			Flush();

			// 检测控件
			if (FocusedWidget != null)
			{
				// 盖章响应
				if (FocusedWidget.Solid())
				{
					// Flush above runs OnFlushed with any new PointerFlag, so FocusedWidget is the
					// widget at b before the press is routed. A Solid widget takes the press;
					// otherwise the loop gives it to the nearest Solid ancestor, and if there is
					// none PressedWidget stays unchanged.
					SetPressedWidget(FocusedWidget);
				}
				else
				{
					// 循环遍历
					for (Widget c = FocusedWidget.GetParent() as Widget; c != null; c = c.GetParent() as Widget)
					{
						// 检测响应
						if (c.Solid())
						{
							SetPressedWidget(c);
							break;
						}
					}
				}
			}

			// 清空鼠标控件
			if (ClickedWidget == null)
			{
				// Only the first press is kept until OnMouseUp, and a press on empty space leaves
				// it null. HoverWidget likewise is taken only when no drag is in progress, and
				// that widget gets OnDragStarted.
				ClickedWidget = FocusedWidget;
			}

			// 检测指针
			if (FocusedWidget != null && HoverWidget == null)
			{
				// 设置焦点
				HoverWidget = FocusedWidget;

				// 传递事件
				FocusedWidget.OnDragStarted(a, b);
			}
		}

		// 指针弹起
		public virtual void OnMouseUp(Input.PointerEvent a, Geometry.Point b, int g)
		{
			// 检测控件
			if (ClickedWidget != null)
			{
				// 检测合法
				if ((g == 1 && ClickedWidget == FocusedWidget) || (g > 1))
				{
					// 传递事件
					ClickedWidget.OnDragged(a, b, g);
				}
			}

			// 清空鼠标控件
			ClickedWidget = null;
		}

		// 指针取消
		public virtual void OnDragEnd(Input.PointerEvent a, Geometry.Point b)
		{
			// 检测控件
			if (HoverWidget != null)
			{
				// 传递事件
				HoverWidget.OnDragEnded(a, b);

				// 清空控件
				HoverWidget = null;
			}
		}

		// 窗口滚动
		public virtual void OnScroll(float a)
		{
			// 检测合法
			if (PressedWidget != null)
			{
				// 传递事件
				PressedWidget.OnOpacityChanged(a);
			}
		}

		// 控制键入
		public virtual void OnKeyDown(Input.PointerEvent a)
		{
			// 检测合法
			if (PressedWidget != null)
			{
				// 传递事件
				PressedWidget.OnPointerPressed(a);
			}
		}

		// 控制弹起
		public virtual void OnKeyUp(Input.PointerEvent a)
		{
			// 检测合法
			if (PressedWidget != null)
			{
				// 传递事件
				PressedWidget.OnPointerReleased(a);
			}
		}

		// 控制取消
		public virtual void OnMouseWheel(Input.PointerEvent a)
		{
			// 检测合法
			if (PressedWidget != null)
			{
				// 传递事件
				PressedWidget.OnPointerMoved(a);
			}
		}

		// 文本输入
		public virtual void OnCharInput(char a)
		{
			// 检测合法
			if (PressedWidget != null)
			{
				// 传递事件
				PressedWidget.OnCharTyped(a);
			}
		}

		// 获取特性索引
		public override int GetAttributeIndex(string a)
		{
			// 查询特性
			var b = AttributeNames.IndexOf(a);

			// 检测结果
			if (b >= 0)
			{
				// 返回结果
				return b + 1;
			}

			// 返回结果
			return base.GetAttributeIndex(a);
		}

		// 获取特性名字
		public override string GetAttributeName(int a)
		{
			// 检测范围
			if (a >= EnterScriptAttribute && a < AttributeCount)
			{
				// 返回结果
				return AttributeNames.GetName(a - 1);
			}

			// 返回结果
			return base.GetAttributeName(a);
		}

		// 获取特性数量
		public override int GetAttributeCount()
		{
			// 返回结果
			return AttributeCount;
		}

		// 写入特性
		public override bool SetAttribute(int a, Serialization.AttributeReader b)
		{
			// 检测索引
			switch (a)
			{
				case EnterScriptAttribute:
					// 读取属性
					SetEnterScript(Serialization.ReaderExtensions.ReadString(b));
					return true;

				case ExitScriptAttribute:
					// 读取属性
					SetExitScript(Serialization.ReaderExtensions.ReadString(b));
					return true;

				case CaptionAttribute:
					// 读取属性
					SetCaption(Serialization.ReaderExtensions.ReadString(b));
					return true;
			}

			// 返回默认
			return base.SetAttribute(a, b);
		}

		// 读取特性
		public override bool GetAttribute(int a, Serialization.AttributeWriter b)
		{
			// 检测索引
			switch (a)
			{
				case EnterScriptAttribute:
					// 输出属性
					b.Write(EnterScript);
					return true;

				case ExitScriptAttribute:
					// 输出属性
					b.Write(ExitScript);
					return true;

				case CaptionAttribute:
					// 输出属性
					b.Write(GetCaption());
					return true;
			}

			// 返回默认
			return base.GetAttribute(a, b);
		}

		// 是否是默认特性
		public override bool IsDefaultAttribute(int a)
		{
			// 检测索引
			switch (a)
			{
				// Null and empty both count as default.
				case EnterScriptAttribute:
					// 输出属性
					return string.IsNullOrEmpty(EnterScript);

				case ExitScriptAttribute:
					// 输出属性
					return string.IsNullOrEmpty(ExitScript);

				case CaptionAttribute:
					// 输出属性
					return string.IsNullOrEmpty(GetCaption());
			}

			// 返回默认
			return base.IsDefaultAttribute(a);
		}

		// 设置焦点控件
		public void SetFocusedWidget(Widget a)
		{
			// 检测变化
			if (FocusedWidget != a)
			{
				// 备份对象
				Widget b = FocusedWidget;

				// 设置变量
				FocusedWidget = a;

				// 清除焦点
				if (b != null)
				{
					// 传递事件
					b.OnEditEnded(a);
				}

				// 显示提示
				Presentation.TooltipController.Instance.SetTarget(FocusedWidget as Presentation.DropTarget);

				// 设置焦点
				if (FocusedWidget != null)
				{
					// 传递事件
					FocusedWidget.OnEditStarted(b);
				}
			}
		}

		// 重建矩形缓存
		protected void RebuildRectCache()
		{
			// 获取表单
			Widget a = rootNode as Widget;

			// 检测合法
			if (a == null)
			{
				// With no Widget root, the earlier OccupiedRects and DirtyRect are kept. Otherwise
				// the preorder walk visits a parent before its children, so a child inside an
				// already stored rect is not stored again.
				return;
			}

			// 清空数据
			OccupiedRects.Clear();

			// 清空矩形
			DirtyRect = Geometry.Rect2.Empty;

			// 设置矩形
			a.ForEachNodePreorder<Widget>(CollectWidgetRect);
		}

		// 进入事件
		public void RaiseEnterEvent()
		{
			// 获取表单
			FormWidget form = rootNode as FormWidget;

			// 检测合法
			if (form != null)
			{
				// 加载完毕
				form.OnAttached();
				// Form hooks run first, then Activated handlers with Enter, and the enter script
				// last; RaiseExitEvent keeps this order with Exit, while RaiseUpdateEvent runs no
				// script.
				form.OnShown();
			}

			// 检测回调
			if (ActivatedHandler != null)
			{
				// 调用回调
				ActivatedHandler.Invoke(this, FormEventKind.Enter);
			}

			// 执行脚本
			ScriptEngine.RunScript(this, EnterScript, new object[0]);
		}

		// 退出事件
		public void RaiseExitEvent()
		{
			// 获取表单
			FormWidget form = rootNode as FormWidget;

			// 检测合法
			if (form != null)
			{
				// 通知表单
				form.OpenModuleDocs();
			}

			// 检测回调
			if (ActivatedHandler != null)
			{
				// 调用回调
				ActivatedHandler.Invoke(this, FormEventKind.Exit);
			}

			// 执行脚本
			ScriptEngine.RunScript(this, ExitScript, new object[0]);
		}

		// 更新事件
		public void RaiseUpdateEvent()
		{
			// 获取表单
			FormWidget form = rootNode as FormWidget;

			// 检测合法
			if (form != null)
			{
				// 卸载完毕
				form.OnDetached();
			}

			// 检测回调
			if (ActivatedHandler != null)
			{
				// 调用回调
				ActivatedHandler.Invoke(this, FormEventKind.Update);
			}
		}

		// 清除焦点
		public void RemoveWidget(Widget a)
		{
			// 忽略空白
			if (a == null)
			{
				// Each role is checked separately because one widget can hold several at once; the
				// focused and pressed widgets get their leave calls before being dropped.
				return;
			}

			// 检测鼠标控件
			if (FocusedWidget == a)
			{
				// 清空控件
				FocusedWidget.OnEditEnded(null);

				// 设置鼠标控件
				FocusedWidget = null;
			}

			// 检测指针控件
			if (HoverWidget == a)
			{
				// 清空控件
				HoverWidget = null;
			}

			// 检测控件
			if (ClickedWidget == a)
			{
				// 清空控件
				ClickedWidget = null;
			}

			// 检测焦点控件
			if (PressedWidget == a)
			{
				// 清空鼠标控件
				PressedWidget.OnMouseExited();
				PressedWidget = null;
			}
		}

		// 捕获鼠标命令
		public void SetPressedWidget(Widget a)
		{
			// 检测菜单
			if (Scene != null)
			{
				// 判断窗口
				Elements.Element jk = a != null ? a.Module : null;

				// 忽略类型比较
				if (!object.ReferenceEquals(jk, this))
				{
					// With a Scene, a widget whose Module is not this page is refused, and so is
					// null, since its module counts as null; PressedWidget and the Scene's focused
					// window then stay unchanged.
					return;
				}

				// 激活菜单
				Scene.SetFocusedWindow(this);
			}

			// 检测窗口焦点
			if (PressedWidget != a)
			{
				// 检测焦点
				if (PressedWidget != null)
				{
					// 传递事件
					PressedWidget.OnMouseExited();

					// 清空控件
					PressedWidget = null;
				}

				// 设置窗口焦点
				PressedWidget = a;

				// 检测窗口焦点
				if (PressedWidget != null)
				{
					// 传递事件
					PressedWidget.OnMouseEntered();
				}
			}
		}

		// 指针下控件
		public Widget FindWidgetAt(Geometry.Point a)
		{
			// 获取父体
			FormWidget i = rootNode as FormWidget;

			// 检测结果
			if (OccupiedRects.Count == 0)
			{
				// 返回结果
				return null;
			}

			// 判断点内
			if (!OccupiedRects.Exists(delegate(Geometry.Rect2 theRect)
			{
				// 判断点内
				return theRect.ContainsHalfOpen(a);
			}))
			{
				// 返回结果
				return null;
			}

			// 检测合法
			if (i == null)
			{
				// 返回结果
				return null;
			}

			// 获取响应
			return i.FindWidgetAt(a);
		}

		// 指针下控件检测
		public bool HasWidgetAt(Geometry.Point a)
		{
			// 检测响应
			if (IsCacheValid)
			{
				// While the cache is valid the argument is not consulted, so a second point in the
				// same update gets the first answer. FindWidgetAt rejects points outside every
				// stored rect with half-open tests before asking the form, e.g. a rect at (0,0)
				// sized 100x50 holds (99,49) but not (100,0).
				return CachedWidget != null;
			}

			// 查询下一个
			CachedWidget = FindWidgetAt(a);

			// 设置变量
			IsCacheValid = true;

			// 默认假
			return CachedWidget != null;
		}

		// 切换表单
		public bool ReplaceForm<TForm>(string a, string b) where TForm : FormWidget
		{
			// 获取对象
			FormWidget c = Catalogs.ProfileCatalog.Instance.Allocate(a);

			// 检测合法
			if (c == null || !(c is TForm))
			{
				// An unknown name or an object of another type leaves the current form in place.
				return false;
			}

			// 释放对象
			Remove(rootNode);
			// The old root is removed and disposed while rootNode still points to it, since Form
			// reads rootNode; only then is the new form added and bound.
			rootNode.Dispose();
			Form.SetModule(null);

			// 添加对象
			Add(c);
			rootNode = c;
			Form.SetModule(this);

			// 设置变量
			FormName = a;

			// 加载脚本
			Load(b);

			return true;
		}

		// 脚本属性
		public bool ApplyQueryAttributes(string a)
		{
			// Parses pairs like "a=1&b=2" into user attributes; a must not be null, since Split is
			// called on it.
			string[] bl = a.Split('&');
			string[] brm;
			foreach (string bsh in bl)
			{
				brm = bsh.Split('=');
				if (brm.Length >= 2)
				{
					// Pieces without '=' are skipped, and anything after a second '=' is dropped:
					// "k=v=w" sets k to v.
					SetUserAttribute(brm[0], brm[1]);
				}
			}

			// The result is true whatever was parsed.
			return true;
		}

		// 收集控件矩形
		private void CollectWidgetRect(Widget a)
		{
			// 检测下一个
			if (a.WorldVisible)
			{
				// 检测矩形
				if (DirtyRect.IsDegenerate())
				{
					// 设置矩形
					DirtyRect = a.ContentBounds();
				}
				else
				{
					// 合并矩形
					DirtyRect.Include(a.ContentBounds());
				}

				// 检测点击穿透
				if (!a.IsClickThrough())
				{
					// 检测数量
					if (OccupiedRects.Count == 0)
					{
						// 更新矩形
						OccupiedRects.Append(a.ContentBounds());
					}
					else
					{
						// 查找
						if (!OccupiedRects.Exists(delegate(Geometry.Rect2 theRect)
						{
							// 查找包含
							return theRect.Contains(a.ContentBounds());
						}))
						{
							// 更新矩形
							OccupiedRects.Append(a.ContentBounds());
						}
					}
				}
			}
		}
	}
}
