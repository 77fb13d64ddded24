/*
 * Hosts the teacher screen broadcast panel. The constructor loads the XAML and makes a
 * ScreenBoardCastViewModel wrapping this control its data context. OnRight reuses BoardMainView's
 * side flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using MireRa.CommonUtils;
using MireRa.Controls;
using MireRa.Modules.Main;
using MireRa.Net;

namespace MireRa.Modules.More
{
    /// <summary>
    /// 教师屏幕广播。
    /// </summary>
    public sealed partial class ScreenBoardCastControl
    {
        //是否在右侧
        public static readonly DependencyProperty OnRightProperty = BoardMainView.OnRightProperty.AddOwner(typeof(ScreenBoardCastControl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        /// <summary>
        /// Defaults to true. Because the property is shared through AddOwner, it means the same as
        /// BoardMainView's OnRight, and any change makes the parent arrange again.
        /// </summary>
        public bool OnRight
        {
            get { return (bool)GetValue(OnRightProperty); }
            set { SetValue(OnRightProperty, value); }
        }

        /// <summary>
        /// 初始化<see cref="ScreenBoardCastControl"/>类的新实例。
        /// </summary>
        public ScreenBoardCastControl()
        {
            this.InitializeComponent();
            // This is set after InitializeComponent, so bindings in the loaded XAML resolve
            // against the view model that holds this instance.
            this.DataContext = new ScreenBoardCastViewModel(this);
        }

    }
}
