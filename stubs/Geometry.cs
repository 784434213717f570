// Host stand-in (not the real host): the Autodesk.AutoCAD.Geometry values that the plug-in uses.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Constructors and most coordinates are internal here; AutoCAD makes them public.
    /// </summary>
    public struct Point2d
    {
        internal Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        internal double Y { get; }
    }

    public struct Point3d : IEquatable<Point3d>
    {
        internal Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        internal double X { get; }
        internal double Y { get; }
        internal double Z { get; }
        public bool Equals(Point3d other) { return X == other.X && Y == other.Y && Z == other.Z; }
        public override bool Equals(object obj) { return obj is Point3d && Equals((Point3d)obj); }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
        public override string ToString() { return FormattableString.Invariant($"({X},{Y},{Z})"); }
        public static bool operator ==(Point3d a, Point3d b) { return a.Equals(b); }
        public static bool operator !=(Point3d a, Point3d b) { return !a.Equals(b); }
    }

    public struct Vector3d
    {
        internal Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        internal double X { get; }
        internal double Y { get; }
        internal double Z { get; }
        public Vector3d CrossProduct(Vector3d v) { return new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X); }
    }
}
