/*
 * Holds a MutualFuncModule with two flags, one for whether its window is open and one for whether
 * its network side is started. The properties are plain get/set wrappers with no checks or change
 * notification.
 */
using MireRa.Interface;
namespace MireRa.Core
{
    public class ModuleModel
    {
        private MutualFuncModule funcmodule;
        private bool isWinOpen;
        private bool isNetStart;
        public MutualFuncModule FuncModule
        {
            get { return funcmodule; }
            set
            {
                funcmodule = value;
            }
        }
        public bool IsWinOpen
        {
            get { return isWinOpen; }
            set
            {
                isWinOpen = value;
            }
        }
        public bool IsNetStart
        {
            get { return isNetStart; }
            set
            {
                isNetStart = value;
            }
        }


        /// <summary>
        /// Copies all three arguments straight into the fields; _name carries the MutualFuncModule
        /// value itself.
        /// </summary>
        public ModuleModel(MutualFuncModule _name, bool _isOpen, bool _isStart)
        {
            funcmodule = _name;
            isWinOpen = _isOpen;
            isNetStart = _isStart;
        }
    }
}
