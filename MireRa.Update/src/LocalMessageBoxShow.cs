/*
 * Static helpers that create a LocalMessageBox and center it on an owner window or, without one,
 * on the screen. Show blocks until the dialog closes and maps its result to OK or No;
 * ShowWithoutWaiting opens it non-modally and returns at once.
 */
using System.Windows;

namespace Update
{
    public class LocalMessageBoxShow
    {
        /// <summary>
        /// Private constructor, since the class offers only static methods.
        /// </summary>
        private LocalMessageBoxShow()
        { }

        public static MessageBoxResult Show(string title, string msg, bool isOkAndNo = false, Window owner = null)
        {
            LocalMessageBox lcalMessageBox = new LocalMessageBox(title, msg, isOkAndNo);
            if (owner != null)
            {
                lcalMessageBox.Owner = owner;
                lcalMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                lcalMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            // Only an explicit true from the OK button gives OK; No, the cancel button or closing
            // the window all give No.
            if (lcalMessageBox.ShowDialog() == true)
                return MessageBoxResult.OK;

            return MessageBoxResult.No;
        }

        /// <summary>
        /// 不等待用户操作，直接返回
        /// </summary>
        /// <param name="title"></param>
        /// <param name="msg"></param>
        /// <param name="isOkAndNo"></param>
        public static void ShowWithoutWaiting(string title,string msg,bool isOkAndNo=false,Window owner=null)
        {
            // The last argument marks the box as non-modal, so its buttons close it without
            // setting DialogResult.
            LocalMessageBox lcalMessageBox = new LocalMessageBox(title, msg,isOkAndNo,true);
            if (owner != null)
            {
                lcalMessageBox.Owner = owner;
                lcalMessageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                lcalMessageBox.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            lcalMessageBox.Show();
        }
    }
}
