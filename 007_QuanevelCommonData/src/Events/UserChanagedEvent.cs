using Quanevel.Common.Events;

namespace Quanevel.Common.Data.Events
{
    /// <summary>
    /// Published with the IUser that the current user changed to.
    /// </summary>
    public class UserChanagedEvent : CompositePresentationEvent<IUser>
    {
    }
}
