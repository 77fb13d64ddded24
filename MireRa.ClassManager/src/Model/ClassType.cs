namespace MireRa.ClassManager.Model
{
    /// <summary>
    /// The kind of lesson a class is given.
    /// </summary>
    public enum ClassType
    {
        /// <summary>公开课</summary>
        Public
    }
}
