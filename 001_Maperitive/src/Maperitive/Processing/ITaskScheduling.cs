// Scheduling of tasks on the application's phases ("Started", "GuiBuilt", "Stopping").
using System;
using Brejc.Common.Tasks;

namespace Maperitive.Processing
{
    /// <summary>
    /// ContextChanged lets a listener check IsPending again once Phase has changed.
    /// </summary>
    public interface ITaskSchedulingContext
    {
        event EventHandler ContextChanged;

        string Phase { get; set; }
    }

    public interface ITaskSchedule
    {
        bool IsPending(ITaskSchedulingContext context);
    }

    public interface ITaskScheduler
    {
        void RegisterTask(ITask task, ITaskSchedule schedule);
    }

    /// <summary>
    /// Pending only while Phase is exactly "GuiBuilt"; string == compares ordinally, so a different
    /// case never matches.
    /// </summary>
    public class AfterAppGuiBuiltSchedule : ITaskSchedule
    {
        public bool IsPending(ITaskSchedulingContext context)
        {
            return context.Phase == "GuiBuilt";
        }
    }

    /// <summary>
    /// Pending only while Phase is exactly "Started"; any other value, including a different case,
    /// is not pending.
    /// </summary>
    public class AfterAppStartSchedule : ITaskSchedule
    {
        public bool IsPending(ITaskSchedulingContext context)
        {
            return context.Phase == "Started";
        }
    }
}
