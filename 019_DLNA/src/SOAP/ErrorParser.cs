namespace DLNA.SOAP
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Turns a failed web call into a UPnPException.
    /// </summary>
    public static class ErrorParser
	{
        /// <summary>
        /// DLNA 또는 웹사이트 통신 자체 에러로인해 Soap Fault Code가 오는경우
        /// </summary>
        /// <param name="e">Web Exception</param>
        /// <returns>Parsed UPnPException class object</returns>
        public static UPnPException ParseErrorResponse(WebException e)
		{
			int errorCode = 0;
			string errorDesc = string.Empty;

			// Response is null when no reply arrived; the read then throws and is swallowed,
			// leaving the status fallback.
			WebResponse response = e.Response;

			try
			{
				using (StreamReader reader = new StreamReader(response.GetResponseStream()))
				{
					string xml = reader.ReadToEnd();

					/* Fault Response 처리 */
					Regex regex = new Regex(@"errorCode>(?<code>[^</]*)", RegexOptions.IgnoreCase);
					Match match = regex.Match(xml);

					if (match.Success)
					{
						// A non-numeric code leaves errorCode at 0.
						Int32.TryParse(match.Groups["code"].Value, out errorCode);
					}

                    // Captures text up to the next '<' or '/', so a description containing '/' is
                    // cut short.
                    regex = new Regex(@"errorDescription>(?<description>[^</]*)", RegexOptions.IgnoreCase);
                    match = regex.Match(xml);

                    if (match.Success)
                    {
                        errorDesc = match.Groups["description"].Value;
                    }
				}
			}
			catch (Exception) { }

			/*DLNA 통신은 성공인데 Soap Fault를 보냈을 경우 */

			if (errorCode == 0 && string.IsNullOrEmpty(errorDesc))
			{
				if (response is HttpWebResponse)
				{
					errorCode = (int)((response as HttpWebResponse).StatusCode); // Protocol 에러
					errorDesc = (response as HttpWebResponse).StatusDescription; // 웹 서버 자체 에러
				}
				else
				{
					errorCode = (int)e.Status;
					errorDesc = e.ToString();
				}
			}

			return new UPnPException(errorCode, errorDesc);
		}
    }
}
