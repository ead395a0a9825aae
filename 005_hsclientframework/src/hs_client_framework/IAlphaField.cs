/*
 * Declares how a keyboard feeds an input field, and how that field reports navigation commands and
 * value changes to its container.
 */
namespace hs_client_framework
{
    public interface IAlphaField
    {
        void onKeyboardCmd(int _cmd);
        void onKeyboardChar(string _char);
        bool _focus { get; set; }
    }

    public interface IAlphaFieldContainer
    {
        void onKeyboardCmd(int _cmd, int _key);
        void onValueChanged();
    }
}
