// Stand-in for the missing Brejc.Geometry.Rasters library part: ESRI world files (six-line georeference of a bitmap).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Brejc.Common.FileSystem;
using Brejc.Geometry;

namespace Brejc.Geometry.Rasters
{
    public interface IWorldFileHandler
    {
        string ConstructWorldFileName(string bitmapFileName);
    }

    public class WorldFileHandler : IWorldFileHandler
    {
        /// <summary>
        /// "map.png" gives "map.pgw": the first and last letters of the extension plus "w".
        /// </summary>
        public string ConstructWorldFileName(string bitmapFileName)
        {
            string ext = Path.GetExtension(bitmapFileName);
            string worldExt = ext.Length >= 3 ? string.Concat(ext.Substring(0, 2), ext.Substring(ext.Length - 1), "w") : ext + "w";
            return Path.ChangeExtension(bitmapFileName, worldExt);
        }
    }

    public class WorldFile
    {
        private readonly string fileName;

        public WorldFile(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Gets or sets the coordinates of the centre of the upper-left pixel.
        /// </summary>
        public PointD2 Coordinates { get; set; }

        public double PixelSizeX { get; set; }

        public double PixelSizeY { get; set; }

        public double RotationX { get; set; }

        public double RotationY { get; set; }

        public static WorldFile Load(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            Func<int, double> value = i => double.Parse(lines[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return new WorldFile(fileName)
            {
                PixelSizeX = value(0),
                RotationY = value(1),
                RotationX = value(2),
                PixelSizeY = value(3),
                Coordinates = new PointD2(value(4), value(5)),
            };
        }

        public void Save(IFileSystem fileSystem, IList<string> generatedFiles)
        {
            File.WriteAllText(
                this.fileName,
                string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:R}\r\n{1:R}\r\n{2:R}\r\n{3:R}\r\n{4:R}\r\n{5:R}\r\n",
                    this.PixelSizeX,
                    this.RotationY,
                    this.RotationX,
                    this.PixelSizeY,
                    this.Coordinates.X,
                    this.Coordinates.Y));
            generatedFiles.Add(this.fileName);
        }
    }
}
