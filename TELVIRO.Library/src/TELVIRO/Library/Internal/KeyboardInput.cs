/*
 * A sequential-layout keyboard-input struct whose five fields keep their declared order when
 * marshalled to native code.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace TELVIRO.Library.Internal
{
    /// <summary>
    /// Keyboard input structure
    /// </summary>
    # pragma warning disable 0169
    # pragma warning disable 0649


    [StructLayout(LayoutKind.Sequential)]
    public partial struct KeyboardInput
    {
        private short wVk;

        private short wScan;

        private KeyFlags dwFlags;

        private int time;

        /// <summary>
        /// IntPtr is 4 bytes in a 32-bit process and 8 in a 64-bit one, so the struct's size
        /// depends on the process.
        /// </summary>
        private IntPtr dwExtraInfo;

        [System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
        private KeyboardInput(short wVk, KeyFlags dwFlags, IntPtr dwExtraInfo)
            : this()
        {
        }
    }
}
