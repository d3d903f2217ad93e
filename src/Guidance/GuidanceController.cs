/*
 * Drives a step-by-step guide. Start pairs a per-key record (Lessons.Lesson, which holds an
 * enabled flag and, through its priority, the current step index) with a keyed definition
 * (Lessons2.Tutorial, whose items are rows of target settings), and subscribes to window changes.
 * Advance looks for every target of the current row in the top visible window, and only when all
 * of them are found does it show a TutorialForm. When that form reports ChildEnded, the step
 * advances; the guide stops at the end or on skip, and otherwise a row with a nonzero duration
 * starts a timer that retries Advance until it succeeds or the time runs out. Window opens and
 * closes also retry Advance while no form is showing.
 */
using System;
using System.Collections.Generic;
using App.Drawing;
using App.Widgets;
using Components;
using Forms;
using Geometry;

namespace Guidance
{
	/// <summary>
	/// チュートリアル進行
	/// </summary>
	public class GuidanceController
	{
		//--------
		// 要素
		//--------

		/// <summary>
		/// チュートリアルリスト
		/// </summary>
		protected Lessons.TutorialCollection tutorials;

		/// <summary>
		/// LESSONリスト
		/// </summary>
		protected Lessons2.TutorialCollection lessons;

		/// <summary>
		/// 現在実行中のLESSON
		/// </summary>
		protected Lessons2.Tutorial currentLesson;

		/// <summary>
		/// 現在実行中のチュートリアル
		/// </summary>
		protected Lessons.Lesson currentStep;

		//------
		// 変数
		//------

		/// <summary>
		/// 指針を出してからの経過時間（秒）
		/// </summary>
		protected float elapsedTime;

		/// <summary>
		/// 更新周期の進行度
		/// </summary>
		protected float stepAccumulator;

		//--------
		// 定数
		//--------

		/// <summary>
		/// 更新の周期（秒）
		/// </summary>
		protected float stepInterval = 0.1f;

		//--------
		// PROCEDURE
		//--------

		/// <summary>
		/// 指針表示の更新タイマー
		/// </summary>
		protected ScheduledTask timer;

		/// <summary>
		/// 表示中の指針フォーム
		/// </summary>
		protected PageModule activeForm;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GuidanceController()
		{
			this.tutorials = new Lessons.TutorialCollection();
			this.lessons = new Lessons2.TutorialCollection();
		}
		/// <summary>
		/// チュートリアルリスト
		/// </summary>
		public Lessons.TutorialCollection GetTutorials()
		{
			return this.tutorials;
		}
		/// <summary>
		/// LESSONリスト
		/// </summary>
		public Lessons2.TutorialCollection GetLessons()
		{
			return this.lessons;
		}
		/// <summary>
		/// 破棄
		/// </summary>
		public void Reset()
		{
			this.tutorials.Dispose();
			this.lessons.Dispose();
		}

		/// <summary>
		/// チュートリアルの進行を開始する
		/// </summary>
		/// <param name="key">開始するチュートリアルのキー</param>
		/// <returns>成否</returns>
		public bool Start(string key)
		{
			Lessons.Lesson _tutorial = null;
			Lessons2.Tutorial _lesson = null;
			// The definition must already exist; only the per-key record is created on demand.
			if (!this.lessons.TryGetTutorial(key, out _lesson))
			{
				return false;
			}
			if (!tutorials.TryGetTutorial(key, out _tutorial))
			{
				// GetOrCreateTutorial adds the new record to the collection before returning it.
				_tutorial = tutorials.GetOrCreateTutorial(key);
				if (_tutorial == null)
				{
					return false;
				}
			}

			// Stop sets this flag to false, so a key whose record was stopped earlier is refused
			// here.
			if (!_tutorial.GetEnabled())
			{
				return false;
			}
			this.currentStep = _tutorial;
			this.currentLesson = _lesson;
			//シーンの変化時に指針を表示し直すようにする
			WindowManager manager = WindowManager.Instance;
			// Delegate.Combine appends OnSceneChanged, so later window opens and closes retry the
			// display.
			manager.SetChangedHandler((WindowChangedHandler)global::System.Delegate.Combine(manager.GetChangedHandler(), new WindowChangedHandler(this.OnSceneChanged)));
			return true;
		}
		/// <summary>
		/// 現在実行中のチュートリアルを終了する
		/// </summary>
		/// <returns>成否</returns>
		public bool Stop()
		{
			// Both the record and the definition must be set for there to be a running guide.
			if (null == this.currentLesson || null == this.currentStep)
			{
				return false;
			}
			this.currentStep.SetEnabled(false);
			this.currentLesson = null;
			this.currentStep = null;
			//シーンの変化時の処理を解除する
			WindowManager manager = WindowManager.Instance;
			// Delegate.Remove matches by target and method, so this freshly built delegate removes
			// the one Start added.
			manager.SetChangedHandler((WindowChangedHandler)global::System.Delegate.Remove(manager.GetChangedHandler(), new WindowChangedHandler(this.OnSceneChanged)));
			return true;
		}

		/// <summary>
		/// 指定したエフェクトの対象位置を取得する
		/// </summary>
		/// <param name="effect">対象エフェクト</param>
		protected PointList FindStepTarget(Lessons2.ItemSettings effect)
		{
			// Targets are searched only in the last visible window, and that window's description
			// must equal the effect's title.
			PageModule page = WindowManager.Instance.GetLastVisibleWindow();
			if (null == page || page.GetDescription() != effect.GetTitle())
			{
				return null;
			}
			page.Flush();
			Widget widget = page.FindNode<Widget>(effect.GetSummary());
			if (null == widget)
			{
				return null;
			}
			// When either the scene name or the hint is empty, the widget itself is the target and
			// its absolute bounds are used.
			if (string.IsNullOrEmpty(effect.SceneName) || string.IsNullOrEmpty(effect.GetHint()))
			{
				// Click-through, disabled or hidden widgets are not pointed at.
				if (widget.IsClickThrough() || !widget.Enabled() || !widget.WorldVisible)
				{
					return null;
				}
				return new PointList().CopyFrom(widget.AbsoluteBounds());
			}
			else
			{
				SceneWidget sceneWidget = widget as SceneWidget;
				if (null == sceneWidget)
				{
					return null;
				}
				// The scene's file name without its extension must equal SceneName, ignoring case,
				// so a path ending in "Town.scene" matches "town".
				if (!effect.SceneName.Equals(global::System.IO.Path.GetFileNameWithoutExtension(sceneWidget.GetScenePath()), global::System.StringComparison.InvariantCultureIgnoreCase))
				{
					return null;
				}
				SchematicElement element = sceneWidget.FindElement(effect.GetHint()) as SchematicElement;
				if (null == element)
				{
					return null;
				}
				// Locked, disabled or hidden elements are not pointed at.
				if (element.GetLockedOverride() || !element.GetEnabledOverride() || !element.WorldVisible)
				{
					return null;
				}
				ICornerPoints corners = element as ICornerPoints;
				if (null == corners)
				{
					return null;
				}
				int count = corners.GetCount();
				PointList points = new PointList();
				// An element with no corner points falls back to its bounds; otherwise each corner
				// is copied in order.
				if (0 == count)
				{
					points.CopyFrom(element.GetBounds());
				}
				else
				{
					points.Resize(count);
					for (int i = 0; i < count; i++)
					{
						points[i] = corners.GetElementAt(i);
					}
				}
				// The local points are multiplied by the element's world position to give the
				// returned list.
				return element.GetWorldPosition() * points;
			}
		}

		/// <summary>
		/// 現在のエフェクトを表示する
		/// </summary>
		/// <returns>成否</returns>
		public bool Advance()
		{
			if (null == this.currentLesson)
			{
				return false;
			}
			// Passing the lesson's own key makes the key check in the three-argument overload
			// pass, so only the step index decides.
			string wantoEffectAnimationKey = this.currentLesson.GetKeyValue();
			return Advance(wantoEffectAnimationKey);
		}
		/// <summary>
		/// 現在のエフェクトを表示する
		/// </summary>
		/// <returns>成否</returns>
		public bool Advance(string previewEffectAnimationKey)
		{
			if (null == this.currentStep)
			{
				return false;
			}
			return Advance(previewEffectAnimationKey, this.currentStep.GetPriority());
		}


		/// <summary>
		/// 現在のエフェクトを表示する
		/// </summary>
		/// <returns>成否</returns>
		public bool Advance(string previewEffectAnimationKey, int effectIndex)
		{
			if (null == this.currentLesson || null == this.currentStep)
			{
				return false;
			}
			// A step index at or past the row count ends the guide.
			if (this.currentStep.GetPriority() >= this.currentLesson.Count)
			{
				this.Stop();
				return false;
			}
			// 変更されているなら指示に従わない
			if (this.currentLesson.GetKeyValue() != previewEffectAnimationKey || this.currentStep.GetPriority() != effectIndex)
			{
				// Reached when the caller's key or step index no longer matches the running guide.
				return false;
			}
			Lessons2.Lesson row = this.currentLesson.GetItem(this.currentStep.GetPriority());
			// A missing or empty row shows nothing.
			if (null == row || 0 == row.Count)
			{
				return false;
			}
			List<SceneBinding> list = new List<SceneBinding>();
			int _effectCount = row.Count;
			for (int i = 0; i < _effectCount; i++)
			{
				Lessons2.ItemSettings effect = row.GetItem(i);
				PointList points = this.FindStepTarget(row.GetItem(i));
				if (points == null)
				{
					// 最初のエフェクトが取得できなかったら、表示しない
					if (0 == i)
					{
						// A missing first target returns at once; a later missing target is
						// skipped, but the count check below still rejects the row, so every
						// target must be found.
						return false;
					}
				}
				else
				{
					list.Add(new SceneBinding(points, effect.GetKind()));
				}
			}

			if (list.Count != row.Count)
			{
				return false;
			}
			// A null form means nothing was shown, and the step is not advanced.
			this.activeForm = TutorialForm.ShowTutorial(this.currentLesson.GetContent(), row.GetName(), list);
			if (null == this.activeForm)
			{
				return false;
			}
			// OnSceneClosed advances the step once this form reports that it has ended.
			this.activeForm.Activated += new FormEventHandler(this.OnSceneClosed);

			// A successful display cancels any pending retry timer.
			if (null != this.timer)
			{
				TaskScheduler.Instance.Cancel(this.timer);
				this.timer = null;
			}
			return true;
		}

		/// <summary>
		/// 指針フォームの処理終了時の処理
		/// </summary>
		/// <param name="form">フォーム</param>
		/// <param name="kind">処理状態</param>
		protected void OnSceneClosed(PageModule form, FormEventKind kind)
		{
			// Only ChildEnded advances the guide; other form events are ignored.
			if (kind == FormEventKind.ChildEnded)
			{
				this.activeForm = null;
				// Unsubscribing makes each form advance the step at most once.
				form.Activated -= new FormEventHandler(this.OnSceneClosed);
				// 現在実行中のチュートリアルが指定されているなら、それを進める
				if (null != currentStep)
				{
					// Example: with a three-row lesson at step 2, the step becomes 3 and the check
					// below stops the guide.
					currentStep.SetPriority(currentStep.GetPriority() + 1);
					TutorialForm tutorialForm = form.Form as TutorialForm;
					// 最後まで進んだかスキップが発動したなら、チュートリアル終了
					if (currentStep.GetPriority() >= this.currentLesson.Count || (null != tutorialForm && tutorialForm.Skip))
					{
						this.Stop();
						return;
					}

					Lessons2.Lesson nextRow = this.currentLesson.GetItem(this.currentStep.GetPriority());
					// Rows with zero duration get no timer and are shown only through window
					// changes or an explicit Advance.
					if (null != nextRow && 0f != nextRow.GetDuration())
					{
						if (null != this.timer)
						{
							TaskScheduler.Instance.Cancel(this.timer);
						}
						this.timer = TaskScheduler.Instance.Schedule(new UpdateHandler(this.OnTimerTick), nextRow);
						if (null != this.timer)
						{
							// The counters are reset before Start so the first tick makes an
							// immediate attempt.
							this.elapsedTime = 0f;
							this.stepAccumulator = 0f;
							this.timer.Start();
						}
					}
				}
			}
		}

		/// <summary>
		/// 指針の表示を試み続ける
		/// </summary>
		/// <param name="task">タイマー</param>
		/// <param name="deltaTime">経過時間（秒）</param>
		/// <returns>継続するか</returns>
		protected bool OnTimerTick(ScheduledTask task, float deltaTime)
		{

			this.stepAccumulator += deltaTime;
			// While elapsedTime is still 0, any positive deltaTime passes this test, so the first
			// tick always tries. With 0.03-second ticks and a 0.1 interval, the next attempt comes
			// when the accumulator reaches about 0.12.
			if (this.stepAccumulator >= this.stepInterval || this.elapsedTime < deltaTime)
			{
				if (this.Advance())
				{
					// Returning false ends the timer once the display succeeds.
					return false;
				}
				// Repeated subtraction leaves at most one interval in the accumulator, so 0.12
				// becomes about 0.02.
				while (this.stepAccumulator > this.stepInterval)
				{
					this.stepAccumulator -= stepInterval;
				}
			}

			// The tag is the row passed to Schedule.
			Lessons2.Lesson row = task.GetTag() as Lessons2.Lesson;
			if (row != null)
			{
				this.elapsedTime += deltaTime;
				//時間切れなら更新を終了する
				if (this.elapsedTime >= row.GetDuration())
				{
					// Example: with a duration of 2 and 0.03-second ticks, retries end after about
					// 67 ticks.
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// シーンの変化時に指針を表示し直す
		/// </summary>
		/// <param name="a">管理オブジェクト</param>
		/// <param name="b">状態</param>
		protected void OnSceneChanged(WindowManager a, WindowEvent b)
		{
			switch (b)
			{
				case WindowEvent.Opened:
				case WindowEvent.Closed:
					// Retries happen only while no form is showing. AdvanceDeferred runs through
					// ActionScheduler rather than inside this callback.
					if (null == this.activeForm)
					{
						ActionScheduler.Instance.Schedule(new Action(this.AdvanceDeferred));
					}
					break;
			}
		}

		//------
		// 処理
		//------

		/// <summary>
		/// LESSONのキーが空いているか
		/// </summary>
		/// <param name="key">LESSONのキー</param>
		/// <returns>判定結果</returns>
		public bool HasTutorial(string key)
		{
			// Returns whether the lesson collection reports the key as free.
			return this.lessons.IsKeyFree(key);
		}
		/// <summary>
		/// LESSONのキーが使われているか
		/// </summary>
		/// <param name="key">LESSONのキー</param>
		/// <returns>判定結果</returns>
		public bool HasLesson(string key)
		{
			return this.lessons.IsKeyUsed(key);
		}

		/// <summary>
		/// 現在のエフェクトを表示し直す
		/// </summary>
		private void AdvanceDeferred()
		{
			// The result is ignored; a failed attempt waits for the next window change or timer
			// tick.
			this.Advance();
		}
	}
}
