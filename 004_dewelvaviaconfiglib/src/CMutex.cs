using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace de.welvavia.config_lib {
    /// <summary>
    /// Guards a file against use by two instances through a named system mutex. Only one mutex is
    /// held per process at a time.
    /// </summary>
    public class CMutex {
		
		#region MEMBER
		
		private static object _lockObj = new object();
		private static Mutex _mutex = null;
		
		#endregion
		
		#region MEMBER FUNCTIONS
		
		/// <summary>
		/// Hashes the path in upper case so that paths differing only in letter case share one key.
		/// Example: "c:\a.qc" and "C:\A.QC" give the same key.
		/// </summary>
		public static string CreateKey(string _Tag, string _file) {
			return "[QC" + _Tag + "!MUTEX!" + getMd5Hash(_file.ToUpper()).ToUpper() + "]";
		}
		
		public static bool Exist(string _key) {
		    try {
		        // The opened handle is never closed; only the fact that the mutex exists is used.
		        Mutex.OpenExisting(_key);
		        return true;
		    } catch (WaitHandleCannotBeOpenedException) {
		        return false;
		    }
		    catch (Exception ex) {
				CLog.Error.LogFile(ex.Message);
		        return false;
		    }
		}
		
		/// <summary>
		/// Returns true only when this call created the mutex. An existing mutex of the same name
		/// gives false; its handle is closed, and the held mutex stays held.
		/// </summary>
		public static bool Create(string _key) {
		    bool createdNew = false;
		    try {
		        Mutex mutex = new Mutex(true, _key, out createdNew);
		        if(createdNew) {
		        	// initiallyOwned: the creating thread owns it once, as often as Free releases it
		        	_mutex = mutex;
		        	return true;
        		}
		        mutex.Close();
		    }
		    catch(Exception ex) {
		    	CLog.Error.Log("#error.project.lock", ex);
		        _mutex = null;
		    }
		    return false;
		}
		
		/// <summary>
		/// Must run on the thread that called Create, otherwise ReleaseMutex throws.
		/// </summary>
		public static void Free() {
			if(_mutex != null) {
				_mutex.ReleaseMutex();
				_mutex.Close();
				_mutex = null;
			}
		}
		#endregion
		
		#region PRIVATE HELPERS
		
		private static string getMd5Hash(string input) {
		    MD5 md5Hash = MD5.Create();
		
		    // Convert the input string to a byte array and compute the hash.
		    byte[] data = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));
		
		    // Create a new Stringbuilder to collect the bytes
		    // and create a string.
		    StringBuilder sBuilder = new StringBuilder();
		
		    // Loop through each byte of the hashed data 
		    // and format each one as a hexadecimal string.
		    for (int i = 0; i < data.Length; i++)
		    {
		        sBuilder.Append(data[i].ToString("x2"));
		    }
		
		    // Return the hexadecimal string.
		    return sBuilder.ToString();
		} 
		
		#endregion

    }
}
