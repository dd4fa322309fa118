/*
 * Builds complete HTML pages that show an error or an informational message in the application's
 * window style. Both methods concatenate the same layout: a centered 400-pixel table using
 * SqlEntManager.css classes, with a close image in the header. They differ only in icon, title and
 * body. The pages in this program write the returned string to the Response and then end it, so
 * this markup is all the browser gets.
 */
namespace SqlEntManager
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI;

	/// <summary>
	///		Summary description for MsgHandlers.
	/// </summary>
	public class MsgHandlers
	{
		public MsgHandlers()
		{
		}
		
		/// <summary>
		/// Puts the HTML-encoded exception message in a heading, followed by the exception's
		/// Source.
		/// </summary>
		public static string DisplayError(Exception ex)
		{
			string strHTML = "<html>";
			strHTML += "<head>";
			strHTML += "<LINK href=\"SqlEntManager.css\" type=\"text/css\" rel=\"stylesheet\">";
			strHTML += "</head>";
			strHTML += "<body>";
			strHTML += "<table width=\"100%\" height=\"90%\">";
			strHTML += "<tr><td valign=\"middle\">";
			strHTML += "<center>";
			strHTML += "<table class=\"TableStyle\" cellpadding=\"0\" cellspacing=\"0\" width=\"400\">";
			strHTML += "<tr><td class=\"WindowHeader\">";
			// The close link goes back one history entry; the mouse handlers swap the CloseImage
			// source between close.gif and close_over.gif.
			strHTML += "<a href=\"javascript:history.back();\" ONMOUSEOUT=\"document['CloseImage'].src = 'images/close.gif';\" ONMOUSEOVER=\"document['CloseImage'].src = 'images/close_over.gif';\">";
			strHTML += "<img src=\"images/close.gif\" align=\"right\" border=\"0\" name=\"CloseImage\"></a>";
			strHTML += "&nbsp;SQL Server Error";
			strHTML += "</td></tr>";
			strHTML += "<tr><td class=\"TableHeader\" align=\"center\">";
			strHTML += "<table cellpadding=\"10\" class=\"MainStyle\"><tr><Td align=\"center\">";
			strHTML += "<img src=\"images/IconCritical.gif\" align=\"left\">";
			strHTML += "<h2>" + HttpUtility.HtmlEncode(ex.Message) + "</h2><br>";
			// This error code is the exception object's hash code rather than a server error
			// number, so it differs between occurrences of the same failure.
			strHTML += "Error Code: " + ex.GetHashCode() + "&nbsp;&nbsp;";
			strHTML += "Source: " + ex.Source + "<br><br>";
			strHTML += "</td></tr></table>";
			strHTML += "</td></tr>";
			strHTML += "</table><br>";
			strHTML += "</td></tr>";
			strHTML += "</table><br>";
			strHTML += "</body>";
			strHTML += "</html>";
			
			return strHTML;
		}

		/// <summary>
		/// Uses the same frame as DisplayError, with an 80% outer height, an information icon and a
		/// full-width inner table; message goes into the body as given.
		/// </summary>
		public static string DisplayMessage(string message)
		{
			string strHTML = "<html>";
			strHTML += "<head>";
			strHTML += "<LINK href=\"SqlEntManager.css\" type=\"text/css\" rel=\"stylesheet\">";
			strHTML += "</head>";
			strHTML += "<body>";
			strHTML += "<table width=\"100%\" height=\"80%\">";
			strHTML += "<tr><td valign=\"middle\">";
			strHTML += "<center>";
			strHTML += "<table class=\"TableStyle\" cellpadding=\"0\" cellspacing=\"0\" width=\"400\">";
			strHTML += "<tr><td class=\"WindowHeader\">";
			strHTML += "<a href=\"javascript:history.back();\" ONMOUSEOUT=\"document['CloseImage'].src = 'images/close.gif';\" ONMOUSEOVER=\"document['CloseImage'].src = 'images/close_over.gif';\">";
			strHTML += "<img src=\"images/close.gif\" align=\"right\" border=\"0\" name=\"CloseImage\"></a>";
			strHTML += "&nbsp;ASP Enterprise Manager Message";
			strHTML += "</td></tr>";
			strHTML += "<tr><td class=\"TableHeader\" align=\"center\">";
			strHTML += "<table cellpadding=\"10\" class=\"MainStyle\" width=\"100%\"><tr><Td align=\"center\">";
			strHTML += "<img src=\"images/IconInformation.gif\" align=\"left\">";
			strHTML += message + "<br><br>";
			strHTML += "</td></tr></table>";
			strHTML += "</td></tr>";
			strHTML += "</table><br>";
			strHTML += "</td></tr>";
			strHTML += "</table><br>";
			strHTML += "</body>";
			strHTML += "</html>";

			return strHTML;
		}
	}
}
