using System;
using System.Xml;

namespace hs_client_framework
{
    /// <summary>
    /// Paged list of a quad. It keeps the default list design (element quad_liste_full) that the
    /// client hands in with the quad design.
    /// </summary>
    public class CQuadListe
    {
        private static CQuadListeData defaultData;

        /// <summary>
        /// The reader must be on the list element; it is left on that element's end tag.
        /// </summary>
        public static void loadListeDataDefault(XmlReader _xml)
        {
            try
            {
                defaultData = new CQuadListeData();
                defaultData.onDesignData(_xml);
            }
            catch (Exception e)
            {
                CLog.logError(e.ToString());
            }
        }
    }
}
