/*
 * Holds absolute web addresses as public constants, so they are read without creating an instance.
 * The last three support pages carry a query parameter naming the application.
 */
using System;

namespace Obvolin
{
	/// <summary>
	/// A simple class to hold all the website URLs.
	/// </summary>
	public class WebsiteLinks
	{
		/// <summary>
		/// Every other address here begins with one of these three roots, written out in full
		/// rather than built from them.
		/// </summary>
		public const string WebRoot			= "http://www.vendor.example/";
		public const string AppRoot			= "http://www.vendor.example/Products/Obvolin/";
		public const string SupportRoot		= "http://www.vendor.example/Support/";
		public const string HomePage		= "http://www.vendor.example/Products/Obvolin/Index.html";
		public const string BuyPage			= "http://www.vendor.example/Products/Obvolin/Buy.html";
		public const string FAQPage			= "http://www.vendor.example/Products/Obvolin/FAQ.html";
		public const string Contact			= "http://www.vendor.example/Support/Contact.php";
		public const string BugReport		= "http://www.vendor.example/Support/ReportBug.php?app=Obvolin";
		public const string SuggestFeature	= "http://www.vendor.example/Support/SuggestAFeature.php?app=Obvolin";
		public const string PostComment		= "http://www.vendor.example/Support/Comment.php?app=Obvolin";

		/// <summary>
		/// Constructor.
		/// </summary>
		public WebsiteLinks()
		{
		}
	}
}
