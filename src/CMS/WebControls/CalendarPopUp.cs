using System.Web.UI;
using System.Security.Permissions;

namespace CMS.WebControls
{
	/// <summary>
	/// Calendar Theme options
	/// </summary>
	public enum CalendarTheme
	{
		/// <summary>
		/// Member order sets the underlying integer values, so inserting a member in the middle
		/// shifts every later value.
		/// </summary>
		aqua,
		blue,
		blue2,
		brown,
		green,
		win2k_1,
		win2k_2,
		win2k_cold_1,
		win2k_cold_2,
		system

	}

	/// <summary>
	/// Calendar Language Options
	/// </summary>
	public enum CalendarLanguage
	{
		af,
		br,  //Brazilian
		ca,
		da,
		de,
		du,
		el,
		en,
		es,
		fi,
		fr,
		hr,  //Croatian
		hu,  //Hungarian
		it,
		jp,  //Japanese
		ko,  //Korean
		lt,  //Lithuanian
		nl,  //Dutch
		no,  //Norwegian
		pl,  //Polish
		pt,  //Portuguese
		ro,
		ru,
		sl,  //Slovenian
		si,  //Slovenian
		sk,  //Slovakian
		sp,  //Spanish
		sv,
		tr,  //Turkish
		zh   //Chinese

	}
}
