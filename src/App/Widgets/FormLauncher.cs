/*
 * Runs a curtain transition around opening one named page. Launch opens a CurtainForm window, and
 * its Opened state schedules BeginLaunch. BeginLaunch closes the other windows and may wait on a
 * task from PrepareTags. RestoreForm then closes everything, opens the target page, runs the
 * caller's FormAction and reopens the curtain to pause it. The Paused state schedules CloseForm,
 * which closes the curtain, raises the page's update event and resets the fields that carry the
 * launch across these callbacks.
 */
using Geometry;
using db;

namespace App.Widgets
{
	public class FormLauncher
	{
		protected string FormName;
		protected string ResolvedName;
		/// <summary>
		/// Non-empty from a successful Launch until CloseForm or a failed RestoreForm, and used by
		/// Launch as its busy test, so only one launch runs at a time.
		/// </summary>
		protected string PendingFormName;
		protected System.Action<FormWidget> FormAction;
		protected PageModule CurrentForm;
		protected System.Collections.Generic.List<string> ArgumentList;

		// 构造函数
		protected FormLauncher()
		{
			// 构造成员
			FormName = "mhhz0";
			ResolvedName = string.Empty;
			PendingFormName = string.Empty;
			ArgumentList = new System.Collections.Generic.List<string>();
		}

		// 窗口名字
		public string GetFormName()
		{
			return FormName;
		}

		// 设置窗口名字
		public void SetFormName(string a)
		{
			FormName = a;
		}

		// 显示窗口
		public bool Launch(string a, string[] b, System.Action<FormWidget> theFormAction)
		{
			return Launch(a, b, theFormAction, string.Empty);
		}

		// 显示窗口
		public bool Launch(string a, string[] b)
		{
			return Launch(a, b, null, string.Empty);
		}

		// 显示窗口
		public bool Launch(string a)
		{
			return Launch(a, null, null, string.Empty);
		}

		// 显示窗口
		public bool Launch(string a, string[] b, System.Action<FormWidget> theFormAction, string g)
		{
			// 忽略嵌套
			if (!string.IsNullOrEmpty(PendingFormName))
			{
				// A launch already in flight makes the request fail rather than queue.
				return false;
			}

			// 忽略创建
			if (string.IsNullOrEmpty(g))
			{
				// 设置默认
				ResolvedName = FormName;
			}
			else
			{
				// 设置名字
				ResolvedName = g;
			}

			// 检测重复
			if (WindowManager.Instance.FindWindow(ResolvedName) != null)
			{
				// ResolvedName is g when given, else FormName; an open window with that name makes
				// the call fail before anything is recorded.
				return false;
			}

			// 显示菜单
			if (!AttachToForm())
			{
				// When the curtain cannot open, PendingFormName stays empty, so a later Launch is
				// not blocked.
				return false;
			}

			// 设置菜单
			PendingFormName = a;
			FormAction = theFormAction;
			ArgumentList.Clear();
			if (b != null)
			{
				ArgumentList.AddRange(b);
			}
			// The target name is appended after the caller's arguments: Launch("p", {"x","y"})
			// yields ["x","y","p"] for PrepareTags.
			ArgumentList.Add(a);

			return true;
		}

		// 显示矩形
		protected bool AttachToForm()
		{
			// 增加菜单
			CurrentForm = WindowManager.Instance.OpenWindow<CurtainForm>(ResolvedName);

			// 检测结果
			if (CurrentForm == null)
			{
				return false;
			}

			// 等待完毕
			var mb = (CurtainForm) CurrentForm.Form;
			// The state handler is combined with any existing one and attached before
			// TryOpenCurtain, so a state reported from that call reaches OnFormStateChanged.
			mb.SetStateHandler((CurtainEvent) mb.GetStateHandler() + OnFormStateChanged);
			mb.TryOpenCurtain();

			return true;
		}

		// 创建菜单
		protected bool RestoreForm()
		{
			// 关闭残留
			WindowManager.Instance.CloseAll();

			// 增加窗口
			var a = WindowManager.Instance.OpenWindow<FormWidget>(PendingFormName, false, false, false, true);

			// 检测合法
			if (a == null)
			{
				// Clearing PendingFormName on failure unblocks later launches; the other fields
				// keep their values.
				PendingFormName = string.Empty;
				return false;
			}

			// 检测回调
			if (FormAction != null)
			{
				// 设置参数
				FormAction(a.Form);
			}

			// 增加窗口
			CurrentForm = WindowManager.Instance.OpenWindow<CurtainForm>(ResolvedName);

			// 检测结果
			if (CurrentForm == null)
			{
				PendingFormName = string.Empty;
				return false;
			}

			// 等待完毕
			var mb = (CurtainForm) CurrentForm.Form;
			mb.SetStateHandler((CurtainEvent) mb.GetStateHandler() + OnFormStateChanged);
			mb.TryPauseCurtain();

			return true;
		}

		// 小菜单事件
		protected void OnFormStateChanged(CurtainForm a, CurtainEventKind b)
		{
			// 检测事件
			switch (b)
			{
				// The handler is detached before scheduling, so a repeated state report cannot
				// schedule BeginLaunch or CloseForm twice; other states are ignored.
				case CurtainEventKind.Opened:
					// 清除事件
					a.SetStateHandler((CurtainEvent) a.GetStateHandler() - OnFormStateChanged);

					// 添加加载
					Components.ActionScheduler.Instance.Schedule(BeginLaunch);
					break;

				case CurtainEventKind.Paused:
					// 清除事件
					a.SetStateHandler((CurtainEvent) a.GetStateHandler() - OnFormStateChanged);

					// 添加加载
					Components.ActionScheduler.Instance.Schedule(CloseForm);
					break;
			}
		}

		// 脚本完毕
		protected void OnTransitionComplete(Components.ScheduledTask a, Components.UpdateResult b)
		{
			// 检测事件
			switch (b)
			{
				// Only Completed continues the launch; other results keep the subscription.
				case Components.UpdateResult.Completed:
					// 清除事件
					a.Finished -= OnTransitionComplete;

					// 添加加载
					Components.ActionScheduler.Instance.Schedule(delegate()
					{
						// 创建菜单
						RestoreForm();
					});
					break;
			}
		}

		// 完成加载
		protected void BeginLaunch()
		{
			// 移除旧菜单
			WindowManager.Instance.ForEachWindow(delegate(PageModule b)
			{
				// 检测结果
				if (b != CurrentForm)
				{
					// 移除窗口
					WindowManager.Instance.CloseWindow(b);
				}
			});

			// 执行脚本
			Components.ScheduledTask i = Resources.ResourceManager.Instance.PrepareTags(ArgumentList.ToArray());

			// 检测结果
			if (i != null)
			{
				// 等待完毕
				i.Finished += OnTransitionComplete;
				// A null task means nothing to wait for, so RestoreForm runs at once.
				return;
			}

			// 创建菜单
			RestoreForm();
		}

		// 加载完毕
		protected void CloseForm()
		{
			// 移除窗口
			WindowManager.Instance.CloseWindow(CurrentForm);

			// 获取对象
			var a = WindowManager.Instance.FindWindow(PendingFormName);

			// 检测窗口
			if (a != null)
			{
				// The page opened by RestoreForm, found again by name, gets its update event after
				// the curtain closes.
				a.RaiseUpdateEvent();
			}

			// 清除变量
			PendingFormName = string.Empty;
			FormAction = null;
			ArgumentList.Clear();
			ResolvedName = string.Empty;
			CurrentForm = null;
		}

		// 单例实现
		public static readonly FormLauncher Instance = new FormLauncher();
	}
}
