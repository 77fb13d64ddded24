namespace MireRa.CommonUtils
{
    /// <summary>
    /// 附加数据类型为Text(文本)：占位多一点
    /// </summary>
    public enum AttachDataType
    {
        /// <summary>
        /// Text is the only member and therefore also the default.
        /// </summary>
        Text,
    }
}
