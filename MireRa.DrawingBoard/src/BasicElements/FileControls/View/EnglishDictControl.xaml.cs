/*
 * A WPF user control that shows one dictionary lookup result: UK and US phonetic spellings, a list
 * of meanings, and buttons that play pronunciation audio or ask for a video. The constructor
 * stores the model and query and binds the control to itself. InitData then copies the non-empty
 * symbol fields into dependency properties, and finally a MediaPlayer is created with its handlers
 * attached. Clicking an audio button downloads the file into a local cache if needed, then opens
 * and plays it. A looping button-background animation starts on MediaOpened and stops on
 * MediaEnded. Expand, drag and video clicks are handed to the host through events or ParentItem.
 */
using MireRa.CommonUtils.ManageFileFolder;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Interface;
using MireRa.Windows;
using MireRa.Windows.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using CA = MireRa.CommonUtils;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View
{
    /// <summary>
    /// EnglishDictControl.xaml 的交互逻辑
    /// </summary>
    public partial class EnglishDictControl : UserControl, ISelectControl
    {
        public static readonly DependencyProperty IsExistVideoProperty = DependencyProperty.Register(nameof(IsExistVideo), typeof(bool), typeof(EnglishDictControl));
        public static readonly DependencyProperty US_phoneticAudioProperty = DependencyProperty.Register(nameof(US_phoneticAudio), typeof(string), typeof(EnglishDictControl));
        public static readonly DependencyProperty UK_phoneticAudioProperty = DependencyProperty.Register(nameof(UK_phoneticAudio), typeof(string), typeof(EnglishDictControl));
        public static readonly DependencyProperty US_phoneticProperty = DependencyProperty.Register(nameof(US_phonetic), typeof(string), typeof(EnglishDictControl));
        public static readonly DependencyProperty UK_phoneticProperty = DependencyProperty.Register(nameof(UK_phonetic), typeof(string), typeof(EnglishDictControl));
        /// <summary>
        /// ResultSource stays null unless the model has at least one part, so bindings to it must
        /// tolerate null.
        /// </summary>
        public static readonly DependencyProperty ResultSourceProperty = DependencyProperty.Register(nameof(ResultSource), typeof(ObservableCollection<PartsItem>), typeof(EnglishDictControl));
        public static readonly DependencyProperty QueryProperty = DependencyProperty.Register(nameof(Query), typeof(string), typeof(EnglishDictControl));

        /// <summary>
        /// Exposes thumb1 so the host can reach the drag handle; Thumb_DragDelta below does the
        /// actual moving.
        /// </summary>
        public Thumb DragThumbControl
        {
            get
            {
                return this.thumb1;
            }
        }
        public ToggleButton ExpandSwitchBtn
        {
            get { return expandBtn; }
        }

        /// <summary>
        /// A plain field with no change notification. expandBtn_Click only reads it and never flips
        /// it, so whoever handles ExpandBtnClickNotifyEvent or owns the control must update it.
        /// </summary>
        private bool _isExpand;
        public bool IsExpand
        {
            get { return _isExpand; }
            set { _isExpand = value; }
        }
        /// <summary>
        /// Height given to grid when expanding. It starts at 0, so expanding before it is assigned
        /// sets the grid height to zero.
        /// </summary>
        public double defaultHeight = 0;
        public bool IsExistVideo
        {
            get { return (bool)GetValue(IsExistVideoProperty); }
            set { SetValue(IsExistVideoProperty, value); }
        }
        public string US_phoneticAudio
        {
            get { return (string)GetValue(US_phoneticAudioProperty); }
            set { SetValue(US_phoneticAudioProperty, value); }
        }
        public string UK_phoneticAudio
        {
            get { return (string)GetValue(UK_phoneticAudioProperty); }
            set { SetValue(UK_phoneticAudioProperty, value); }
        }
        public string US_phonetic
        {
            get { return (string)GetValue(US_phoneticProperty); }
            set { SetValue(US_phoneticProperty, value); }
        }
        public string UK_phonetic
        {
            get { return (string)GetValue(UK_phoneticProperty); }
            set { SetValue(UK_phoneticProperty, value); }
        }
        public ObservableCollection<PartsItem> ResultSource
        {
            get { return (ObservableCollection<PartsItem>)GetValue(ResultSourceProperty); }
            set { SetValue(ResultSourceProperty, value); }
        }
        public string Query
        {
            get { return (string)GetValue(QueryProperty); }
            set { SetValue(QueryProperty, value); }
        }
        public CibaModel CurrentResultModel { get; set; } = new CibaModel();
        /// <summary>
        /// DataContext is set before InitData; the dependency properties raise their own change
        /// notifications, so the order does not hide values from bindings. Media handlers are
        /// attached once here, and every later Open reuses them.
        /// </summary>
        public EnglishDictControl(CibaModel model, string _queryKey)
        {
            InitializeComponent();
            this.CurrentResultModel = model;
            this.Query = _queryKey;

            this.DataContext = this;

            InitData();

            mediaPlayer = new System.Windows.Media.MediaPlayer();
            mediaPlayer.MediaOpened += Player_MediaOpened;
            mediaPlayer.MediaEnded += Player_MediaEnded;
            mediaPlayer.MediaFailed += MediaPlayer_MediaFailed;
        }

        private void InitData()
        {
            // symbol is null only if a caller assigned null, because CibaModel initialises it.
            // Empty strings are skipped, so the matching properties keep their previous value,
            // which is null on a new control.
            if (this.CurrentResultModel != null && this.CurrentResultModel.symbol != null)
            {
                var symbols = this.CurrentResultModel.symbol;
                if (!string.IsNullOrEmpty(symbols.ph_en))
                {
                    UK_phonetic = symbols.ph_en;
                }
                if (!string.IsNullOrEmpty(symbols.ph_am))
                {
                    US_phonetic = symbols.ph_am;
                }
                if (!string.IsNullOrEmpty(symbols.ph_am_mp3))
                {
                    US_phoneticAudio = symbols.ph_am_mp3;
                }
                if (!string.IsNullOrEmpty(symbols.ph_en_mp3))
                {
                    UK_phoneticAudio = symbols.ph_en_mp3;
                }

                // Copied unconditionally, unlike the string fields above.
                this.IsExistVideo = symbols.isExistMedia;
                if (symbols.parts != null && symbols.parts.Count > 0)
                {
                    // The list is copied into a new collection, so later changes to symbols.parts
                    // are not reflected in the view.
                    this.ResultSource = new ObservableCollection<PartsItem>(symbols.parts);
                }
            }
        }

        public event Action<EnglishDictControl> ExpandBtnClickNotifyEvent;
        private void expandBtn_Click(object sender, RoutedEventArgs e)
        {
            // When expanded, shrink to MinHeight and hide gridOpen; otherwise restore
            // defaultHeight and show it. The event fires after the layout change and passes this
            // control.
            if (IsExpand)
            {
                grid.Height = this.MinHeight;
                gridOpen.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                grid.Height = defaultHeight;
                gridOpen.Visibility = System.Windows.Visibility.Visible;
            }

            if (ExpandBtnClickNotifyEvent != null)
            {
                ExpandBtnClickNotifyEvent(this);
            }
        }

        public DesignerItem ParentItem { get; set; }
        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            var item = this.ParentItem;
            // Dragging moves the item only when a ParentItem has been assigned and AllowDrop is
            // true, so AllowDrop doubles as a drag switch.
            if (item != null && this.AllowDrop)
            {
                item.SetControlLocation(item, e);
            }
        }
        public void Selected()
        {
            this.Focus();
        }
        public void UnSelected()
        {

        }

        public event Action<string> MediaPlayClickEvent;

        /// <summary>
        /// Animation for the button currently playing; null until the first audio click.
        /// </summary>
        private Storyboard audioStoryBoard;
        private System.Windows.Media.MediaPlayer mediaPlayer;
        /// <summary>
        /// {0} is filled with 1, 2 and 3 by CreateStroyBoard to pick the three frame images.
        /// </summary>
        private const string fileUrl = @"pack://application:,,,/MireRa.DrawingBoard;Component/BasicElements/Images/Dictionary/Media/playState{0}.png";
        /// <summary>
        /// 播放英文发音的按钮(UK/US)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnPlayAudio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops any earlier playback and its button animation before the storyboard is
                // replaced, so only one button animates at a time.
                if (this.audioStoryBoard != null)
                {
                    mediaPlayer.Close();
                    this.audioStoryBoard.Stop();
                }

                var btn = sender as System.Windows.Controls.Button;
                this.audioStoryBoard = CreateStroyBoard(btn);

                var url = string.Empty;
                // The button's Tag picks the accent. Any other tag leaves url empty, and the
                // failure that follows is caught below.
                if (btn.Tag.ToString() == "UK")
                {
                    url = this.UK_phoneticAudio;
                }
                else if (btn.Tag.ToString() == "US")
                {
                    url = this.US_phoneticAudio;
                }
                FileOperateHelper.CreateDir(ConfigAppPath.CiBaAudioPath);
                string ext = GetExtensionFromURL(url);
                // The cache name is the MD5 of the full URL plus its extension. For example, a URL
                // ending in /word.mp3 gives "<hash>.mp3", so the same URL always maps to the same
                // file.
                string fileFullPath = System.IO.Path.Combine(ConfigAppPath.CiBaAudioPath, url.GetMD5Hash() + ext);

                // A cached file skips the download. The await keeps the UI responsive, and
                // execution resumes on the UI thread before the player is touched.
                if (!System.IO.File.Exists(fileFullPath))
                {
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        await wc.DownloadFileTaskAsync(url, fileFullPath);
                    }
                }
                // Opening is asynchronous; Player_MediaOpened starts the animation only once the
                // file has actually opened.
                this.mediaPlayer.Open(new Uri(fileFullPath, UriKind.RelativeOrAbsolute));
                this.mediaPlayer.Play();

                // Sends the fixed code string through Messenger with
                // UIElementService.BehaviorCodeProperty as the second argument.
                Messenger.Default.Send<string>("01105", UIElementService.BehaviorCodeProperty);
            }
            catch (Exception ex)
            {
                // The handler is async void, so every failure (download, file access, a null Tag)
                // must be caught here; it is logged and not rethrown.
                MireRa.CommonUtils.Logger.Log.Error(ex);
            }
        }
        private void MediaPlayer_MediaFailed(object sender, ExceptionEventArgs e)
        {
            CA.Logger.Log.Warn($"播放失败：{e.ErrorException?.ToString()}");
        }
        private void Player_MediaOpened(object sender, EventArgs e)
        {
            // Relies on btnPlayAudio_Click assigning audioStoryBoard before calling Open.
            this.audioStoryBoard.Begin();
        }
        private void Player_MediaEnded(object sender, EventArgs e)
        {
            //播放完毕关闭播放器并停止动画
            this.mediaPlayer.Close();
            this.audioStoryBoard.Stop();
        }

        private Storyboard CreateStroyBoard(System.Windows.Controls.Button targetButton)
        {
            Storyboard storyboard = new Storyboard();
            ObjectAnimationUsingKeyFrames animationUsingKeyFrames = new ObjectAnimationUsingKeyFrames();

            // One cycle lasts 900/2 = 450 ms. Frames switch at 150, 250 and 350 ms, and the last
            // image holds until 450 ms before the cycle repeats forever.
            animationUsingKeyFrames.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 900 / 2));
            animationUsingKeyFrames.RepeatBehavior = RepeatBehavior.Forever;

            Storyboard.SetTarget(animationUsingKeyFrames, targetButton);
            // Animates the target button's Background with ImageBrush frames.
            Storyboard.SetTargetProperty(animationUsingKeyFrames, new PropertyPath("(Button.Background)"));

            for (int i = 0; i < 3; i++)
            {
                DiscreteObjectKeyFrame discrete = new DiscreteObjectKeyFrame();
                discrete.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds((i * 100) + 150));
                ImageBrush imageBrush = new ImageBrush();
                imageBrush.ImageSource = new BitmapImage(new Uri(string.Format(fileUrl, i + 1), UriKind.Absolute));
                discrete.Value = imageBrush;
                animationUsingKeyFrames.KeyFrames.Add(discrete);
            }
            storyboard.Children.Add(animationUsingKeyFrames);
            return storyboard;
        }

        /// <summary>
        /// 播放视频的按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPlayVideo_Click(object sender, RoutedEventArgs e)
        {
            // Only forwards the query to subscribers; no video is played here.
            if (MediaPlayClickEvent != null)
            {
                MediaPlayClickEvent(this.Query);
            }
        }
        /// <summary>
        /// 正则过滤扩展名
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public string GetExtensionFromURL(string uri)
        {
            // The greedy .* runs to the last slash, and (\.\w+)$ takes the final dot-suffix. For
            // "a/b/word.mp3" the last group is ".mp3". A URL with no slash, or with text after the
            // extension such as a query string, does not match and gives an empty string. A null
            // uri throws.
            var pattern = @".*/(.*?)(\.\w+)$";
            Match match = Regex.Match(uri.ToString(), pattern);
            if (match.Success && match.Groups.Count > 0)
            {
                return match.Groups[match.Groups.Count - 1].Value;
            }

            return string.Empty;
        }
    }
    /// <summary>
    /// One meaning entry shown through ResultSource; the control only copies these objects.
    /// </summary>
    public class PartsItem
    {
        public string part { get; set; }
        public string means { get; set; }
    }
    /// <summary>
    /// InitData reads every member here, ignoring null or empty strings and a null or empty parts
    /// list.
    /// </summary>
    public class SymbolsItem
    {
        public string ph_en { get; set; }
        public string ph_am { get; set; }
        public string ph_en_mp3 { get; set; }
        public string ph_am_mp3 { get; set; }
        public List<PartsItem> parts { get; set; }
        public bool isExistMedia { get; set; }
    }
    public class CibaModel
    {
        /// <summary>
        /// Initialised so that a new CibaModel passes InitData's null check; with all fields null,
        /// nothing is displayed.
        /// </summary>
        public SymbolsItem symbol { get; set; } = new SymbolsItem();
    }
}
