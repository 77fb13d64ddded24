namespace System.Windows.Navigation
{
    /// <summary>为 <see cref="NavigationService"/> 实现的扩展方法。</summary>
    public static class NavigationServiceExtensions
    {
        /// <summary>清理导航历史记录。</summary>
        /// <param name="navigationService">当前 <see cref="NavigationService"/> 对象。</param>
        public static void CleanupBackEntry(this NavigationService navigationService)
        {
            while (navigationService.RemoveBackEntry() != null) ;
        }
    }
}
