/*
 * Hosts a Shockwave Flash ActiveX control in a WinForms user control and wraps its playback, frame
 * navigation and lifetime. The constructor builds the inner control through FlashPlayerLoad, wires
 * size handlers in FlashLoad, and records whether that succeeded in InitSuccess. Stop disposes the
 * inner control and remembers its movie path, so a later Play rebuilds it through LoadMovie and
 * FlashPlayerLoad. Clear disposes it and forgets the path, leaving nothing for Play to reload.
 * Most other members reach the inner control directly and need it to exist.
 */
#region

using AxShockwaveFlashObjects;
using MireRa.CommonUtils.Logger;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxHost = System.Windows.Forms.AxHost;

#endregion

namespace MireRa.DrawingBoard.BasicElements.FileControls {
    public class FlashPlayer : UserControl {
        /// <summary>
        /// Set by Stop so that a second Stop does nothing; Play, LoadMovie and FlashLoad reset it.
        /// </summary>
        private bool _isDispose;

        private bool _initSuccess;

        /// <summary>
        /// Last frame count read from the control, returned when reading it throws.
        /// </summary>
        private int _total;

        /// <summary>
        /// Movie path saved by Stop; Play passes it to LoadMovie after the control has been
        /// disposed.
        /// </summary>
        private string _stoppedMovie;

        /// <summary>
        /// Null after Stop or Clear until FlashPlayerLoad creates a new instance.
        /// </summary>
        private AxShockwaveFlash axShockwaveFlash;

        /// <summary>
        ///     初始化
        /// </summary>
        public bool InitSuccess {
            get { return _initSuccess; }
        }

        /// <summary>
        ///     判断flash版本
        /// </summary>
        public bool IsVersionLower {
            get {
                // With no registered Flash ProgID, the installed player counts as too old.
                var type = Type.GetTypeFromProgID("ShockwaveFlash.ShockwaveFlash");
                if (type == null) {
                    return true;
                }
                var flash = Activator.CreateInstance(type);
                var version = flash.GetType().InvokeMember("GetVariable", BindingFlags.InvokeMethod, null, flash, new object[] {"$version"}) as string;

                // Takes the text between the first space and the first comma, e.g. "WIN
                // 11,2,202,235" gives "11", which is below 12 and yields true.
                var str = version.Substring(version.IndexOf(" ") + 1, version.IndexOf(",") - version.IndexOf(" ") - 1);
                // A separate COM instance created only to read the version, so it is released
                // here.
                Marshal.ReleaseComObject(flash);
                int mainversion = 0;
                if (int.TryParse(str, out mainversion) && mainversion >= 12) {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// If creating or configuring the inner control throws, the control is still constructed
        /// but InitSuccess stays false.
        /// </summary>
        public FlashPlayer() {
            _initSuccess = false;
            try {
                InitializeComponent();
                FlashLoad();
                _initSuccess = true;
            }
            catch {
                _initSuccess = false;
            }
        }

        private void FlashLoad() {
            BackColor = System.Drawing.Color.FromArgb(58, 58, 58);
            this.SizeChanged += FlashPlayer_SizeChanged;
            axShockwaveFlash.ClientSizeChanged += axShockwaveFlash_ClientSizeChanged;
            axShockwaveFlash.ScaleMode = 0;
            _isDispose = false;
        }

        private void axShockwaveFlash_ClientSizeChanged(object sender, EventArgs e) {
        }

        private void FlashPlayer_SizeChanged(object sender, EventArgs e) {
            Trace.WriteLine("change");
        }

        public void ZoomOut(int value) {
            axShockwaveFlash.Zoom(0);
        }

        #region 编辑影片属性

        /// <summary>
        ///     影片总帧数
        /// </summary>
        public int TotalFrameNum {
            // Refreshes the cache on each successful read; the setter only changes the cache,
            // which the next successful read overwrites.
            get {
                try {
                    _total = axShockwaveFlash.TotalFrames;
                    return _total;
                }
                catch {
                    return _total;
                }
            }
            set {
                _total = value;
            }
        }

        /// <summary>
        ///     刷新并获取当前帧号
        /// </summary>
        public int CurrentFrameNum {
            get {
                int curframe;
                // Returns 0 once Stop or Clear has removed the inner control, instead of throwing.
                if (this.axShockwaveFlash != null) {
                    try {
                        curframe = axShockwaveFlash.CurrentFrame();
                    }
                    catch {
                        curframe = 0;
                    }
                }
                else {
                    return 0;
                }
                return curframe;
            }
            set {
                // Current frame is saved first so a failed GotoFrame can jump back to it.
                var curframe = axShockwaveFlash.FrameNum;
                var total = this.TotalFrameNum;
                var returnnum = axShockwaveFlash.PercentLoaded();
                // Targets outside 0 to total-1 are ignored; with 300 frames, setting 350 leaves
                // the position unchanged.
                if (value >= total || value < 0) {
                    return;
                }
                try {
                    axShockwaveFlash.GotoFrame(value);
                }
                catch {
                    axShockwaveFlash.GotoFrame(curframe);
                }
            }
        }

        /// <summary>
        /// Hides the base Width so the size is read from and written to the inner control.
        /// </summary>
        public new int Width {
            get { return axShockwaveFlash.Width; }
            set { axShockwaveFlash.Width = value; }
        }

        public new int Height {
            get { return axShockwaveFlash.Height; }
            set { axShockwaveFlash.Height = value; }
        }

        public string Movie {
            get {
                return axShockwaveFlash.Movie;
            }
        }

        /// <summary>
        ///     加载且默认播放SWF动画
        /// </summary>
        /// <param name="strPath"></param>
        public void LoadMovie(string strPath) {
            // FlashPlayerLoad creates the inner control only when it is null, so after Stop or
            // Clear this builds a fresh one before the movie is assigned.
            try {
                this.FlashPlayerLoad();
                _isDispose = false;
                _initSuccess = true;
                axShockwaveFlash.Movie = strPath;
                axShockwaveFlash.Visible = true;
            }
            catch {
                _initSuccess = false;
            }
        }

        public void Play() {
            try {
                // After Stop the control is gone; reloading the saved movie recreates it.
                if (this.axShockwaveFlash == null && _stoppedMovie != null) {
                    LoadMovie(_stoppedMovie);
                }
                if (this.axShockwaveFlash != null) {
                    _isDispose = false;
                    // Applies the same scale mode as FlashLoad to the rebuilt control.
                    axShockwaveFlash.ScaleMode = 0;
                    axShockwaveFlash.Play();
                }
            }
            catch (Exception ex) {
                Log.Error("暂时无法播放动画", ex);
            }
        }

        public void Stop() {
            try {
                // The Movie path is read before Dispose, since the control is unusable afterwards.
                if (this.axShockwaveFlash != null && !_isDispose) {
                    // Stop also disposes the hosted control. The flag makes a repeated Stop do
                    // nothing until Play or LoadMovie clears it.
                    _isDispose = true;
                    _stoppedMovie = axShockwaveFlash.Movie;
                    axShockwaveFlash.Stop();
                    axShockwaveFlash.Dispose();
                    axShockwaveFlash = null;
                }
            }
            catch (Exception ex) {
                Log.Error("暂时无法暂停动画", ex);
            }
        }

        /// <summary>
        ///     快进
        /// </summary>
        public void GotoForward() {
            // Needs the inner control; after Stop or Clear this throws. With frame 250 of 300 the
            // jump to 350 is rejected by CurrentFrameNum, yet the movie still stops and resumes.
            axShockwaveFlash.Stop();
            CurrentFrameNum += 100;
            axShockwaveFlash.Play();
        }

        /// <summary>
        ///     退后
        /// </summary>
        public void GotoBackward() {
            axShockwaveFlash.Stop();
            // Going back from frame 50 gives -50, which CurrentFrameNum ignores.
            CurrentFrameNum -= 100;
            axShockwaveFlash.Play();
        }

        /// <summary>
        ///     重播
        /// </summary>
        public void RePlay() {
            axShockwaveFlash.Rewind();
        }

        /// <summary>
        ///     是否正在播放
        /// </summary>
        public bool IsPlaying {
            get {
                return axShockwaveFlash.IsPlaying();
            }
        }

        /// <summary>
        /// Builds an OcxState stream: a total length of 8 plus the SWF size, a fixed marker, the
        /// SWF size, then the SWF bytes, rewound to the start before AxHost.State reads it.
        /// </summary>
        private void InitFlashMovie(AxShockwaveFlash flashObj, byte[] swfFile) {
            using (var stream = new MemoryStream()) {
                using (var writer = new BinaryWriter(stream)) {
                    writer.Write(8 + swfFile.Length);
                    writer.Write(0x55665566);
                    writer.Write(swfFile.Length);
                    writer.Write(swfFile);
                    stream.Seek(0, SeekOrigin.Begin);
                    flashObj.OcxState = new AxHost.State(stream, 1, false, null);
                }
            }
        }

        /// <summary>
        /// Also drops the saved path, so Play after Clear cannot reload the movie.
        /// </summary>
        public void Clear() {
            if (axShockwaveFlash != null) {
                axShockwaveFlash.Dispose();
            }
            axShockwaveFlash = null;
            _stoppedMovie = null;
        }

        public void AllowFullScreen() {
            axShockwaveFlash.ScaleMode = 0;
        }

        internal void FullScreen() {
            axShockwaveFlash.ScaleMode = 0;
        }
        #endregion

        #region Windows窗体设计器生成的代码
        /// <summary>
        /// Only the designer container is disposed here; base.Dispose handles child controls such
        /// as the Flash host.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region mico
        /// <summary>
        ///     必需的设计器变量。
        /// </summary>
        private IContainer components = null;

        #endregion

        #endregion

        private void InitializeComponent() {
            this.FlashPlayerLoad();
        }

        public void FlashPlayerLoad() {
            // Supplies the designer-saved OcxState used to initialise a new inner control.
            var resources = new ComponentResourceManager(typeof(FlashPlayer));
            // Creation and layout happen only when no inner control exists; the Controls.Add and
            // EndInit after the block run on every call.
            if (axShockwaveFlash == null) {
                this.axShockwaveFlash = new ViewModel.AdobeFlashPlayer();
                ((ISupportInitialize)(this.axShockwaveFlash)).BeginInit();
                this.SuspendLayout();
                // 
                // axShockwaveFlash
                // 
                this.axShockwaveFlash.Dock = DockStyle.Fill;
                this.axShockwaveFlash.AutoSize = true;
                this.axShockwaveFlash.Enabled = true;
                this.axShockwaveFlash.Location = new System.Drawing.Point(0, 0);
                this.axShockwaveFlash.Name = "axShockwaveFlash";
                // BeginInit was called above, so this state is applied before EndInit activates
                // the control.
                this.axShockwaveFlash.OcxState =
                    ((AxHost.State)(resources.GetObject("axShockwaveFlash.OcxState")));
                this.axShockwaveFlash.Size = new System.Drawing.Size(500, 400);
                this.axShockwaveFlash.TabIndex = 0;
                // 
                // FlashPlayer
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Name = "FlashPlayer";
                this.Size = new System.Drawing.Size(500, 400);
                this.ResumeLayout(false);
            }
            // Adds the control to this user control, where it fills the whole client area because
            // of DockStyle.Fill.
            this.Controls.Add(axShockwaveFlash);
            ((ISupportInitialize)(this.axShockwaveFlash)).EndInit();
        }
    }
}
