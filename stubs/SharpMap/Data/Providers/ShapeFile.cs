// Stand-in for SharpMap 0.9's SharpMap.Data.Providers.ShapeFile: the features of an ESRI shapefile,
// read whole when it is constructed (Open and Close have nothing to do). From the .shp: Point,
// PolyLine and Polygon records (and their Z and M forms, whose x and y are used); records of other
// types, and those without points, are skipped. From the .dbf beside it (same name, .dbf or .DBF),
// when there is one: each field as a column of trimmed text (UTF-8), matched to the shapes by
// record number.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SharpMap.Geometries;

namespace SharpMap.Data.Providers
{
    public class ShapeFile : IProvider
    {
        private readonly List<Geometry> shapes = new List<Geometry>();
        private readonly List<string> fields = new List<string>();
        private readonly List<string[]> records = new List<string[]>();

        public ShapeFile(string filename)
        {
            ReadShapes(filename);
            foreach (string extension in new[] { ".dbf", ".DBF" })
            {
                string attributes = Path.ChangeExtension(filename, extension);
                if (File.Exists(attributes))
                {
                    ReadAttributes(attributes);
                    break;
                }
            }
        }

        public void Open()
        {
        }

        public void Close()
        {
        }

        public void ExecuteIntersectionQuery(BoundingBox box, FeatureDataSet ds)
        {
            FeatureDataTable table = new FeatureDataTable();
            table.Columns.Add("Oid", typeof(int));
            foreach (string field in fields)
                table.Columns.Add(field, typeof(string));
            for (int i = 0; i < shapes.Count; i++)
            {
                if (shapes[i] == null || !box.Intersects(shapes[i].GetBoundingBox()))
                    continue;
                FeatureDataRow row = (FeatureDataRow)table.NewRow();
                row[0] = i;
                if (i < records.Count)
                    for (int f = 0; f < fields.Count; f++)
                        row[f + 1] = records[i][f];
                row.Geometry = shapes[i];
                table.Rows.Add(row);
            }
            ds.Tables.Add(table);
        }

        // The main file: a 100-byte header (file code 9994 and the file's length in 16-bit words,
        // both big-endian), then records of an 8-byte header (number and content length in words,
        // big-endian) and the content (little-endian).
        private void ReadShapes(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            if (data.Length < 100 || BigEndian(data, 0) != 9994)
                throw new InvalidDataException(filename + " is not a shapefile.");
            int end = Math.Min(data.Length, BigEndian(data, 24) * 2);
            for (int at = 100; at + 8 <= end; at += 8 + BigEndian(data, at + 4) * 2)
                shapes.Add(ReadShape(data, at + 8));
        }

        private static Geometry ReadShape(byte[] data, int at)
        {
            switch (BitConverter.ToInt32(data, at))
            {
                case 1: case 11: case 21:
                    return new Point(BitConverter.ToDouble(data, at + 4), BitConverter.ToDouble(data, at + 12));
                case 3: case 13: case 23:
                    return ReadParts(data, at, false);
                case 5: case 15: case 25:
                    return ReadParts(data, at, true);
                default:
                    return null;
            }
        }

        // After the type: the box (4 doubles), the number of parts and of points, the index of each
        // part's first point, then the points (x, y).
        private static Geometry ReadParts(byte[] data, int at, bool polygon)
        {
            int partCount = BitConverter.ToInt32(data, at + 36);
            int pointCount = BitConverter.ToInt32(data, at + 40);
            int points = at + 44 + 4 * partCount;
            List<Point[]> parts = new List<Point[]>();
            for (int p = 0; p < partCount; p++)
            {
                int first = BitConverter.ToInt32(data, at + 44 + 4 * p);
                int next = p + 1 < partCount ? BitConverter.ToInt32(data, at + 48 + 4 * p) : pointCount;
                Point[] part = new Point[next - first];
                for (int k = 0; k < part.Length; k++)
                {
                    int xy = points + 16 * (first + k);
                    part[k] = new Point(BitConverter.ToDouble(data, xy), BitConverter.ToDouble(data, xy + 8));
                }
                parts.Add(part);
            }
            return pointCount > 0 ? new Shape(polygon, parts) : null;
        }

        // The dBASE file: record count (at 4), header and record lengths (at 8 and 10), then 32-byte
        // field descriptors (name in the first 11 bytes, width at 16) up to the byte 0x0D; each
        // record is a deletion flag and the fields' fixed-width text.
        private void ReadAttributes(string filename)
        {
            byte[] data = File.ReadAllBytes(filename);
            int count = BitConverter.ToInt32(data, 4);
            int headerLength = BitConverter.ToInt16(data, 8);
            int recordLength = BitConverter.ToInt16(data, 10);
            List<int> widths = new List<int>();
            for (int at = 32; at + 32 <= headerLength && data[at] != 0x0D; at += 32)
            {
                int nameLength = Array.IndexOf(data, (byte)0, at, 11);
                fields.Add(Encoding.ASCII.GetString(data, at, (nameLength < 0 ? at + 11 : nameLength) - at));
                widths.Add(data[at + 16]);
            }
            for (int r = 0; r < count && headerLength + (r + 1) * recordLength <= data.Length; r++)
            {
                int at = headerLength + r * recordLength + 1;
                string[] values = new string[widths.Count];
                for (int f = 0; f < widths.Count; at += widths[f], f++)
                    values[f] = Encoding.UTF8.GetString(data, at, widths[f]).Trim();
                records.Add(values);
            }
        }

        private static int BigEndian(byte[] data, int at)
        {
            return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
        }
    }
}
