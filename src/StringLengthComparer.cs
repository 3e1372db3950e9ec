/*
 * Orders strings longest first when sorting; equal lengths compare as 0, leaving their order to
 * the sort.
 */
using System.Collections;

namespace CMS.Util
{
    public class StringLengthComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            string a = (string)x;
            string b = (string)y;
            if (a.Length == b.Length)
                return 0;
            if (a.Length > b.Length)
                return -1;
            return 1;
        }
    }
}
