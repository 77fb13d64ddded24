using System;

namespace TELVIRO.Library.Internal {
	/// <summary>
	/// structure containing information about simulated mouse event
	/// </summary>
	public struct MouseInput {
        /// <summary>
        /// Specifies the absolute position of the mouse
		/// </summary>
        private int dx;
		
		/// <summary>
		/// Specifies the absolute position of the mouse
		/// </summary>
		private int dy;

		/// <summary>
		/// extra mouse data
		/// </summary>
		private int mouseData;

		/// <summary>
		/// mouse event type
		/// </summary>
		private int dwFlags;

		/// <summary>
		/// time stamp for the event
		/// </summary>
		private int time;

		/// <summary>
		/// Additional data obtained by calling the GetMessageEx function
		/// </summary>
		private IntPtr dwExtraInfo;

		/// <summary>
		/// class constructor
		/// </summary>
		/// <param name="dwFlags"></param>
		/// <param name="dwExtraInfo"></param>
		public MouseInput(int dwFlags,IntPtr dwExtraInfo) {
			// Zero position and mouse data; only dwFlags and dwExtraInfo are carried, which suits
			// events that do not move the pointer.
			dx = 0;
			dy = 0;
			mouseData = 0;
			this.dwFlags = dwFlags;
			time = 0;
            this.dwExtraInfo = dwExtraInfo;
        }

		/// <summary>
		/// class constructor
		/// </summary>
		/// <param name="dx"></param>
		/// <param name="dy"></param>
		/// <param name="dwFlags"></param>
		/// <param name="dwExtraInfo"></param>
		public MouseInput(int dx,int dy,int dwFlags,IntPtr dwExtraInfo) {
			this.dx = dx;
			this.dy = dy;
			mouseData = 0;
			this.dwFlags = dwFlags;
			// A time of 0 lets the system supply its own timestamp for the event.
			time = 0;
			this.dwExtraInfo = dwExtraInfo;
		}	
	}
}
