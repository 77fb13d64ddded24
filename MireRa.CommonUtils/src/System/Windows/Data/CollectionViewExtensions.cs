namespace System.Windows.Data
{
    /// <summary>CollectionView 的扩展方法。</summary>
    public static class CollectionViewExtensions
    {
        /// <summary>释放当前 <see cref="CollectionView"/> 对与源集合 <see cref="IEnumerable"/> 的引用，并清除筛选器引用。</summary>
        /// <param name="collectionView">要释放的当前视图。</param>
        public static void Release(this CollectionView collectionView)
        {
            if (collectionView != null)
            {
                // Clearing Filter first drops the view's reference to the filter delegate and its
                // target. A null view is ignored.
                collectionView.Filter = null;
                collectionView.DetachFromSourceCollection();
            }
        }
    }
}
