/*
 * Immutable point. The two-argument constructor sets Z to 0. Json.NET builds instances through the
 * three-argument constructor, matching x, y and z to the properties of the same names.
 */
using MELDERIA.IxleRex.Interfaces.Models;
using Newtonsoft.Json;

namespace MELDERIA.IxleRex.Data.DataModels
{
    public class Coordinate : ICoordinate
    {
        public Coordinate(double x, double y) : this(x, y, 0)
        {
        }

        [JsonConstructor]
        public Coordinate(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }
    }
}
