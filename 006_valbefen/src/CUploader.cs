/*
 * Sends a byte array to the home server's save path as a raw HTTP POST over a plain TCP
 * connection. run connects synchronously, then writes a request line, an empty header block and
 * the data in one asynchronous write. onComplete ends the write and closes the connection without
 * reading any reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using hs_client_framework;

namespace valbefen
{
    class CUploader
    {
        private TcpClient tcpClient;
        private NetworkStream tcpClientStream;
        private string myIp;
        private int myPort;
        private string mySessKey;

        /************************************
         * 
         **********************************/
        public CUploader(string _ip, int _port, string _sessKey)
        {
            myIp = _ip;
            myPort = _port;
            mySessKey = _sessKey;
        }
        /***************************************
         * 
         *************************************/
        public void run( string _fileName, byte [] _daten)
        {
            try
            {
                tcpClient = new TcpClient();
                tcpClient.Connect(myIp, myPort);
                tcpClientStream = tcpClient.GetStream();
                // Example: file a.xml gives "POST /quad/save/a.xml?<session key> HTTP/1.1"
                // followed by the empty line that ends the headers; the file name goes in
                // unescaped.
                string head = "POST /quad/save/" + _fileName + "?" + mySessKey + " HTTP/1.1\r\n\r\n";
                byte[] buffer = Encoding.ASCII.GetBytes(head);
                // Header and data go into one buffer, so a single BeginWrite sends both.
                byte[] all = new byte[buffer.Length + _daten.Length];
                buffer.CopyTo(all, 0);
                _daten.CopyTo(all, buffer.Length);
                tcpClientStream.BeginWrite(all, 0, all.Length, new AsyncCallback(onComplete), null);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
        /*****************************
        * 
        *************************/
        private void onComplete(IAsyncResult ar)
        {
            try
            {
                // EndWrite surfaces any write error, which is logged; Close runs only after a
                // successful write.
                tcpClientStream.EndWrite(ar);
                tcpClient.Close();
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
