/*
 * Holds the settings of the website matching the request's host, read from an XML file named in
 * the web configuration. One instance per host lives in a static table. The static Settings
 * property builds a new one when none exists or the host's cache marker is gone, and the loader
 * puts the marker back with a dependency on the file. Most instance properties read through
 * Settings, so they report the current request host's values whatever instance they are called on.
 */
using System;
using System.Xml;
using System.Web;
using System.Collections;

namespace CMS.Util
{
	public class WebsiteSettings
	{
		/// <summary>
		/// Maps host name to its instance; entries are written only while holding syncRoot.
		/// </summary>
		private static Hashtable settingsByHost = new Hashtable();
        private static object syncRoot = new Object();
		public bool UrlRewriting
		{
			get { return Settings._urlRewriting; }
		}
		public string YesValue
		{
			get { return Settings._yesValue; }
		}
		public string UploadedImagePath
		{
			get { return Settings._uploadedImagePath; }
		}
		public string WebTitlesFile
		{
			get { return Settings._webTitlesFile; }
		}
		public string SearchIndexDir
		{
			get { return Settings._searchIndexDir; }
		}
		public string WebsiteTitleImage
		{
			get { return Settings._websiteTitleImage; }
		}
		public string HomePage
		{
			get { return Settings._homePage; }
		}
		public string NoValue
		{
			get { return Settings._noValue; }
		}
		public string WebsiteName
		{
			get { return Settings._websiteName; }
		}
		public string SearchButton
		{
			get { return Settings._searchButton; }
		}
		public string StartingCMSStructure
		{
			get { return Settings._startingCMSStructure; }
		}
        public int StartingCMSStructureID
        {
            get { return Settings._startingCMSStructureID; }
        }
		public int WebsiteId
		{
			get { return Settings._websiteId; }
		}
		public int LanguageId
		{
			get { return Settings._languageId; }
		}
		public int[] LanguageIds
		{
			get { return Settings._languageIds; }
		}
		public int[] MainMenuWidths
		{
			get { return Settings._mainMenuWidths; }
		}
		public int CacheDuration
		{
			// Unlike most properties this one uses this instance's own field, and the setter
			// writes only there; a reload builds a new instance with the default 0.
			get { return _cacheDuration; }
			set { _cacheDuration = value; }
		}
		public int WebImageCategoryId
		{
			get { return _webImageCategoryId; }
		}
		/// <summary>
		/// String settings default to empty, so an absent setting reads as "" rather than null; the
		/// int arrays stay null unless their setting is present.
		/// </summary>
		private string _yesValue = "";
		private string _noValue = "";
		private string _websiteName = "";
		private string _websiteTitleImage = "";
		private string _homePage = "";
		private string _startingCMSStructure = "";
		private string _searchButton = "";
		private string _searchIndexDir = "";
		private string _webTitlesFile = "";
		private string _uploadedImagePath = "";
		
		private int _websiteId;
		private int _languageId;
		private int[] _languageIds;
		private int[] _mainMenuWidths;
		private int _cacheDuration;
		private bool _urlRewriting;
		private int _webImageCategoryId;
        private int _startingCMSStructureID;

        public static int	KeyFeaturesGroupId = 29;
		public static int	ComponentsRelationType = 6;
        public static int NativeLanguageId = 4;

		private static string CACHE_KEY = "Zalnodor:WebsiteSettings:Cache";
		
		public WebsiteSettings()
		{
			//load web settings from file
			WebConfig config = new WebConfig("CMS/Postavke");
			string settingsFile = config["SettingsXMLDocument"];
			// A "~" path is mapped to a physical one, which both XmlDocument.Load and the file
			// dependency then receive.
			if (settingsFile.StartsWith("~"))
				settingsFile = HttpContext.Current.Server.MapPath(settingsFile);
			loadWebsiteSettings(settingsFile);
		}

		public static WebsiteSettings Settings
		{
			get {
				string host = HttpContext.Current.Request.Url.Host;
				WebsiteSettings settings = (WebsiteSettings)settingsByHost[host];
				// Cheap check without the lock; the lock and the second check keep concurrent
				// first requests for a host from building several instances, and CacheExpired is
				// read again because another thread may just have reloaded.
				if (settings == null || CacheExpired)
				{
                    lock (syncRoot)
                    {
                        settings = (WebsiteSettings)settingsByHost[host];
                        if (settings == null || CacheExpired)
                            settingsByHost[host] = settings = new WebsiteSettings();
                    }
				}
				return settings;
				}
		}

        static bool CacheExpired
        {
            get
            {
                // The marker is missing before the first load for this host and after the cache
                // drops it, including when the settings file changes.
                if (HttpContext.Current.Cache[CACHE_KEY + HttpContext.Current.Request.Url.Host] == null)
                    return true;
                return false;
            }
        }

        private void loadWebsiteSettings(string settingsXMLDocument)
		{
			try 
			{
				//get node
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(settingsXMLDocument);

				XmlNodeList websites = doc.SelectNodes("websites//website");
				
				for (int i = 0; i < websites.Count; i++)
				{
					XmlNode website = websites[i];
					//load web settings
					string host = website.Attributes["host"].InnerText;
					// A website element without a host attribute throws on the line above and ends
					// the whole load through the outer catch. A host list such as "a;b" splits
					// into two names.
					ArrayList hosts = new ArrayList();
					if (host.IndexOf(';')>-1)
					{
						string[] _hosts = host.Split(';');
						for (int hi = 0; hi < _hosts.Length; hi++)
							hosts.Add(_hosts[hi]);
					}
					else
						hosts.Add(host);

					// Names are compared exactly with the request host; when several website
					// elements match, later values overwrite earlier ones.
					if (hosts.Contains(HttpContext.Current.Request.Url.Host)) //ok, we are on the right website
					{
						XmlNodeList settings = website.SelectNodes("setting");
						
						for (int s = 0; s < settings.Count; s++)
						{
							try
							{
								// A missing attribute or an unparsable number skips only this
								// setting; names matching no case are ignored.
								string key = settings[s].Attributes["name"].InnerText;
								string value = settings[s].Attributes["value"].InnerText;

								switch(key)
								{
									case "WebsiteId":
										_websiteId = int.Parse(value);
										break;
									case "Name":
										_websiteName = value;
										break;
									case "LanguageId":
										// A comma list such as "1,2" is split into LanguageIds and
										// its first entry becomes LanguageId; a single value
										// leaves LanguageIds as an empty array.
										if (value.IndexOf(',')>-1)
										{
											_languageIds = StringHelper.ParseSplitted(value, ',');
											_languageId = _languageIds[0];
										}
										else
										{
											_languageId = int.Parse(value);
											_languageIds = new int[0];
										}
										break;
									case "StartingCMSStructure":
										_startingCMSStructure = value;
										break;
                                    case "StartingCMSStructureID":
                                        _startingCMSStructureID = Prepare.ForDb_int( value );
                                        break;
									case "YesValue":
										_yesValue = value;
										break;
									case "NoValue":
										_noValue = value;
										break;
									case "homePage":
										_homePage = value;
										break;
									case "SearchButton":
										_searchButton = value;
										break;
									case "titleImage":
										_websiteTitleImage = value;
										break;
									case "uploadedImagePath":
										_uploadedImagePath = value;
										break;
									case "searchIndexDir":
										_searchIndexDir = value;
										break;
									case "webTitlesFile":
										_webTitlesFile = value;
										break;
									case "MainMenuWidths":
										_mainMenuWidths = StringHelper.ParseSplitted(value, ',');
										break;     
									case "UrlRewriting":
										try 
										{
											// An invalid value keeps the earlier value, false by
											// default.
											_urlRewriting = bool.Parse(value);
										}
										catch 
										{
											//nema url rewritinga
										}
										break;     
								}
							}
							catch 
							{
								//not all settings are mandatory
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Load failures are logged, not thrown, and the marker below is still inserted, so
				// a failed load is retried only after the file changes or the entry leaves the
				// cache.
				Logger.PublishException(ex);
			}
			HttpContext.Current.Cache.Insert(CACHE_KEY + HttpContext.Current.Request.Url.Host, true, new System.Web.Caching.CacheDependency(settingsXMLDocument));
		}
	}
}
