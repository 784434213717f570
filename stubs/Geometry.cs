// Host stand-in (not the real host): the Autodesk.AutoCAD.Geometry API that the plug-in calls. Members that no host issue has filled yet
// throw NotImplementedException naming themselves.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.Internal.Calculator;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d
    {
        public Point2d(double x, double y) { X = x; Y = y; }
        public double X { get; }
        public double Y { get; }
    }

    public struct Point3d
    {
        public static bool operator ==(Point3d a, Point3d b) { throw new NotImplementedException("Point3d.op"); }
        public static bool operator !=(Point3d a, Point3d b) { throw new NotImplementedException("Point3d.op"); }
    }

    public struct Vector3d
    {
        public Vector3d CrossProduct(Vector3d v) { throw new NotImplementedException("Vector3d.CrossProduct"); }
    }

}
