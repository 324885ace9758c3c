/*
 * A self-persisting dynamic form that stores to Drawings, falls back to the configured inspection
 * form when none is set, and can add an image to the form XML.
 */
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Style;
using ZenroLin.Exceptions;
using System.Xml;
using ZenroLin.Shared.Enums;

namespace ZenroLin.Mobile.WorkItems
{
    [WorkItemType(ZenroLin.Shared.Enums.enumWorkItemTypes.VechicleInspection)]
    public class VehicleInspectionWorkItem : SelfPersistableDynamicFormWorkItem
    {
        public VehicleInspectionWorkItem()
        {
            this.TableName = "Drawings";
        }

        public string VehicleInspectionImage { get; set; }

        string vehicleInspectionForm;
        public string VehicleInspectionForm
        {
            get
            {
                return vehicleInspectionForm;
            }
            set
            {
                // Also sets the base form, so XmlForm returns this value unless XmlForm is
                // assigned afterwards.
                base.XmlForm = this.vehicleInspectionForm = value;
            }
        }
        public override string XmlForm
        {
            get
            {
                // A null or empty form falls back to the configured inspection form.
                if (string.IsNullOrEmpty(base.XmlForm))
                {
                    return ZenroLin.Mobile.Configuration.AppConfig.VechicleInspectionXmlForm;
                }
                return base.XmlForm;
            }
            set
            {
                base.XmlForm = value;
            }
        }
        protected override XmlDocument GetXMLDocument()
        {
            // With an image set, the root's first child gets an Image attribute; that child must
            // be an element, or the cast throws.
            if (!string.IsNullOrEmpty(VehicleInspectionImage))
            {
                XmlDocument doc = base.GetXMLDocument();
                ((XmlElement)doc.DocumentElement.FirstChild).SetAttribute("Image", this.VehicleInspectionImage);
                return doc;
            }

            return base.GetXMLDocument();
        }
    }
}
