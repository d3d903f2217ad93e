/*
 * Holds the per-run state of the script evaluator. A value stack holds locals and call arguments,
 * a result stack holds values that commands return, and there are frames for procedure calls and
 * scratch item collections. Each entry is borrowed from pools owned by the attached evaluator and
 * handed back when popped. BeginScope records the current top of the value and result stacks, and
 * argument and result indexing, counts and EndScope are all measured from those marks. Attach must
 * come before any push or pop, because each of them reaches the pools through the evaluator.
 */
namespace Execution
{
    using App.Drawing;
    using App.Logging2;
    using Components;
    using Model;
    using Enumerators;
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;

    [DefaultMember("Item")]
    public class ScriptContext : IResettable
    {
        /// <summary>
        /// Source of every pool used here. It is null after ClearAll or Reset until Attach is
        /// called again.
        /// </summary>
        private EvaluatorBase evaluator;
        private readonly ResizableArray<DataValue> values = new ResizableArray<DataValue>();
        private readonly ResizableArray<DataValue> results = new ResizableArray<DataValue>();
        private readonly ResizableArray<ItemCollection> statements = new ResizableArray<ItemCollection>();
        private readonly ResizableArray<ExecutionContext> frames = new ResizableArray<ExecutionContext>();
        /// <summary>
        /// Each entry is the index of the top value when BeginScope ran, or -1 for an empty stack;
        /// arguments start one past it.
        /// </summary>
        private readonly Stack<int> valueMarks = new Stack<int>();
        private readonly Stack<int> resultMarks = new Stack<int>();
        /// <summary>
        /// Set by the first ReportError and cleared only by Attach and Reset, so later errors in
        /// the same run are not logged.
        /// </summary>
        private bool errorReported;

        [SpecialName]
        public EvaluatorBase GetHost() =>
            this.evaluator;

        public void Attach(EvaluatorBase host)
        {
            this.evaluator = host;
            this.errorReported = false;
        }

        public void ClearAll()
        {
            // Everything is returned to the pools before the evaluator is dropped, because each
            // pop needs the evaluator to reach its pool.
            this.ClearValues();
            this.ClearResults();
            this.ClearStatements();
            this.ClearFrames();
            this.valueMarks.Clear();
            this.resultMarks.Clear();
            this.evaluator = null;
        }

        public void Reset()
        {
            this.ClearAll();
            this.errorReported = false;
        }

        public void PushValue(DataValue source)
        {
            // The pooled item receives a copy of the source, so the caller keeps the value it
            // passed.
            DataValue item = this.evaluator.GetValues().Take();
            item.CopyFrom(source);
            this.values.Append(item);
        }

        public DataValue PushValue()
        {
            DataValue item = this.evaluator.GetValues().Take();
            this.values.Append(item);
            return item;
        }

        /// <summary>
        /// Each object is stored in a fresh pooled value through SetFromObject. The method returns
        /// true for every input it finishes.
        /// </summary>
        public bool PushValues(object[] items)
        {
            int length = items.Length;
            for (int i = 0; i < length; i++)
            {
                DataValue value = this.PushValue();
                value.SetFromObject(items[i]);
            }
            return true;
        }

        public void PopValue()
        {
            // The removed item goes back to the evaluator's pool, so any reference still held to
            // it may be handed out again.
            DataValue item = this.values.LastItem();
            this.values.RemoveLast();
            this.evaluator.GetValues().Return(item);
        }

        public void ClearValues()
        {
            while (this.values.Count > 0)
            {
                this.PopValue();
            }
        }

        public void PushResult(DataValue source)
        {
            DataValue item = this.evaluator.GetValues().Take();
            item.CopyFrom(source);
            this.results.Append(item);
        }

        public DataValue PushResult()
        {
            DataValue item = this.evaluator.GetValues().Take();
            this.results.Append(item);
            return item;
        }

        public void PopResult()
        {
            DataValue item = this.results.LastItem();
            this.results.RemoveLast();
            this.evaluator.GetValues().Return(item);
        }

        public void ClearResults()
        {
            while (this.results.Count > 0)
            {
                this.PopResult();
            }
        }

        public ExecutionContext PushFrame(Procedure procedure)
        {
            ExecutionContext item = this.evaluator.GetFrames().Take();
            item.Initialize(this, procedure);
            this.frames.Append(item);
            return item;
        }

        public void PopFrame()
        {
            ExecutionContext item = this.frames.LastItem();
            this.frames.RemoveLast();
            this.evaluator.GetFrames().Return(item);
        }

        public void ClearFrames()
        {
            while (this.frames.Count > 0)
            {
                this.PopFrame();
            }
        }

        public ItemCollection PushStatement()
        {
            // The collection takes its elements from the same value pool as the stacks.
            ItemCollection item = this.evaluator.GetArrays().Take();
            item.SetFactory(this.evaluator.GetValues());
            this.statements.Append(item);
            return item;
        }

        public void ClearStatements()
        {
            while (this.statements.Count > 0)
            {
                ItemCollection item = this.statements.LastItem();
                // Statements have no single pop; they are returned to the pool only all at once,
                // here.
                this.evaluator.GetArrays().Return(item);
                this.statements.RemoveLast();
            }
        }

        public void BeginScope()
        {
            // Both marks hold the index of the current top item. With 3 values the mark is 2, so
            // two arguments pushed next sit at 3 and 4, and GetArgumentCount gives 5 - 2 - 1 = 2.
            this.valueMarks.Push(this.GetValueCount());
            this.resultMarks.Push(this.GetResultCount());
        }

        public void EndScope()
        {
            // Values pushed since the matching BeginScope are popped back to their pool. The
            // result mark is only discarded, so results pushed in the scope stay on the result
            // stack.
            int mark = this.valueMarks.Pop();
            while (this.GetValueCount() > mark)
            {
                this.PopValue();
            }
            this.resultMarks.Pop();
        }

        public bool TryResumeFrame()
        {
            ExecutionContext frame = this.GetCurrentFrame();
            // Resumes the top frame only when it is frozen. It returns false when no frame is
            // returned or the frame is not frozen.
            if ((frame != null) && frame.IsFrozen())
            {
                frame.SetFrozen(false);
                return true;
            }
            return false;
        }

        public DataValue FindValueByName(string name)
        {
            if (this.GetCurrentFrame() != null)
            {
                int slot = this.GetCurrentFrame().GetSlotIndex(name);
                if (slot >= 0)
                {
                    // The frame's slot is used as an absolute index into the value stack, not as
                    // an offset from the scope mark.
                    return this.values.GetAt(slot);
                }
            }
            return null;
        }

        public ValueType GetFrameVariableType(string name)
        {
            if (this.GetCurrentFrame() != null)
            {
                return this.GetCurrentFrame().GetSlotType(name);
            }
            return ValueType.Void;
        }

        public DataValue GetArgument(int index)
        {
            // Non-negative indexes count from just past the scope mark. Negative ones count from
            // the top of the whole stack, so -1 is the last value pushed.
            if (index >= 0)
            {
                return this.values.GetAt((this.GetFrameBase() + index) + 1);
            }
            return this.values.GetAt(this.values.Count + index);
        }

        public DataValue GetResult(int index)
        {
            if (index >= 0)
            {
                return this.results.GetAt((this.GetResultBase() + index) + 1);
            }
            return this.results.GetAt(this.results.Count + index);
        }

        public int MoveResults()
        {
            // Results above the result mark move to the value stack in order and are removed from
            // the result stack without going back to the pool, because the value stack now holds
            // them. The number moved is returned.
            int count = this.GetResultArgumentCount();
            for (int i = 0; i < count; i++)
            {
                this.values.Append(this.results[(this.GetResultBase() + i) + 1]);
            }
            this.results.RemoveRange(this.GetResultBase() + 1, count);
            return count;
        }

        public void ReportError(string format, params object[] theArgs)
        {
            // The listing runs from the newest frame, at the highest index, down to frame 0, one
            // frame per line with no trailing newline.
            if (!this.errorReported)
            {
                this.errorReported = true;
                StringBuilder builder = new StringBuilder();
                builder.Append("状态:");
                builder.AppendFormat(format, theArgs);
                builder.Append("--调用堆栈\n");
                for (int i = this.frames.Count - 1; i >= 0; i--)
                {
                    ExecutionContext frame = this.frames[i];
                    builder.Append("[");
                    builder.Append(i);
                    builder.Append("]");
                    builder.Append(frame.Value());
                    builder.Append(":");
                    builder.Append(frame.Scope().ToString());
                    if (i != 0)
                    {
                        builder.Append("\n");
                    }
                }
                LogSinkRegistry.WriteToDefault(builder.ToString());
            }
        }

        [SpecialName]
        public int GetResultBase()
        {
            // -1 means no open scope, so GetResult(0) then reads results[0].
            if (this.resultMarks.Count <= 0)
            {
                return -1;
            }
            return this.resultMarks.Peek();
        }

        public ScriptContainer Module
        {
            get
            {
                ExecutionContext frame = this.GetCurrentFrame();
                if (frame != null)
                {
                    return frame.Module;
                }
                return null;
            }
        }

        [SpecialName]
        public object GetFrameObject()
        {
            ExecutionContext frame = this.GetCurrentFrame();
            if (frame != null)
            {
                return frame.Value();
            }
            return null;
        }

        [SpecialName]
        public void SetFrameObject(object value)
        {
            ExecutionContext frame = this.GetCurrentFrame();
            if (frame != null)
            {
                frame.SetValue(value);
            }
        }

        [SpecialName]
        public DataValue GetValueAt(int index) =>
            this.values.GetAt(index);

        [SpecialName]
        public ExecutionContext GetCurrentFrame() =>
            this.frames.LastItem();

        /// <summary>
        /// Returns the index of the top value, not the count. An empty stack gives -1, which is
        /// what BeginScope stores as its mark.
        /// </summary>
        [SpecialName]
        public int GetValueCount() =>
            (this.values.Count - 1);

        [SpecialName]
        public int GetResultCount() =>
            (this.results.Count - 1);

        [SpecialName]
        public int GetFrameBase()
        {
            if (this.valueMarks.Count <= 0)
            {
                return -1;
            }
            return this.valueMarks.Peek();
        }

        [SpecialName]
        public int GetArgumentCount()
        {
            // Without an open scope there are no arguments, even if values are on the stack.
            if (this.valueMarks.Count <= 0)
            {
                return 0;
            }
            return ((this.values.Count - this.valueMarks.Peek()) - 1);
        }

        [SpecialName]
        public int GetResultArgumentCount()
        {
            if (this.resultMarks.Count <= 0)
            {
                return 0;
            }
            return ((this.results.Count - this.resultMarks.Peek()) - 1);
        }
    }
}
