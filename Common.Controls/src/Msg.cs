/*
 * Shows modal message windows for info, error and confirm prompts and reports whether the user
 * accepted. Each shorter overload fills its missing arguments with null and forwards to the
 * fullest one. That overload builds a MsgWindow, picks its owner, chains the caller's Closed
 * handler and blocks in ShowDialog. ShowError first raises the static ExceptionEvent so
 * subscribers see the message and exception before the dialog appears.
 */
using System;
using System.Windows;
using System.Linq;
using Common.Controls;

namespace MireRa.CommonUtils
{
    public static class Msg
    {
        /// <summary>
        /// 普通消息框
        /// </summary>
        public static bool ShowInfo(string content)
        {
            return ShowInfo(content, null, null);
        }

        public static bool ShowInfo(string content, DependencyObject owner)
        {
            return ShowInfo(content, owner, null);
        }

        public static bool ShowInfo(string content, DependencyObject owner, EventHandler<EventArgs> Closed)
        {
            MsgWindow msg = new MsgWindow(MsgWindow.MsgTypeEnum.Info, content);
            // The owner is the window that contains the given element; with no element, it is the
            // last entry of TWindow.AllOpenedWindow, which is null when that sequence is empty.
            if (owner != null)
                msg.Owner = Window.GetWindow(owner);
            else
                msg.Owner = TWindow.AllOpenedWindow.LastOrDefault();
            // The wrapper checks Closed only when the window closes, so callers may pass null for
            // the handler.
            msg.Closed += (s, e) =>
                {
                    if (Closed != null)
                        Closed(s, e);
                };
            // ShowDialog blocks until the window closes and returns a nullable bool, so only an
            // explicit true result counts as accepted; null and false both give false.
            var b = msg.ShowDialog();
            return b == true;
        }

        /// <summary>
        /// Raised synchronously with the content and exception before the dialog is shown; the
        /// exception is null when the one-argument overload is used.
        /// </summary>
        public static event Action<string,Exception> ExceptionEvent;
        public static bool ShowError(string content)
        {
            return ShowError(content, null, null, null);
        }

        public static bool ShowError(string content,Exception ex)
        {
            return ShowError(content, ex, null, null);
        }

        public static bool ShowError(string content, Exception ex, DependencyObject owner)
        {
            return ShowError(content, ex, owner, null);
        }

        public static bool ShowError(string content, Exception ex, DependencyObject owner,EventHandler<EventArgs> Closed)
        {

            if (ExceptionEvent != null)
                ExceptionEvent(content, ex);

            MsgWindow msg = new MsgWindow(MsgWindow.MsgTypeEnum.Info, content);
            if (owner != null)
                msg.Owner = Window.GetWindow(owner);
            else
                msg.Owner = TWindow.AllOpenedWindow.LastOrDefault();
            msg.Closed += (s, e) =>
            {
                if (Closed != null)
                    Closed(s, e);
            }; 
            var b = msg.ShowDialog();
            return b == true;
        }

        public static bool ShowConfirm(string content)
        {
            return ShowConfirm(content,null,null);
        }

        public static bool ShowConfirm(string content, DependencyObject owner)
        {
            return ShowConfirm(content, owner,null);
        }

        public static bool ShowConfirm(string content, DependencyObject owner, EventHandler<EventArgs> Closed)
        {
            return ShowConfirm(content, owner, Closed, null, null);
        }

        public static bool ShowConfirm(string content, DependencyObject owner, EventHandler<EventArgs> Closed, string OkContent, string CancelContent)
        {
            MsgWindow msg = new MsgWindow(MsgWindow.MsgTypeEnum.Confirm, content);
            if (owner != null)
                msg.Owner = Window.GetWindow(owner);
            else
                msg.Owner = TWindow.AllOpenedWindow.LastOrDefault();
            msg.Closed += (s, e) =>
            {
                if (Closed != null)
                    Closed(s, e);
            };

            // Null or empty captions leave MsgWindow's own button texts in place.
            if (!string.IsNullOrEmpty(OkContent))
                msg.OkContent = OkContent;
            if (!string.IsNullOrEmpty(CancelContent))
                msg.CancelContent = CancelContent;

            var b = msg.ShowDialog();
            return b == true;
        }

    }
}
