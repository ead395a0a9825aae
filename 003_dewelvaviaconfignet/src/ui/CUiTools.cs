/*
 * Holds window and image helpers for the UI. BringAppToFront looks for a top-level window whose
 * caption is the application title formatted with a project's file name, then restores and
 * activates that window. Icons and Bitmaps are shared image lists that are created on first use.
 * ReadIcons refills both lists from a zip archive, sorting the entries by extension.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using System.Runtime.InteropServices;
using de.welvavia.config_lib;

namespace de.welvavia.config_net.ui
{
	internal class CUiTools
	{

		#region public functions

		private static ImageList _Icons;
		private static ImageList _Bitmaps;

		/// <summary>
		/// SetForegroundWindow
		/// </summary>
		/// <param name="hWnd"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);
		/// <summary>
		/// ShowWindowAsync
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="nCmdShow"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
		/// <summary>
		/// isIconic
		/// </summary>
		/// <param name="hWnd"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		static extern bool IsIconic(IntPtr hWnd);
		/// <summary>
		/// find window
		/// </summary>
		/// <param name="ZeroOnly"></param>
		/// <param name="lpWindowName"></param>
		/// <returns></returns>
		[DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
		static extern IntPtr FindWindowByCaption(IntPtr ZeroOnly, string lpWindowName);

		public static void BringAppToFront(string _project)
		{
			try
			{

				FileInfo fi = new FileInfo(_project);
				string sAppName;
				// FileInfo.Name keeps the extension but drops the folder, so the caption depends
				// only on the project's file name and not on its directory.
				sAppName = String.Format(CQCSystem.APP_TITLE, fi.Name);
				IntPtr WindowToFind = new IntPtr(0);
				// Passing a zero class name makes FindWindow match on the window caption alone.
				WindowToFind = FindWindowByCaption(WindowToFind, sAppName);
				if (!WindowToFind.Equals(IntPtr.Zero))
				{
					if (IsIconic(WindowToFind))
				   {
						// 9 is the Win32 restore command, so a minimized window is returned to its
						// normal size before it is activated.
						ShowWindowAsync(WindowToFind, 9);
					}
					SetForegroundWindow(WindowToFind);
				}
			}
			catch (Exception exc)
			{
				// Exceptions are logged and not rethrown, so a failing call never reaches the
				// caller.
				CLog.Error.Log(exc);
			}
		}

		public static ImageList Icons
		{
			get
			{
				if (_Icons == null)
				{
					_Icons = new ImageList();
				}
				return _Icons;		}
		}

		public static ImageList Bitmaps
		{
			get
			{
				if (_Bitmaps == null)
				{
					_Bitmaps = new ImageList();
				}
				return _Bitmaps;
			}
		}

		public static void ReadIcons(string _path)
		{
			// Both lists are emptied first, so a missing archive leaves them empty rather than
			// holding images from an earlier call.
			Icons.Images.Clear();
			Bitmaps.Images.Clear();

			if (File.Exists(_path) == false)
				return;

			ZipFile zipFile = new ZipFile(_path);
			byte[] bufferData = new byte[10000];
			int Size;
			MemoryStream tmpStream = null;
			Bitmap img;
			InflaterInputStream zipStream;

			foreach (ZipEntry zipEntry in zipFile)
			{
				if (zipEntry.IsFile)
				{
					zipStream = (InflaterInputStream)zipFile.GetInputStream(zipEntry);
					if (zipStream != null)
					{
						tmpStream = new MemoryStream();
						// Copies the entry in 10000-byte chunks until Read returns 0, which leaves
						// the whole decompressed file in memory.
						Size = zipStream.Read(bufferData, 0, bufferData.Length);
						while (Size > 0)
						{
							tmpStream.Write(bufferData, 0, Size);
							Size = zipStream.Read(bufferData, 0, bufferData.Length);
						}

						img = new Bitmap(tmpStream, true);

						// The extension test ignores case, and each image is keyed by its full
						// entry name within the archive. Entries with any other extension are
						// decoded but not stored.
						if (zipEntry.Name.ToLower().EndsWith(".bmp"))
						{
							Bitmaps.Images.Add(zipEntry.Name, img);
						}
						else if (zipEntry.Name.ToLower().EndsWith(".ico"))
						{
							Icons.Images.Add(zipEntry.Name, img);
						}

						zipStream.Close();
						tmpStream.Close();
					}
				}
			}

			zipFile.Close();
		}

	}
	#endregion
}
