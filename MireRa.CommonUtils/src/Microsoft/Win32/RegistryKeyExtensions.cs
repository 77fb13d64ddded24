namespace Microsoft.Win32
{
    /// <summary>
    /// 注册表的操作忽略大小写。
    /// </summary>
    public static class RegistryKeyExtensions
    {
        /// <summary>
        /// 获取指定注册表项下已命名的值，并在未找到名称时返回您提供的默认值。
        /// 如果项中不存在名称/值对，并且 defaultValue 设置为 null  返回返回然后返回null.
        /// </summary>
        public static T GetValue<T>(this RegistryKey registryKey, string name, T defaultValue = default)
        {
            // The cast throws when the stored value's type differs from T, e.g. a DWORD read as
            // long.
            return (T) registryKey.GetValue(name, defaultValue);
        }

        /// <summary>
        /// 如果存在则打开指定的子项，否则创建子项。
        /// </summary>
        /// <param name="writable">设置为 true 以指示需要可写的项  设置为 false 以指示只需要读取访问权限。</param>
        public static RegistryKey OpenOrCreateSubKey(this RegistryKey registryKey, string name, bool writable)
        {
            // CreateSubKey always returns a writable key, so the writable flag only applies when
            // the subkey already exists.
            return registryKey.OpenSubKey(name, writable) ?? registryKey.CreateSubKey(name);
        }
    }
}
