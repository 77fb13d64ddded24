using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MireRa.Windows.Controls
{
    /// <summary>
    /// State of a page's data.
    /// </summary>
    public enum PageStatus
    {
        /// <summary>
        /// Being loaded.
        /// </summary>
        Loading,
        /// <summary>
        /// Loaded.
        /// </summary>
        Completed,
        /// <summary>
        /// The server answered, but with nothing to show.
        /// </summary>
        Error,
        /// <summary>
        /// The request failed.
        /// </summary>
        Failed
    }

    /// <summary>
    /// Base of the program's pages: change notification for bindings to the page itself, the
    /// page's load status, a busy indicator while loading, and closing the window it is shown in.
    /// </summary>
    public class PageBase : Page, INotifyPropertyChanged
    {
        private PageStatus status = PageStatus.Completed;

        public event PropertyChangedEventHandler PropertyChanged;

        public PageStatus Status
        {
            get { return status; }
            protected set
            {
                if (status == value)
                {
                    return;
                }
                status = value;
                OnPropertyChanged("Status");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Marks the page as loading until the returned object is disposed; with
        /// <paramref name="showIndicator"/> the busy indicator shows meanwhile. A load that set no
        /// other status ends as Completed.
        /// </summary>
        protected IDisposable LoadIndicator(bool showIndicator)
        {
            Status = PageStatus.Loading;
            if (showIndicator)
            {
                MireRa.Controls.LoadIndicator.Show();
            }
            return new LoadScope(this, showIndicator);
        }

        /// <summary>
        /// Closes the window the page is shown in.
        /// </summary>
        protected void Close()
        {
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                window.Close();
            }
        }

        private sealed class LoadScope : IDisposable
        {
            private readonly PageBase page;
            private readonly bool indicatorShown;
            private bool disposed;

            public LoadScope(PageBase page, bool indicatorShown)
            {
                this.page = page;
                this.indicatorShown = indicatorShown;
            }

            public void Dispose()
            {
                if (disposed)
                {
                    return;
                }
                disposed = true;
                if (indicatorShown)
                {
                    MireRa.Controls.LoadIndicator.Close();
                }
                if (page.Status == PageStatus.Loading)
                {
                    page.Status = PageStatus.Completed;
                }
            }
        }
    }
}
