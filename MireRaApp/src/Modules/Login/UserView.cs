/*
 * Creates the user view and binds a new UserViewModel as its data context.
 */
using MireRa.Controls;

namespace MireRa.Modules.Login
{
    public sealed partial class UserView : TUserControl
    {
        public UserView()
        {
            this.InitializeComponent();
            this.DataContext = new UserViewModel();
        }
    }
}
