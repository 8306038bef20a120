/*
 * Declares SignCheck, an internal class with only an empty constructor.
 */
using libInterface;

namespace SydaTix
{
    class SignCheck
    {
        public SignCheck()
        {}
    }
}
