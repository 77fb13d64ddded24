/*
 * Lets the user pick a teaching chapter from a textbook's chapter tree and hands the pick to the
 * ChapterSelected callback. The constructor fills the book combo box, preselects the given
 * textbook, builds a tree from that book's chapters, and selects the requested chapter once the
 * window has loaded. A chapter is chosen by a quick second mouse press, by a double-click, or by
 * selecting it and running SureCommand; each of these closes the window before raising the
 * callback. Changing the book reloads the tree in the background and restores the previous book if
 * loading fails.
 */
using MireRa.CommonUtils;
using MireRa.CommonUtils.Trees;
using MireRa.Controls;
using MireRa.Core;
using MireRa.Model;
using MireRa.Services;
using MireRa.Modules.Teaching;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TeachingChapter = MireRa.TaskService.ClassroomTask.TeachingChapter;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// ChapterSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class ChapterSelectView : InnerWindow
    {
        public Action<TeachingChapter> ChapterSelected;

        public ChapterSelectView(string textBookId, string chapterId)
        {
            InitializeComponent();

            var books = UserManager.Instance.GetAllRootTeachingChapter();
            this.cbBook.ItemsSource = books;
            // textBookId must match a root chapter, because its Id is read unconditionally below.
            var textBookChapter = books.FirstOrDefault(r => r.TextbookId == textBookId);
            this.LastBook = textBookChapter;
            this.cbBook.SelectedItem = textBookChapter;
            // Subscribed only after the initial SelectedItem is set, so preselecting the book does
            // not start a reload.
            this.cbBook.SelectionChanged += this.CbBook_SelectionChanged;

            var chs = UserManager.Instance.GetTeachingChapterByRootId(textBookChapter.Id);
            // 生成树结构
            var tree = TreeHelper.GenerateTree(chs.Where(r => r.Id != textBookChapter.Id).ToList());

            var targetChapter = chs.FirstOrDefault(r => r.ChapterId == chapterId);
            this.treeView.ItemsSource = tree;
            this.treeView.SelectedItemChanged += this.TreeView_SelectedItemChanged;
            // Handlers are attached with AddHandler so routed events raised by any item inside the
            // tree reach this view.
            this.treeView.AddHandler(TeachingChapterTree.MouseDoubleClickEvent, new MouseButtonEventHandler(this.T_MouseDoubleClick));
            this.treeView.AddHandler(TeachingChapterTree.PreviewMouseDownEvent, new MouseButtonEventHandler(this.T_MouseDownClick));
            this.treeView.AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(this.TreeView_ExpandedChanged));

            this.Loaded += (s, e) =>
             {
                 // targetChapter is null when no chapter matches chapterId.
                 this.treeView.SelectedItem2 = targetChapter;
             };

            this.SureCommand = new DelegateCommand(OnSureChapter);
            this.DataContext = this;
            this.Loaded += TeachingChapterTree_Loaded;
            this.GoBack.Click += this.GoBack_Click;
        }

        private void TeachingChapterTree_Loaded(object sender, RoutedEventArgs e)
        {
            // Caps the combo box at its first rendered width plus 30, so a longer book name chosen
            // later cannot widen it further.
            this.cbBook.MaxWidth = this.cbBook.ActualWidth + 30;
        }


        /// <summary>
        /// Counts presses inside the current 400 ms window; reset to 0 when a timer ticks or a
        /// chapter is picked.
        /// </summary>
        private int i = 0;

        /// <summary>
        /// Each press starts its own 400 ms timer. Example: first press makes i 1; a second press
        /// within 400 ms makes i 2, 2 % 2 is 0, so the pressed chapter is chosen. If a timer ticks
        /// first, i returns to 0 and the next press starts over.
        /// </summary>
        private void T_MouseDownClick(object sender, MouseButtonEventArgs e)
        {
            i++;

            var dispatchTimer = new DispatcherTimer();
            dispatchTimer.Interval = new TimeSpan(0, 0, 0, 0, 400);
            dispatchTimer.Tick += (s, e1) =>
            {
                dispatchTimer.IsEnabled = false;
                i = 0;
            };
            dispatchTimer.IsEnabled = true;

            if (i % 2 == 0)
            {
                dispatchTimer.IsEnabled = false;
                i = 0;
                // The DataContext of the element under the pointer is the chapter bound to the
                // pressed item.
                var element = e.OriginalSource as FrameworkElement;
                var chapter = element.DataContext as TeachingChapter;
                if (chapter == null)
                {
                    return;
                }

                this.tch = chapter;
                // Makes the double-click handler skip the same gesture, so the callback is not
                // raised twice.
                this.chosenByPress = true;
                this.Close();
                if (ChapterSelected != null)
                {
                    this.ChapterSelected(chapter);
                }
            }
        }

        private bool chosenByPress;

        TeachingChapter tch;
        public ICommand SureCommand { get; private set; }

        /// <summary>
        /// The window always closes, but the callback runs only if a chapter is currently selected.
        /// </summary>
        private void OnSureChapter()
        {
            this.Close();
            if (this.tch == null)
            {
                return;
            }
            if (ChapterSelected != null)
            {
                this.ChapterSelected(this.tch);
            }
        }

        private void TreeView_ExpandedChanged(object sender, RoutedEventArgs e)
        {
            var element = e.OriginalSource as FrameworkElement;
            var chapter = element.DataContext as TeachingChapter;
            // A top-level chapter with no children is collapsed again as soon as it expands.
            if (chapter != null && chapter.ParentNode == null)
            {
                if (chapter.IsExpanded && chapter.Children.Count == 0)
                {
                    chapter.IsExpanded = false;
                }
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var tree = sender as TeachingChapterTree;
            // Keeps tch in step with the tree selection for SureCommand; a non-chapter selection
            // sets it to null.
            this.tch = tree.SelectedItem as TeachingChapter;
        }

        public bool IsBusy
        {
            get
            {
                return this.indicator.IsBusy;
            }
            set
            {
                this.indicator.IsBusy = value;
            }
        }
        private TeachingChapter LastBook;
        private void CbBook_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.IsBusy = true;
            var book = this.cbBook.SelectedItem as TeachingChapter;
            // The tree is fetched off the UI thread; the second lambda receives the outcome with
            // Error and Result.
            AsyncHelper.DoAsync(() =>
            {
                return UserManager.Instance.GetNoRootTeachingChapterTreeByRoot(book);
            }, (ee) =>
            {
                this.IsBusy = false;

                if (ee.Error == null)
                {
                    this.treeView.ItemsSource = ee.Result;
                    this.treeView.SelectedItem2 = ee.Result.FirstOrDefault();
                    // LastBook changes only after a successful load, so it always names the book
                    // whose tree is shown.
                    this.LastBook = book;
                }
                else
                {
                    // When offline the failure is only shown, not logged.
                    if (!AppConfig.IsOnline)
                    {
                        new CommonUtils.PopWindow.MessageWindowAutoHide("加载章节失败!请检查网络!", CommonUtils.PopWindow.EMessageType.ERROR).Show();
                    }
                    else
                    {
                        Logger.Log.Error(ee.Error);
                        new CommonUtils.PopWindow.MessageWindowAutoHide("加载章节失败!", CommonUtils.PopWindow.EMessageType.ERROR).Show();
                    }
                    if (this.LastBook != null)
                    {
                        // Detached while restoring the old book so that the change does not start
                        // another load.
                        this.cbBook.SelectionChanged -= this.CbBook_SelectionChanged;
                        this.cbBook.SelectedItem = this.LastBook;
                        this.cbBook.SelectionChanged += this.CbBook_SelectionChanged;
                    }
                }
            });
        }

        private void T_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Set once a press has already chosen a chapter.
            if (this.chosenByPress)
            {
                return;
            }
            var element = e.OriginalSource as FrameworkElement;
            var chapter = element.DataContext as TeachingChapter;
            if (chapter == null)
            {
                return;
            }

            this.tch = chapter;
            this.Close();
            if (ChapterSelected != null)
            {
                this.ChapterSelected(chapter);
            }
        }

        private void GoBack_Click(object sender, RoutedEventArgs e)
        {
            // Closes without raising ChapterSelected.
            this.Close();
        }
    }
}
