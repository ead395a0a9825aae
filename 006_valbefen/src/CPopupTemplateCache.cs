/*
 * Hosts a template blueprint drawn for one device at 0,0 and keeps it current. run draws it and
 * subscribes to the device's value changes, each change redraws through update with the data that
 * draw returned, and onClose unsubscribes and clears it. run has to come before onClose, because
 * onClose uses the device and data that run stored.
 */
using System;
using System.Windows.Controls;

namespace valbefen
{
    public class CPopupTemplateCache : Canvas
    {
        private CTemplateStack myBluePrint;
        private object myData;
        private CDeviceItem myDeviceItem;

        public void run(CTemplateStack _bluePrint, int _width, int _height, CDeviceItem _deviceItem)
        {
            try
            {
                Width = _width;
                Height = _height;
                SetValue(Canvas.LeftProperty, double.Parse("0"));
                SetValue(Canvas.TopProperty, double.Parse("0"));
                myBluePrint = _bluePrint;
                myDeviceItem = _deviceItem;
                myData = myBluePrint.draw(this, myDeviceItem);
                // Subscribing after draw means update always receives the data object that draw
                // produced.
                myDeviceItem.registerValueChanged(onValueChanged);
            }
            catch (System.Exception e)
            {
                hs_client_framework.CLog.logError(e.ToString());
            }
        }

        public void onValueChanged()
        {
            // After onClose the blueprint is null, so a late notification does nothing.
            if (myBluePrint != null)
            {
                myBluePrint.update(this, myDeviceItem, myData);
            }
        }

        public void onClose()
        {
            try
            {
                myDeviceItem.unregisterValueChanged(onValueChanged);
                myBluePrint.clear(myData);
                myBluePrint = null;
                myDeviceItem = null;
                myData = null;
            }
            catch (System.Exception e)
            {
                hs_client_framework.CLog.logError(e.ToString());
            }
        }
    }
}
