/*
 * Declares CTimer, an empty class with only a parameterless constructor.
 */
namespace Quadconverter.Datatypes
{
    class CTimer
    {
        public CTimer()
        {
        }
    }
}
