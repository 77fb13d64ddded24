/*
 * Forwards the time, volume and source change hooks to CurrentTimeValueChanged,
 * CurrentVolumeValueChanged and SourceChanged, and exposes the delete command.
 */
using MireRa.Globalization;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using System.Windows;
using MireRa.CommonUtils;
using MireRa.DrawingBoard.Core;
using MireRa.DrawingBoard.Core.Model;
using MireRa.Framework;
using System.Windows.Threading;
using System.ComponentModel.Design;

namespace MireRa.DrawingBoard.BasicElements.FileControls.View.FFmpegVideo
{
    public partial class FFmVideoPlayerViewModel
    {
        #region Action
        /// <summary>
        /// 播放进度改变执行的动作
        /// </summary>
        private void OnCurrentTimeValueChanged()
        {
            // Called by the CurrentTimeValue setter before it raises PropertyChanged.
            CurrentTimeValueChanged();
        }
        /// <summary>
        /// 音量改变执行的动作
        /// </summary>
        private void OnCurrentVolumeValueChanged()
        {
            CurrentVolumeValueChanged();
        }

        private void OnSourceChanged()
        {
            SourceChanged();
        }
        #endregion

        #region Command
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteItem
        {
            get
            {
                // A new DelegateCommand wrapping OnDeleteItem is built on every read, so each
                // binding gets its own instance.
                return new DelegateCommand(OnDeleteItem);
            }
        }
        #endregion
    }
}
