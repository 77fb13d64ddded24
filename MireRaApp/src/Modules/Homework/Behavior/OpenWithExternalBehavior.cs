/*
 * Opens the file named by the Source dependency property with the shell's default application
 * whenever Source changes to the path of an existing file. The change callback checks the path,
 * then runs Process.Start on a pool task so the UI thread does not wait for the launch; any
 * exception from the launch is logged at Info level and not rethrown.
 */
using MireRa.CommonUtils;
using MireRa.Threading.Tasks;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace MireRa.Modules.Homework.Behavior
{
    /// <summary>
    /// 使用本地资源管理器打开路径对应的文件
    /// </summary>
    internal sealed class OpenWithExternalBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// 目标文件的路径
        /// </summary>
        public string Source
        {
            get
            {
                return (string)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string source = (string)e.NewValue;

            // File.Exists returns false for null or empty strings, so clearing Source opens
            // nothing; setting Source to its current value raises no change and does not reopen
            // the file.
            if (File.Exists(source))
            {
                Task.Factory.StartNew(Run, source);
            }
        }

        private static void Run(string source)
        {
            try
            {
                Process.Start(source);
            }
            catch (Exception ex)
            {
                Logger.Log.Info("【讲评作业】【作业详情】使用本地应用打开“{0}”时发生错误：{1}", source, ex.ToString());
            }
        }

        /// <summary>
        /// <see cref="Source"/> 的依赖属性
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(OpenWithExternalBehavior),
            new PropertyMetadata(null, OnSourceChanged));
    }
}
