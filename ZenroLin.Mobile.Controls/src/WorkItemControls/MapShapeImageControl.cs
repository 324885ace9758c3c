/*
 * Shows one shapefile layer as a SharpMap rendering inside a PictureBox, and lets the user pan,
 * zoom and pick shapes on it. Load must run before the query methods, because they all use
 * myLayer.DataSource. Every view change goes through Move or ZoomLevel into DrawMap, which
 * replaces Image with a fresh GetMap rendering and refreshes. OnPaint then draws the name of the
 * last pressed shape and the PlotPoints dots over that image. Dragging pans the map, and releasing
 * the press queries the feature under it. Tap and DoubleTap report the cursor in world
 * coordinates, plus whether the cursor falls inside the bounding box of the shape chosen by
 * SelectObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using ZenroLin.Mobile.Configuration;
using ZenroLin.Mobile.Style;
using SharpMap.Data;
using SharpMap.Data.Providers;
using SharpMap.Geometries;
using SharpMap.Layers;
using WINFORM = System.Windows.Forms;


namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    public class MapShapeImageControl : WINFORM.PictureBox, ISupportInitialize
    {
        /// <summary>
        /// Fraction of the current Zoom: ZoomIn takes 1000 to 700, and ZoomOut takes 1000 to 1300.
        /// </summary>
        const float ZOOM_FACTOR = 0.3f;

        private EventHandler<TapEventArgs> DoubleTapEvent;

        public event EventHandler<TapEventArgs> DoubleTap
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { DoubleTapEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { DoubleTapEvent -= value; }
        }

        private EventHandler<TapEventArgs> TapEvent;
        public event EventHandler<TapEventArgs> Tap
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { TapEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { TapEvent -= value; }
        }

        /// <summary>
        /// A copy of the geometry found by SelectObject; null until a match is found, and cleared
        /// when a new search removes the previous highlight.
        /// </summary>
        private SharpMap.Geometries.Geometry selectedObject;
        /// <summary>
        /// Created at 300 by 600 pixels, and every world/image conversion uses that size, not the
        /// control's size.
        /// </summary>
        private SharpMap.Map myMap;
        private VectorLayer myLayer;
        /// <summary>
        /// Highlight layer added by SelectObject, removed and disposed before the next search
        /// result is added.
        /// </summary>
        private VectorLayer selectLayer;
        /// <summary>
        /// Pending drag offsets in image pixels, measured as last point minus current point; below
        /// the pan threshold they wait for the release.
        /// </summary>
        private int dX;
        private int dY;

        public List<Point> PlotPoints { get; set; }

        /// <summary>
        /// Point where the press began or the last pan happened. Mouse up sets it to null, so
        /// moving without a press does not pan. It starts at 0,0.
        /// </summary>
        private System.Drawing.Point? lastMouse = new System.Drawing.Point?(new System.Drawing.Point(0, 0));
        /// <summary>
        /// Name read from the second column of the feature under the last release; drawn in the top
        /// left corner when not empty.
        /// </summary>
        private string lastGeomName = "";

        /// <summary>
        /// Current cursor in world coordinates, with X as Longitude and Y as Latitude.
        /// </summary>
        public Point MouseLocation
        {
            get
            {
                SharpMap.Geometries.Point p = myMap.ImageToWorld(this.PointToClient(WINFORM.Control.MousePosition));
                return new Point() { Longitude = p.X, Latitude = p.Y };
            }
        }

        public string OutlineColor { get; set; }
        public string BackgroundColor { get; set; }

        public void Load(string shapeFile, int? srid)
        {
            // SharpMap reads the shapes' names from the .dbf beside the .shp, so it is fetched too.
            StyleManager.GetFile(System.IO.Path.ChangeExtension(shapeFile, ".dbf"));
            myLayer.DataSource = new ShapeFile(StyleManager.GetFile(shapeFile));
            // With no srid given, the layer uses 1984 as its SRID.
            if (srid.HasValue == false)
            {
                myLayer.SRID = 1984;
            }
            else
            {
                myLayer.SRID = srid.Value;
            }

            // OutlineColor and BackgroundColor are parsed by StyleConfig; a value that gives no
            // color falls back to a black outline and a white fill.
            Color? clrOutline = StyleConfig.GetColorFromColor(this.OutlineColor);
            myLayer.Style.Outline = new System.Drawing.Pen((clrOutline.HasValue) ? clrOutline.Value : Color.Black, 1);
            Color? clrFill = StyleConfig.GetColorFromColor(this.BackgroundColor);
            myLayer.Style.Fill = new System.Drawing.SolidBrush((clrFill.HasValue) ? clrFill.Value : Color.White);
            myLayer.Style.EnableOutline = true;
            myMap.Layers.Add(myLayer);
            myMap.ZoomToExtents();

            // The top left corner of the layer's envelope is turned into pixels and used as the
            // pan offset. If it maps to 10,20, the center shifts 10 pixels right and 20 down.
            SharpMap.Geometries.Point n = new SharpMap.Geometries.Point(myLayer.Envelope.Left, myLayer.Envelope.Top);
            System.Drawing.Point p = myMap.WorldToImage(n);
            System.Drawing.Point pn = myMap.WorldToImage(n);
            this.Move(p.X, pn.Y);


        }

        /// <summary>
        /// The layer has no data source and is not on the map until Load, so OnPaint renders no map
        /// before then.
        /// </summary>
        public MapShapeImageControl()
        {
            PlotPoints = new List<Point>();
            myMap = new SharpMap.Map(new Size(300, 600));
            myLayer = new VectorLayer("Items");
        }

        protected override void OnMouseMove(WINFORM.MouseEventArgs e)
        {
            if (e.Button == WINFORM.MouseButtons.Left && lastMouse.HasValue)
            {
                dX = (lastMouse.Value.X - e.X);
                dY = (lastMouse.Value.Y - e.Y);

                // Pressing at 100,100 and moving to 92,100 gives dX 8, so Move(8, 0) runs and the
                // next offsets are measured from 92,100.
                if (dX > 5 || dY > 5)
                {
                    this.Move(dX, dY);
                    dX = 0;
                    dY = 0;
                    lastMouse = new System.Nullable<System.Drawing.Point>(new System.Drawing.Point(e.X, e.Y));
                }

            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseDown(WINFORM.MouseEventArgs e)
        {
            lastMouse = new System.Nullable<System.Drawing.Point>(new System.Drawing.Point(e.X, e.Y));
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(WINFORM.MouseEventArgs e)
        {

            // Offsets that stayed at or below the threshold are applied on release.
            if (dX != 0 || dY != 0)
            {
                this.Move(dX, dY);
            }
            dX = 0;
            dY = 0;
            if (lastMouse.HasValue)
            {
                // The press point becomes a zero-size world box that is used for a feature query.
                SharpMap.Geometries.Point pImg = myMap.ImageToWorld(lastMouse.Value);
                BoundingBox bbox = pImg.GetBoundingBox();

                // When the layer has a coordinate transformation, the inverse transformation maps
                // the box back into the layer's source coordinates before the query.
                if (myLayer.CoordinateTransformation != null)
                {
                    bbox = SharpMap.CoordinateSystems.Transformations.GeometryTransform.TransformBox(bbox, myLayer.CoordinateTransformation.MathTransform.Inverse());
                }
                FeatureDataSet featuresReturned = new FeatureDataSet();
                // The data source is opened only for this one query.
                myLayer.DataSource.Open();
                myLayer.DataSource.ExecuteIntersectionQuery(bbox, featuresReturned);
                myLayer.DataSource.Close();
                if (featuresReturned.Tables.Count > 0 && featuresReturned.Tables[0].Rows.Count > 0)
                {
                    // The second column of the first returned row is used as the name;
                    // SelectObject matches against the same column.
                    this.lastGeomName = Convert.ToString(featuresReturned.Tables[0][0][1]);

                }
                else
                {
                    this.lastGeomName = "";
                }
                this.Refresh();
            }
            lastMouse = null;
            base.OnMouseUp(e);
        }


        /// <summary>
        /// Nothing is computed unless Tap has handlers. The position comes from the current cursor,
        /// and the selection test uses the selected shape's bounding box, not its outline.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (TapEvent != null)
            {

                SharpMap.Geometries.Point p1 = myMap.ImageToWorld(this.PointToClient(WINFORM.Control.MousePosition));
                // check if inside from last pick
                bool bSel = false;
                if (selectedObject != null)
                {
                    bSel = selectedObject.GetBoundingBox().Contains(p1);
                }
                TapEvent(this, new TapEventArgs(new MapShapeImageControl.Point() { Longitude = p1.X, Latitude = p1.Y }) { InselectedObject = bSel });
            }

            base.OnClick(e);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            // The base event is raised first, then DoubleTap with the same data Tap would carry.
            base.OnDoubleClick(e);
            if (DoubleTapEvent != null)
            {

                SharpMap.Geometries.Point p1 = myMap.ImageToWorld(this.PointToClient(WINFORM.Control.MousePosition));
                // check if inside from last pick
                bool bSel = false;
                if (selectedObject != null)
                {
                    bSel = selectedObject.GetBoundingBox().Contains(p1);
                }
                DoubleTapEvent(this, new TapEventArgs(new MapShapeImageControl.Point() { Longitude = p1.X, Latitude = p1.Y }) { InselectedObject = bSel });
            }
        }


        protected override void OnKeyDown(WINFORM.KeyEventArgs e)
        {
            // The Up key zooms in and the Down key zooms out; other keys only reach the base
            // handler.
            if (e.KeyCode == WINFORM.Keys.Up)
            {
                this.ZoomIn();
            }
            else if (e.KeyCode == WINFORM.Keys.Down)
            {
                this.ZoomOut();
            }

            base.OnKeyDown(e);

        }


        /// <summary>
        /// Adds the offsets to the center's pixel position and makes the world point at the result
        /// the new center. Center at 150,300 with Move(50, 100) becomes the point at 200,400, so
        /// positive offsets shift the view right and down.
        /// </summary>
        public void Move(int left, int top)
        {
            System.Drawing.Point p = this.myMap.Center.TransformToImage(myMap);
            p.X += left;
            p.Y += top;
            SharpMap.Geometries.Point p1 = myMap.ImageToWorld(p);
            myMap.Center.X = p1.X;
            myMap.Center.Y = p1.Y;

            this.DrawMap();
        }

        /// <summary>
        /// Sets the map's Zoom directly and redraws.
        /// </summary>
        public void ZoomLevel(double zoom)
        {
            myMap.Zoom = zoom;
            this.DrawMap();
        }

        /// <summary>
        /// Lowers Zoom by ZOOM_FACTOR, then pans by -50,-100 pixels, which also redraws.
        /// </summary>
        public void ZoomIn()
        {
            myMap.Zoom = myMap.Zoom - (ZOOM_FACTOR * myMap.Zoom);
            this.Move(-50, -100);
        }

        public void ZoomOut()
        {
            myMap.Zoom = myMap.Zoom + (ZOOM_FACTOR * myMap.Zoom);
            this.Move(50, 100);
        }

        /// <summary>
        /// Returns false and leaves the view unchanged when nothing is selected.
        /// </summary>
        public bool ZoomSelected()
        {

            if (selectedObject != null)
            {
                myMap.ZoomToBox(selectedObject.GetBoundingBox());

                SharpMap.Geometries.Point n = new SharpMap.Geometries.Point(selectedObject.GetBoundingBox().Left,
                selectedObject.GetBoundingBox().Top);

                System.Drawing.Point p = myMap.WorldToImage(n);
                System.Drawing.Point pn = myMap.WorldToImage(n);
                this.Move(p.X, pn.Y);

                return true;
            }
            return false;
        }


        /// <summary>
        /// The point is mapped into the layer's source coordinates when a transformation is set,
        /// framed in a box grown by 0.001 on each axis, and then shifted by 50,100 pixels.
        /// </summary>
        public void ZoomPoint(Point point)
        {
            SharpMap.Geometries.Point p = new SharpMap.Geometries.Point(point.Longitude, point.Latitude);
            if (myLayer.CoordinateTransformation != null)
            {
                p = SharpMap.CoordinateSystems.Transformations.GeometryTransform.TransformPoint(p, myLayer.CoordinateTransformation.MathTransform.Inverse());
            }
            myMap.ZoomToBox(p.GetBoundingBox().Grow(0.001, 0.001));
            this.Move(50, 100);
        }

        protected override void OnPaint(WINFORM.PaintEventArgs e)
        {
            // Renders the map on demand when there is no image yet but layers exist.
            if (this.Image == null && myMap.Layers.Count > 0)
            {
                this.DrawMap();
            }
            base.OnPaint(e);
            if (string.IsNullOrEmpty(lastGeomName) == false)
            {
                // Name and dots are drawn after base.OnPaint so they appear over the map image.
                e.Graphics.DrawString(lastGeomName, new Font(System.Drawing.FontFamily.GenericSerif, 10, FontStyle.Regular), new SolidBrush(Color.Blue), 2, 0);
            }
            foreach (Point plotPoint in this.PlotPoints)
            {
                SharpMap.Geometries.Point p1 = new SharpMap.Geometries.Point(plotPoint.Longitude, plotPoint.Latitude);
                if (myLayer.CoordinateTransformation != null)
                {
                    p1 = SharpMap.CoordinateSystems.Transformations.GeometryTransform.TransformPoint(p1, myLayer.CoordinateTransformation.MathTransform.Inverse());
                }

                System.Drawing.Point p = myMap.WorldToImage(p1);

                // A 12-pixel circle centred on the point, hence the 6-pixel offsets.
                e.Graphics.FillEllipse(new SolidBrush(plotPoint.Color), p.X - 6, p.Y - 6, 12, 12);
            }



        }

        public override void Refresh()
        {
            base.Refresh();
        }

        /// <summary>
        /// Disposes the previous bitmap before replacing it. GetMap renders every layer, including
        /// the highlight layer. With no layers, Image stays null.
        /// </summary>
        private void DrawMap()
        {
            if (this.Image != null)
            {
                this.Image.Dispose();
                this.Image = null;
            }
            if (myMap.Layers.Count > 0)
            {
                this.Image = myMap.GetMap();
            }
            this.Refresh();

        }

        /// <summary>
        /// Searches every feature inside the layer's envelope, removes the previous highlight, then
        /// matches the trimmed second column against the trimmed description.
        /// </summary>
        public void SelectObject(string description)
        {
            myLayer.DataSource.Open();
            FeatureDataSet ds = new FeatureDataSet();
            myLayer.DataSource.ExecuteIntersectionQuery(myLayer.Envelope, ds);
            if (ds.Tables.Count > 0)
            {
                if (selectLayer != null)
                {
                    myMap.Layers.Remove(selectLayer);
                    selectLayer.Dispose();
                    selectLayer = null;
                    selectedObject = null;
                }
                DataRow[] foundRows;
                // don't need a SQL Server statement
                foundRows = ds.Tables[0].Select("trim([" + ds.Tables[0].Columns[1].ColumnName.Replace("]", "\\]") + "]) = '" + description.Trim().Replace("'", "''") + "'");
                if (foundRows.Length > 0)
                {
                    SharpMap.Geometries.Geometry g = ((FeatureDataRow)foundRows[0]).Geometry;
                    // Copied through its binary form so the highlight layer owns a geometry
                    // separate from the query result.
                    SharpMap.Geometries.Geometry gGeom = SharpMap.Geometries.Geometry.GeomFromWKB(g.AsBinary());
                    this.selectedObject = gGeom;

                    selectLayer = new VectorLayer("Select");
                    selectLayer.DataSource = new GeometryProvider(gGeom);
                    selectLayer.SRID = this.SRID.Value;
                    selectLayer.Style.Outline = new System.Drawing.Pen(Color.Gray, 1);
                    selectLayer.Style.Fill = new System.Drawing.SolidBrush(Color.Khaki);
                    selectLayer.Style.EnableOutline = true;
                    myMap.Layers.Add(selectLayer);
                    this.DrawMap();

                }
            }
            myLayer.DataSource.Close();
        }

        /// <summary>
        /// Builds a box 2 pixels around the point and reports whether any feature intersects it. A
        /// point at pixel 120,80 is tested with the world box from 118,78 to 122,82.
        /// </summary>
        public bool PointOnGeometry(Point point)
        {
            myLayer.DataSource.Open();
            FeatureDataSet ds = new FeatureDataSet();


            SharpMap.Geometries.Point p = new SharpMap.Geometries.Point(point.Longitude, point.Latitude);
            int nPixelFuzz = 2;
            int nPixelFuzzY = 2;
            System.Drawing.Point pImg = myMap.WorldToImage(p);
            System.Drawing.Point imgMin = new System.Drawing.Point(pImg.X - nPixelFuzz, pImg.Y - nPixelFuzzY);
            System.Drawing.Point imgMax = new System.Drawing.Point(pImg.X + nPixelFuzz, pImg.Y + nPixelFuzzY);
            SharpMap.Geometries.Point pImgMin = myMap.ImageToWorld(imgMin);
            SharpMap.Geometries.Point pImgMax = myMap.ImageToWorld(imgMax);

            BoundingBox box = new BoundingBox(pImgMin, pImgMax);

            if (myLayer.CoordinateTransformation != null)
            {
                box = SharpMap.CoordinateSystems.Transformations.GeometryTransform.TransformBox(box, myLayer.CoordinateTransformation.MathTransform.Inverse());
            }

            myLayer.DataSource.ExecuteIntersectionQuery(box, ds);
            bool bRet = (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0) ? false : true;
            myLayer.DataSource.Close();

            return bRet;

        }

        /// <summary>
        /// Longitude is used as X and Latitude as Y; Color is read only when the point is drawn
        /// from PlotPoints.
        /// </summary>
        public class Point
        {
            public double Latitude { get; set; }
            public double Longitude { get; set; }
            public Color Color { get; set; }
        }

        public int? SRID
        {
            get
            {
                return this.myLayer.SRID;
            }
        }






        #region ISupportInitialize Members

        /// <summary>
        /// BeginInit and EndInit do nothing.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        #endregion
    }
}
