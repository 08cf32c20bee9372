/*
 * Builds SOAP request documents for an action. ToXML makes the action element with its input
 * arguments, CreateSOAP wraps it in an Envelope and Body in the SOAP envelope namespace, and
 * ParseToString turns the document into text together with its XML declaration.
 */
namespace DLNA.SOAP
{
    using System.Xml.Linq;

    public static class Generator
	{
	    public static XDocument Create(IAction action, XNamespace serviceNamespace)
		{
			return CreateSOAP(action.ToXML(serviceNamespace));
		}

		private static XDocument CreateSOAP(XElement action)
		{
			XDeclaration declaration =
				new XDeclaration("1.0", "utf-8", "no");
			XDocument document = new XDocument(declaration);

			XElement root = new XElement(Namespace.s + "Envelope",
				new XAttribute(Namespace.s + "encodingStyle", "http://schemas.xmlsoap.org/soap/encoding/"),		
			    new XAttribute(XNamespace.Xmlns + "s", Namespace.s.NamespaceName),
								new XElement(Namespace.s + "Body", action));

			document.Add(root);
			return document;
		}

		private static XElement ToXML(this IAction action, XNamespace serviceNamespace)
		{
			// The element is named after the action in the service namespace, which is declared
			// with the prefix u.
			XElement element = new XElement(serviceNamespace + (action as IAction).Name, new XAttribute(XNamespace.Xmlns + "u", serviceNamespace.NamespaceName));

			foreach (var argument in (action as IAction).ArgumentList)
			{
				// Only In arguments are sent. Each becomes an unqualified element holding
				// Value.ToString(), so a null Value throws.
				if (argument.Direction == Direction.In)
				{
					element.Add(new XElement(argument.Name, argument.Value.ToString()));
				}
			}

			return element;
		}

		/// <summary>
		/// 문서를 SOAP 포맷 XML로 파싱
		/// </summary>
		public static string ParseToString(this XDocument doc)
		{
			// XDocument.ToString leaves out the declaration, so it is prepended here.
			return doc.Declaration + doc.ToString();
		}
	}
}
