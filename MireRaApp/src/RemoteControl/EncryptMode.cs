namespace MireRa.RemoteControl
{
    /// <summary>
    /// 与移动讲台通讯的加密方式（移动端以包长 0 / -1 / -2 选择）
    /// </summary>
    public enum EncryptMode
    {
        None = 0,
        XOREncrypt = 1,
        DESEncrypt = 2
    }
}
