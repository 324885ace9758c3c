/*
 * Gives a control a parent XmlRenderControl, a name-to-value dictionary, and a ReloadValues
 * method.
 */
using System;
using System.Collections.Generic;

namespace ZenroLin.Mobile.Controls.Xml
{
    public interface IMultiValueControl
    {
        XmlRenderControl ParentXmlRenderControl { get; set; }
        Dictionary<String, Object> Values { get; set; }

        void ReloadValues();
    }
}
