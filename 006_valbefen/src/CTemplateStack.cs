/*
 * Base contract for template elements: draw creates a per-device visual on a canvas and returns it
 * as an object, which the caller later passes back to update, onDown, onUp and clear.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;



namespace valbefen
{
    public abstract class CTemplateStack
    {
        protected CTemplateStack()
        {
        }


        public abstract object draw(Canvas _canvas, CDeviceItem _deviceItem);
        public abstract void onDown(object _data, int _sector);
        public abstract void onUp(object _data);

        public abstract void update(Canvas _canvas, CDeviceItem _deviceItem, object _data);
        public abstract void clear(object _data);
    }
}
