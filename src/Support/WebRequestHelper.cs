/*
 * Issues a GET with Basic credentials for the given URL as soon as it is constructed, keeping the
 * response and recording the outcome in responseFlag and webErrorMessage. GetStr or GetArr then
 * read that stored response, and each ends by calling AbortWeb, which closes it, so one read is
 * expected per instance. GetWebFileContent and DownloadFile make their own WebClient downloads and
 * do not touch the stored request or response.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Pelleren.Support
{
    /// <summary>
    /// Web request helper
    /// </summary>
    public class WebRequestHelper
    {
        #region Web Request

        private string Url;

        private Uri uri;
        private CredentialCache cc;

        private HttpWebRequest request;
        private HttpWebResponse response;
        private StreamReader streamReader;

        private string getString;
        private string getArray;          
        
        public bool responseFlag;
        public string webErrorMessage;        

        /// <summary>
        /// WebRequestHelper Construction
        /// </summary>
        /// <param name="url">Web url</param>
        public WebRequestHelper(string url)
        {
            Url = url;
            uri = new Uri(Url);
            cc = new CredentialCache();
            cc.Add(uri, "Basic", new NetworkCredential("<username>", "<password>"));

            request = (HttpWebRequest)WebRequest.Create(uri);
            request.Credentials = cc;
            request.PreAuthenticate = true;
            request.Method = "GET";

            try
            {
                // A failed request lands in the catch, which leaves response null, so callers
                // check responseFlag before calling GetStr or GetArr.
                response = (HttpWebResponse)request.GetResponse();
                responseFlag = true;

                webErrorMessage = "";
            }
            catch (Exception er)
            {
                webErrorMessage = er.Message;
                responseFlag = false;
            }                       
        }

        /// <summary>
        /// Get web file (text file) content
        /// </summary>
        /// <param name="url">Url for web site</param>
        /// <returns>File content string</returns>
        public string GetWebFileContent(string url)
        {
            // Every download or decoding failure is swallowed, so an empty result can mean an
            // empty file or a failed request.
            string result = "";
            try
            {
                WebClient web = new WebClient();
                web.Credentials = CredentialCache.DefaultCredentials;
                Byte[] pageData = web.DownloadData(url);
                result = Encoding.UTF8.GetString(pageData);
            }
            catch
            {

            }

            return result;
        }

        /// <summary>
        /// Download the file at serviceUrl and save it as a local file.
        /// </summary>
        /// <param name="serviceUrl">Web service URL</param>
        /// <param name="localUrl">Local URL</param>
        public void DownloadFile(string serviceUrl, string localUrl)
        {
            WebClient webClient = new WebClient();
            byte[] byteData = webClient.DownloadData(serviceUrl);

            // CreateNew throws if localUrl already exists, so an existing file is never
            // overwritten; the whole body is already in memory before the file is opened.
            using (FileStream fileStream = new FileStream(localUrl, FileMode.CreateNew))
            {
                fileStream.Write(byteData, 0, byteData.Length);
                fileStream.Close();
            }
        }

        /// <summary>
        /// Reading Web content as string.
        /// </summary>
        /// <returns></returns>
        public string GetStr()
        {
            // The body is decoded as gb2312 whatever encoding the response declares.
            streamReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding("gb2312"));
            getString = streamReader.ReadToEnd();
            streamReader.Close();
            // Closing here means a second GetStr or GetArr on the same instance has no open
            // response to read.
            AbortWeb();
            return getString;
        }

        /// <summary>
        /// Reading Web content as array.
        /// </summary>
        /// <returns></returns>
        public string GetArr()
        {
            streamReader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            string line;
            while ((line = streamReader.ReadLine()) != null)
            {
                // Each line is followed by a comma, so lines "a" and "b" give "a,b,"; getArray
                // starts null, and appending to null yields just the line text.
                getArray = getArray + line + ",";
            }
            streamReader.Close();
            AbortWeb();
            return getArray;
        }
       
        /// <summary>
        /// Clean web cache
        /// </summary>
        public void AbortWeb()
        {
            // Both checks cover the case where the constructor's request failed and response was
            // never assigned.
            if (response != null)
            { response.Close(); }
            if (request != null)
            { request.Abort(); }
        }

        #endregion
    }
}
