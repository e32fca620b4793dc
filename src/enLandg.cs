/*
 * Loads a binary-serialized map of land polygons grouped by whole-degree cell and answers whether
 * a lon/lat position lies on land. InitLandGData must run first: it empties any earlier data, then
 * deserializes the file through a binder that throws on types outside a fixed set, or uses an
 * empty map when the file is missing. IsLandPos truncates the position to its cell key, scales it
 * to long coordinates and tests it against each polygon of that cell with PointInPolygon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace _ENCHART_PRESENTATION
{
    public class enLandg
    {
        // land data is keyed by the whole-degree cell (lon, lat)
        // each cell holds a list of polygons, points are (lon, lat) multiplied by scale
        // this land data is only for SEA/LAND boundary check

        private Dictionary<(int, int), List<List<Tuple<long, long>>>> landData; // from serializable data 
        public Dictionary<(int, int), List<List<Tuple<long, long>>>> LandData { get { return landData; } private set { } }

        /// <summary>
        /// Degrees become integer units, e.g. 126.5 becomes 1265000000000.
        /// </summary>
        private readonly double scale = 10000000000.0d;// coordinate scale multiply

        public enLandg()
        {
            ;
        }

        public void InitLandGData(string path)
        {
            // Clearing each cell list first also empties lists that callers still hold through
            // LandData.
            if (landData != null)
            {
                foreach (KeyValuePair<(int, int), List<List<Tuple<long, long>>>> cell in landData)
                {
                    cell.Value.Clear();
                }
                landData.Clear();// if exist, clear
            }

            if (File.Exists(path))
            {
                FileInfo fi = new FileInfo(path);
                using (FileStream fs = fi.OpenRead())
                {
                    BinaryFormatter bft = new BinaryFormatter();
                    bft.Binder = new LandDataBinder();
                    // A root object of another type makes this cast throw InvalidCastException.
                    landData = (Dictionary<(int, int), List<List<Tuple<long, long>>>>)bft.Deserialize(fs);
                }
            }
            else
            {
                landData = new Dictionary<(int, int), List<List<Tuple<long, long>>>>();// no land data
            }
        }


        /// <summary>
        /// Calling this before InitLandGData throws NullReferenceException, since landData is still
        /// null.
        /// </summary>
        public bool IsLandPos(double lon, double lat)
        {
            // The cast truncates toward zero, e.g. lon 126.7, lat 37.4 gives key (126, 37), and
            // both -0.5 and 0.5 give 0.
            int i_lon = (int)lon;
            int i_lat = (int)lat;
            if (landData.ContainsKey((i_lon, i_lat)))
            {
                List<List<Tuple<long, long>>> polygons = landData[(i_lon, i_lat)];
                bool isLand = false;
                foreach (List<Tuple<long, long>> p in polygons)
                {
                    // Any nonzero result counts, so a point exactly on a polygon boundary is
                    // reported as land.
                    if (PointInPolygon(((long)(lon * scale), (long)(lat * scale)), p) != 0)
                    {
                        isLand = true;
                        break;
                    }
                }
                return isLand;
            }
            else return false;
        }

        /// <summary>
        /// PointInPolygon, returns 1 when inside, 0 when outside, -1 when on the boundary
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private int PointInPolygon((long, long) pt, List<Tuple<long, long>> path)
        {
            int result = 0;
            int cnt = path.Count, i;
            // Fewer than three vertices enclose no area, so the point is treated as outside.
            if (cnt < 3) return 0;
            Tuple<long, long> ip = path[0];
            // Running i up to cnt adds the closing edge from the last vertex back to path[0].
            for (i = 1; i <= cnt; i++)
            {
                Tuple<long, long> ipNext = i == cnt ? path[0] : path[i];
                // On the boundary when pt equals the next vertex, or the edge is horizontal at
                // pt's Y with pt's X between its ends.
                if (ipNext.Item2 == pt.Item2 && (ipNext.Item1 == pt.Item1 || (ip.Item2 == pt.Item2 && (ipNext.Item1 > pt.Item1) == (ip.Item1 < pt.Item1))))
                    return -1; // on boundary
                {
                    // The edge crosses the horizontal line through pt; each crossing right of pt
                    // flips result between 0 and 1, an even-odd count.
                    if ((ip.Item2 < pt.Item2) != (ipNext.Item2 < pt.Item2))
                        if (ip.Item1 >= pt.Item1)
                        {
                            // Both ends lie right of pt, so the crossing is surely to its right.
                            if (ipNext.Item1 > pt.Item1) result = 1 - result;
                            else
                            {
                                // Cross-product sign gives pt's side of the edge, and zero means
                                // pt lies on it; doubles are used because products of values near
                                // 1e12 would overflow long.
                                double d = (double)(ip.Item1 - pt.Item1) * (double)(ipNext.Item2 - pt.Item2) - (double)(ipNext.Item1 - pt.Item1) * (double)(ip.Item2 - pt.Item2);
                                if (d == 0) return -1; // on boundary
                                else if ((d > 0) == (ipNext.Item2 > ip.Item2)) result = 1 - result;
                            }
                        }
                        else if (ipNext.Item1 > pt.Item1)
                        {
                            double d = (double)(ip.Item1 - pt.Item1) * (double)(ipNext.Item2 - pt.Item2) - (double)(ipNext.Item1 - pt.Item1) * (double)(ip.Item2 - pt.Item2);
                            if (d == 0) return -1; // on boundary
                            else if ((d > 0) == (ipNext.Item2 > ip.Item2)) result = 1 - result;
                        }
                }
                ip = ipNext;// move next one
            }
            return result;
        }

        private sealed class LandDataBinder : SerializationBinder
        {
            /// <summary>
            /// The dictionary's default comparer type is listed because Dictionary serializes its
            /// comparer along with its entries.
            /// </summary>
            private static readonly HashSet<Type> allowed = new HashSet<Type>
            {
                typeof(Dictionary<(int, int), List<List<Tuple<long, long>>>>),
                typeof(KeyValuePair<(int, int), List<List<Tuple<long, long>>>>),
                typeof(List<List<Tuple<long, long>>>),
                typeof(List<Tuple<long, long>>),
                typeof(Tuple<long, long>),
                typeof((int, int)),
                EqualityComparer<(int, int)>.Default.GetType(),
                typeof(int),
                typeof(long)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null for a name it cannot resolve, which the check below
                // then rejects.
                Type t = Type.GetType(typeName + ", " + assemblyName);
                Type check = t;
                while (check != null && check.IsArray) check = check.GetElementType();
                if (check == null || !allowed.Contains(check))
                    throw new SerializationException("Unexpected type in land data: " + typeName);
                return t;
            }
        }
    }
}
