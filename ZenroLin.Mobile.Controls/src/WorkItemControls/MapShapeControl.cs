/*
 * Wraps a map image control with zoom in, zoom out and zoom-to-GPS buttons, and records the point
 * last tapped or double-tapped as the control's value. Text and ToString expose that point as
 * invariant-culture "longitude,latitude", and setting Text moves it. IDirty is met through a flag
 * that raises SetAsDirty when SetDirty is called, while IRequired's HasValue looks at the map
 * control's Location rather than at the tapped point.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SharpMap.Rendering;
using SharpMap.Layers;
using SharpMap.Data.Providers;
using SharpMap.Geometries;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using Microsoft.WindowsMobile.Forms;
using System.Data.Common;
using ZenroLin.Mobile.Core;
using System.Drawing.Drawing2D;
using System.Globalization;
using Point = SharpMap.Geometries.Point;
using ZenroLin.Mobile.Devices.GPS;
using ZenroLin.Mobile.Configuration;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public partial class MapShapeControl : UserControl, IDirty, IRequired
    {
        /// <summary>
        /// Raised each time the flag is set to true, even if it was already true.
        /// </summary>
        public event EventHandler SetAsDirty;
        private bool dirty = false;

        private bool isDirty
        {
            get { return dirty; }
            set
            {
                dirty = value;
                if (dirty && SetAsDirty != null)
                {
                    SetAsDirty(this, EventArgs.Empty);
                }
            }
        }

        public bool IsDirty
        {
            get { return isDirty; }
        }

        public List<MapShapeImageControl.Point> PlotPoints { get; set; }

        private MapShapeImageControl.Point lastLocation = new MapShapeImageControl.Point();

        public MapShapeImageControl.Point LastLocation
        {
            get { return this.lastLocation; }
            set { this.lastLocation = value; }
        }

        public string OutlineColor { get; set; }

        public string BackgroundColor { get; set; }

        private string text;

        public int? SRID
        {
            get { return this.mapShape.SRID; }
        }

        /// <summary>
        /// Taps are wired after InitializeComponent has created mapShape; the
        /// zoom-to-current-location button is hidden when GPS is disabled in the configuration.
        /// </summary>
        public MapShapeControl()
        {
            InitializeComponent();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;

            this.mapShape.Tap += new EventHandler<TapEventArgs>(mapShape_Tap);
            this.mapShape.DoubleTap += new EventHandler<TapEventArgs>(mapShape_DoubleTap);

            if (!AppConfig.GPSEnabled)
            {
                this.btnZoomCurrentLocation.Visible = false;
            }
        }

        /// <summary>
        /// Taps only store the point; they do not mark the control dirty.
        /// </summary>
        void mapShape_DoubleTap(object sender, TapEventArgs e)
        {
            this.lastLocation = e.Point;
        }

        void mapShape_Tap(object sender, TapEventArgs e)
        {
            this.lastLocation = e.Point;
        }

        public void Load(string shapeFile, int? srid)
        {
            this.mapShape.Load(shapeFile, srid);
        }

        /// <summary>
        /// Text is "longitude,latitude", longitude first. The setter parses with the invariant
        /// culture. Fewer than two parts throws, and extra parts are ignored.
        /// </summary>
        public override string Text
        {
            get
            {
                // The getter ignores the stored text and rebuilds it from lastLocation, so "18.50,
                // -33.90" set earlier reads back as "18.5,-33.9".
                this.text = this.ToString();
                return this.text;
            }
            set
            {
                this.text = value;
                this.lastLocation = new MapShapeImageControl.Point() { Longitude = Convert.ToDouble(this.text.Split(',')[0], CultureInfo.InvariantCulture), Latitude = Convert.ToDouble(text.Split(',')[1], CultureInfo.InvariantCulture) };
            }

        }

        /// <summary>
        /// Invariant culture keeps '.' as the decimal mark, so the string parses back through the
        /// Text setter whatever the device culture.
        /// </summary>
        public override string ToString()
        {
            return this.lastLocation.Longitude.ToString(CultureInfo.InvariantCulture) + "," + this.lastLocation.Latitude.ToString(CultureInfo.InvariantCulture);
        }

        internal void SetDirty()
        {
            isDirty = true;
        }


        #region IRequired

        public bool IsRequired { get; set; }

        public bool HasValue
        {
            get
            {
                // Depends on mapShape's Location, not on lastLocation, so tapping a point does not
                // by itself change this result.
                return this.mapShape.Location != System.Drawing.Point.Empty;
            }
        }

        public string RequiredMessage { get; set; }

        #endregion

        private void btnZoom_Click(object sender, EventArgs e)
        {
            this.mapShape.ZoomIn();
        }

        private void btnZoomOut_Click(object sender, EventArgs e)
        {
            this.mapShape.ZoomOut();
        }

        private void btnZoomCurrentLocation_Click(object sender, EventArgs e)
        {
            try
            {
                // Zooms to the current GPS fix without changing lastLocation.
                this.mapShape.ZoomPoint(new MapShapeImageControl.Point() { Latitude = GPSUtil.Current.Latitude, Longitude = GPSUtil.Current.Longitude });
            }
            catch
            {
                // maybe gps is not on
                // ignore exception
            }
        }
    }
}
