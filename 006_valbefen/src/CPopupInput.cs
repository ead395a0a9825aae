/*
 * Defines popup inputs that react to a click. The numeric input hides the popup canvas, opens the
 * shared CPopupNum editor seeded with the slot's current value, and on confirm writes the entered
 * number to the slot tag. Both callbacks receive the canvas back as _parent and show it again,
 * whether the edit was confirmed or aborted.
 */
using System.Xml;
using System.Windows;
using hs_client_framework;

namespace valbefen
{
    public abstract class CPopupInput
    {
        public abstract void onClick(CPopupCanvas _popupCanvas, CDeviceItem _deviceItem);
        public abstract void onTemplateData(XmlReader _xml);
    }

    public class CPopupInputNum : CPopupInput
    {
        private string mySlot;
        private CPopupNumData popupNumData;

        public override void onClick(CPopupCanvas _popupCanvas, CDeviceItem _deviceItem)
        {
            _popupCanvas.onHide();
            double val;
            val = _deviceItem.getSlotValue(mySlot);
            CPopupNum._item.show(_popupCanvas, _deviceItem, onValue, onAbort, val, popupNumData);
        }

        public override void onTemplateData(XmlReader _xml)
        {
            mySlot = _xml.GetAttribute("slot");
            popupNumData = new CPopupNumData();
            popupNumData.onTemplateData(_xml);
        }

        public void onValue(double _value, object _parent, CDeviceItem _deviceItem)
        {
            CTagItem tag;
            tag = _deviceItem.getSlotTag(mySlot);
            // A slot without a tag drops the value, but the canvas is still shown again.
            if (tag != null)
            {
                tag.setValue(_value);
            }
            (_parent as CPopupCanvas).onShow();
        }

        public void onAbort(object _parent, CDeviceItem _deviceItem)
        {
            (_parent as CPopupCanvas).onShow();
        }
    }
}
