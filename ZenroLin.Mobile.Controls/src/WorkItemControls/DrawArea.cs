/*
 * Implements a signature/sketch pad on a PictureBox that records strokes as lists of PointAndColor
 * and draws them straight onto a Graphics obtained from the control. A mouse press starts a
 * stroke, and each move appends a point, marks the parent DrawControl dirty and redraws the
 * current stroke. OnPaint redraws a border and every stroke. ToString serializes the strokes as a
 * "~W,H-" header followed by one line per stroke (ARGB colour, then x,y pairs), gzips that text
 * and Base64-encodes it. Load(string, bool) reverses that, and the Text property round-trips
 * through the pair. GetImage renders the same strokes into a standalone bitmap.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using ZenroLin.Mobile.Sync;
using ZenroLin.Exceptions;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Linq;

namespace ZenroLin.Mobile.Controls.WorkItemControls
{
    class DrawArea : PictureBox
    {
        /// <summary>
        /// Surface that Draw, OnPaint and Clear paint on; replaced at every mouse press. What is
        /// drawn here is not kept, so repaints redraw from points.
        /// </summary>
        private Graphics graphics;
        private PointAndColor lastPoint;
        /// <summary>
        /// Each inner list is one stroke; the last one is the stroke being extended.
        /// </summary>
        private List<List<PointAndColor>> points;

        private string text;

        /// <summary>
        /// The thickness of the lines
        /// </summary>
        public int LineThickness { get; set; }

        /// <summary>
        /// Null when there are no strokes; the Load methods add a list before appending so this
        /// always refers to the new stroke.
        /// </summary>
        private List<PointAndColor> currentPoints
        {
            get
            {
                if (points.Count > 0)
                {
                    return points[points.Count - 1];
                }
                return null;
            }
        }

        public List<List<PointAndColor>> Points
        {
            get { return this.points; }
        }

        public DrawArea()
        {
            points = new List<List<PointAndColor>>();
            this.SizeMode = PictureBoxSizeMode.StretchImage;
            LineThickness = 1;
            graphics = this.CreateGraphics();
            graphics.Clear(this.BackColor);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            try
            {
                // Pumps pending window messages while a sync is reported in progress, before the
                // move is handled.
                if (ClientSyncAgent.IsSyncing)
                {
                    Application.DoEvents();
                }
                // Moves before the first stroke exists are ignored.
                if (currentPoints != null)
                {
                    lastPoint = new PointAndColor(new Point(e.X, e.Y), this.ForeColor);
                    currentPoints.Add(lastPoint);

                    if (this.Parent != null)
                    {
                        ((DrawControl)this.Parent).SetDirty();
                    }

                    //only draw if more than one point
                    if (currentPoints.Count > 1)
                    {
                        // Redraws every segment of the current stroke, not only the newest: a
                        // 10-point stroke draws 9 lines on this move.
                        this.Draw();
                    }
                }

                base.OnMouseMove(e);
            }
            catch (Exception ex)
            {
                ExceptionHandling.HandleException(ex);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Starts a new stroke unless the last one is still empty. This avoids piling up empty
            // lists from taps with no movement. The stroke is drawn on the pad as it is now, sized
            // and shown.
            if (points.Count == 0 || currentPoints.Count > 0)
            {
                points.Add(new List<PointAndColor>());
            }
            // The old surface is disposed and a new one created from the control each time a
            // stroke begins.
            graphics.Dispose();
            graphics = this.CreateGraphics();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// draw the lines that make up the drawing.
        /// </summary>
        protected void Draw()
        {
            if (currentPoints != null)
            {
                for (int i = 1; i < currentPoints.Count; i++)
                {
                    PointAndColor thisPoint = currentPoints[i];
                    PointAndColor lastPoint = currentPoints[i - 1];
                    graphics.DrawLine(new Pen(lastPoint.Color, LineThickness), lastPoint.Point.X, lastPoint.Point.Y, thisPoint.Point.X, thisPoint.Point.Y);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // One-pixel frame on the control's edges: for a 100×50 control the lines run to x=99
            // and y=49.
            graphics.DrawLine(new Pen(Color.Black, 1), 0, 0, this.Width - 1, 0);
            graphics.DrawLine(new Pen(Color.Black, 1), 0, 0, 0, this.Height - 1);
            graphics.DrawLine(new Pen(Color.Black, 1), this.Width - 1, 0, this.Width - 1, this.Height - 1);
            graphics.DrawLine(new Pen(Color.Black, 1), this.Width - 1, this.Height - 1, 0, this.Height - 1);

            for (int i = 0; i < Points.Count; i++)
            {
                // Segments join consecutive points, so a single-point stroke draws nothing.
                for (int j = 1; j < Points[i].Count; j++)
                {
                    PointAndColor thisPoint = Points[i][j];
                    PointAndColor lastPoint = Points[i][j - 1];
                    graphics.DrawLine(new Pen(lastPoint.Color, LineThickness), lastPoint.Point.X, lastPoint.Point.Y, thisPoint.Point.X, thisPoint.Point.Y);
                }
            }
        }

        /// <summary>
        /// load the points that make up the drawing
        /// </summary>
        /// <param name="loadPoints">the points to load</param>
        public void Load(PointAndColor[][] loadPoints)
        {
            // Replaces any existing drawing; each inner array becomes its own stroke.
            Clear();
            foreach (PointAndColor[] list in loadPoints)
            {
                points.Add(new List<PointAndColor>());
                foreach (PointAndColor item in list)
                {
                    currentPoints.Add(item);
                }
            }
            this.Draw();
        }

        /// <summary>
        /// load the points that make up the drawing
        /// </summary>
        /// <param name="loadPoints">the points to load</param>
        public void Load(Point[][] loadPoints)
        {
            Clear();
            foreach (Point[] list in loadPoints)
            {
                points.Add(new List<PointAndColor>());
                foreach (Point point in list)
                {
                    // Plain points carry no colour and are loaded as black.
                    currentPoints.Add(new PointAndColor(point, Color.Black));
                }
            }
            this.Draw();
        }

        public void Load(string pointString, bool compressed)
        {
            Clear();
            if (!string.IsNullOrEmpty(pointString))
            {
                string decompressed;
                if (compressed)
                {
                    // Compressed input is Base64 text of gzipped data, as produced by ToString.
                    using (MemoryStream compressedStream = new MemoryStream(Convert.FromBase64String(pointString)))
                    {
                        GZipStream decompressor = new GZipStream(compressedStream, CompressionMode.Decompress);
                        decompressed = new StreamReader(decompressor).ReadToEnd();
                        decompressor.Close();
                        compressedStream.Close();
                    }
                }
                else
                {
                    decompressed = pointString;
                }

                if (decompressed.StartsWith("~"))
                {
                    // Strips everything through the first '-': "~240,120--16777216,10,20" keeps
                    // "-16777216,10,20". The stored size is not applied.
                    decompressed = decompressed.Remove(0, decompressed.IndexOf('-') + 1); //remove the size header from the string
                }

                StringReader reloadReader = new StringReader(decompressed);
                string currentLine = null;

                while ((currentLine = reloadReader.ReadLine()) != null)
                {
                    if (!string.IsNullOrEmpty(currentLine))
                    {
                        points.Add(new List<PointAndColor>());
                        // A line such as "-16777216,10,20,11,22" gives colour ARGB -16777216
                        // (opaque black) and points (10,20) and (11,22). Non-numeric fields make
                        // Convert.ToInt32 throw.
                        string[] currentLineParts = currentLine.Split(',');
                        Color currentColor = Color.FromArgb(Convert.ToInt32(currentLineParts[0]));
                        for (int i = 1; i < currentLineParts.Length; i += 2)
                        {
                            PointAndColor pointAndColor = new PointAndColor(new Point(Convert.ToInt32(currentLineParts[i]), Convert.ToInt32(currentLineParts[i + 1])), currentColor);
                            currentPoints.Add(pointAndColor);
                        }
                    }
                }
            }
            this.Draw();
        }

        public static Image ConvertToImage(string pointData, bool compressed)
        {
            // Renders through a temporary pad, so the image takes that instance's Width and Height
            // rather than the stored header size.
            DrawArea area = new DrawArea();
            area.Load(pointData, compressed);
            return area.GetImage();
        }

        /// <summary>
        /// clears the list of points from the internal list
        /// </summary>
        public void Clear()
        {
            points.Clear();
            // Empties the strokes and wipes the surface; Refresh repaints, which redraws the
            // border.
            graphics.Clear(this.BackColor);
            this.Refresh();
        }

        public override string Text
        {
            get
            {
                // Reading serializes the current strokes; setting expects the compressed form, so
                // Text round-trips through ToString and Load.
                text = this.ToString();
                return text;
            }
            set
            {
                text = value;
                this.Load(value, true);
            }
        }

        /// <summary>
        /// Gets the picture drawn on the drawArea.
        /// </summary>
        /// <returns></returns>
        public Image GetImage()
        {
            // Draws any background Image, then every stroke, onto a new bitmap owned by the
            // caller; nothing is drawn to the screen.
            Bitmap drawImage = new Bitmap(this.Width, this.Height);
            using (Graphics graphics = Graphics.FromImage(drawImage))
            {
                graphics.Clear(this.BackColor);
                if (this.Image != null)
                {
                    graphics.DrawImage(this.Image, 0, 0);
                }
                for (int i = 0; i < Points.Count; i++)
                {
                    for (int j = 1; j < Points[i].Count; j++)
                    {
                        PointAndColor thisPoint = Points[i][j];
                        PointAndColor lastPoint = Points[i][j - 1];
                        graphics.DrawLine(new Pen(lastPoint.Color, this.LineThickness), lastPoint.Point.X, lastPoint.Point.Y, thisPoint.Point.X, thisPoint.Point.Y);
                    }
                }
            }

            return drawImage;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Header with the pad size; Load skips it.
            sb.AppendFormat("~{0},{1}-", this.Width, this.Height);
            int writeCount = 0;
            foreach (List<PointAndColor> line in points)
            {
                //only write if there is some sort of data to write to the server
                if (line.Count > 0)
                {
                    // Newlines go only between strokes, and empty strokes are skipped.
                    if (writeCount > 0)
                    {
                        sb.AppendLine();
                    }
                    // Only the first point's colour is written, and Load applies it to the whole
                    // stroke.
                    sb.Append(line[0].Color.ToArgb().ToString() + ",");
                    foreach (PointAndColor point in line)
                    {
                        sb.Append(point.ToString() + ",");
                    }
                    // Drops the trailing comma.
                    sb.Remove(sb.Length - 1, 1);
                    writeCount++;
                }
            }

            //if no points were written, don't bother compressing and writing a bunch of nothing...
            if (sb.ToString() == string.Format("~{0},{1}-", this.Width, this.Height))
            {
                return string.Empty;
            }

            using (MemoryStream compressedStream = new MemoryStream())
            {
                // leaveOpen keeps the MemoryStream usable after Close writes out the remaining
                // gzip data, so it can be rewound and read with ToArray.
                GZipStream compressor = new GZipStream(compressedStream, CompressionMode.Compress, true);
                byte[] uncompressed = Encoding.Default.GetBytes(sb.ToString());
                compressor.Write(uncompressed, 0, uncompressed.Length);
                compressor.Close();
                compressedStream.Flush();
                compressedStream.Position = 0;

                string returnString = Convert.ToBase64String(compressedStream.ToArray());
                compressedStream.Close();
                return returnString;
            }

        }
    }
}
