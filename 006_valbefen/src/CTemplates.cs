/*
 * Keeps one shared registry of templates by id, plus the timer panel template. readTemplateData
 * builds a CTemplateItem for every template element in a stream and stores it under its id, and
 * getTemplate looks one up. readSysTemplateDesign reads the timer panel from a design element, and
 * _panelUhr exposes it.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Controls;
using System.Collections.Generic;
using hs_client_framework;

namespace valbefen
{
    class CTemplates
    {
        private static CTemplates myItem;
        public static CTemplates _item
        {
            get
            {
                // Created lazily on first access and shared afterwards.
                if(myItem == null)
                {
                    myItem = new CTemplates();
                }
                return myItem;
            }
        }

        private Dictionary<string, CTemplateItem> dictTemplates;

        public CTemplates()
        {
            dictTemplates = new Dictionary<string, CTemplateItem>();
        }

        //Uhr
        private CTemplatePanelItem panelUhr;
        internal CTemplatePanelItem _panelUhr { get { return panelUhr; } }

        public CTemplateItem getTemplate(string _id)
        {
            try
            {
                // An unknown id gives null. A null id throws in ContainsKey, and the empty catch
                // turns that into null as well.
                if(dictTemplates.ContainsKey(_id))
                {
                    return dictTemplates[_id];
                }
            }
            catch { }
            return null;
        }

        public void readTemplateData(Stream _xmlStream)
        {
            try
            {
                XmlReader xml = XmlReader.Create(_xmlStream);
                xml.MoveToContent();
                while(xml.Read())
                {
                    if(xml.NodeType == XmlNodeType.Element)
                    {
                        string test;
                        test = xml.Name;
                        switch(test)
                        {
                            case "template":
                                string encoding;
                                encoding = xml.GetAttribute("encoding");
                                CTemplateItem newItem;
                                // Each item reads its own element through the shared reader before
                                // the loop continues.
                                newItem = new CTemplateItem(encoding);
                                newItem.onDesignData(xml);
                                // An item whose id is already present replaces the earlier one.
                                dictTemplates[newItem._id] = newItem;
                                break;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // An error ends reading, but templates stored before it are kept.
                CLog.logError(e.ToString());
            }
        }

        /// <summary>
        /// Expects the reader on the design element and reads its children up to its end tag; a
        /// repeated panel_timer replaces the earlier panel.
        /// </summary>
        public void readSysTemplateDesign(XmlReader _xml)
        {
            if(!_xml.IsEmptyElement)
            {
                string endName;
                endName = _xml.Name;
                while(_xml.Read())
                {
                    if(_xml.NodeType == XmlNodeType.EndElement && _xml.Name == endName)
                    {
                        break;
                    }
                    if(_xml.NodeType == XmlNodeType.Element)
                    {
                        switch(_xml.Name)
                        {
                            case "panel_timer":
                                panelUhr = new CTemplatePanelItem(null);
                                panelUhr.onTemplateData(_xml);
                                break;
                        }
                    }
                }
            }
        }
    }
}
