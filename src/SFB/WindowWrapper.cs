using System.Windows.Forms;

namespace SFB
{
	// Wrapper class for Windows handle
	public class WindowWrapper : IWin32Window
	{
		/// <summary>
		/// Lets a raw window handle act as a Windows Forms owner.
		/// </summary>
		private nint _hwnd;
		public WindowWrapper (nint handle)
		{
			this._hwnd = handle;
		}
		public nint Handle
		{
			get { return this._hwnd; }
		}
	} // CLASS
} // NS
