/*
 * Checks for internet access by downloading a page and treating any non-empty response as
 * connected.
 */
namespace DongleSupportToolLib
{
    public static class InternetConnection
    {
        public static bool HasInternetConnection()
        {
            return HasInternetConnection("http://www.google.com");
        }

        public static bool HasInternetConnection(string uri)
        {
            System.Net.WebClient webClient = new System.Net.WebClient();
            try
            {
                var someHtml = webClient.DownloadString(uri);

                return !string.IsNullOrEmpty(someHtml);
            }
            catch (System.Net.WebException)
            {
                return false;
            }
        }
    }
}
