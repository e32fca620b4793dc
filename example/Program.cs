/*
 * Writes a sample land file, or loads one into an enLandg and prints "land" or "sea" for each
 * longitude/latitude pair given after the file name. The sample is a dictionary from whole-degree
 * cell to lists of polygons, serialized with BinaryFormatter. Each polygon corner is stored as
 * longs scaled by the same factor used for loading. Exit code 0 means success, 1 means the file
 * was refused, and 2 means bad arguments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace _ENCHART_PRESENTATION
{
    public static class Program
    {
        private const double scale = 10000000000.0d;// coordinate scale multiply, as enLandg uses

        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--write-sample")
            {
                WriteSample(args[1]);
                Console.WriteLine("sample land data written to " + Path.GetFullPath(args[1]));
                return 0;
            }
            // A file plus whole pairs needs an odd count of at least three: "FILE 10.5 20.5"
            // passes, while "FILE 10.5" (2) and "FILE 1 2 3" (4) show usage.
            if (args.Length < 3 || args.Length % 2 == 0)
            {
                Console.Error.WriteLine("usage: example --write-sample FILE | example FILE LON LAT [LON LAT ...]");
                return 2;
            }

            enLandg land = new enLandg();
            // Only SerializationException is turned into exit code 1; any other exception from
            // loading propagates.
            try
            {
                land.InitLandGData(args[0]);
            }
            catch (SerializationException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 1;
            }
            for (int i = 1; i < args.Length; i += 2)
            {
                // InvariantCulture makes "126.5" parse the same on every locale; text that is not
                // a number throws FormatException, which is not caught.
                double lon = double.Parse(args[i], CultureInfo.InvariantCulture);
                double lat = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
                Console.WriteLine(args[i] + " " + args[i + 1] + " " + (land.IsLandPos(lon, lat) ? "land" : "sea"));
            }
            return 0;
        }

        // two islands, each inside one whole-degree cell keyed by (int)lon, (int)lat
        private static void WriteSample(string path)
        {
            Dictionary<(int, int), List<List<Tuple<long, long>>>> data = new Dictionary<(int, int), List<List<Tuple<long, long>>>>();
            data[(126, 37)] = new List<List<Tuple<long, long>>> { Polygon(126.2, 37.2, 126.8, 37.2, 126.8, 37.8, 126.2, 37.8) };
            // The int cast truncates toward zero, so -70.5 gives cell -70 rather than -71, and
            // this triangle is filed under (-70, -33).
            data[(-70, -33)] = new List<List<Tuple<long, long>>> { Polygon(-70.2, -33.2, -70.8, -33.2, -70.5, -33.8) };
            using (FileStream fs = File.Create(path))
            {
                new BinaryFormatter().Serialize(fs, data);
            }
        }

        /// <summary>
        /// Takes flattened lon, lat pairs. An odd count throws at lonLat[i + 1]. Each value is
        /// multiplied by scale and cast to long, dropping any fraction, so 126.2 becomes about
        /// 1.262e12.
        /// </summary>
        private static List<Tuple<long, long>> Polygon(params double[] lonLat)
        {
            List<Tuple<long, long>> p = new List<Tuple<long, long>>();
            for (int i = 0; i < lonLat.Length; i += 2)
                p.Add(Tuple.Create((long)(lonLat[i] * scale), (long)(lonLat[i + 1] * scale)));
            return p;
        }
    }
}
