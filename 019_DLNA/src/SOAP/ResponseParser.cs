/*
 * Turns the raw text of a SOAP control response into an Action. Its arguments are the children of
 * the response element, all marked Direction.Out. ActionResponseReceivedEventArgs calls this once
 * per event.
 */
namespace DLNA.SOAP
{
    using System.Collections.Generic;
    using System.Xml;
    public static class ResponseParser
    {
        internal static string xml_SOAP_ENV =
            Namespace.s.NamespaceName;

        internal static string xml_SOAP_ENV_encodingStyle =
            Namespace.encodingStyle.NamespaceName;

        /// <summary>
        /// UPnP Control에 대한 응답의 row string을 Action으로 변환합니다.
        /// </summary>
        public static Action ExtractAction(string response)
        {
            // An empty response yields a new Action with an empty name and no arguments rather
            // than Action.Empty.
            if (string.IsNullOrEmpty(response))
            {
                // 시스템이나 디바이스에서 실패했을 때 내부에서 넘어오는 경우이다. 성공 실패 여부를
                // 서비스에게 주도록 한다.
                return new Action(string.Empty, new List<Argument>());
            }

            try
            {
                XmlDocument xml = new XmlDocument();
                // With no resolver, DTDs and external entities referenced by the response are not
                // fetched while loading.
                xml.XmlResolver = null;
                xml.LoadXml(response);

                XmlNodeList bodyNode =
                    xml.GetElementsByTagName("Body", xml_SOAP_ENV);

                if (bodyNode.Count <= 0)
                {
                    return Action.Empty;
                }

                XmlNode responseBody = bodyNode[0];
                if (responseBody.ChildNodes.Count <= 0)
                {
                    return Action.Empty;
                }

                List<Argument> argumentList = new List<Argument>();


                // For <u:GetVolumeResponse><CurrentVolume>12</CurrentVolume></u:GetVolumeResponse>
                // this gives an Action named GetVolumeResponse with one Out argument,
                // CurrentVolume = "12". Argument names keep any prefix, since Name rather than
                // LocalName is used for them.
                XmlNode _ActionNode = responseBody.FirstChild;


                foreach (XmlNode childNode in _ActionNode.ChildNodes)
                {
                    argumentList.Add(new Argument(childNode.Name,
                            Direction.Out, childNode.InnerText));
                }

                return new Action(_ActionNode.LocalName, argumentList);
            }
            catch
            {
                // Malformed XML or any other failure also yields Action.Empty.
                return Action.Empty;
            }
        }

    }
}
