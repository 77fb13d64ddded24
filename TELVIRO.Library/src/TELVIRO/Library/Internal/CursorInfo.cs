using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace TELVIRO.Library.Internal {
	/// <summary>
	/// CursorInfo structure used by GetCursorInfo method in user32.dll
	/// </summary>
	public struct CursorInfo {
		public uint size;
		public uint flags;
		public IntPtr handle;
		public Point point;

		/// <summary>
		/// Instantiates and initializes a struct; Same as initializing object and setting size
		/// </summary>
		/// <returns></returns>
		public static CursorInfo New() {
			CursorInfo info = new CursorInfo();
			// GetCursorInfo reads this size field, so it must hold the struct's marshalled size
			// before the call; a default-constructed struct carries zero.
			info.size = (uint)(Marshal.SizeOf(info));
			return info;
		}
	}
}
