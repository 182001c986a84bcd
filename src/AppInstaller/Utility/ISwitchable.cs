/*
 * Declares an interface whose implementers receive an untyped state object to apply.
 */
namespace AppInstaller.Utility
{
    interface ISwitchable
    {
        void UtilizeState(object state);
    }
}
