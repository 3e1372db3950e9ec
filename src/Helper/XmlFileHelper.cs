/*
 * Loads an XML file into a document, first mapping an application-relative "~" path to a physical
 * one.
 */
using System;
using System.Web;
using System.Xml;

namespace CMS.Util.Helper
{
    public class XmlFileHelper
    {
        public XmlFileHelper()
        {
        }

        /// <summary>
        /// slucaj mapiranja fileova kada virtualni path nije apsolutan
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static XmlDocument Open(string path)
        {
            XmlDocument xml = new XmlDocument();
            // With no resolver, external entities and DTDs named in the file are not fetched.
            xml.XmlResolver = null;
            if (path.StartsWith("~"))
                path = HttpContext.Current.Server.MapPath(path);
            // Any load failure, such as a missing file or malformed XML, yields null instead of
            // throwing.
            try
            {
                xml.Load(path);
                return xml;
            }
            catch { return null; }
        }
    }
}
