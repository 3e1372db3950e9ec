/*
 * Declares a generic delegate that produces a default value of T.
 */
namespace CMS.Util.Helper
{
    public delegate T CreateDefault<T>();

}
