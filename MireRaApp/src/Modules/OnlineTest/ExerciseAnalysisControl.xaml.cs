using CefSharp.Wpf;
using MireRa.CommonUtils;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Modules.OnlineTest
{
    public partial class ExerciseAnalysisControl : UserControl
    {
        private ExerciseAnalysisControlVM vm;

        public ChromiumWebBrowser Browser
        {
            get;
            private set;
        }

        public ExerciseAnalysisControl()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.ExerciseAnalysisControl_Loaded);
            this.Unloaded += new RoutedEventHandler(this.ExerciseAnalysisControl_Unloaded);
        }

        private void ExerciseAnalysisControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again whenever the control is re-added to the visual tree, so a browser
            // is only created when none is live.
            if (this.Browser != null)
            {
                return;
            }
            // The DataContext must already be an ExerciseAnalysisControlVM, or the vm calls below
            // throw.
            this.vm = (this.DataContext as ExerciseAnalysisControlVM);
            this.Browser = new ChromiumWebBrowser();
            this.Browser.IsTouchSupported = true;
            this.browserHolder.Child = this.Browser;
            this.vm.Browser = this.Browser;
            this.vm.AfterFinishedInBrowser(this.vm.SelectExercise);
            this.Height = (GlobalConstantCU.ViewboxHeight - 128.0);
        }

        private void ExerciseAnalysisControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A second Unloaded must not reach the browser after it has been set to null.
            if (this.Browser == null)
            {
                return;
            }
            this.Browser.RemoveImageShowInWPF();
            this.Browser.Dispose();
            this.Browser = null;
        }
    }
}
