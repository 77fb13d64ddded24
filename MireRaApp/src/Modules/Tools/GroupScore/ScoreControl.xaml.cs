/*
 * A score tile whose plus and minus buttons change a ScoreModel's Score, kept between 0 and 99,
 * and call an optional callback after each change. ScoreModel is the control's DataContext, and
 * its setters chain together: setting Score adds or removes the "-灰" marker in ScoreImage, and
 * setting ScoreImage picks ScoreColor and two margins from the style keyword found in the path.
 * Every property change raises PropertyChanged so that bindings refresh. The two converters turn a
 * score into a bitmap, with one image for zero or less and another for any positive count.
 */
using MireRa.Device;
using MireRa.RemoteControl;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;

namespace MireRa.Modules.Tools.GroupScore
{
    /// <summary>
    /// Interaction logic for ScoreControl.xaml
    /// </summary>
    public partial class ScoreControl : UserControl, INotifyPropertyChanged
    {
        #region 变量
        // 通知声明
        public delegate void ChangeScoreNotify();

        /// <summary>
        /// Set only by the callback constructor; when it is null, button clicks change the score
        /// without notifying anyone.
        /// </summary>
        private ChangeScoreNotify _csNotify;

        /// <summary>
        /// Public, so code that writes it directly skips the IsMin change notification.
        /// </summary>
        public bool _isMin = false;

        /// <summary>
        /// The same object is assigned to DataContext, so bindings and the click handlers work on
        /// one instance.
        /// </summary>
        public ScoreModel Model;
        #endregion                

        #region 绑定属性

        /// <summary>
        /// Setting the current value again does nothing; a real change raises PropertyChanged
        /// twice, once from OnPropertyChanged and once from Notify.
        /// </summary>
        public bool IsMin
        {
            get { return _isMin; }
            set
            {
                if (_isMin != value)
                {
                    _isMin = value;
                    OnPropertyChanged("IsMin");
                    Notify("IsMin");
                }
            }
        }                
        #endregion

        #region 构造函数
        /// <summary>
        /// 初始化
        /// </summary>
        public ScoreControl()
        {
            // 初始化组件
            InitializeComponent();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="cs">数据改变回调</param>
        /// <param name="model">数据模型</param>
        /// <param name="tk">布局位置</param>
        /// <param name="isMin">是否显示最小化小花控件</param>
        public ScoreControl(ChangeScoreNotify cs, ScoreModel model, Thickness tk, bool isMin = false)
        {
            // 初始化组件
            this.InitializeComponent();
            // 数据模型
            this.Model = model;
            // 上下文数据
            this.DataContext = this.Model;
            // 边框边距
            this.Margin = tk;
            // 设置最小化显示
            IsMin = isMin;
            // 绑定数据更改事件
            _csNotify = cs;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="model">数据模型</param>
        /// <param name="tk">布局位置</param>
        public ScoreControl(ScoreModel model, Thickness tk, bool isMin = false)
        {
            // 初始化组件
            this.InitializeComponent();
            // 数据模型
            this.Model = model;
            // 上下文数据
            this.DataContext = this.Model;
            // 边框边距
            this.Margin = tk;
            // No callback is stored by this constructor, so the buttons still edit the score but
            // never call back.
            IsMin = isMin;
        }
        #endregion        

        #region 事件
        /// <summary>
        /// 自减事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Reduce_Click(object sender, RoutedEventArgs e)
        {
            // The score stops at 0; the ScoreModel setter shows the grey image at 0 or below.
            if (this.Model.Score <= 0)
            {
                return;
            }

            // Unlike Add_Click, this path leaves the font size of txtScore_min unchanged.
            this.Model.Score --;
            // The callback runs only when it was supplied and App.User is also non-null.
            if (_csNotify != null && App.User != null)
            {
                _csNotify();
            }

        }

        /// <summary>
        /// 自加事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_Click(object sender, RoutedEventArgs e)
        {            
            // Caps the score at two digits, 99.
            if (this.Model.Score >= 99)
                return;
            this.Model.Score = this.Model.Score + 1;
            // Two-digit scores use a smaller font so they fit, for example 9 to 10 switches from
            // 54 to 40.
            if (this.Model.Score >= 10)
            {
                txtScore_min.FontSize = 40;
            }
            else
            {
                txtScore_min.FontSize = 54;
            }
            // The same guard as in Reduce_Click: a callback and a non-null App.User are both
            // required.
            if (_csNotify != null && App.User != null)
            {
                _csNotify();
            }
        }        
        #endregion

        #region 属性通知

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the same event as OnPropertyChanged; the setters call both of them.
        /// </summary>
        protected void Notify(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// 评分数据模型类
    /// </summary>
    public class ScoreModel : INotifyPropertyChanged
    {
        #region 变量
        // 被评分组编码
        public int _order = 0;
        // 被评分组名称
        private string _orderString;
        // 评分数量
        public int _score = -1;
        // 评分图标
        public string _scoreImage = "/MireRaApp;component/Images/GroupScore/评分样式/小红花105x105.png";
        // 评分颜色
        public string _scoreColor = "#e2e2e2";

        /// <summary>
        /// Top margin of the score number in the full view; the starting values match the 小红花
        /// style.
        /// </summary>
        public System.Windows.Thickness _scoreThickness = new Thickness(0,7,0,0);

        /// <summary>
        /// Top margin of the score number in the minimised view.
        /// </summary>
        public System.Windows.Thickness _scoreminThickness = new Thickness(0, 3, 0, 0);

        #endregion

        #region 绑定属性

        /// <summary>
        /// 被评分组编码
        /// </summary>
        public int Order
        {
            get { return _order; }
            set
            {
                if (_order != value)
                {
                    _order = value;
                    // A changed Order also rebuilds the display name, so Order 3 gives 第3组, which
                    // raises its own notifications.
                    OnPropertyChanged("Order");
                    // 通知组名称改变
                    OrderString = @"第" + _order + @"组";
                }
            }
        }

        /// <summary>
        /// 被评分组名称
        /// </summary>
        public string OrderString
        {
            get { return _orderString; }
            set
            {
                // Plain string inequality, so setting the same name again raises nothing.
                if (_orderString != value)
                {
                    _orderString = value;
                    OnPropertyChanged("OrderString");
                    Notify("OrderString");
                }
            }
        }

        /// <summary>
        /// 评分数量
        /// </summary>
        public int Score
        {
            get { return _score; }
            set
            {
                if (_score != value)
                {
                    // Stored before ScoreImage is touched, because the ScoreImage setter reads
                    // Score to choose between the grey and coloured styles.
                    _score = value;
                    OnPropertyChanged("Score");
                    // For 0 or below the marker goes right before the file suffix, so
                    // ".../小红花105x105.png" becomes ".../小红花-灰105x105.png"; the field starts at -1,
                    // so the first assignment always counts as a change.
                    if (value <=0)
                    {
                        // 判断图片字符串中是否包含灰
                        if (Regex.Matches(this.ScoreImage, @"-灰").Count == 0) 
                        {
                            // 获取小写文件名的位置
                            this.ScoreImage = this.ScoreImage.Insert(this.ScoreImage.LastIndexOf("105x105.png"), "-灰");
                        }
                    }
                    else
                    {
                        // 判断图片字符串中是否包含灰,有则替换
                        if (Regex.Matches(this.ScoreImage, @"-灰").Count > 0)
                        {
                            // Removing the marker calls the ScoreImage setter again, which then
                            // selects the coloured style values.
                            this.ScoreImage = ScoreImage.Replace("-灰", "");
                        }
                    }
                    // Raised after the image update, so subscribers see the score and the image
                    // already in agreement.
                    Notify("Score");
                }
            }
        }

        /// <summary>
        /// 评分图标
        /// </summary>
        public string ScoreImage
        {
            get { return _scoreImage; }
            set
            {
                // The comparison uses the incoming string before any grey marker is added or
                // removed, so only a truly different path runs the style logic.
                if (_scoreImage != value)
                {
                    #region 样式图片框和评分数值区域的背景颜色和样式边距改变
                    // Each keyword check is a separate if, so when a path holds several keywords
                    // the last one in this list (打分板) decides the colour and margins; a path with
                    // none of them leaves the earlier values as they were.
                    if (Score <=0)
                    {
                        // 判断图片字符串中是否包含灰
                        if (Regex.Matches(value, @"-灰").Count == 0)
                        {
                            // 获取小写文件名的位置
                            value = value.Insert(value.LastIndexOf("105x105.png"), "-灰");
                        }
                        // 如果匹配到的当前样式为小红花
                        if (Regex.Matches(value, @"小红花").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为小红花模板相应的区域
                            this.ScoreColor = "#e2e2e2";
                            this.ScoreThickness = new Thickness(0, 7, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 3, 0, 0);
                        }
                        // 如果匹配到的当前样式为星星
                        if (Regex.Matches(value, @"星星").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为星星模板相应的区域
                            this.ScoreColor = "#a2a2a2";
                            this.ScoreThickness = new Thickness(0, 16, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 5, 0, 0);
                        }
                        // 如果匹配到的当前样式为爱心
                        if (Regex.Matches(value, @"爱心").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为爱心模板相应的区域
                            this.ScoreColor = "#e2e2e2";
                            this.ScoreThickness = new Thickness(0, 7, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 4, 0, 0);
                        }
                        // 如果匹配到的当前样式为勋章
                        if (Regex.Matches(value, @"勋章").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为勋章模板相应的区域
                            this.ScoreColor = "#ffffff";
                            this.ScoreThickness = new Thickness(0, 7, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 3, 0, 0);
                        }
                        // 如果匹配到的当前样式为点赞
                        if (Regex.Matches(value, @"点赞").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为点赞模板相应的区域
                            this.ScoreColor = "#a2a2a2";
                            this.ScoreThickness = new Thickness(0, 23, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 10, 0, 0);
                        }
                        // 如果匹配到的当前样式为打分板
                        if (Regex.Matches(value, @"打分板").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为打分板模板相应的区域
                            this.ScoreColor = "#bdbdbd";
                            this.ScoreThickness = new Thickness(0, 5, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 1, 0, 0);
                        }
                    }
                    else
                    {

                        // 判断图片字符串中是否包含灰,有则替换
                        if (Regex.Matches(value, @"-灰").Count > 0)
                        {
                            // At a positive score the grey marker is removed before the keyword
                            // checks, so the coloured value set for the same style is used.
                            value = value.Replace("-灰", "");
                        }
                        // The same keywords as the zero-score branch but with the coloured
                        // palette, for example 小红花 switches from #e2e2e2 to #ffe6a4.
                        if (Regex.Matches(value, @"小红花").Count != 0)
                        {
                            this.ScoreColor = "#ffe6a4";
                            this.ScoreThickness = new Thickness(0, 7, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 3, 0, 0);
                        }
                        if (Regex.Matches(value, @"星星").Count != 0)
                        {
                            this.ScoreColor = "#8a6605";
                            this.ScoreThickness = new Thickness(0, 16, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 5, 0, 0);
                        }
                        if (Regex.Matches(value, @"爱心").Count != 0)
                        {
                            this.ScoreColor = "#ffe6a4";
                            this.ScoreThickness = new Thickness(0, 7, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 4, 0, 0);
                        }
                        if (Regex.Matches(value, @"勋章").Count != 0)
                        {
                            this.ScoreColor = "#ffffff";
                            this.ScoreThickness = new Thickness(0, 7, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 3, 0, 0);
                        }
                        // The 点赞 top margin here is 21, compared with 23 in the zero-score branch.
                        if (Regex.Matches(value, @"点赞").Count != 0)
                        {
                            this.ScoreColor = "#8a6605";
                            this.ScoreThickness = new Thickness(0, 21, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 10, 0, 0);
                        }
                        // 如果匹配到的当前样式为打分板
                        if (Regex.Matches(value, @"打分板").Count != 0)
                        {
                            // 则将区域背景图片和样式边距设置为打分板模板相应的区域
                            this.ScoreColor = "#f25454";
                            this.ScoreThickness = new Thickness(0, 5, 0, 0);
                            this.ScoreminThickness = new Thickness(0, 1, 0, 0);
                        }
                    }
                    #endregion
                    // The normalised path is stored, not the raw value, so the field always agrees
                    // with the current Score.
                    _scoreImage = value;
                    OnPropertyChanged("ScoreImage");
                    Notify("ScoreImage");
                }
            }
        }

        /// <summary>
        /// 评分颜色
        /// </summary>
        public string ScoreColor
        {
            get { return _scoreColor; }
            set
            {
                // Ordinal comparison, so only an exact character match counts as no change.
                if (String.Equals(_scoreColor, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                _scoreColor = value;
                OnPropertyChanged("ScoreColor");
                Notify("ScoreColor");
            }
        }

        /// <summary>
        /// 评分数值边距
        /// </summary>
        public Thickness ScoreThickness
        {
            get { return _scoreThickness; }
            set
            {
                // Thickness is compared by its four sides, so a new instance with equal values
                // raises no notification.
                if (EqualityComparer<Thickness>.Default.Equals(_scoreThickness, value))
                {
                    return;
                }
                _scoreThickness = value;
                OnPropertyChanged("ScoreThickness");
                Notify("ScoreThickness");
            }
        }

        /// <summary>
        /// 最小化评分数值边距
        /// </summary>
        public Thickness ScoreminThickness
        {
            get { return _scoreminThickness; }
            set
            {
                if (EqualityComparer<Thickness>.Default.Equals(_scoreminThickness, value))
                {
                    return;
                }
                _scoreminThickness = value;
                OnPropertyChanged("ScoreminThickness");
                Notify("ScoreminThickness");
            }
        }

        #endregion

        /// <summary>
        /// This event backs all the ScoreModel bindings used by ScoreControl.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void Notify(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A one-way binding converter for the minimised flower icon; it uses a relative URI, so it
    /// resolves against the binding's base location.
    /// </summary>
    public class ScoreToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed straight to int, so the binding source must be an int such as
            // Score.
            if ((int)value <= 0)
            {
                return new BitmapImage(new Uri(@"../../../Images/GroupScore/最小化小花（0个时候的状态）.png", UriKind.Relative));
            }
            else
            {
                return new BitmapImage(new Uri(@"../../../Images/GroupScore/最小化小花.png", UriKind.Relative));
            }
        }

        /// <summary>
        /// Converting back is not supported, so bindings that use this converter must not be
        /// TwoWay.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Uses the same 0-or-positive rule as the converter above, but the full-size images come from
    /// absolute pack URIs in the MireRaApp assembly.
    /// </summary>
    public class ScoreToImageSourceConverter1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((int)value <= 0)
            {
                // A score of 0 or below selects the greyed image.
                return new BitmapImage(new Uri(@"pack://application:,,,/MireRaApp;component/Images/GroupScore/小红花（0个时候的状态）.png"));
            }
            else
            {
                return new BitmapImage(new Uri(@"pack://application:,,,/MireRaApp;component/Images/GroupScore/小红花.png"));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
