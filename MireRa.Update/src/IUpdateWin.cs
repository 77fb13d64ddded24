namespace Update
{
    /// <summary>
    /// 显示更新的窗口（或视图），安装时由 UpdateWindowViewModel 隐藏
    /// </summary>
    public interface IUpdateWin
    {
        void Close();

        void Hide();
    }
}
