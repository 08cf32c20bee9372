/*
 * Reads a service description document (scpd) and builds the list of actions it declares together
 * with a map from state variable name to data type. Each action's arguments are looked up in that
 * map through their related state variable, so every Argument carries the type of the variable it
 * is tied to. A missing scpd root yields an empty result, and a missing actionList yields no
 * actions but still keeps the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DLNA.SOAP
{
    public static class ServiceParser
    {
        // xml 매개변수의 XML에서 변수 목록을 반환합니다.
        public static ActionDetailInfo ParseServiceXML(XDocument xml)
        {
            var xmlns = Namespace.service.NamespaceName;

            // All element names are looked up in the service namespace, so a document using
            // another namespace is treated as having no scpd root.
            var scpd = xml.Element(XName.Get("scpd", xmlns));
            if (scpd == null)
            {
                return new ActionDetailInfo();
            }

            var specVersion = scpd.Element(XName.Get("specVersion", xmlns));
            if (specVersion != null)
            {
                var major = Util.TryGetValue(specVersion.Element(XName.Get("major", xmlns)));
                var minor = Util.TryGetValue(specVersion.Element(XName.Get("minor", xmlns)));
            }

            var serviceStateTable = scpd.Element(XName.Get("serviceStateTable", xmlns));
            var DataTypeDic = new Dictionary<string, string>();
            if (serviceStateTable != null)
            {
                // Descendants finds stateVariable elements at any depth under serviceStateTable.
                var dataTypes = from stateVariable in serviceStateTable.Descendants(XName.Get("stateVariable", xmlns))
                                 select new
                                 {
                                     Name = Util.TryGetValue(stateVariable.Element(XName.Get("name", xmlns))),
                                     DataType = Util.TryGetValue(stateVariable.Element(XName.Get("dataType", xmlns)))
                                 };

                foreach (var data in dataTypes)
                {
                    // Add throws on a repeated state variable name, and nothing here catches it,
                    // so the whole parse fails for such a document.
                    DataTypeDic.Add(data.Name, data.DataType);
                }
            }


            var actionList = scpd.Element(XName.Get("actionList", xmlns));
            if (actionList == null)
            {
                return new ActionDetailInfo(new List<Action>(), DataTypeDic);
            }

            // The query is lazy; it runs when the list below is built, parsing each action's
            // arguments at that point.
            var actions = (from action in actionList.Descendants(XName.Get("action", xmlns))
                           select new Action(Util.TryGetValue(action.Element(XName.Get("name", xmlns))),
                                            ParseToArgumentList(action.Element(XName.Get("argumentList", xmlns)), DataTypeDic)));

            return new ActionDetailInfo(new List<Action>(actions), DataTypeDic);
        }

        // 매개변수의 XElement에서 인자 목록을 추출하여 반환합니다.
        private static List<Argument> ParseToArgumentList(XElement argumentListNode, Dictionary<string, string> DataTypeDic)
        {
            // Returned when parsing fails, so an action whose argumentList is missing or malformed
            // ends up with no arguments.
            var list = new List<Argument>();

            try
            {
                var xmlns = Namespace.service.NamespaceName;

                // A null node, as for an action with no argumentList element, throws here and
                // lands in the catch below.
                var arguments = argumentListNode.Elements(XName.Get("argument", xmlns));

                // Each argument starts with an empty value; its data type comes from the state
                // variable map.
                var v = arguments.Select(argument => new Argument(
                                        Util.TryGetValue(argument.Element(XName.Get("name", xmlns))),
                                        ParseToDirection(Util.TryGetValue(argument.Element(XName.Get("direction", xmlns)))),
                                        Util.TryGetValue(argument.Element(XName.Get("relatedStateVariable", xmlns))),
                                        GetDataType(DataTypeDic, Util.TryGetValue(argument.Element(XName.Get("relatedStateVariable", xmlns)))),
                                        string.Empty));

                // Building the list is what runs the Select, so any error inside it is also caught
                // and logged.
                return new List<Argument>(v);
            }
            catch (Exception ex)
            {
                Win32.LogException("[DLNA]", ex.Message, ex.InnerException);
            }

            return list;
        }

        /// <summary>
        /// Only "in", in any case, maps to In; every other text, including an empty one, maps to
        /// Out.
        /// </summary>
        private static Direction ParseToDirection(string direction)
        {
            if (direction.ToLower() == "in")
            {
                return Direction.In;
            }

            return Direction.Out;
        }

        /// <summary>
        /// On a missing key TryGetValue sets the out value to null, so an unknown state variable
        /// gives a null data type rather than the empty string set first.
        /// </summary>
        private static string GetDataType(Dictionary<string, string> dic, string key)
        {
            string value = string.Empty;
            dic.TryGetValue(key, out value);
            return value;
        }
    }
}
