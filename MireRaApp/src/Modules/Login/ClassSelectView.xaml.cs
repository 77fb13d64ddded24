/*
 * Shows the current user's classes in a list with one class preselected, and closes when the user
 * goes back or picks a different class. When the selection changes, the window closes and then
 * passes the picked class to `ClassSelected`. The Closed handler removes the handlers that the
 * constructor attached.
 */
using System;
using System.Linq;
using System.Windows;

using MireRa.Core;
using MireRa.ClassManager;
using MireRa.Interface;
using MireRa.Controls;

namespace MireRa.Modules.Login
{
    /// <summary>
    /// ClassSelectView.xaml 的交互逻辑
    /// </summary>
    public sealed partial class ClassSelectView : InnerWindow
    {
        public Action<IClass> ClassSelected;

        public ClassSelectView(string classID)
        {
            InitializeComponent();
            var classs = StudentManger.GetInstance().GetClasssByLoad(App.User, AppConfig.IsOnline);
            // If no class has the given id, the first class is selected instead. If the list is
            // empty, `current` is null.
            IClass current = classs.FirstOrDefault(@class => @class.Id == classID) ?? classs.FirstOrDefault();
            listBox.ItemsSource = classs;
            listBox.SelectedItem = current;
            listBox.ScrollIntoView(current);
            this.GoBack.Click += GoBack_Click;
            // The selection is set before this handler is attached, so the preselected class does
            // not trigger `ClassSelected`.
            this.listBox.SelectionChanged += ListBox_SelectionChanged;
            this.Closed += ClassSelectView_Closed;
        }

        void GoBack_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // The callback is read before `Close`, so it still runs after the window has closed.
            var callback = ClassSelected;
            this.Close();
            if (callback != null)
            {
                callback(listBox.SelectedItem as IClass);
            }
        }

        void ClassSelectView_Closed(object sender, EventArgs e)
        {
            this.GoBack.Click -= GoBack_Click;
            this.listBox.SelectionChanged -= ListBox_SelectionChanged;
            this.Closed -= ClassSelectView_Closed;
        }
    }
}
