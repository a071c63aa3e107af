using System;
using System.IO;

namespace TALDANEX.Entities.Geometries
{
    #region GeometryType Enum
    public enum GeometryType
    {
        gtPoint,
        gtPoint3D,
        gtPolyline
    }
    #endregion

    #region Geometry
    /// <summary>
    /// A geometry's kind and its coordinates: x, y for a point, x, y, z for a 3D point and x, y
    /// pairs for a polyline.
    /// </summary>
    public class Geometry
    {
        private GeometryType m_GType;
        private double[] m_Coordinates;

        public Geometry(GeometryType GType, double[] Coordinates)
        {
            m_GType = GType;
            m_Coordinates = Coordinates;
        }

        public GeometryType GType
        {
            get { return m_GType; }
        }

        public double[] Coordinates
        {
            get { return m_Coordinates; }
        }
    }
    #endregion

    #region GeometryFactory
    public class GeometryFactory
    {
        /// <summary>
        /// Reads the bytes SaveGeometry wrote, and no more, from the stream's position.
        /// </summary>
        public Geometry LoadGeometry(Stream AStream)
        {
            BinaryReader br = new BinaryReader(AStream);
            GeometryType tmpType = (GeometryType)br.ReadInt32();
            double[] tmpCoordinates = new double[br.ReadInt32()];
            for (int i = 0; i < tmpCoordinates.Length; i++)
            {
                tmpCoordinates[i] = br.ReadDouble();
            }
            return new Geometry(tmpType, tmpCoordinates);
        }

        /// <summary>
        /// Writes the type as Int32, the number of coordinates as Int32 and then each coordinate as
        /// a double, so the bytes carry their own length.
        /// </summary>
        public void SaveGeometry(Stream AStream, Geometry Value)
        {
            BinaryWriter bw = new BinaryWriter(AStream);
            bw.Write((Int32)Value.GType);
            bw.Write(Value.Coordinates.Length);
            foreach (double tmpCoordinate in Value.Coordinates)
            {
                bw.Write(tmpCoordinate);
            }
        }
    }
    #endregion
}
