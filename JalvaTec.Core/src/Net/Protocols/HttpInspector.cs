/*
 * Fetches a URL over HTTP and returns the response body as a string. The constructors fix the URL
 * and optional Basic credentials. If RawPostVars is set before RequestHTML, it is sent as a POST
 * body; otherwise the request is a GET. RequestHTML builds the request, sends it and decodes the
 * response as UTF-8 in one synchronous call.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.IO;

namespace JalvaTec.Core.Net.Protocols
{
    public class HttpInspector
    {
        private string _url;
        private string _user;
        private string _pass;
        private string _rawPostVars;

        public HttpInspector(string url, string user, string pass)
        {
            _pass = pass;
            _url = url;
            _user = user;
            _rawPostVars = "";
        }

        /// <summary>
        /// Empty user, password and post body keep RequestHTML on GET and give it non-null strings
        /// for the credential it registers on every call.
        /// </summary>
        public HttpInspector(string url)
        {
            _url = url;
            _pass = "";
            _user = "";
            _rawPostVars = "";
        }

        public string Url { get { return _url; } }
        public string User { get { return _user; } }
        public string Password { get { return _pass; } }
        /// <summary>
        /// A non-empty value switches RequestHTML to POST, and null makes its length check throw.
        /// </summary>
        public string RawPostVars { get { return _rawPostVars; } set { _rawPostVars = value; } }

        public string RequestHTML()
        {
            HttpWebRequest myReq;
            try
            {
                myReq = (HttpWebRequest)WebRequest.Create(_url);
            }
            catch (Exception x)
            {
                // Only the inner message is carried over; the original exception object and its
                // stack trace are not kept.
                throw (new Exception("Erro ao criar URL. Description: " + x.Message));
            }
            myReq.AllowAutoRedirect = true;
            myReq.Accept = "image/gif, image/x-xbitmap, image/jpeg, image/pjpeg, " + "application/msword, application/vnd.ms-powerpoint, " + "application/vnd.ms-excel, */*";
            // The body goes out as ASCII with a text/xml content type, so any character outside
            // ASCII is sent as '?'. ContentLength must be set before GetRequestStream opens the
            // stream.
            if (_rawPostVars.Length > 0)
            {
                myReq.Method = "POST";
                myReq.ContentType = "text/xml; charset=us-ascii";
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(_rawPostVars);
                myReq.ContentLength = bytes.Length;
                using (Stream outputStream = myReq.GetRequestStream())
                    outputStream.Write(bytes, 0, bytes.Length);
            }
            // The credential is bound to the Basic scheme and to this URL, so it is offered only
            // when the server challenges with Basic for that address.
            CredentialCache creds = new CredentialCache();
            creds.Add(new System.Uri(_url), "Basic", new NetworkCredential(_user, _pass));
            myReq.Credentials = creds;
            HttpWebResponse OpResult;
            try
            {
                OpResult = (HttpWebResponse)myReq.GetResponse();
            }
            catch (Exception x)
            {
                throw (new Exception("Erro ao criar HttpWebResponse. Description: " + x.Message));
            }
            Stream myStream = OpResult.GetResponseStream();
            byte[] buf = new byte[256];
            string sResponse = "";
            int nReadBytes;
            Decoder utf8 = System.Text.Encoding.UTF8.GetDecoder();
            // Sized for the most characters 256 bytes can decode to, so GetChars never overruns
            // the buffer.
            char[] chars = new char[System.Text.Encoding.UTF8.GetMaxCharCount(256)];

            // Reads in 256-byte chunks until Read returns 0. The decoder keeps the bytes of a
            // character split between chunks for the next one. The final zero-length read appends
            // nothing.
            using (myStream)
            {
                do
                {
                    nReadBytes = myStream.Read(buf, 0, 256);
                    sResponse = sResponse + new string(chars, 0, utf8.GetChars(buf, 0, nReadBytes, chars, 0));
                } while (nReadBytes > 0);
            }
            return sResponse;
        }
    }
}
