using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace XPTable.Win32
{
	#region SIZE structure
	/// <summary>
	/// Specifies a Height and Width value
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct SIZE
	{
		#region Constructor

		/// <summary>
		/// Initialises a new instance of the SIZE struct
		/// </summary>
		/// <param name="cx">The width value</param>
		/// <param name="cy">The height value</param>
		public SIZE(Int32 cx, Int32 cy)
		{
			// Sequential layout and the field order cx then cy must stay as they are so the struct
			// matches the Win32 SIZE it is passed as.
			this.cx = cx;
			this.cy = cy;
		}

		#endregion 

		#region Public methods

		/// <summary>
		/// Converts this SIZE instance to its equaivalent Size instance
		/// </summary>
		/// <param name="s">Size instance to convert to</param>
		/// <returns>Size instance equal to this instance</returns>
		public static SIZE FromSize(Size s)
		{
			// Plain field copy with no scaling, so negative or zero sizes go through unchanged in
			// both directions.
			return new SIZE(s.Width, s.Height);
		}

		/// <summary>
		/// Converts this Size instance to its equaivalent SIZE instance
		/// </summary>
		/// <param name="s">SIZE instance to convert from</param>
		/// <returns>SIZE instance equal to this instance</returns>
		public Size ToSize()
		{
			return new Size(cx, cy);
		}

		#endregion 
		
		#region Public fields

		/// <summary>
		/// The width of the area
		/// </summary>
		public Int32 cx;		
		/// <summary>
		/// The height of the area
		/// </summary>
		public Int32 cy;

		#endregion
	}
	#endregion
}
