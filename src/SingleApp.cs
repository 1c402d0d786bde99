using System;
using System.Runtime.InteropServices;   //We need this tp import the SendMessage
using System.Windows.Forms;             //Used to run the main form
using System.Reflection;        //We need this to get the current Assembly
using System.IO;                //We need this to get the current Assambly name
using System.Threading;

namespace BelneTra
{
		/// <summary>
		/// Summary description for SingleApp.
		/// </summary>

	public class SingleApp {

		//We need this pinvoke code for when we are bringing SibgleApp to front.
		private const int SW_RESTORE = 9;	//Restores a minimized window
		[DllImport("user32.Dll")] private static extern int EnumWindows(EnumWinCallBack lpEnumFunc, int lParam);	//This is used to call the callback function
		[DllImport("User32.Dll")] private static extern void GetWindowText(int hWnd, System.Text.StringBuilder lpString, int nMaxCount);	//Gets the title of the window
		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(IntPtr hWnd);	//Brings the window to front
		[DllImport("user32.dll")] 
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);	//Used to determine the show styleof window to front
		private delegate bool EnumWinCallBack (int hwnd, int lParam);	//We need this to delegate a call the EnumWindows function to loop on all the applcations


		//Used to determine whether another instance of SingleApp is already running
		private static System.Threading.Mutex mutex;

	private static string sTitle;	//Used to pass the application title from Run Method to Callback Method
	private static IntPtr windowHandle;	//Stores the window handle of the window with the same title as us.



		/// <summary>
		/// EnumWindows callback: returning false stops the enumeration at the first window whose
		/// title equals sTitle; returning true moves on to the next window.
		/// </summary>
		private static bool EnumWindowCallBack(int hwnd, int lParam)
		{
			// The handle is kept in a static field, so after enumeration it holds the last window
			// inspected.
			windowHandle = (IntPtr)hwnd;	//Cast the window handle to IntPtr

			// Titles longer than 255 characters are cut off and so can never equal a longer form
			// title.
			System.Text.StringBuilder sbTitle = new System.Text.StringBuilder(256);	//String builder to hold the window title
			GetWindowText((int)windowHandle, sbTitle, sbTitle.Capacity);	//Invoke getWinxwosText tocall back info
			string sT = sbTitle.ToString();	//Convert string builder into a string
			if (sT == sTitle)	//See if the title matches ours
			{
				// Restore comes first because SetForegroundWindow alone leaves a minimized window
				// minimized.
				ShowWindow(windowHandle, SW_RESTORE);	//Restore the window to its original size before to bring to front
				//Bring our window to front
				SetForegroundWindow(windowHandle);
				return false;
			}
			else return true;
		}

        public SingleApp()
        {
        }

            /// <summary>
            /// Call this function on <code>Main</code> to start single instance running.
            /// </summary>
            /// <param name="frmMain">Main form</param>


		public static bool Run(Form frmMain)
		{
			return Run(frmMain, true);
		}

		public static bool Run(Form frmMain, bool BringToFront)
		{
			//Check if another process of this application is already running.
			if (IsAlreadyRunning())
			{
				//We finished, another instance is already running
				if (!BringToFront) return false;
				else
				{
					//We need to store the EnumWindowCallBack "param". This will contain our title
					sTitle=frmMain.Text;
					// Windows are matched by the exact text of frmMain, so the form's Text must be
					// set before Run. The form itself is never shown in this second instance.
					EnumWindows(new EnumWinCallBack(EnumWindowCallBack), 0);
					return false;
				}
			}
			else
			{
				// This blocks until the main form closes. The static field keeps the mutex
				// referenced for that whole time.
				Application.Run(frmMain);
				return true;
			}
		}

		/// <summary>
		/// This only checks: true means this is the first instance, and nothing is started.
		/// </summary>
		public static bool Run()
		{
			if(IsAlreadyRunning())
			{
				return false;
			}
			else
				return true;
		}

            /// <summary>
            /// Queries whether another instance of this application is already running.
            /// </summary>
            /// <returns>True if another instance is running.</returns>

            //Retruns true if current assembly is already running in a previous process
        public static bool IsAlreadyRunning()
        {
		
			//Find out assebly name
            string strLoc = Assembly.GetEntryAssembly().Location;
            FileSystemInfo fileInfo = new FileInfo(strLoc);
			// Only the file name is used as the mutex name. Copies with the same exe name in
			// different folders count as one application; a renamed exe does not.
			string sExeName = fileInfo.Name;

			// Make sure doesn't execute this assembly if it is already running
			// This only allows to open Our.exe once time
			// with no variation on path, and names
			mutex = new Mutex(true, sExeName);

            // The mutex is created already owned, so in the first process WaitOne(0) succeeds at
            // once. A later process gets false immediately without waiting.
            if (mutex.WaitOne(0,false))
            {
				
				//Started for 1st time
                return false;
            }
            else
            {
                // Currently running
                return true;
            }
        }
    }
}
