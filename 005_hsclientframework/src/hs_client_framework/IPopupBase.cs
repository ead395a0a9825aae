/*
 * Declares key-down and key-up hooks that receive a key code and a primary flag.
 */
using System.Windows;
using System.Windows.Controls;


namespace hs_client_framework
{
    public interface IPopupBase
    {
        void onKeyDown(int _key, bool _isPrimary);
        void onKeyUp(int _key, bool _isPrimary);
    }
}
