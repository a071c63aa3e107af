/*
 * Checks Symbol and Symbols through case-insensitive attribute access, binary save and load, and
 * geometry and custom-property handling. It also covers the two-row property-array helpers,
 * collection indexing, and type names. NewSymbol sets identity and name through properties rather
 * than attributes. RoundTrip saves, rewinds and loads into a fresh instance. It then asserts that
 * loading consumed exactly the saved bytes, which is what lets fields such as Name be read
 * correctly after a geometry.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TALDANEX.Entities.BaseEntityClass;
using TALDANEX.Entities.Geometries;
using TALDANEX.Entities.SymbolEntity;
using Xunit;

namespace TALDANEX.Entities.Tests
{
    public class SymbolEntityTests
    {
        private static Symbol NewSymbol(string ObjectID, string Name)
        {
            Symbol tmpSymbol = new Symbol();
            tmpSymbol.ObjectID = ObjectID;
            tmpSymbol.MetaClassName = "Symbol";
            tmpSymbol.Name = Name;
            return tmpSymbol;
        }

        /// <summary>
        /// The new() constraint lets the helper build an empty target of the same type to load
        /// into.
        /// </summary>
        private static T RoundTrip<T>(T Value) where T : GeneralObject, new()
        {
            MemoryStream tmpStream = new MemoryStream();
            Value.SaveToStream(tmpStream);
            tmpStream.Position = 0;
            T tmpResult = new T();
            tmpResult.LoadFromStream(tmpStream);
            // Position equal to Length proves the load read neither too few nor too many bytes.
            Assert.Equal(tmpStream.Length, tmpStream.Position);
            return tmpResult;
        }

        [Fact]
        public void AttributesAreSetAndReadByNameInAnyCase()
        {
            Symbol tmpSymbol = new Symbol();
            // EntiretyTypeEnum has no named members, so the value is cast from an int.
            tmpSymbol.SetAttrByName("IsEntirety", (EntiretyTypeEnum)1);
            // The test expects conversion on set: the int 7 reads back as the string "7", and
            // HEIGHT 2 as 2.0.
            tmpSymbol.SetAttrByName("objectid", 7);
            tmpSymbol.SetAttrByName("MetaClassName", "Meta");
            tmpSymbol.SetAttrByName("Name", "符号");
            // Width is expected back as (double)0.1f, about 0.10000000149011612 rather than 0.1.
            // So the value passes through a float on the way.
            tmpSymbol.SetAttrByName("width", 0.1);
            tmpSymbol.SetAttrByName("HEIGHT", 2);
            // The int 2 is expected to become stIconSymbol, and the string "1" stGraphSymbol. A
            // name such as "stIconSymbol" must throw FormatException, so strings are parsed only
            // as numbers.
            tmpSymbol.SetAttrByName("SymbolType", 2);

            Assert.Equal((EntiretyTypeEnum)1, tmpSymbol.GetAttrByName("ISENTIRETY"));
            Assert.Equal("7", tmpSymbol.GetAttrByName("ObjectID"));
            Assert.Equal("Meta", tmpSymbol.GetAttrByName("metaclassname"));
            Assert.Equal("符号", tmpSymbol.GetAttrByName("name"));
            Assert.Equal((double)0.1f, tmpSymbol.GetAttrByName("Width"));
            Assert.Equal(2.0, tmpSymbol.GetAttrByName("height"));
            Assert.Equal(SymbolType.stIconSymbol, tmpSymbol.GetAttrByName("symboltype"));
            tmpSymbol.SetAttrByName("SYMBOLTYPE", "1");
            Assert.Equal(SymbolType.stGraphSymbol, tmpSymbol.symbolType);
            Assert.Throws<FormatException>(() => tmpSymbol.SetAttrByName("SYMBOLTYPE", "stIconSymbol"));
            tmpSymbol.SetAttrByName("SYMBOLTYPE", SymbolType.stPointSymbol);
            Assert.Equal(SymbolType.stPointSymbol, tmpSymbol.GetAttrByName("SYMBOLTYPE"));
            Assert.Null(tmpSymbol.GetAttrByName("NoSuchAttribute"));
        }

        [Fact]
        public void SymbolRoundTripsThroughStreamInGbk()
        {
            Symbol tmpSymbol = NewSymbol("S1", "符号");
            tmpSymbol.Width = 1.5;
            tmpSymbol.Height = 2.5;
            tmpSymbol.symbolType = SymbolType.stIconSymbol;

            MemoryStream tmpStream = new MemoryStream();
            tmpSymbol.SaveToStream(tmpStream);
            byte[] tmpBytes = tmpStream.ToArray();
            // Name is written last; in GBK its two characters take four bytes.
            Assert.Equal(4, tmpBytes[tmpBytes.Length - 5]);

            Symbol tmpLoaded = RoundTrip(tmpSymbol);
            Assert.Equal("S1", tmpLoaded.ObjectID);
            Assert.Equal("Symbol", tmpLoaded.MetaClassName);
            Assert.Equal("符号", tmpLoaded.Name);
            Assert.Equal(1.5, tmpLoaded.Width);
            Assert.Equal(2.5, tmpLoaded.Height);
            Assert.Equal(SymbolType.stIconSymbol, tmpLoaded.symbolType);
            Assert.Null(tmpLoaded.Geometry);
        }

        [Fact]
        public void GeometryRoundTripsThroughStreamBeforeName()
        {
            Symbol tmpSymbol = NewSymbol("S1", "Road");
            // The geometry is saved before the name, so reading Name back correctly depends on
            // LoadGeometry consuming exactly what SaveGeometry wrote.
            tmpSymbol.Geometry = new Geometry(GeometryType.gtPolyline, new double[] { 0, 1, 2.5, 3 });

            Symbol tmpLoaded = RoundTrip(tmpSymbol);
            Assert.Equal(GeometryType.gtPolyline, tmpLoaded.Geometry.GType);
            Assert.Equal(new double[] { 0, 1, 2.5, 3 }, tmpLoaded.Geometry.Coordinates);
            Assert.Equal("Road", tmpLoaded.Name);
        }

        [Theory]
        [InlineData(GeometryType.gtPoint, SymbolType.stGraphSymbol)]
        [InlineData(GeometryType.gtPoint3D, SymbolType.stGraphSymbol)]
        [InlineData(GeometryType.gtPolyline, SymbolType.stPointSymbol)]
        public void GeometryAttributeCopiesGeometryAndSetsSymbolType(GeometryType GType, SymbolType Expected)
        {
            Symbol tmpSource = new Symbol();
            // A symbol with no geometry is expected to report GEOMETRY as null.
            Assert.Null(tmpSource.GetAttrByName("GEOMETRY"));
            tmpSource.Geometry = new Geometry(GType, new double[] { 1, 2, 3, 4 });
            Symbol tmpTarget = new Symbol();
            // Starting from stIconSymbol shows that the type comes from the geometry. Points, 2D
            // or 3D, are expected to give stGraphSymbol and a polyline stPointSymbol.
            tmpTarget.symbolType = SymbolType.stIconSymbol;

            tmpTarget.SetAttrByName("geometry", tmpSource.GetAttrByName("GEOMETRY"));
            Assert.Equal(GType, tmpTarget.Geometry.GType);
            Assert.Equal(new double[] { 1, 2, 3, 4 }, tmpTarget.Geometry.Coordinates);
            Assert.Equal(Expected, tmpTarget.symbolType);

            // Clearing the geometry with null is expected to leave the symbol type as the geometry
            // last set it.
            tmpTarget.SetAttrByName("GEOMETRY", null);
            Assert.Null(tmpTarget.Geometry);
            Assert.Equal(Expected, tmpTarget.symbolType);
        }

        [Fact]
        public void CustomPropertiesCopyToAnotherSymbol()
        {
            Symbol tmpSource = new Symbol();
            // Colour isn't a known attribute. The test expects the array given under it to become
            // the custom properties, readable back as BinaryFormatter bytes.
            tmpSource.SetAttrByName("Colour", new object[,] { { "Colour", "Size" }, { "Red", 3 } });
            Symbol tmpTarget = new Symbol();

            tmpTarget.SetAttrByName("CUSTOMPROPERTIES", tmpSource.GetAttrByName("CUSTOMPROPERTIES"));
            BinaryFormatter bf = new BinaryFormatter();
            CustomProperties tmpProperties = (CustomProperties)bf.Deserialize(
                new MemoryStream((byte[])tmpTarget.GetAttrByName("CUSTOMPROPERTIES")));
            Assert.Equal(new object[,] { { "Colour", "Size" }, { "Red", 3 } }, tmpProperties.GetProperties());
        }

        [Fact]
        public void PropertiesArrayIsSetAndReadByNameAndRoundTripsThroughStream()
        {
            Symbol tmpSymbol = new Symbol();
            object[,] tmpProperties = new object[,] { { "Colour", "Size" }, { "Red", 3 } };
            // Row 0 holds names and row 1 values. Setting Size replaces 3 with 4 in column 1, and
            // an unknown name reads as null.
            tmpSymbol.SetValueByAttr("Size", tmpProperties, 4);
            Assert.Equal(4, tmpSymbol.GetValueByAttr("Size", tmpProperties));
            Assert.Equal("Red", tmpSymbol.GetValueByAttr("Colour", tmpProperties));
            Assert.Null(tmpSymbol.GetValueByAttr("Weight", tmpProperties));

            MemoryStream tmpStream = new MemoryStream();
            tmpSymbol.WritePropertiesToIStream(tmpStream, tmpProperties);
            tmpStream.Position = 0;
            object[,] tmpRead = null;
            tmpSymbol.ReadPropertiesFromIStream(tmpStream, ref tmpRead);
            Assert.Equal(tmpStream.Length, tmpStream.Position);
            // Values come back from the stream as strings, so 4 reads as "4" while "Red" is
            // unchanged.
            Assert.Equal(new object[,] { { "Colour", "Size" }, { "Red", "4" } }, tmpRead);
        }

        [Fact]
        public void SymbolsAppendInsertDeleteAndLookUp()
        {
            Symbols tmpSymbols = new Symbols();
            tmpSymbols.Append(NewSymbol("A", "First"));
            tmpSymbols.Append(NewSymbol("B", "Second"));
            // At this point only B matches "B", by ObjectID, so C goes in before it. This gives A,
            // C, B, and the byte index 0 then puts D first: D, A, C, B.
            tmpSymbols.Insert("B", NewSymbol("C", "B"));
            tmpSymbols.Insert((byte)0, NewSymbol("D", "Fourth"));
            Assert.Equal(4, tmpSymbols.Count);
            Assert.Equal("D", tmpSymbols[0].ObjectID);
            Assert.Equal("C", tmpSymbols[2].ObjectID);

            // "B" is the ObjectID of one member and the Name of another: the last match wins.
            tmpSymbols.Delete("B");
            // Deleting "B" removes B at index 3, the later match, rather than C, whose Name is
            // "B". C therefore stays at index 2.
            Assert.Equal("C", tmpSymbols[2].ObjectID);
            tmpSymbols.Delete("First");
            // With D and C left, index -1 is expected to delete nothing and not throw, so Count
            // stays 2.
            tmpSymbols.Delete(-1);
            Assert.Equal(2, tmpSymbols.Count);
            Assert.Equal("D", tmpSymbols[0].ObjectID);

            // An unmatched string throws with a message key, as does an index of an unsupported
            // type such as double.
            Assert.Equal("E_NOOBJECTOFINDEX_MSG", Assert.Throws<Exception>(() => tmpSymbols.Delete("Z")).Message);
            Assert.Equal("E_ERRORINDEXTYPE_MSG", Assert.Throws<Exception>(() => tmpSymbols.Insert(1.0, new Symbol())).Message);
            tmpSymbols.Clear();
            Assert.Equal(0, tmpSymbols.Count);
        }

        [Fact]
        public void SymbolsRoundTripThroughStream()
        {
            Symbols tmpSymbols = new Symbols();
            tmpSymbols.Append(NewSymbol("A", "点"));
            tmpSymbols.Append(NewSymbol("B", "Line"));
            ((Symbol)tmpSymbols[1]).Geometry = new Geometry(GeometryType.gtPoint, new double[] { 5, 6 });

            Symbols tmpLoaded = RoundTrip(tmpSymbols);
            // A loaded collection is expected to have an empty MetaClassName, as none was set on
            // it.
            Assert.Equal("", tmpLoaded.MetaClassName);
            Assert.Equal(2, tmpLoaded.Count);
            Assert.Equal("点", ((Symbol)tmpLoaded[0]).Name);
            Assert.Equal("Line", ((Symbol)tmpLoaded[1]).Name);
            Assert.Equal(new double[] { 5, 6 }, ((Symbol)tmpLoaded[1]).Geometry.Coordinates);
        }

        [Fact]
        public void TypeNamesAndObjectTypes()
        {
            // Each type is expected to report a fixed identifier string of its own.
            Assert.Equal("045c6847-2598-42d6-8148-eb7f45bdd1f4", new Symbol().GetTypeName());
            Assert.Equal("520b8070-6312-4fbc-8f16-171fae7c7143", new Symbols().GetTypeName());
            Assert.Equal(ObjectTypeEnum.otSingle, new Symbol().ObjectType);
            Assert.Equal(ObjectTypeEnum.otCollection, new Symbols().ObjectType);
        }
    }
}
