using hs_client_framework;

namespace valbefen
{
    /// <summary>
    /// Key codes that popups give their click areas and get back in onKeyDown. Escape is the
    /// framework's abort key; the five URL confirm keys of the browser edit are consecutive.
    /// </summary>
    public enum KeyInterpreter
    {
        KEY_SYS_ESC = CPopupClickArea.except_esc,
        KEY_BROWSER_URL_OK_1 = 11,
        KEY_BROWSER_URL_OK_2,
        KEY_BROWSER_URL_OK_3,
        KEY_BROWSER_URL_OK_4,
        KEY_BROWSER_URL_OK_5
    }
}
