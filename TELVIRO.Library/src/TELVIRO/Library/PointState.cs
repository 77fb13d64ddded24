/*
 * Three shorts, State then x then y, in sequential layout; with shorts aligned to 2 bytes, Pack 4
 * adds no padding, so the struct marshals as six bytes.
 */
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace TELVIRO.Library
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct PointState
	{
		public short State;

		public short x;

		public short y;
	}
}
