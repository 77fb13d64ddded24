using System.Text;


using BelraTro.MireRa.Communication.Toolkit.Win32Wrapper;

namespace BelraTro.MireRa.Communication.Toolkit.PrivateProfile
{
    /// <summary>
    /// 用于 *.ini 格式的文件读写
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// *.ini格式配置文件路径
        /// </summary>
        private string filePath;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iniFileName"></param>
        public IniFile(string iniFileName)
        {
            this.filePath = iniFileName;
        }

        /// <summary>
        /// 写配置文件方法
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void WriteValue(string section, string key, string value)
        {
            PrivateProfileWin32Wrapper.WritePrivateProfileString(section, key, value, this.filePath);
        }

        /// <summary>
        /// 读取配置文件方法
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string ReadValue(string section, string key)
        {
            // Values longer than 254 characters are truncated, and a missing key reads back as an
            // empty string.
            StringBuilder sb = new StringBuilder(255);
            PrivateProfileWin32Wrapper.GetPrivateProfileString(section, key, "", sb, 255, this.filePath);
            return sb.ToString();
        }
    }
}
