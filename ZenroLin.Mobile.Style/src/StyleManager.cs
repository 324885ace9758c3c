using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using ZenroLin.Exceptions;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Core;
using ZenroLin.Mobile.Enums;
using ZenroLin.Mobile.WinApi;
using Microsoft.WindowsMobile.Status;
using Fenriria.Shared.Core;
using System.Runtime.InteropServices;

namespace ZenroLin.Mobile.Style
{
    /// <summary>
    /// StyleManager provides methods to handle the styling of all controls.
    /// </summary>
    public static class StyleManager
    {
        /// <summary>
        /// Holds the client style assembly once loaded; loadedAssembly remembers which configured
        /// file name it came from, so a later change in StyleConfig can be detected.
        /// </summary>
        private static Assembly clientStyleAssembly;
        private static string loadedAssembly;

        /// <summary>
        /// Reference DPI; when DPI equals this value, or is zero or negative, image lookups skip
        /// the DPI-suffixed file name.
        /// </summary>
        public const float DefaultDPI = 96;
        public static float DPI { get; set; }

        /// <summary>
        /// Decoded Bitmap and IImage objects keyed by the requested name; created lazily by the
        /// CachedBitmaps and CachedImageInterfaces properties.
        /// </summary>
        private static Dictionary<string, Bitmap> cachedBitmaps;
        private static Dictionary<string, IImage> cachedImageInterfaces;

        private static string[] CoreResources
        {
            get
            {
                return CurrentAssembly.GetManifestResourceNames();
            }
        }

        public static Assembly CurrentAssembly
        {
            get
            {
                return Assembly.GetExecutingAssembly();
            }
        }

        private static string[] CurrentResources
        {
            get
            {
                return CurrentAssembly.GetManifestResourceNames();
            }
        }

        private static string[] ClientResources
        {
            get { return ClientStyleAssembly != null ? ClientStyleAssembly.GetManifestResourceNames() : null; }
        }

        public static Assembly ClientStyleAssembly
        {
            get
            {
                // The first branch loads the assembly only when none is loaded yet, a file name is
                // configured and that file exists under the application startup path; if the file
                // is missing, the property returns null and the check runs again on the next
                // access.
                if (clientStyleAssembly == null && 
                    StyleConfig.ClientStyleAssembly != null && 
                    File.Exists(
                        AppConfig.ApplicationStartupPath + "\\" + StyleConfig.ClientStyleAssembly))
                {
                    clientStyleAssembly = Assembly.LoadFrom(AppConfig.ApplicationStartupPath + "\\" + StyleConfig.ClientStyleAssembly);
                    loadedAssembly = StyleConfig.ClientStyleAssembly;
                }
                else if (
                    !string.IsNullOrEmpty(loadedAssembly) &&
                     loadedAssembly!=StyleConfig.ClientStyleAssembly)
                {
                    clientStyleAssembly = Assembly.LoadFrom(AppConfig.ApplicationStartupPath + "\\" + StyleConfig.ClientStyleAssembly);
                    loadedAssembly = StyleConfig.ClientStyleAssembly;
                }
                return clientStyleAssembly;
            }
        }

        public static Assembly WorkItemsAssembly
        {
            get
            {
                // Both work item assemblies come from WorkItemProvider and may be null, which is
                // why their resource lists are only read after a null check.
                return WorkItemProvider.CoreWIAssebly;
            }
        }

        private static string[] WorkItemsResources
        {
            get
            {
                return WorkItemsAssembly != null ? WorkItemsAssembly.GetManifestResourceNames() : null;
            }
        }

        public static Assembly ClientWorkItemsAssembly
        {
            get
            {
                return WorkItemProvider.ClientWIAssembly;
            }
        }

        private static string[] ClientWorkItemsResources
        {
            get
            {
                return ClientWorkItemsAssembly != null ? ClientWorkItemsAssembly.GetManifestResourceNames() : null;
            }
        }

        /// <summary>
        /// Gets the cached bitmaps.
        /// </summary>
        private static Dictionary<string, Bitmap> CachedBitmaps
        {
            // Created on first access, so code can use the cache without checking for null.
            get { return cachedBitmaps ?? (cachedBitmaps = new Dictionary<string, Bitmap>()); }
        }

        private static Dictionary<string, IImage> CachedImageInterfaces
        {
            get { return cachedImageInterfaces ?? (cachedImageInterfaces = new Dictionary<string, IImage>()); }
        }

        /// <summary>
        /// Gets the DPI-specific file name of an image.
        /// </summary>
        /// <param name="imageName">Full name of the image. Example: App_Icon_16.bmp</param>
        private static string GetImageFile(string imageName)
        {
            // Inserts an underscore and the current DPI before the extension; with DPI 192,
            // "App_Icon_16.bmp" becomes "App_Icon_16_192.bmp".
            return Path.GetFileNameWithoutExtension(imageName) + "_" + DPI + Path.GetExtension(imageName);
        }

        public static IImage GetIImage(string imageName, bool cache)
        {
            IImage image = null;

            // The DPI variant is tried only for a non-default, positive DPI, and only when the
            // plain name is not already in the bitmap cache. If that variant is not found, the
            // plain name is tried next.
            if (StyleManager.DPI > 0 && StyleManager.DPI != StyleManager.DefaultDPI &&
                !CachedBitmaps.ContainsKey(imageName))
            {
                image = FindIImage(GetImageFile(imageName), cache);
            }
            if (image == null)
            {
                image = FindIImage(imageName, cache);
            }

            return image;
        }

        /// <summary>
        /// Gets the image embedded in the StyleManager AssemblyFile.
        /// </summary>
        /// <param name="imageName">Full name of the image. Example: App_Icon_16.bmp</param>
        public static Image GetImage(string imageName, bool cache)
        {
            Image image = null;
            
            // Same two-step lookup as GetIImage: with DPI 192, "logo.png" is tried as
            // "logo_192.png" first. FindImage returns null when no stream is found, so the plain
            // name is tried next, but it returns a 1x1 bitmap when decoding throws, and then the
            // plain name is not tried.
            if (StyleManager.DPI > 0 && StyleManager.DPI != StyleManager.DefaultDPI &&
                !CachedBitmaps.ContainsKey(imageName))
            {
                image = FindImage(GetImageFile(imageName), cache);
            }
            if (image == null)
            {
                image = FindImage(imageName, cache);
            }

            return image;
        }

        private static Stream FindImageStream(string imageName)
        {
            Stream resObj = GetFileStream(imageName);
            if (resObj != null)
            {
                return resObj;
            }
            else
                return null;
        }

        /// <summary>
        /// Returns the first match in this order: this assembly, the client style assembly, this
        /// assembly again through CoreResources, the core work items assembly, then the client work
        /// items assembly. Names must match the full manifest resource name exactly. The caller
        /// owns the returned stream; null means no assembly holds the name.
        /// </summary>
        public static Stream GetResourceStream(string resourceName)
        {
            if (CurrentResources.Contains(resourceName))
                return CurrentAssembly.GetManifestResourceStream(resourceName);

            if (ClientResources != null && ClientResources.Contains(resourceName))
                return ClientStyleAssembly.GetManifestResourceStream(resourceName);

            if (CoreResources.Contains(resourceName))
            {
                return CurrentAssembly.GetManifestResourceStream(resourceName);
            }

            if (WorkItemsAssembly != null && WorkItemsResources.Contains(resourceName))
            {
                return WorkItemsAssembly.GetManifestResourceStream(resourceName);
            }

            if (ClientWorkItemsAssembly != null && ClientWorkItemsResources.Contains(resourceName))
            {
                return ClientWorkItemsAssembly.GetManifestResourceStream(resourceName);
            }

            return null;
        }

        private static Image FindImage(string imageName, bool cache)
        {
            // A cached bitmap is handed out as the same instance to every caller with cache set,
            // so code that draws on it, as GetBattery does, changes what later callers receive.
            if (cache && CachedBitmaps.ContainsKey(imageName))
            {
                return CachedBitmaps[imageName];
            }

            Bitmap image = null;
            try
            {
                var stream = GetFileStream(imageName);
                if (stream != null)
                {
                    using (stream)
                    {
                        // The Bitmap is built while the stream is still open, because it reads the
                        // image data from that stream.
                        image = new Bitmap(stream);
                        stream.Close();
                    }
                    // A new entry is stored only while the dictionary holds at most MaxBitmapCache
                    // entries. After that, images are still returned but no longer cached, and
                    // existing entries are never removed.
                    if (cache && CachedBitmaps.Count <= MaxBitmapCache)
                    {
                        CachedBitmaps[imageName] = image;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is passed to HandleException, and the caller gets a 1x1 placeholder
                // bitmap instead of null.
                e.HandleException();
                return new Bitmap(1, 1);
            }
            return image;
        }

        private const int MaxBitmapCache = 16;

        private static IImage FindIImage(string imageName, bool cache)
        {
            if (cache && CachedImageInterfaces.ContainsKey(imageName))
            {
                return CachedImageInterfaces[imageName];
            }

            IImage image = null;
            try
            {
                // Creates the imaging factory through COM from its class ID; this happens on every
                // uncached call, even when no stream is found later.
                var factory = (IImagingFactory)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("327ABDA8-072B-11D3-9D7B-0000F81EF32E")));

                var stream = GetFileStream(imageName);
                if (stream != null)
                {
                    using (stream)
                    {
                        // The whole stream is read into one buffer sized from stream.Length, so
                        // the stream must report a length. The bytes are then passed to the
                        // factory in a single call.
                        var bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, bytes.Length);
                        factory.CreateImageFromBuffer(bytes, (uint)bytes.Length, BufferDisposalFlag.BufferDisposalFlagNone, out image);
                        stream.Close();
                    }
                }

                if (image != null)
                {
                    // The same growth rule as the bitmap cache, but with a limit of
                    // MaxIImageCache; a null image is never cached, so a missing name is looked up
                    // again on every call.
                    if (cache && CachedImageInterfaces.Count <= MaxIImageCache)
                    {
                        CachedImageInterfaces[imageName] = image;
                    }
                }
            }
            catch (Exception e)
            {
                e.HandleException();
                // Unlike FindImage, a failure here yields null, so GetIImage then tries the plain
                // name.
                return null;
            }
            return image;
        }


        private const int MaxIImageCache = 3;

        /// <summary>
        /// Converts a binary file to base64 string
        /// </summary>
        /// <param name="filePath">path of file to covert</param>
        public static string BinaryToBase64String(string filePath)
        {
            try
            {
                // Reads the whole file from disk, without GetFileStream, so URLs and resource
                // names are not resolved here; any error is passed to HandleException and null is
                // returned.
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    return Convert.ToBase64String(buffer);
                }
            }
            catch (Exception e)
            {
                e.HandleException();
                return null;
            }
        }

        public static string ReadTextFile(string fileName)
        {
            var returnValue = "";
            try
            {
                // When GetFileStream finds nothing it returns null, and the StreamReader
                // constructor then throws, so a missing file ends in the catch block and returns
                // an empty string, as a read error does.
                var stream = GetFileStream(fileName);
                using (stream)
                {
                    using (var sr = new StreamReader(stream))
                    {
                        returnValue = sr.ReadToEnd();
                        sr.Close();
                    }
                    stream.Close();
                }
            }
            catch (Exception e)
            {
                e.HandleException();
                return "";
            }
            return returnValue;
        }

        /// <summary>
        /// Retrieves a file or resource
        /// </summary>
        /// <param name="uriResourceOrPath"></param>
        public static string GetFile(string uriResourceOrPath)
        {
            uriResourceOrPath = uriResourceOrPath.ExtractAndReplace(uriResourceOrPath, string.Empty, typeof (AppConfig));
            if (uriResourceOrPath.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)) /* Url */
            {
                /* get url and change to save locally */
                Uri myUri = new Uri(uriResourceOrPath);
                /* get uri without protocol , ( port and ) host */
                string uriOnly = myUri.ToString().Remove(0, myUri.GetLeftPart(UriPartial.Authority).Length);
                 /* replace url folder seperator ( / ) with windows style ( \ ) */
                uriResourceOrPath = AppConfig.ApplicationStartupPath + "\\Cache" + uriOnly.Replace("/", "\\");
                FileInfo info = new FileInfo(uriResourceOrPath);
                if (!info.Exists)
                {
                    //need to create directory first
                    if (!info.Directory.Exists)
                        info.Directory.Create();
                    DownloadHelper.Download(myUri.ToString(), uriResourceOrPath);
                }
                return uriResourceOrPath;

            }
            // A name containing a backslash counts as a file path. A leading ".\" is made relative
            // to the startup path: ".\data\x.xml" keeps "\data\x.xml" and appends it to
            // ApplicationStartupPath. A missing file yields null and does not fall back to
            // resources.
            if (uriResourceOrPath.Contains('\\'))/* file  */
            {
                /* resolve file path relative to application directory */
                if (uriResourceOrPath.Trim().StartsWith(".\\"))
                {
                    uriResourceOrPath = uriResourceOrPath.Trim().Remove(0, 1);
                    uriResourceOrPath = AppConfig.ApplicationStartupPath + uriResourceOrPath;
                }
                if (File.Exists(uriResourceOrPath))
                    return uriResourceOrPath;
                else
                    return null;
            }

            // Any other name is read as an embedded resource and copied into a new temporary file
            // in 512-byte chunks, and the path of that file is returned. Each call creates a new
            // temporary file, and this method never deletes it.
            using (Stream resStream = GetResourceStream(uriResourceOrPath))
            {
                if (resStream == null)
                    return null;

                /* get file name */
                string returnValue = Path.GetTempFileName();
                Stream fileStream = File.OpenWrite(returnValue);
                byte[] buffer = new byte[512];
                int read;
                while ((read = resStream.Read(buffer, 0, buffer.Length)) != 0)
                    fileStream.Write(buffer, 0, read);

                fileStream.Close();
                resStream.Close();
                return returnValue;
            }
          
        }
        /// <summary>
        /// Retrieves a file or resource
        /// </summary>
        /// <param name="uriResourceOrPath"></param>
        public static Stream GetFileStream(string uriResourceOrPath)
        {
            // Resolves names exactly as GetFile does, but returns an open stream instead of a
            // path. The caller must dispose it, and null means that no file or resource was found.
            uriResourceOrPath = uriResourceOrPath.ExtractAndReplace(uriResourceOrPath, string.Empty, typeof(AppConfig));
            if (uriResourceOrPath.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase)) /* Url */
            {
                /* get url and change to save locally */
                Uri myUri = new Uri(uriResourceOrPath);
                /* get uri without protocol , ( port and ) host */
                string uriOnly = myUri.ToString().Remove(0, myUri.GetLeftPart(UriPartial.Authority).Length);
                /* replace url folder seperator ( / ) with windows style ( \ ) */
                uriResourceOrPath = AppConfig.ApplicationStartupPath + "\\Cache" + uriOnly.Replace("/", "\\");
                FileInfo info = new FileInfo(uriResourceOrPath);
                if (!info.Exists)
                {
                    //need to create directory first
                    if (!info.Directory.Exists)
                        info.Directory.Create();
                    DownloadHelper.Download(myUri.ToString(), uriResourceOrPath);
                }
                // After the cache check or download, the locally cached copy is opened, so a URL
                // stream always comes from disk.
                return File.OpenRead(uriResourceOrPath);

            }
            if (uriResourceOrPath.Contains('\\'))/* file  */
            {
                /* resolve file path relative to application directory */
                if (uriResourceOrPath.Trim().StartsWith(".\\"))
                {
                    uriResourceOrPath = uriResourceOrPath.Trim().Remove(0, 1);
                    uriResourceOrPath = AppConfig.ApplicationStartupPath + uriResourceOrPath;
                }
                if (File.Exists(uriResourceOrPath))
                    return File.OpenRead(uriResourceOrPath);
                else
                    return null;
            }
            Stream resStream = GetResourceStream(uriResourceOrPath);
            if (resStream == null)
                return null;
            return resStream;
        }

        /// <summary>
        /// Gets XmlDocument containing the specific Render Definition
        /// </summary>
        /// <param name="xmlRenderControlName">Name of the file or resource holding the definition</param>
        public static XmlDocument GetXmlRenderDocument(string xmlRenderControlName)
        {
            XmlDocument doc = null;
            try
            {
                // A missing definition and a broken one both end in
                // XmlControlDefinitionNotFoundException. Load errors are wrapped with the original
                // exception as the inner one, and a null stream throws after the try block.
                Stream file = GetFileStream(xmlRenderControlName);
                if (file != null)
                {
                    using (file)
                    {
                        doc = new XmlDocument();
                        doc.Load(file);
                        file.Close();
                    }
                }
            }
            catch (Exception e)
            {
                throw new XmlControlDefinitionNotFoundException(xmlRenderControlName, "Error in 'GetXmlRenderDocument'", e);
            }

            if (doc != null)
                return doc;
            else
                throw new XmlControlDefinitionNotFoundException(xmlRenderControlName);
        }
        public static Color WorkItemSelectedColor
        {
            get
            {
                // Each color property asks StyleConfig by its own key each time it is read and
                // falls back to white for selected or black for unselected states when the key has
                // no value.
                Color? c = GetColor("WorkItemSelectedColor");
                if (c.HasValue)
                    return c.Value;
                else
                    return Color.White;
            }
        }
      

        /// <summary>
        /// One Font instance shared by all four font properties and created once for the process;
        /// callers must not dispose it, or every other user of these properties is affected.
        /// </summary>
        private static Font standardFont = new Font(FontFamily.GenericSerif, 12, FontStyle.Bold);
        public static Font WorkItemSelectedFont
        {
            get 
            {
                return standardFont;
            }
        }

        public static Color WorkItemUnSelectedColor
        {
            get {
                Color? c = GetColor("WorkItemUnSelectedColor");
                if (c.HasValue)
                    return c.Value;
                else
                    return Color.Black;
            }
        }

        public static Font WorkItemUnSelectedFont
        {
            get
            {
                return standardFont;
            }
        }

        public static Color MainMenuSelectedColor
        {
            get {
                Color? c = GetColor("MainMenuSelectedColor");
                if (c.HasValue)
                    return c.Value;
                else
                    return Color.White;
            }
        }

        public static Color MainMenuUnSelectedColor
        {
            get
            {
                Color? c = GetColor("MainMenuUnSelectedColor");
                if (c.HasValue)
                    return c.Value;
                else
                    return Color.Black;
            }
        }

        private static Color? _MainMenuSelectedColor;

        public static Font WorkItemTemplateSelectedFont
        {
            get
            {
                return standardFont;
            }
        }

        public static Color WorkItemTemplateSelectedColor
        {
            get
            {
                Color? c = GetColor("WorkItemTemplateSelectedColor");
                if (c.HasValue)
                    return c.Value;
                else
                    return Color.White;
            }
        }

        public static Color WorkItemTemplateUnSelectedColor
        {
            get
            {
                Color? c = GetColor("WorkItemTemplateUnSelectedColor");
                if (c.HasValue)
                    return c.Value;
                else
                    return Color.Black;
            }
        }

        private static Font workItemTemplateUnSelectedFont;

        public static Font WorkItemTemplateUnSelectedFont
        {
            get
            {
                return standardFont;
            }
        }

        /// <summary>
        /// Style a control
        /// </summary>
        /// <param name="control"></param>
        public static void SetControlStyle(Control control)
        {

            // Each supported key is looked up through GetConfig and applied only when it has a
            // value, so missing keys leave the control's current setting unchanged. Colors go
            // through StyleConfig.HexStringToColor.
            if (!string.IsNullOrEmpty(StyleManager.GetConfig(control, "BackColor")))
                control.BackColor = StyleManager.HexStringToColor(StyleManager.GetConfig(control, "BackColor"));

            if (!string.IsNullOrEmpty(StyleManager.GetConfig(control, "ForeColor")))
                control.ForeColor = StyleManager.HexStringToColor(StyleManager.GetConfig(control, "ForeColor"));

            if (!string.IsNullOrEmpty(StyleManager.GetConfig(control, "Text")))
                control.Text = StyleManager.GetConfig(control, "Text");

            // Convert.ToBoolean accepts "true" or "false" in any letter case and throws on any
            // other text.
            if (!string.IsNullOrEmpty(StyleManager.GetConfig(control, "Visible")))
                control.Visible = Convert.ToBoolean(StyleManager.GetConfig(control, "Visible"));

            // The font value is "Family", "Family,Size" or "Family,Size,Style": "Tahoma,9,Bold"
            // gives Tahoma 9 Bold, "Tahoma,9" gives Tahoma 9 Regular, and "Tahoma" gives Tahoma 12
            // Regular. Four or more parts are ignored. The size is parsed with the current
            // culture, and the style name ignores letter case.
            if (!string.IsNullOrEmpty(StyleManager.GetConfig(control, "Font")))
            {
                var configFont = StyleManager.GetConfig(control, "Font");
                if (configFont.Contains(','))
                {
                    var fontArr = StyleManager.GetConfig(control, "Font").Split(',');
                    if (fontArr.Length == 2)
                        control.Font = new Font(fontArr[0], float.Parse(fontArr[1]), FontStyle.Regular);
                    else if (fontArr.Length == 3)
                        control.Font = new Font(fontArr[0], float.Parse(fontArr[1]), (FontStyle)Enum.Parse(typeof (FontStyle), fontArr[2], true));
                }
                else
                    control.Font = new Font(configFont, 12, FontStyle.Regular);
            }
            // An Image setting on any control other than a PictureBox throws, and the remaining
            // work stops there; since Image is applied last, the earlier settings are already in
            // place.
            if (!string.IsNullOrEmpty(StyleManager.GetConfig(control, "Image")))
            {
                if (control is PictureBox)
                    ((PictureBox)control).Image = StyleManager.GetImage(StyleManager.GetConfig(control, "Image"), true);
                else
                    throw new InvalidOperationException("Image style configuration can only be used on a PictureBox control.");
            }
        }
        public static bool IsLandscape()
        {
            return Screen.PrimaryScreen.Bounds.Width > Screen.PrimaryScreen.Bounds.Height;
        }

        public static Color? GetColor(string key)
        {
            return StyleConfig.GetColor(key);
        }
        /// <summary>
        /// Tries up to four keys and returns the first that has a value. For a Button named
        /// "okButton" on MainForm with configKey "BackColor" they are: MainForm.okButton.BackColor,
        /// MainForm.Button.BackColor, Form.okButton.BackColor and Form.Button.BackColor. For a
        /// generic form, its base type name is used in place of MainForm.
        /// </summary>
        public static string GetConfig(Control control, string configKey)
        {
            var controlType = control.GetType();
            var cConfigKey = controlType.Name;
            // The form prefix is only added for a control whose top-level control is a Form. A
            // Form itself, or a control not yet placed on a form, is looked up by its bare type
            // name and control name.
            if (!(control is Form)&&control.TopLevelControl is Form)
            cConfigKey = (((Form) control.TopLevelControl).GetType().IsGenericType
                             ? ((Form) control.TopLevelControl).GetType().BaseType.Name
                             : ((Form) control.TopLevelControl).GetType().Name)+"."+cConfigKey;
            // A control with an empty Name skips both name-based keys and only the type-based keys
            // are tried.
            string checkControlNameKey = !string.IsNullOrEmpty(control.Name) ? control.Name : null;
            if (checkControlNameKey != null && !(control is Form) && control.TopLevelControl is Form)
                checkControlNameKey = string.Format("{0}.{1}",
                                                (((Form) control.TopLevelControl).GetType().IsGenericType
                                                     ? ((Form) control.TopLevelControl).GetType().BaseType.Name
                                                     : ((Form) control.TopLevelControl).GetType().Name),
                                                checkControlNameKey);
            string configStr = null;
            if (checkControlNameKey != null)
            {
                configStr = string.Format("{0}.{1}", checkControlNameKey, configKey);
                if (!string.IsNullOrEmpty(StyleConfig.GetDynamicConfig(configStr)))
                    return StyleConfig.GetDynamicConfig(configStr);
            }
            configStr = string.Format("{0}.{1}", cConfigKey, configKey);
            if (!string.IsNullOrEmpty(StyleConfig.GetDynamicConfig(configStr)))
                return StyleConfig.GetDynamicConfig(configStr);
            // Second round: the key is rebuilt with the literal prefix "Form." instead of the
            // form's type name. This gives settings that apply to controls on any form, and they
            // are used only when no form-specific key has a value.
            cConfigKey = controlType.Name;
            if(!(control is Form) && control.TopLevelControl is Form)
                cConfigKey = string.Format("Form.{0}", cConfigKey);
            checkControlNameKey = !string.IsNullOrEmpty(control.Name) ? control.Name : null;
            if (checkControlNameKey != null&&!(control is Form) && control.TopLevelControl is Form)
                checkControlNameKey = string.Format("Form.{0}", checkControlNameKey);
            if (checkControlNameKey != null)
            {
                configStr = string.Format("{0}.{1}", checkControlNameKey, configKey);
                if (!string.IsNullOrEmpty(StyleConfig.GetDynamicConfig(configStr)))
                    return StyleConfig.GetDynamicConfig(configStr);
            }
            // The last key is returned as it is, so the result can be null or empty when nothing
            // is configured at all.
            return StyleConfig.GetDynamicConfig(string.Format("{0}.{1}", cConfigKey, configKey));

        }
        private static Color HexStringToColor(string hexColor) 
        {
            return StyleConfig.HexStringToColor(hexColor);
        }

        public static int GetBarSafeFontSize(ControlType type)
        {
            // Header, WorkItem, MenuItem and TemplateItem get 10 and every other type gets 8.
            // Landscape adds 2, so a Header in landscape gets 12.
            int fontsize = 8;
            switch (type)
            {
                case ControlType.Header: fontsize = 10; break;
                case ControlType.WorkItem: fontsize = 10; break;
                case ControlType.MenuItem: fontsize = 10; break;
                case ControlType.TemplateItem: fontsize = 10; break;
            }

            if (IsLandscape()) fontsize = fontsize + 2;

            return fontsize;
        }

        /// <summary>
        /// When plugged in, only the charge icon is chosen. Otherwise VeryHigh and High map to the
        /// full icon, Medium to the three-quarter icon, and every other level to the quarter icon.
        /// The image stays null when the chosen icon has no configured name.
        /// </summary>
        public static Image GetBattery(BatteryLevel level, int perc, bool pluggedIn)
        {
            Image image = null;


            if (pluggedIn)
            {
                if (!string.IsNullOrEmpty(StyleConfig.GetBatteryIcon(enumBatteryLevel.Charge)))
                {
                    image = GetImage(StyleConfig.GetBatteryIcon(enumBatteryLevel.Charge), true);
                }
            }
            else
            {
                if (level == BatteryLevel.VeryHigh || level == BatteryLevel.High)
                {
                    if (!string.IsNullOrEmpty(StyleConfig.GetBatteryIcon(enumBatteryLevel.Full)))
                    {
                        image = GetImage(StyleConfig.GetBatteryIcon(enumBatteryLevel.Full), true);
                    }
                }
                else if (level == BatteryLevel.Medium)
                {
                    if (!string.IsNullOrEmpty(StyleConfig.GetBatteryIcon(enumBatteryLevel.ThreeQuaters)))
                    {
                        image = GetImage(StyleConfig.GetBatteryIcon(enumBatteryLevel.ThreeQuaters), true);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(StyleConfig.GetBatteryIcon(enumBatteryLevel.Quater)))
                    {
                        image = GetImage(StyleConfig.GetBatteryIcon(enumBatteryLevel.Quater), true);
                    }
                }
            }


            // With percentage display on and no charger, the level-based icon is replaced by the
            // blank icon, and the number is drawn on it only when perc is zero or more.
            if (StyleConfig.ShowBatteryPerc && !pluggedIn)
            {
                image = GetImage(StyleConfig.GetBatteryIcon(enumBatteryLevel.Blank), true);
                if (image != null && perc > -1)
                {
                    using (Graphics master = Graphics.FromImage(image))
                    {

                        // The bitmap comes from the cache, so the same instance is drawn on every
                        // time; clearing it to white first removes the number drawn by the
                        // previous call.
                        master.Clear(Color.White);
                        using (Font font = new Font("Tahoma", 8, FontStyle.Bold))
                        {
                            // The number is drawn in black above 15 percent and in red at 15 or
                            // below.
                            using (SolidBrush brush = new SolidBrush(perc > 15 ? Color.Black : Color.Red))
                            {
                                string text = perc.ToString();
                                SizeF textSize = master.MeasureString(text, font);
                                // The text is centred on the image shifted 3 pixels right, using
                                // width minus 4. With a 24-pixel-wide image and 10-pixel-wide
                                // text, x = (24 - 4) / 2 - 5 + 3 = 8.
                                master.DrawString(text, font, brush, new RectangleF(((image.Width - 4f) / 2f) - (textSize.Width / 2f) + 3f, (image.Height / 2f) - (textSize.Height / 2f), textSize.Width, textSize.Height), new StringFormat(StringFormatFlags.NoWrap));
                            }
                        }

                    }
                }
            }

            return image;
        }
    }

    /// <summary>
    /// A message-only window that drops hot key messages and passes every other message on to the
    /// base MessageWindow.
    /// </summary>
    internal class internalMessageWindow : Microsoft.WindowsCE.Forms.MessageWindow
    {

        private Form referedForm;

        public internalMessageWindow(Form referedForm)
        {
            this.referedForm = referedForm;
        }

        /// <summary>
        /// Windows message number for hot key notifications, compared with msg.Msg in WndProc.
        /// </summary>
        public const int WM_HOTKEY = 786;

        protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
        {
            int message = msg.Msg;
            if (message == WM_HOTKEY)
            {
                // Returning without calling the base method means no further handling is done for
                // hot key messages.
                return;

            }
            else
            {
                base.WndProc(ref msg);
            }
        }

    }
}
