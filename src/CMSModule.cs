/*
 * User control base carrying a public name/value collection of module parameters.
 */
using System.Collections.Specialized;

namespace CMS.Util
{
	public class CMSModule : System.Web.UI.UserControl
	{
		public CMSModule()
		{
		}

        public NameValueCollection ModuleParameters;
	}
}
