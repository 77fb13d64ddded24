/*
 * Holds the signed-in account's id, name, login type and avatar URL as plain string properties
 * with no change notification, and all four start as null until they are assigned.
 */
using System.Windows;
using System.Windows.Controls;
namespace MireRa.DrawingBoard.Model.NetAPIModel
{
    /// <summary>
    /// 功能：登录账户信息
    /// </summary>
    public class UserLoginModel
    {
        /// <summary>
        /// 账户id
        /// </summary>
        private string personid;

        public string Personid
        {
            get { return personid; }
            set { personid = value; }
        }
        /// <summary>
        /// 账户名
        /// </summary>
        private string username;

        public string Username
        {
            get { return username; }
            set { username = value; }
        }
        /// <summary>
        /// 账户类型:0:账户，1:qq;2:微信
        /// </summary>
        private string logotype;

        /// <summary>
        /// LogoType is text, so its codes compare as strings: "1" matches, while an int 1 would
        /// need converting first.
        /// </summary>
        public string LogoType
        {
            get { return logotype; }
            set { logotype = value; }
        }
        /// <summary>
        /// 账户头像
        /// </summary>
        private string logourl;

        public string LogoUrl
        {
            get { return logourl; }
            set { logourl = value; }
        }
    }
}
