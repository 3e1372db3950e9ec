/*
 * Defines one shared read-only string, named for structure caching.
 */
using System;

namespace CMS.Util
{
    class CacheKey
    {

        public static readonly String StructureALL = "Cms:Util:Structure:All";
    }
}
