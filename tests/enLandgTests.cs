/*
 * Tests for enLandg that write land files into a temporary directory, load them with InitLandGData
 * and check IsLandPos and LandData. Every test loads its rings into cell (10, 20), except the
 * reload test, which adds (30, 40). xUnit builds a new instance per test, so each test gets its
 * own directory, which Dispose removes. The cases cover points inside and outside an island,
 * vertices and edges, a concave ring, a two-point ring, a missing file, loading a second file and
 * a file with another element type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;

namespace _ENCHART_PRESENTATION.Tests
{
    public class enLandgTests : IDisposable
    {
        /// <summary>
        /// Runs once per test instance, giving each test a fresh, uniquely named directory.
        /// </summary>
        private readonly string dir = Directory.CreateTempSubdirectory("enLandg").FullName;

        public void Dispose()
        {
            // Recursive, so the files written by the test are removed with the directory.
            Directory.Delete(dir, true);
        }

        // Writes a land file as the class reads it: whole-degree cells to polygons of (lon, lat) * 1e10.
        private string Write(string name, object data)
        {
            string path = Path.Combine(dir, name);
            using (FileStream fs = File.Create(path))
                new BinaryFormatter().Serialize(fs, data);
            return path;
        }

        /// <summary>
        /// Same scaling as the example's Polygon. Pairs are flattened, and an odd count throws.
        /// </summary>
        private static List<Tuple<long, long>> Ring(params double[] lonLat)
        {
            List<Tuple<long, long>> ring = new List<Tuple<long, long>>();
            for (int i = 0; i < lonLat.Length; i += 2)
                ring.Add(Tuple.Create((long)(lonLat[i] * 1e10), (long)(lonLat[i + 1] * 1e10)));
            return ring;
        }

        /// <summary>
        /// The ring goes into cell (10, 20), so points meant to hit it must have lon in [10, 11)
        /// and lat in [20, 21).
        /// </summary>
        private enLandg Load(List<Tuple<long, long>> ring)
        {
            Dictionary<(int, int), List<List<Tuple<long, long>>>> data = new Dictionary<(int, int), List<List<Tuple<long, long>>>>
            {
                [(10, 20)] = new List<List<Tuple<long, long>>> { ring }
            };
            enLandg land = new enLandg();
            land.InitLandGData(Write("land.bin", data));
            return land;
        }

        [Fact]
        public void LoadedIslandIsLandAndTheRestIsSea()
        {
            enLandg land = Load(Ring(10.25, 20.25, 10.75, 20.25, 10.75, 20.75, 10.25, 20.75));

            Assert.True(land.IsLandPos(10.5, 20.5));
            // 10.1 lies in the loaded cell but left of the square. 11.5 falls in cell (11, 20),
            // which has no data.
            Assert.False(land.IsLandPos(10.1, 20.5));
            Assert.False(land.IsLandPos(11.5, 20.5));
        }

        [Theory]
        [InlineData(10.25, 20.25)] // vertex
        [InlineData(10.5, 20.25)] // horizontal edge
        [InlineData(10.5, 20.5)] // sloping edge
        public void VertexAndEdgeCountAsLand(double lon, double lat)
        {
            // The right triangle's sloping edge runs from (10.75, 20.25) to (10.25, 20.75), where
            // lon + lat = 31.0. So (10.5, 20.5) lies exactly on it.
            enLandg land = Load(Ring(10.25, 20.25, 10.75, 20.25, 10.25, 20.75));

            Assert.True(land.IsLandPos(lon, lat));
        }

        [Theory]
        [InlineData(10.5, 20.7, false)] // notch
        [InlineData(10.3, 20.7, true)] // left arm
        public void ConcaveIslandNotchIsSea(double lon, double lat, bool expected)
        {
            // A U shape: the notch spans lon 10.4 to 10.6 above lat 20.4. So (10.5, 20.7) is in
            // the notch and (10.3, 20.7) is in the left arm.
            enLandg land = Load(Ring(10.2, 20.2, 10.8, 20.2, 10.8, 20.8, 10.6, 20.8, 10.6, 20.4, 10.4, 20.4, 10.4, 20.8, 10.2, 20.8));

            Assert.Equal(expected, land.IsLandPos(lon, lat));
        }

        [Fact]
        public void RingOfFewerThanThreePointsIsNeverLand()
        {
            // Two points form only a segment, so even its own endpoint is not land.
            enLandg land = Load(Ring(10.25, 20.5, 10.75, 20.5));

            Assert.False(land.IsLandPos(10.25, 20.5));
            Assert.False(land.IsLandPos(10.5, 20.5));
        }

        [Fact]
        public void MissingFileGivesNoLand()
        {
            enLandg land = new enLandg();
            // A missing file must not throw; it leaves LandData empty.
            land.InitLandGData(Path.Combine(dir, "missing.bin"));

            Assert.Empty(land.LandData);
            Assert.False(land.IsLandPos(10.5, 20.5));
        }

        [Fact]
        public void SecondFileReplacesTheFirst()
        {
            enLandg land = Load(Ring(10.25, 20.25, 10.75, 20.25, 10.75, 20.75));
            // Keeps a reference to the first file's polygon list. The later Empty check shows that
            // loading again clears this list in place instead of only replacing it.
            List<List<Tuple<long, long>>> taken = land.LandData[(10, 20)];
            Dictionary<(int, int), List<List<Tuple<long, long>>>> other = new Dictionary<(int, int), List<List<Tuple<long, long>>>>
            {
                [(30, 40)] = new List<List<Tuple<long, long>>> { Ring(30.25, 40.25, 30.75, 40.25, 30.75, 40.75) }
            };

            land.InitLandGData(Write("other.bin", other));

            Assert.Empty(taken);
            // (10.7, 20.5) lies inside the first triangle, below its diagonal, so answering sea
            // proves the old data is gone.
            Assert.False(land.IsLandPos(10.7, 20.5));
            Assert.True(land.IsLandPos(30.7, 40.5));
        }

        [Fact]
        public void FileOfAnotherTypeIsRefused()
        {
            // Tuple<int, int> instead of Tuple<long, long>. Loading must reject it with the
            // SerializationException that the example's Main reports as exit code 1.
            Dictionary<(int, int), List<List<Tuple<int, int>>>> data = new Dictionary<(int, int), List<List<Tuple<int, int>>>>
            {
                [(10, 20)] = new List<List<Tuple<int, int>>> { new List<Tuple<int, int>> { Tuple.Create(10, 20) } }
            };
            string path = Write("other-type.bin", data);

            Assert.Throws<SerializationException>(() => new enLandg().InitLandGData(path));
        }
    }
}
