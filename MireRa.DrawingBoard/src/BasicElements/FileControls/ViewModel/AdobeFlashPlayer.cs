/*
 * Subclasses the ActiveX Flash control so that right-button presses get a zero result and never
 * reach the control, and any exception raised while handling a message is logged instead of
 * rethrown.
 */
using AxShockwaveFlashObjects;
using MireRa.CommonUtils.Logger;
using System;
using WinForm = System.Windows.Forms;

namespace MireRa.DrawingBoard.BasicElements.FileControls.ViewModel {
    public class AdobeFlashPlayer : AxShockwaveFlash {
        /// <summary>
        /// 516 is 0x0204, the Windows right-button-down message.
        /// </summary>
        const int WM_RBUTTONDOWN = 516;

        protected override void WndProc(ref WinForm.Message m) {
            try {
                //禁止右键显示关于flash的菜单
                ScaleMode = 0;
                if (m.Msg == WM_RBUTTONDOWN) {
                    m.Result = new IntPtr(0);
                    return;
                }
                base.WndProc(ref m);
            }
            catch (System.Exception ex) {
                Log.Info("flash加载失败:" + ex.Message);
            }
        }
    }
}
