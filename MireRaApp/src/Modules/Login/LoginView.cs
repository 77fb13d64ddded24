/*
 * Code-behind for the login screen: it binds a new LoginViewModel as its data context, sets focus
 * on the user name or password box once loaded, and keeps the user name, password and remember
 * checkbox in step with the saved local accounts. Picking an account from the popup list, by mouse
 * or by stylus, fills these fields, and deleting an account clears them when it was the selected
 * one or the last one. The stylus handlers share the popNeedClose flag so that dragging inside the
 * list does not pick an account and close the popup.
 */
using MireRa.CommonUtils.Logger;
using MireRa.Controls;
using MireRa.Framework;
using MireRa.Model;
using MireRa.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using MireRa.Modules.Login;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Data;
using System.Web;

namespace MireRa.Modules.Login
{
    public sealed partial class LoginView : TUserControl
    {
        private readonly LoginViewModel model;
        public bool IsActivating { get; set; }

        public LoginView()
        {
            InitializeComponent();
            DataContext = model = new LoginViewModel();
            Loaded += LoginView_Loaded;
        }

        void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooks itself so focus is set only on the first Loaded event, since Loaded can fire
            // again when the control is reloaded.
            Loaded -= LoginView_Loaded;
            if (string.IsNullOrEmpty(this.UserName.Text))
            {
                UserName.Focus();
                return;
            }
            this.pwLogin.Focus2();
        }

        private void DeleteUserButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                LocalUser tUser = (sender as FrameworkElement).DataContext as LocalUser;
                // The list's current item is read before the deletion, because the collection
                // changes below.
                LocalUser selectedItem = this.AccountInfoList.Items.CurrentItem as LocalUser;
                //删除选中账号。
                LocalUser user = this.model.UserLoginInfoCollection.FirstOrDefault(t => t.UserName == tUser.UserName);
                this.model.DeleteLocalUser(user.UserName);

                if (model.UserLoginInfoCollection.Count <= 0)
                {
                    this.popAccount.IsOpen = false;
                }
                // The ItemsSource is reassigned so the list shows the collection as it is after
                // the removal.
                this.AccountInfoList.ItemsSource = model.UserLoginInfoCollection;

                // If the removed account is the one selected in the list, the input fields are
                // cleared.
                if (selectedItem.UserAccount == tUser.UserAccount)
                {
                    UserName.Text = "";
                    pwLogin.Text = "";
                    ckIsRemember.IsChecked = false;
                }

                if (model.UserLoginInfoCollection.Count == 0 || model.UserLoginInfoCollection.Count < 0)
                {
                    UserName.Text = "";
                    pwLogin.Text = "";
                    ckIsRemember.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void UserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            UserNamePop.IsOpen = false;
            UserNamePop.StaysOpen = false;
            UserNamePop2.IsOpen = false;
            UserNamePop2.StaysOpen = false;

            UserManager.Instance.IsMultiPlate = false;
            // If the text has leading or trailing spaces, the trimmed text is written back. That
            // raises this handler again, and the second pass does the lookup. For example, " bob "
            // becomes "bob" with the caret at 3, and the lookup then runs on "bob".
            var oldText = UserName.Text;
            var newText = UserName.Text.Trim();
            if (oldText == newText)
            {
                // Exact match against the saved accounts. On a match, the avatar is restored, and
                // the password only if it was saved. Without a match, all three fields are reset.
                var us = model.UserLoginInfoCollection.FirstOrDefault(predicate => predicate.UserName == newText);
                if (us == null)
                {
                    model.ImageByte = null;
                    pwLogin.Text = string.Empty;
                    ckIsRemember.IsChecked = false;
                }
                else
                {
                    model.ImageByte = us.ImageByte;
                    pwLogin.Text = us.SavePassword ? us.Password : string.Empty;
                    ckIsRemember.IsChecked = us.SavePassword;
                }
            }
            else
            {
                UserName.Text = newText;
                UserName.Select(newText.Length, 0);
            }
        }

        private void AccountInfoList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only releases raised by the Grid or the ListBox pick an account.
            if (sender is Grid || sender is System.Windows.Controls.ListBox)
            {
                AccountInfoList_SetUser();
                this.popAccount.StaysOpen = false;
                this.popAccount.IsOpen = false;
                UserName.SelectionStart = UserName.Text.Length;
                UserName.Focus();
            }
        }

        private void AccountInfoList_SetUser()
        {
            try
            {
                LocalUser user = AccountInfoList.SelectedItem as LocalUser;
                if (user != null)
                {
                    UserName.Text = user.UserName;
                    model.UserName = user.UserName;
                    // Setting UserName.Text above raises UserName_TextChanged when the text
                    // changes, and that handler already loads or clears the password for this
                    // account.
                    if (user.SavePassword)
                    {
                        pwLogin.Text = user.Password.ToString();
                        ckIsRemember.IsChecked = true;
                    }
                    this.popAccount.StaysOpen = false;
                    this.popAccount.IsOpen = false;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex);
            }
        }
        private async void AccountInfoList_StylusButtonUp(object sender, StylusButtonEventArgs e)
        {
            // When popNeedClose is false, the stylus moved since the last release, so this release
            // counts as a drag and is ignored. Either way, the flag is reset to true at the end.
            if (popNeedClose)
            {
                await TaskEx.Delay(200);
                if (sender is Grid || sender is System.Windows.Controls.ListBox)
                {
                    AccountInfoList_SetUser();
                    this.popAccount.StaysOpen = false;
                    this.popAccount.IsOpen = false;
                    UserName.SelectionStart = UserName.Text.Length;
                    UserName.Focus();
                }
            }
            popNeedClose = true;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void AccountInfoList_StylusMove(object sender, StylusEventArgs e)
        {
            // Any stylus movement over the list marks the next stylus release as a drag.
            popNeedClose = false;
        }

        /// <summary>
        /// Shared by the two stylus handlers. It starts as true, so the first tap picks an account.
        /// </summary>
        private bool popNeedClose = true;
    }
}
