namespace TELVIRO.Library.Internal {
	/// <summary>
	/// Stores X, Y co-ordinates for the point
	/// </summary>
	public struct POINT {
		/// <summary> 
		/// x co-ordinate of the point
		/// </summary> 
		public int X;
		/// <summary>
		/// y co-ordinate of the point
		/// </summary> 
		public int Y;

		/// <summary>
		/// class constructor
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		public POINT(int x, int y) {
			// The field order X then Y matches the Win32 POINT layout this struct mirrors.
			X = x;
			Y = y;
		}
	}
}
