/*
 * Opens the notification's URL with the system shell handler. It only does this for absolute http
 * or https URLs. The title and message are not used, and a null, empty, relative or other-scheme
 * URL does nothing.
 */
namespace Quarafen.Internal {
    public class WindowsNotification : INotification 
    {
        public void SendNotification(string title, string message, string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            System.Uri uri;
            if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out uri) ||
                (uri.Scheme != System.Uri.UriSchemeHttp && uri.Scheme != System.Uri.UriSchemeHttps))
            {
                return;
            }

            System.Diagnostics.Process process = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
            // AbsoluteUri is the parsed, normalized form, so the shell receives the checked URL
            // rather than the raw input.
            startInfo.FileName = uri.AbsoluteUri;
            startInfo.UseShellExecute = true;
            process.StartInfo = startInfo;
            process.Start();
        }
    }
}
