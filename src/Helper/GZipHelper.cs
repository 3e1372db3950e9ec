/*
 * An empty class, internal to its assembly, with no members.
 */
using System.IO.Compression;

namespace CMS.Util.Helper
{
    class GZipHelper
    {
    }
}
