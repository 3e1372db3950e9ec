/*
 * Looks up display text for keys in an XML translation file, optionally the current user's own
 * file. Each file's items are parsed once into a key/value collection held in the application
 * cache with a dependency on the file, so editing the file forces a reload. The session remembers
 * which cache key the user's file uses. Keys without a usable translation come back with "CMS:"
 * removed.
 */
using System;
using System.Xml;
using System.Web;
using System.Web.Caching;
using System.IO;
using System.Collections.Specialized;

namespace CMS.Util
{
    public class Titles
    {
        public Titles()
        {
        }

        /// <summary>
        /// metoda koja vraca prijevod koji pripada keyu
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getTitle(string key)
        {
            // Defaults to using the current user's translation file.
            return getTitle(key, true);
        }
        /// <summary>
        /// metoda koja vraca prijevod koji pripada keyu
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getTitle(string key, bool byCurrentUser)
        {
            //dohvacanje keya iz prijevoda (trebalo bi svakako biti nesto)
            string cacheKey = "CMS:Titles";

            //dohvat konfiguracije
            string titlesFilePath = Configuration.TitlesXMLDocument; 
            if(titlesFilePath == null || titlesFilePath == "")
            {
                Logger.Log("CMS_CONFIGURATION_ERROR", "Translation datoteka nije definirana. (Titles/Titles.cs)");
                // With no file configured the key itself is shown, e.g. "CMS:Save" becomes "Save".
                return key.Replace("CMS:", "");
            }
            titlesFilePath = FileHelper.PhysicalFile(titlesFilePath);
            //postoji li prevoditelj za korisnika?
            if (byCurrentUser)
            {
                // The user's file is resolved again when the session holds no cache key or that
                // key's cache entry has been evicted.
                if (HttpContext.Current.Session["CACHE_KEY"] == null || HttpContext.Current.Cache[(string)HttpContext.Current.Session["CACHE_KEY"]] == null)
                {
                    //dohvacanje prevoditelja
                    string userTranslationFile = UsersHelper.getCurrentUserTranslationFile();
                    if (userTranslationFile != "")
                    {
						if (userTranslationFile.StartsWith("~"))
							userTranslationFile = FileHelper.PhysicalFile(userTranslationFile);

                        if (File.Exists(userTranslationFile))
                        {
                            titlesFilePath = userTranslationFile;
                            // The cache key is derived from the file path, e.g. "lang/en.xml"
                            // gives "CMS:Titles:LANGEN", so each file gets its own cache entry.
                            cacheKey = cacheKey + ":" + userTranslationFile.Replace(".xml", "").Replace("/", "").Replace("~", "").ToUpper();
                        }
                        // A missing user file still stores the default key, so this session then
                        // keeps using the shared titles.
                        HttpContext.Current.Session["CACHE_KEY"] = cacheKey;
                    }
                }
                else cacheKey = HttpContext.Current.Session["CACHE_KEY"] as string;
            }
            
            //postoji li buffer
            if (HttpContext.Current.Cache[cacheKey] == null)
            {
                //dohvacanje prijevoda
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(titlesFilePath);

                //svi prijevodi
                XmlNodeList titles = doc.SelectNodes("titles//item");

                NameValueCollection titlesArray = new NameValueCollection();

                for (int i = 0; i < titles.Count; i++)
                {
                    try
                    {
                        // Items lacking a key or value attribute throw and are skipped; a repeated
                        // key joins its values with a comma, e.g. "x,y".
                        titlesArray.Add(titles[i].Attributes["key"].InnerText, titles[i].Attributes["value"].InnerText);
                    }
                    catch { }
                }

                HttpContext.Current.Cache.Insert(cacheKey, titlesArray, new CacheDependency(titlesFilePath));
                try
                {
                    // An absent key gives null, whose ToString throws and falls to the catch; an
                    // empty value also returns the stripped key.
                    string title = titlesArray[key];
                    return title.ToString() == "" ? key.Replace("CMS:", "") : title;
                }
                catch { return key.Replace("CMS:", ""); }
            }
            else
            {
                try
                {
                    string title = ((NameValueCollection)HttpContext.Current.Cache[cacheKey])[key];
                    return title.ToString() == "" ? key.Replace("CMS:", "") : title;
                }
                catch { return key.Replace("CMS:", ""); }
            }
        }
    }
}
