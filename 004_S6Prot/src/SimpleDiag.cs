/*
 * Builds an XML error report holding the time, the assembly name and version, and an optional
 * exception, and uploads it by FTP. Callers set Exception and then call Send; failures during
 * sending are swallowed, so reporting never throws back into the catch blocks that call it.
 */
using System;
using System.Configuration;
using System.Net;
using System.IO;
using System.Reflection;
using System.Text;

namespace S6Prot
{
    internal class SimpleDiag
    {
        private Exception exception;

        public Exception Exception { get => exception; set => exception = value; }

        public void Send()
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendFormat("<ROOT tm=\"{0}\" appname=\"{1}\" appver=\"{2}\">", DateTime.Now, Assembly.GetExecutingAssembly().GetName().Name, Assembly.GetExecutingAssembly().GetName().Version);

                if (exception != null)
                {
                    sb.AppendLine();
                    // Message and stack trace are HTML-encoded so characters such as < and &
                    // cannot break the XML structure.
                    sb.AppendFormat("<EXCEPTION><MESSAGE>{0}</MESSAGE><STACK>{1}</STACK></EXCEPTION>", WebUtility.HtmlEncode(exception.Message), WebUtility.HtmlEncode(exception.StackTrace));
                }

                sb.Append("</ROOT>");

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sb.ToString());

                var guid = Guid.NewGuid();

                // A new GUID for each report gives every upload its own file name, so reports do
                // not overwrite one another.
                var req = (FtpWebRequest)WebRequest.Create(string.Format("ftp://diag.example/{0}.xml", guid));
                req.Method = WebRequestMethods.Ftp.UploadFile;
                req.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["DiagnosticsFtpUser"], ConfigurationManager.AppSettings["DiagnosticsFtpPassword"]);
                req.Timeout = 2000;

                using (var stream = req.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a timeout after 2000 ms or missing credentials, is absorbed
                // here and the report is dropped.
                string m = e.Message;
            }
        }
    }
}
