/*
 * Builds two symbols, one carrying a point and one a polyline, and writes them to the file named
 * by the single argument. It then reads them back into a new collection and prints each one's
 * attributes and geometry. Each symbol is filled only through SetAttrByName, with its geometry
 * passed as the bytes GeometryFactory writes. The file is closed after saving and before it is
 * reopened for loading.
 */
using System;
using System.IO;
using TALDANEX.Entities.Geometries;
using TALDANEX.Entities.SymbolEntity;

namespace TALDANEX.Entities.Example
{
    /// <summary>
    /// Saves two symbols to the file given as the argument, loads them back and prints them.
    /// </summary>
    public static class Program
    {
        private static Symbol NewSymbol(string ObjectID, string Name, Geometry Value)
        {
            Symbol tmpSymbol = new Symbol();
            tmpSymbol.SetAttrByName("OBJECTID", ObjectID);
            tmpSymbol.SetAttrByName("METACLASSNAME", "Symbol");
            tmpSymbol.SetAttrByName("NAME", Name);
            // WIDTH gets an int and HEIGHT a double; the tests expect both to be read back as
            // doubles.
            tmpSymbol.SetAttrByName("WIDTH", 12);
            tmpSymbol.SetAttrByName("HEIGHT", 8.5);
            // The GEOMETRY attribute takes the geometry's bytes and sets the symbol type from it.
            MemoryStream tmpStream = new MemoryStream();
            // The point's bytes come to 24: 4 for the type, 4 for the count and 8 for each of its
            // two coordinates. The polyline's come to 56. ToArray copies the whole buffer whatever
            // the position.
            new GeometryFactory().SaveGeometry(tmpStream, Value);
            tmpSymbol.SetAttrByName("GEOMETRY", tmpStream.ToArray());
            return tmpSymbol;
        }

        public static int Main(string[] Args)
        {
            if (Args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example <file>");
                return 1;
            }
            Symbols tmpSymbols = new Symbols();
            tmpSymbols.Append(NewSymbol("1", "Well", new Geometry(GeometryType.gtPoint, new double[] { 10, 20 })));
            tmpSymbols.Append(NewSymbol("2", "Road", new Geometry(GeometryType.gtPolyline, new double[] { 0, 0, 5, 5, 10, 0 })));
            // File.Create truncates any existing file. Disposing flushes and closes it, so the
            // read that follows sees every byte.
            using (FileStream tmpFile = File.Create(Args[0]))
            {
                tmpSymbols.SaveToStream(tmpFile);
            }

            Symbols tmpLoaded = new Symbols();
            using (FileStream tmpFile = File.OpenRead(Args[0]))
            {
                tmpLoaded.LoadFromStream(tmpFile);
            }
            for (int i = 0; i < tmpLoaded.Count; i++)
            {
                // The indexer returns GeneralObject, so a cast is needed to reach Geometry.
                Symbol tmpSymbol = (Symbol)tmpLoaded[i];
                // SYMBOLTYPE was never set directly. The tests expect setting GEOMETRY to make it
                // stGraphSymbol for the point and stPointSymbol for the polyline.
                Console.WriteLine("{0} {1}: width {2}, height {3}, {4}, {5} ({6})",
                    tmpSymbol.GetAttrByName("OBJECTID"), tmpSymbol.GetAttrByName("NAME"),
                    tmpSymbol.GetAttrByName("WIDTH"), tmpSymbol.GetAttrByName("HEIGHT"),
                    tmpSymbol.GetAttrByName("SYMBOLTYPE"), tmpSymbol.Geometry.GType,
                    string.Join(", ", tmpSymbol.Geometry.Coordinates));
            }
            return 0;
        }
    }
}
