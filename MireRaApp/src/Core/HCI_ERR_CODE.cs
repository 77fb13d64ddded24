namespace MireRa.Core
{
    /// <summary>
    /// VPRTools.dll 接口的返回码
    /// </summary>
    public enum HCI_ERR_CODE
    {
        HCI_ERR_UNKNOWN = -1,
        HCI_ERR_NONE = 0
    }
}
