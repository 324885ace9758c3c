using System;

namespace ZenroLin.Exceptions
{
    /// <summary>
    /// Thrown when the XML definition of a dynamic form cannot be found or loaded; the message
    /// names the definition that was asked for.
    /// </summary>
    public class XmlControlDefinitionNotFoundException : Exception
    {
        public XmlControlDefinitionNotFoundException(string xmlRenderControlName)
            : base(String.Format("Xml control definition '{0}' not found.", xmlRenderControlName))
        {
        }

        public XmlControlDefinitionNotFoundException(string xmlRenderControlName, string message, Exception innerException)
            : base(String.Format("{0} : Xml control definition '{1}'.", message, xmlRenderControlName), innerException)
        {
        }
    }
}
