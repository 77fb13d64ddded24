/*
 * A concrete pad view model that adds nothing to UserViewModel and gives UserViewPad its own type.
 */
using System.Net.NetworkInformation;
using MireRa.Common;
using MireRa.Modules.Login.NetworkCardsSelect;

namespace MireRa.Modules.Login
{
    public class UserViewPadModel : UserViewModel
    {
    }
}
