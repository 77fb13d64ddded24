using System;

namespace MireRa.RemoteControl.RemoteFile
{
    /// <summary>
    /// 移动端取消了上传
    /// </summary>
    public class UpdateCancelException : Exception
    {
    }
}
