/*
 * Shows a drawing-pad attachment on a designer surface, switching between a small preview grid and
 * a full-size view that hosts an embedded Chromium browser. Opening, by double-click or the Open
 * command, creates a new browser that loads a local HTML page and exposes a JavaScriptHandler to
 * it. The page calls back to fetch editor content, report readiness or report an error, and those
 * calls update bound properties. While expanded, the parent DesignerItem's position, size and
 * ZIndex are saved in tempRect and min_ZIndex and replaced with board-sized values at the origin.
 * Closing disposes the browser and restores the saved values.
 */
using MireRa.Controls;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CefSharp;
using CefSharp.Wpf;
using MireRa.Chromium.Controls;
using MireRa.CommonUtils;
using MireRa.CommonUtils.Logger;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using MireRa.Tir;
using MireRa.Valuables.Extensions;
using MireRa.Windows;
using MireRa.Windows.Messaging;
using Newtonsoft.Json;
using PropertyChanged;

namespace MireRa.DrawingBoard.BasicElements.FileControls
{
    /// <summary>
    /// “网络画板”附件组件，显示网络画板
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public sealed partial class NetPadDisplayer : IDoubleClickBehavior
    {
        /// <summary>
        /// 画板的最小显示效果
        /// </summary>
        public Point startPoint = new Point(0, 0);

        /// <summary>
        /// 大小占比
        /// </summary>
        public Rect tempRect = new Rect(0, 0, 300, 342);

        /// <summary>
        /// 画板的最小层级
        /// </summary>
        public int min_ZIndex;

        /// <summary>
        /// 初始化<see cref="NetPadDisplayer"/>类的新实例
        /// </summary>
        /// <param name="id">画板ID</param>
        /// <param name="heading">标题</param>
        /// <param name="thumbnail">预览图</param>
        /// <param name="jurisdiction">权限</param>
        /// <param name="address">画板URL</param>
        /// <param name="userId">用户id</param>
        /// <param name="realName">用户名</param>
        public NetPadDisplayer(int id, string heading, string thumbnail, string jurisdiction, string address, string userId, string realName)
        {
            // Properties are assigned before InitializeComponent, so bindings created from the
            // XAML already see them. A null thumbnail becomes an empty string, and a null
            // jurisdiction becomes "read-only".
            ID = id;
            Heading = heading;
            Thumbnail = thumbnail ?? string.Empty;
            Jurisdiction = jurisdiction ?? "read-only";
            Address = address;
            // AllowEdit is get-only and is assigned only here, so it is always false.
            // InitializeEditorAsync therefore always passes false to the page.
            AllowEdit = false;
            UserID = userId;
            RealName = realName;

            InitializeComponent();

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, OnHelp));

            Loaded += NetPadDisplayer_Loaded;

            // The control starts in the preview state. OnOpen and OnClose are the only other
            // places that toggle these two grids.
            gridMin.Visibility = Visibility.Visible;
            gridMax.Visibility = Visibility.Collapsed;


            // Binding to itself lets the XAML bind directly to Heading, Thumbnail, Message,
            // IsReady and the commands.
            DataContext = this;
        }

        private void NetPadDisplayer_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself on the first Loaded event and does nothing else.
            Loaded -= NetPadDisplayer_Loaded;
        }

        #region 绑定属性
        /// <summary>
        /// 获取画板ID
        /// </summary>
        public int ID { get; private set; }

        private string heading;
        /// <summary>
        /// 获取或设置画板标题
        /// </summary>
        public string Heading
        {
            get { return heading; }
            set { this.SetProperty(ref heading, value); }
        }

        private string thumbnail;
        /// <summary>
        /// 获取缩略图路径
        /// </summary>
        public string Thumbnail
        {
            get { return thumbnail; }
            private set { this.SetProperty(ref thumbnail, value); }
        }

        /// <summary>
        /// 获取画板权限
        /// </summary>
        public string Jurisdiction { get; }

        /// <summary>
        /// 获取是否允许编辑
        /// </summary>
        public bool AllowEdit { get; }

        private string message;
        public string Message
        {
            get { return message; }
            private set { this.SetProperty(ref message, value); }
        }

        private string padAddress;
        /// <summary>
        /// 获取画板URL
        /// </summary>
        public string Address
        {
            get { return padAddress; }
            set { this.SetProperty(ref padAddress, value); }
        }

        private bool isReady;
        /// <summary>
        /// 获取是否已经准备好
        /// </summary>
        public bool IsReady
        {
            get { return isReady; }
            private set { this.SetProperty(ref isReady, value); }
        }

        #endregion

        #region 绑定功能
        /// <summary>
        /// The browser always loads this local page from the application's base directory, not the
        /// instance Address property.
        /// </summary>
        private static readonly string address = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resources\NetPad\Default.html");

        /// <summary>
        /// 获取用户id
        /// </summary>
        public string UserID { get; }

        /// <summary>
        /// 获取用户名
        /// </summary>
        public string RealName { get; }

        /// <summary>
        /// 获取浏览器控件
        /// </summary>
        public ChromiumWebBrowser Chromium { get; private set; }

        /// <summary>
        /// 获取打开网络画板的命令
        /// </summary>
        public ICommand Open => new DelegateCommand(OnOpen);

        /// <summary>
        /// 获取关闭网络画板的命令
        /// </summary>
        public ICommand Shutdown => new DelegateCommand(OnClose);

        /// <summary>
        /// 获取重新加载的命令
        /// </summary>
        public ICommand ReloadCommand => new DelegateCommand(OnReload);

        /// <summary>
        /// The page calls these public methods through the "boundObject" registration in OnOpen, so
        /// no C# code references them.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        private sealed class JavaScriptHandler
        {
            internal JavaScriptHandler(NetPadDisplayer scriptHost)
            {
                this.scriptHost = scriptHost;
            }

            /// <summary>
            /// This is async void, so a caller cannot observe its exceptions. Every failure,
            /// including one from GetCodeAsync, is caught and logged here.
            /// </summary>
            public async void InitializeEditorAsync()
            {
                try
                {
                    var chromium = scriptHost.Chromium;
                    var context = await NetPadService.GetCodeAsync(scriptHost.UserID, scriptHost.RealName);
                    // JsonConvert.ToString turns the fetched content into a quoted, escaped
                    // JavaScript string literal, so quotes or line breaks inside it cannot break
                    // the generated call. The edit flag is written as a literal true or false, and
                    // ID as a number.
                    chromium.ExecuteScriptAsync(
                            $"netPad.initializeEditor({JsonConvert.ToString(context)}, {(scriptHost.AllowEdit ? "true" : "false")}, {scriptHost.ID});");
                }
                catch (Exception ex)
                {
                    Log.Error("初始化“网络画板”编辑器时发生错误：", ex);
                }
            }

            public void OnInitializeSuccess(string guid)
            {
                // The guid argument is ignored. Any successful initialization marks the control
                // ready.
                scriptHost.IsReady = true;
            }

            public void OnError(string e)
            {
                // The page's error text is exposed through Message for binding.
                scriptHost.Message = e;
            }

            #region 声明

            private readonly NetPadDisplayer scriptHost;

            #endregion
        }
        #endregion

        /// <summary>
        /// 当被释放时取消注册消息接受机制。
        /// </summary>
        ~NetPadDisplayer()
        {
            // Runs when the object is garbage-collected. It removes any Messenger.Default
            // registrations held for this instance.
            Messenger.Default.Unregister(this);
        }

        #region 双击最大化（取消）监听
        void IDoubleClickBehavior.OnDoubleClick()
        {
            // A double-click behaves the same as the Open command.
            OnOpen();
        }

        /// <summary>
        /// 双击放大画板并调用网络画板
        /// </summary>
        private void OnOpen()
        {
            // Each open creates a new browser instance. Any earlier one has been disposed by
            // OnClose, not reused.
            var cws = new ChromiumWebBrowser();
            // The handler is registered before Address is set, so boundObject is in place when the
            // page loads.
            cws.RegisterJsObject("boundObject", new JavaScriptHandler(this), true);
            cws.Address = address;
            ChromiumWebBrowserService.SetVirtualKeyboard(cws, true);
            Chromium = cws;

            gridMin.Visibility = Visibility.Collapsed;
            gridMax.Visibility = Visibility.Visible;

            //画板大小平铺到黑板大小
            var gridMaxMaxWidth = gridMax.MaxWidth = gridMax.Width = GlobalConstantCU.ViewboxWidth;
            this.Width = gridMax.MinWidth = gridMaxMaxWidth;
            var gridMaxMaxHeight = gridMax.MaxHeight = gridMax.Height = GlobalConstantCU.ViewboxHeight;
            this.Height = gridMax.MinHeight = gridMaxMaxHeight;

            // If the parent is not a DesignerItem, only the grids and sizes change. Nothing is
            // saved for OnClose to restore.
            var designerItem = Parent as DesignerItem;
            if (designerItem != null)
            {
                // The item's current placement is saved so OnClose can put it back.
                tempRect.X = designerItem.ItemArrangementModel.LocationX;
                tempRect.Y = designerItem.ItemArrangementModel.LocationY;
                tempRect.Width = designerItem.ItemArrangementModel.Width;
                tempRect.Height = designerItem.ItemArrangementModel.Height;
                min_ZIndex = designerItem.ItemArrangementModel.ZIndex;

                #region 大小及层级设置同比例
                // The double width is converted to uint by keeping the text before the first '.'.
                // For example, 1920 gives "1920" and then 1920, while 300.75 gives "300" and then
                // 300.
                designerItem.ItemArrangementModel.Width = uint.Parse(Width.ToString().Split('.')[0]);
                designerItem.ItemArrangementModel.Height = uint.Parse(Height.ToString().Split('.')[0]);

                designerItem.ItemSacle = designerItem.ItemArrangementModel.Width / designerItem.ItemArrangementModel.Height;
                // The expanded item is moved to the origin and raised to ZIndex 100.
                designerItem.ItemArrangementModel.LocationX = 0;
                designerItem.ItemArrangementModel.LocationY = 0;
                designerItem.ItemArrangementModel.ZIndex = 100;
                #endregion

                // Dragging is hidden and the item is locked while expanded. OnClose reverses both.
                designerItem.ShowDragDecorator = false;
                designerItem.IsLock = true;


                menuMax.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 缩小画板
        /// </summary>
        public void OnClose()
        {
            // The browser is disposed but the property keeps its reference. This is why OnReload
            // checks IsDisposed.
            Chromium?.Dispose();
            gridMin.Visibility = Visibility.Visible;
            gridMax.Visibility = Visibility.Collapsed;

            //最小还原
            var gridMinMaxWidth = gridMin.MaxWidth = gridMin.Width = 300;
            this.Width = gridMin.MinWidth = gridMinMaxWidth;
            var gridMinMaxHeight = gridMin.MaxHeight = gridMin.Height = 342;
            this.Height = gridMin.MinHeight = gridMinMaxHeight;

            var designerItem = Parent as DesignerItem;
            if (designerItem != null)
            {
                // If OnOpen never saved a placement, tempRect still holds its defaults, so the
                // item returns to (0, 0) at 300 by 342, and min_ZIndex is 0.
                designerItem.ItemArrangementModel.LocationX = tempRect.X;
                designerItem.ItemArrangementModel.LocationY = tempRect.Y;

                designerItem.Width = tempRect.Width;
                designerItem.Height = tempRect.Height;
                designerItem.ItemArrangementModel.ZIndex = min_ZIndex;

                #region 大小及层级设置同比例
                // The model size is recomputed from the control's restored 300 by 342, not from
                // tempRect, using the same truncation as in OnOpen.
                designerItem.ItemArrangementModel.Width = uint.Parse(Width.ToString().Split('.')[0]);
                designerItem.ItemArrangementModel.Height = uint.Parse(Height.ToString().Split('.')[0]);
                designerItem.ItemSacle = designerItem.ItemArrangementModel.Width / designerItem.ItemArrangementModel.Height;
                #endregion

                designerItem.ShowDragDecorator = true;
                designerItem.IsLock = false;

                menuMax.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        /// <summary>
        /// 重新加载
        /// </summary>
        private void OnReload()
        {
            // Reload only runs when a browser exists, has initialized, and has not been disposed
            // by OnClose.
            if (Chromium != null && Chromium.IsBrowserInitialized && !Chromium.IsDisposed)
                Chromium.Reload();
        }

        private void OnHelp(object sender, ExecutedRoutedEventArgs e)
        {
            // Starting the external help page runs off the UI thread. A failure is shown to the
            // user and also logged.
            Task.Run(() =>
            {
                try
                {
                    System.Diagnostics.Process.Start("http://www.netpad.net.cn/helpOnLine.html#/helpBook/index.html");
                }
                catch (Exception ex)
                {
                    MessageNotifier.Error("打开在线帮助时发生错误，请稍候重试...");
                    Log.Error("打开“网络画板”的在线帮助时发生错误：", ex);
                }
            });
        }
    }
}
