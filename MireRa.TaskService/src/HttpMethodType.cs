namespace MireRa.TaskService
{
    /// <summary>
    /// Method of a queued HttpTask (its number in the task's JSON).
    /// </summary>
    public enum HttpMethodType
    {
        Post,
        Get
    }
}
