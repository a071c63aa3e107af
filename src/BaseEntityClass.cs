/*
 * Declares the base object model and a GBK-fixed binary reader and writer pair. GeneralObject
 * carries identity, attributes read and set by name, and abstract load and save against a stream.
 * CollectionObject adds membership addressed by an untyped index. Because the writer reuses the
 * reader's encoding instance, strings written with one decode the same with the other.
 */
using System;
using System.IO;
using System.Text;

namespace TALDANEX.Entities.BaseEntityClass
{
    #region Enums
    public enum ObjectTypeEnum
    {
        otSingle,
        otCollection
    }

    /// <summary>
    /// Has no named members, so values are integers cast in, as with (EntiretyTypeEnum)1 in the
    /// tests.
    /// </summary>
    public enum EntiretyTypeEnum
    {
    }

    public enum GetValuesModeEnum
    {
    }
    #endregion

    #region CustomProperties
    /// <summary>
    /// Holds what SetProperties is given, for GetProperties to return.
    /// </summary>
    [Serializable]
    public class CustomProperties
    {
        private object m_Properties;

        public object GetProperties()
        {
            return m_Properties;
        }

        public void SetProperties(object Value)
        {
            m_Properties = Value;
        }
    }
    #endregion

    #region GeneralObject
    [Serializable]
    public abstract class GeneralObject
    {
        /// <summary>
        /// Each instance gets its own holder. SetProperties stores the reference it is given.
        /// </summary>
        protected CustomProperties m_Properties = new CustomProperties();

        public abstract string MetaClassName { get; set; }

        public abstract ObjectTypeEnum ObjectType { get; }

        /// <summary>
        /// Unless overridden, IsEntirety is the enum's zero value and ObjectID is null.
        /// </summary>
        public virtual EntiretyTypeEnum IsEntirety { get; set; }

        public virtual string ObjectID { get; set; }

        public abstract string GetTypeName();

        //Null means that the object has no such attribute
        public virtual object GetAttrByName(string AttrName)
        {
            return null;
        }

        /// <summary>
        /// The base setters and GetValues do nothing. A derived type that doesn't override them
        /// ignores the names it is given and leaves Names and Values as passed.
        /// </summary>
        public virtual void SetAttrByName(string AttrName, object AttrValue)
        {
        }

        public virtual void GetValues(GetValuesModeEnum aMode, ref object[] Names, ref object[] Values)
        {
        }

        public virtual void SetValues(GetValuesModeEnum aMode, object[] Names, object[] Values)
        {
        }

        /// <summary>
        /// Loading reads from the stream's current position. The tests expect it to stop exactly
        /// where SaveToStream's bytes end.
        /// </summary>
        public abstract void LoadFromStream(Stream AStream);

        public abstract void SaveToStream(Stream AStream);
    }
    #endregion

    #region CollectionObject
    [Serializable]
    public abstract class CollectionObject : GeneralObject
    {
        public abstract void Append(GeneralObject Value);

        public abstract void Clear();

        public abstract int Count { get; }

        /// <summary>
        /// Index is an object, so each derived collection decides which kinds it accepts. For
        /// Symbols the tests use integers and name or ObjectID strings, and expect a double to
        /// throw.
        /// </summary>
        public abstract void Delete(object Index);

        public abstract void Insert(object Index, GeneralObject Value);

        public abstract bool IsValidElement(GeneralObject Value);

        public abstract GeneralObject this[object Index] { get; }
    }
    #endregion

    #region Ansi Encoding
    /// <summary>
    /// Reads strings in the ANSI code page the streams are written in: GBK, code page 936.
    /// </summary>
    public class AnsiEncodingReader : BinaryReader
    {
        /// <summary>
        /// ReadString takes a 7-bit encoded byte count and then that many bytes decoded as GBK. A
        /// two-character Chinese name thus gives a prefix of 4 followed by four bytes.
        /// </summary>
        internal static readonly Encoding AnsiEncoding = CodePagesEncodingProvider.Instance.GetEncoding(936);

        public AnsiEncodingReader(Stream AStream)
            : base(AStream, AnsiEncoding)
        {
        }
    }

    /// <summary>
    /// Writes strings in the ANSI code page the streams are read in: GBK, code page 936.
    /// </summary>
    public class AnsiEncodingWriter : BinaryWriter
    {
        public AnsiEncodingWriter(Stream AStream)
            : base(AStream, AnsiEncodingReader.AnsiEncoding)
        {
        }
    }
    #endregion
}
