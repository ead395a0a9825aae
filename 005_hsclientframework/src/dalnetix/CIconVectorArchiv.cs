/*
 * Supplies icon canvases by name from zip archives that are searched in the order they were added.
 * The bytes of each file are cached in memory after the first read. Built canvases go into a
 * per-name depot when released and are reused before any new XAML is parsed. The counters are only
 * incremented here and are never read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace hs_client_framework
{
	internal class CIconVectorArchiv
	{
		private List<ZipFile> zipList;
		private Dictionary<string, MemoryStream> cache;
		private Dictionary<string, List<Canvas>> depot;
		private int cntCreate;
		private int cntCreateNull;
		private int cntDepotGet;
		private int cntDepotReturn;
		/// <summary>
		/// Number of pooled canvases across all names.
		/// </summary>
		private int cntDepotSize;
		private int cntDepotListen;
		private int infoCounter;
		private string archName = "";

		internal CIconVectorArchiv ()
		{
			zipList = new List<ZipFile> ();
			cache = new Dictionary<string, MemoryStream> ();
			depot = new Dictionary<string, List<Canvas>> ();
		}

		internal void addArchiv (Stream _archData)
		{
			try{
				ZipFile archiv = new ZipFile(_archData);
				zipList.Add (archiv);
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
		}

		internal void addArchiv (string _archFile)
		{
			try{
				ZipFile archiv = new ZipFile(_archFile);
				zipList.Add (archiv);
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
		}

		internal Canvas getDepotIcon (string _iconName)
		{
			Canvas res = null;
			try{
				cntDepotGet++;
				// The front of the per-name list is reused; an absent or empty list causes a fresh
				// parse.
				if (depot.ContainsKey (_iconName)) {
					List<Canvas> list = depot [_iconName];
					if (list.Count > 0) {
						res = list [0];
						list.RemoveAt (0);
						cntDepotSize--;
					} else {
						// no free icon found
						res = buildIcon (_iconName);
					}
				} else {
					// no list found
					res = buildIcon (_iconName);
				}
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
			return res;
		}

		internal void returnDepotIcon (string _iconName, Canvas _icoCanvas)
		{
			try{
				// remove old transformation
				_icoCanvas.RenderTransform = null;
				// The canvas is only pooled here and is not detached from its parent, so callers
				// remove it from their Children first.
				cntDepotReturn++;
				cntDepotSize++;
				if (depot.ContainsKey (_iconName)) {
					List<Canvas> list = depot [_iconName];
					list.Add (_icoCanvas);
				} else {
					List<Canvas> list = new List<Canvas> ();
					list.Add (_icoCanvas);
					depot [_iconName] = list;
					cntDepotListen++;
				}
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
		}

		/// <summary>
		/// A missing name falls back to "dummy.xaml". If that is missing too, XmlReader.Create gets
		/// null, throws, and the error is logged, so the result is null. Each call parses anew and
		/// yields a separate canvas.
		/// </summary>
		private Canvas buildIcon (string _iconName)
		{
			Canvas res = null;
			try {
				// Filestream holen
				Stream strIcon = getIcon (_iconName);

				if( strIcon == null )
					strIcon = getIcon("dummy.xaml");
					
				// Icon erzeugen
				XmlReader theIconReader = XmlReader.Create(strIcon);
				res = (Canvas)XamlReader.Load(theIconReader);
			}catch(Exception e){
				CLog.logError (_iconName + " " + e.ToString());
			}
			return res;
		}

		/// <summary>
		/// Repeated calls for one name return the same cached MemoryStream, rewound to the start,
		/// so it must be read before the next request for that name. Entries match ignoring case,
		/// the first matching archive wins, and copying runs in 10000-byte chunks. Null is
		/// returned, and counted, when no archive has the entry.
		/// </summary>
		internal Stream getIcon (string _iconName)
		{
			try {
				cntCreate++;
				MemoryStream strRes = null;
				if (cache.ContainsKey (_iconName)) {
					strRes = cache [_iconName];
					strRes.Seek (0, System.IO.SeekOrigin.Begin);
					return strRes;
				}else{
					ZipFile archiv = null;
					int idx = 0;
					foreach (ZipFile a in zipList) {
						idx = a.FindEntry (_iconName, true);
						if (idx >= 0) {
							archiv = a;
							break;
						}
					}
					if (archiv != null) {
						Stream strIn = archiv.GetInputStream (idx);
						strRes = new MemoryStream ();
						byte[] rdb = new byte[10000];
						int len = strIn.Read(rdb,0,10000);
						while( len > 0 ){
							strRes.Write(rdb,0,len);
							len = strIn.Read (rdb,0,10000);
						}
						cache [_iconName] = strRes;
						strRes.Seek (0, System.IO.SeekOrigin.Begin);
						return strRes;
					}
				}
			}catch(Exception e){
				CLog.logError (e.ToString());
			}
			cntCreateNull++;
			return null;
		}
	}
}
