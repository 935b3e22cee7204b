namespace Obvolin
{
	/// <summary>
	/// Fixed page addresses for the product site. HomePage repeats AppRoot, and the support pages
	/// carry app=Obvolin in their query string.
	/// </summary>
	public class WebsiteLinks
	{
		public const string WebRoot = "http://www.vendor.example/";
		public const string AppRoot = "http://www.vendor.example/Products/Obvolin/";
		public const string SupportRoot = "http://www.vendor.example/Support/";
		public const string HomePage = "http://www.vendor.example/Products/Obvolin/";
		public const string BuyPage = "http://www.vendor.example/Products/Obvolin/Buy.php";
		public const string FAQPage = "http://www.vendor.example/Products/Obvolin/FAQ.php";
		public const string Contact = "http://www.vendor.example/Support/Contact.php";
		public const string BugReport = "http://www.vendor.example/Support/ReportBug.php?app=Obvolin";
		public const string SuggestFeature = "http://www.vendor.example/Support/SuggestAFeature.php?app=Obvolin";
		public const string PostComment = "http://www.vendor.example/Support/Contact.php?app=Obvolin";
		public const string TrialLink = "http://www.vendor.example/Products/Obvolin/Trial.php";
	}

}
