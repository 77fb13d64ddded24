namespace MireRa.ClassManager.Model
{
    /// <summary>
    /// Where a class or student record comes from. It is stored as a number in the cache and on
    /// the class server, and a record without it reads as Cloud.
    /// </summary>
    public enum StoreSource
    {
        /// <summary>从服务器（平台班级）获取</summary>
        Cloud,
        /// <summary>本地创建</summary>
        Local,
        /// <summary>实体班，学生从平台的实体班接口获取</summary>
        Real,
        /// <summary>
        /// The main program's name for a class of the platform (its "real class"), which this
        /// library keeps as Cloud.
        /// </summary>
        Remote = Cloud
    }
}
