/*
 * Models a map symbol with an identity (object ID, meta class name, entirety flag), a name, width,
 * height, a SymbolType and an optional Geometry, plus a Symbols list that holds such symbols.
 * Fields are reached either through typed properties or through GetAttrByName and SetAttrByName,
 * which switch on an upper-cased attribute name and pass geometry and custom properties as byte
 * arrays. SaveToStream and LoadFromStream write and read the fields in one fixed order, and
 * Symbols wraps a count of Symbol records with its own meta class name. A pair of helpers reads,
 * updates and persists properties held as a two-row object array, with names in row 0 and values
 * in row 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using TALDANEX.Entities.BaseEntityClass;
using TALDANEX.Entities.Geometries;

namespace TALDANEX.Entities.SymbolEntity
{
    #region Symbol
    [Serializable]
    public class Symbol : GeneralObject
    {
        /// <summary>
        /// GetTypeName passes this through Guid, so the returned type name is the lowercase
        /// hyphenated form of this constant.
        /// </summary>
        private string CLASS_Symbol = "045C6847-2598-42D6-8148-EB7F45BDD1F4"; //类型Guid
        public Symbol()
            : base()
        {
        }
        private EntiretyTypeEnum m_IsEntirety;

        private string m_ObjectID;

        private string m_MetaClassName;

        private Geometry m_Geometry = null;

        /// <summary>
        /// Looks up Name in a two-row array where Properties[0, i] is a name and Properties[1, i]
        /// its value, and returns null when no column matches. The search is case-sensitive and
        /// does not stop at the first hit, so with duplicate names the last matching column wins;
        /// each name must be a string or null, since it is cast before comparing.
        /// </summary>
        public object GetValueByAttr(string Name, object[,] Properties)
        {
            object tmpProperty = null;
            //取Properties的ＮＡＭＥ的值
            object[] tmpName = new object[Properties.GetUpperBound(1) + 1];
            for (int i = 0; i <= Properties.GetUpperBound(1); i++)
            {
                tmpName[i] = Properties[0, i];
            }
            //在tmpName里找要找的属性名
            int lowerBound = tmpName.GetLowerBound(0), upperBound = tmpName.GetUpperBound(0);
            for (int i = lowerBound; i <= upperBound; ++i)
            {
                if (String.Compare((string)tmpName[i], Name) == 0)
                {
                    //当找到后取Properties的VALUE值
                    tmpProperty = Properties[1, i];
                }
            }
            return tmpProperty;
        }
        /// <summary>
        /// Stores Value into every column whose name equals Name (case-sensitive); when none
        /// matches, the values are left as they were. Row 1 is copied out, updated and written back
        /// whole, so Properties is changed in place and the caller sees the new values.
        /// </summary>
        public void SetValueByAttr(string Name, object[,] Properties, object Value)
        {
            //取Properties的ＮＡＭＥ和VALUE的值
            object[] tmpName = new object[Properties.GetUpperBound(1) + 1];
            object[] tmpValue = new object[Properties.GetUpperBound(1) + 1];
            for (int i = 0; i <= Properties.GetUpperBound(1); i++)
            {
                tmpName[i] = Properties[0, i];
                tmpValue[i] = Properties[1, i];
            }
            //在tmpName里找要找的属性名
            int lowerBound = tmpName.GetLowerBound(0), upperBound = tmpName.GetUpperBound(0);
            for (int i = lowerBound; i <= upperBound; ++i)
            {
                if (String.Compare((string)tmpName[i], Name) == 0)
                {
                    //当找到后设置tmpValue的值
                    tmpValue[i] = Value;
                }
            }
            long tmpint = 0;
            while (tmpint <= tmpValue.GetUpperBound(0))
            {
                Properties[1, tmpint] = tmpValue[tmpint];
                tmpint = tmpint + 1;
            }
            tmpValue = null;
        }
        /// <summary>
        /// Upper-cases AttrName, so "width" and "Width" both reach the WIDTH case. Geometry and
        /// custom properties come back as byte arrays in the form SetAttrByName accepts for the
        /// same names.
        /// </summary>
        public override object GetAttrByName(string AttrName)
        {

            MemoryStream tmpStream = new MemoryStream();
            GeometryFactory tmpFactory = new GeometryFactory();
            switch (AttrName.ToUpper())
            {
                case "ISENTIRETY":
                    return this.IsEntirety;
                case "OBJECTID":
                    return this.ObjectID;
                case "METACLASSNAME":
                    return this.MetaClassName;
                case "CUSTOMPROPERTIES":
                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Serialize(tmpStream, m_Properties);
                    // GetBuffer returns the stream's whole internal buffer, which can be longer
                    // than the bytes written, so the array may end in unused bytes after the
                    // serialized data.
                    return tmpStream.GetBuffer();
                case "GEOMETRY":
                    // A symbol without geometry returns null here, the same result the caller gets
                    // for an unknown attribute name.
                    if (m_Geometry != null)
                    {
                        tmpFactory.SaveGeometry(tmpStream, m_Geometry);
                        tmpFactory = null;
                        return tmpStream.GetBuffer();
                    }
                    return null;
                case "NAME":
                    return this.Name;
                case "WIDTH":
                    return this.Width;
                case "HEIGHT":
                    return this.Height;
                case "SYMBOLTYPE":
                    return symbolType;
                // For any other name the custom-properties getter is called and the method still
                // ends with null.
                default:
                    //Call custom properties get
                    m_Properties.GetProperties();
                    break;
            }
            //Return null to tell the caller that there's no such attribute so that the
            //caller can search the next level of object
            return null;
        }

        /// <summary>
        /// Values are cast or converted per case, so a wrong type throws; for example a string
        /// passed for ISENTIRETY fails the enum cast.
        /// </summary>
        public override void SetAttrByName(string AttrName, object AttrValue)
        {
            GeometryFactory tmpFactory = new GeometryFactory();
            MemoryStream tmpByteStream;
            switch (AttrName.ToUpper())
            {
                case "ISENTIRETY":
                    this.IsEntirety = (EntiretyTypeEnum)AttrValue;
                    break;
                case "OBJECTID":
                    this.ObjectID = AttrValue.ToString();
                    break;
                case "METACLASSNAME":
                    this.MetaClassName = AttrValue.ToString();
                    break;
                case "CUSTOMPROPERTIES":
                    // The bytes must be BinaryFormatter output of CustomProperties, such as the
                    // array GetAttrByName returns for CUSTOMPROPERTIES; anything else fails to
                    // deserialize or to cast.
                    tmpByteStream = new MemoryStream((byte[])AttrValue);
                    BinaryFormatter bf = new BinaryFormatter();
                    m_Properties = (CustomProperties)bf.Deserialize(tmpByteStream);
                    break;
                case "GEOMETRY":
                    if (AttrValue != null)
                    {
                        tmpByteStream = new MemoryStream((byte[])AttrValue);
                        // Loading geometry also picks the symbol type: a 2D or 3D point gives
                        // stGraphSymbol, every other geometry type gives stPointSymbol. A
                        // SYMBOLTYPE value set before this call is overwritten, so the order of
                        // calls matters.
                        m_Geometry = tmpFactory.LoadGeometry(tmpByteStream);
                        if (m_Geometry.GType == GeometryType.gtPoint3D || m_Geometry.GType == GeometryType.gtPoint)
                        {
                            m_SymbolType = SymbolType.stGraphSymbol;
                        }
                        else
                        {
                            m_SymbolType = SymbolType.stPointSymbol;
                        }
                        tmpFactory = null;
                    }
                    else
                    {
                        // Clearing the geometry leaves m_SymbolType as it was.
                        m_Geometry = null;
                    }
                    break;
                case "NAME":
                    this.Name = AttrValue.ToString();
                    break;
                case "WIDTH":
                    // The value passes through float before being stored as double, so 0.1 is kept
                    // as about 0.100000001; HEIGHT behaves the same way.
                    this.Width = Convert.ToSingle(AttrValue);
                    break;
                case "HEIGHT":
                    Height = Convert.ToSingle(AttrValue);
                    break;
                case "SYMBOLTYPE":
                    // The value goes through Convert.ToInt32, so it must be a SymbolType, a number
                    // or a numeric string such as "2". An enum name such as "stIconSymbol" makes
                    // Convert.ToInt32 throw.
                    symbolType = (SymbolType)(Convert.ToInt32(AttrValue));
                    break;
                default:
                    // Only the value is handed on; AttrName is not passed to the custom
                    // properties.
                    m_Properties.SetProperties(AttrValue);
                    break;
            }

        }

        public override EntiretyTypeEnum IsEntirety
        {
            get
            {
                return m_IsEntirety;
            }
            set
            {
                m_IsEntirety = value;
            }
        }

        public override string MetaClassName
        {
            get
            {
                return m_MetaClassName;
            }
            set
            {
                m_MetaClassName = value;
            }
        }

        public override string ObjectID
        {
            get
            {
                return m_ObjectID;
            }
            set
            {
                m_ObjectID = value;
            }
        }

        private string m_Name;
        private double m_Width;
        private double m_Height;
        private SymbolType m_SymbolType;
        //几何图形内容
        public Geometries.Geometry Geometry
        {
            get { return m_Geometry; }
            set { m_Geometry = value; }
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
        public double Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
        public double Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }
        public SymbolType symbolType
        {
            get { return m_SymbolType; }
            set { m_SymbolType = value; }
        }

        #region Overrides of GeneralObject



        public override ObjectTypeEnum ObjectType
        {
            get { return ObjectTypeEnum.otSingle; }
        }

        public override string GetTypeName()
        {
            return (new Guid(CLASS_Symbol)).ToString();
        }




        /// <summary>
        /// Writes an Int32 count followed by one name string and one value string per column. For a
        /// 2x3 array the count is 3 and six strings follow. Convert.ToString turns a null into an
        /// empty string, and numbers are read back as strings, not as their original types.
        /// </summary>
        public void WritePropertiesToIStream(Stream AStream, object[,] Value)
        {
            BinaryWriter bw = new BinaryWriter(AStream);
            Int32 intCount;
            object[] tmpName = new object[Value.GetUpperBound(1) + 1];
            object[] tmpValue = new object[Value.GetUpperBound(1) + 1];
            intCount = -1;
            if (!Value.GetType().IsArray)
            {
                bw.Write(intCount);
            }
            for (int i = 0; i <= Value.GetUpperBound(1); i++)
            {
                tmpName[i] = Value[0, i];
                tmpValue[i] = Value[1, i];
            }
            if (!tmpName.GetType().IsArray || !tmpValue.GetType().IsArray)
            {
                bw.Write(intCount);
            }
            // An empty 2x0 array has GetUpperBound(1) = -1 and GetLowerBound(1) = 0, so the count
            // is 0 and no pairs follow.
            intCount = Value.GetUpperBound(1) - Value.GetLowerBound(1) + 1;
            if (intCount < 0)
            {
                bw.Write(intCount);
            }
            bw.Write(intCount);
            for (int i = 0; i < intCount; i++)
            {
                // Names and values are written as strings, in the name-then-value pairs that
                // ReadPropertiesFromIStream reads.
                bw.Write(Convert.ToString(tmpName[i]));
                bw.Write(Convert.ToString(tmpValue[i]));
            }
        }
        /// <summary>
        /// Reads what WritePropertiesToIStream wrote and replaces Value with a new 2 by count array
        /// of strings. A negative count returns at once and leaves Value untouched; a count of 0
        /// gives an empty 2x0 array.
        /// </summary>
        public void ReadPropertiesFromIStream(Stream AStream, ref object[,] Value)
        {
            BinaryReader br = new BinaryReader(AStream);
            int intIndex = br.ReadInt32();
            if (intIndex < 0)
            {
                return;
            }
            string[] tmpName = new string[intIndex];
            string[] tmpValue = new string[intIndex];
            Value = new object[2, intIndex];
            intIndex = 0;
            while (intIndex < (Value.GetUpperBound(1) + 1))
            {
                tmpName[intIndex] = br.ReadString();
                Value[0, intIndex] = tmpName[intIndex];
                tmpValue[intIndex] = br.ReadString();
                Value[1, intIndex] = tmpValue[intIndex];
                intIndex = intIndex + 1;
            }
        }



        #region Binary Serialization
        /// <summary>
        /// Reads in exactly the order SaveToStream writes: entirety as Int32, object ID, meta class
        /// name, width, height, symbol type as Int32, a geometry flag, the geometry when the flag
        /// is non-zero, then the name. A change to one method has to be made in the other, or every
        /// later field is read from the wrong bytes.
        /// </summary>
        public override void LoadFromStream(Stream AStream)//从Stream流获取对象属性
        {
            BinaryReader br = new AnsiEncodingReader(AStream);
            Int32 geoExist;
            GeometryFactory tmpFactory = new GeometryFactory();
            m_IsEntirety = (EntiretyTypeEnum)br.ReadInt32();
            m_ObjectID = br.ReadString();
            m_MetaClassName = br.ReadString();
            m_Width = br.ReadDouble();
            m_Height = br.ReadDouble();
            m_SymbolType = (SymbolType)(br.ReadInt32());
            geoExist = 0;//确定Geometry是否存在
            //Geometry
            geoExist = br.ReadInt32();
            // SaveToStream writes -1 for present, but any non-zero value is accepted here. A zero
            // flag leaves m_Geometry as it was before the call rather than clearing it.
            if (geoExist != 0)
            {
                m_Geometry = null;
                // Geometry is read straight from AStream between reader calls, so it must consume
                // exactly the bytes SaveGeometry wrote for the name that follows to line up.
                m_Geometry = tmpFactory.LoadGeometry(AStream);
                tmpFactory = null;
            }
            m_Name = br.ReadString();
        }


        /// <summary>
        /// Object ID, meta class name and name go through BinaryWriter.Write(string), which throws
        /// on null, so all three must be set before saving. The stored symbol type is written as
        /// is, not recomputed from the geometry.
        /// </summary>
        public override void SaveToStream(Stream AStream)//保存对象属性到Stream流
        {
            BinaryWriter bw = new AnsiEncodingWriter(AStream);

            Int32 geoExist;
            GeometryFactory tmpFactory = new GeometryFactory();
            bw.Write((Int32)m_IsEntirety);
            bw.Write(m_ObjectID);
            bw.Write(m_MetaClassName);
            bw.Write(m_Width);
            bw.Write(m_Height);
            bw.Write((Int32)m_SymbolType);
            if (m_Geometry != null)
            {
                geoExist = -1;
            }
            else
            {
                geoExist = 0;
            }
            //Geometry
            bw.Write(geoExist);
            if (geoExist != 0)
            {
                tmpFactory.SaveGeometry(AStream, m_Geometry);
                tmpFactory = null;
            }
            bw.Write(m_Name);
        }

        /// <summary>
        /// Both value methods have empty bodies: Names and Values come back as passed, and
        /// SetValues changes nothing.
        /// </summary>
        public override void GetValues(GetValuesModeEnum aMode, ref object[] Names, ref object[] Values)
        {
        }

        public override void SetValues(GetValuesModeEnum aMode, object[] Names, object[] Values)
        {
        }

        #endregion

        #endregion
    }
    #endregion

    #region Symbols
    /// <summary>
    /// Ordered list of symbols with its own meta class name; elements can be addressed by position
    /// or by a string matched against ObjectID or Name.
    /// </summary>
    [Serializable]
    public class Symbols : CollectionObject
    {
        private string CLASS_Symbols = "520B8070-6312-4FBC-8F16-171FAE7C7143";//类型Guid
        private String m_MetaClassName;

        /// <summary>
        /// Append accepts any GeneralObject, but SaveToStream and string lookups in GetIntIndex
        /// cast elements to Symbol, so a non-Symbol element makes those throw InvalidCastException.
        /// </summary>
        private List<GeneralObject> m_FSymbols;

        public Symbols()
            : base()
        {
            m_FSymbols = new List<GeneralObject>();
        }

        #region Overrides of CollectionObject

        public override void Append(GeneralObject Value)
        {
            m_FSymbols.Add(Value);
        }

        public override void Clear()
        {
            m_FSymbols.Clear();
        }

        public override int Count
        {
            get { return m_FSymbols.Count; }
        }

        /// <summary>
        /// An index of -1 returns without removing anything; a string with no matching symbol
        /// throws from GetIntIndex, and other out-of-range numbers throw from RemoveAt.
        /// </summary>
        public override void Delete(object Index)
        {
            int index = GetIntIndex(Index);

            if (index == -1)
                return;

            m_FSymbols.RemoveAt(index);
        }

        public override void Insert(object Index, GeneralObject Value)
        {
            // List.Insert allows an index equal to Count, so inserting at Count appends; a larger
            // index throws.
            m_FSymbols.Insert(GetIntIndex(Index), Value);
        }

        public override bool IsValidElement(GeneralObject Value)
        {
            return true;
        }

        public override String MetaClassName
        {
            get { return m_MetaClassName; }
            set { m_MetaClassName = value; }
        }

        public override GeneralObject this[object Index]
        {
            // The index is unboxed straight to int, so only a boxed Int32 works; a string, long or
            // short throws InvalidCastException, unlike Delete and Insert, which go through
            // GetIntIndex.
            get { return m_FSymbols[(int)Index]; }
        }

        public override string GetTypeName()
        {
            return (new Guid(CLASS_Symbols)).ToString();
        }

        #region Binary Serialization

        /// <summary>
        /// Reads the meta class name, an Int32 count and then that many Symbol records, the layout
        /// SaveToStream writes. Existing elements are cleared first, so loading replaces the
        /// collection rather than adding to it.
        /// </summary>
        public override void LoadFromStream(Stream AStream)
        {
            BinaryReader br = new AnsiEncodingReader(AStream);
            m_MetaClassName = br.ReadString();
            int tmpCount = br.ReadInt32();
            m_FSymbols.Clear();
            for (int i = 0; i < tmpCount; i++)
            {
                Symbol tmpSymbol = new Symbol();
                tmpSymbol.LoadFromStream(AStream);
                m_FSymbols.Add(tmpSymbol);
            }
        }

        public override void SaveToStream(Stream AStream)
        {
            BinaryWriter bw = new AnsiEncodingWriter(AStream);
            int count = m_FSymbols.Count;
            // A null meta class name is saved as an empty string, so it loads back as "" rather
            // than null.
            bw.Write(m_MetaClassName ?? string.Empty);
            bw.Write(count);
            for (int i = 0; i < count; i++)
            {
                ((Symbol)m_FSymbols[i]).SaveToStream(AStream);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Turns an index object into a list position. Integer types are converted with
        /// Convert.ToInt32, which throws OverflowException outside the Int32 range, and the result
        /// is not range-checked here. A string is searched for; no match, or any other index type,
        /// throws.
        /// </summary>
        private int GetIntIndex(object Index)
        {
            int tmpCount;
            int tmpIndex;
            if (Index.GetType() == typeof(Int32) || Index.GetType() == typeof(Int16) ||
                Index.GetType() == typeof(Int64) || Index.GetType() == typeof(byte) ||
                Index.GetType() == typeof(UInt16) || Index.GetType() == typeof(UInt32))
            {
                tmpIndex = Convert.ToInt32(Index);
            }
            else if (Index.GetType() == typeof(string))
            {
                tmpCount = Count;
                string tmpStr = (string)Index;
                tmpIndex = -1;
                for (int i = 0; i < tmpCount; i++)
                {
                    // A string may match either field, and the loop keeps the last hit: with
                    // symbols (ObjectID "A", Name "x") and (ObjectID "B", Name "A"), "A" matches
                    // both and index 1 is returned.
                    if (String.Compare(tmpStr, m_FSymbols[i].ObjectID) == 0 ||
                        String.Compare(tmpStr, ((Symbol)m_FSymbols[i]).Name) == 0)
                    {
                        tmpIndex = i;
                    }
                }
                if (tmpIndex < 0)
                {
                    throw new Exception("E_NOOBJECTOFINDEX_MSG");
                }
            }
            else
            {
                throw new Exception("E_ERRORINDEXTYPE_MSG");
            }
            return tmpIndex;
        }

        public override ObjectTypeEnum ObjectType
        {
            get { return ObjectTypeEnum.otCollection; }
        }
    }
    #endregion

    #region SymbolType Enum
    /// <summary>
    /// 符号类型枚举
    /// </summary>
    public enum SymbolType
    {
        /// <summary>
        /// 点符号
        /// </summary>
        stPointSymbol,
        /// <summary>
        /// 图形符号
        /// </summary>
        stGraphSymbol,
        /// <summary>
        /// 图片格式符号
        /// </summary>
        stIconSymbol
    }
    #endregion

}
