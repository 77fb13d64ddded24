/*
 * Records module use by publishing a ModuleStatisticsArgs that carries the module's ICModuleEnum
 * value through an inherited presentation event, so each Behavior call reaches that event's
 * subscribers.
 */
using MireRa.Framework.Events;

namespace MireRa.Interface
{
    public class ModuleStatisticsEvent : CompositePresentationEvent<ModuleStatisticsArgs>, IModuleStatistics
    {
        public void Behavior(ICModuleEnum moduleEnum)
        {
            Publish(new ModuleStatisticsArgs(moduleEnum));
        }
    }

    public class ModuleStatisticsArgs
    {
        public ModuleStatisticsArgs(ICModuleEnum moduleEnum)
        {
            ModuleEnum = moduleEnum;
        }
        public ICModuleEnum ModuleEnum { get; set; }
    }
}
