/*
 * 网络通信类定义
 */

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Serializes a message to and from a ByteArray by reflection over its public fields. Init gathers
/// every public field except m_sType, sorts them by name and logs the resulting layout.
/// ReadFromBuffer and WriteToBuffer then walk that one list, so the wire order is the alphabetical
/// order of field names, not declaration order, and renaming a field moves it on the wire.
/// WriteToBuffer puts a type byte first, then encodes each field according to its TypeCode. Init
/// must run before either call: until then the list is empty and only the type byte is written.
/// </summary>
public class MsgBase
{
    /// <summary>
    /// Long6 wraps a long that travels on the wire as six bytes. ReadFromBuffer and WriteToBuffer
    /// recognise it by its type name in their default branch.
    /// </summary>
    public struct Long6
    {
        private long _Value;

        public Long6(long value)
        {
            _Value = value;
        }
        public Long6(int value)
        {
            _Value = (long)value;
        }
        public Long6(byte[] value)
        {
            _Value = 0;
            for (int i = 0; i < value.Length; ++i)
            {
                _Value += value[i] << 8;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}", _Value);
        }

        public static bool operator !=(Long6 value1, Long6 value2)
        {
            return value1._Value != value2._Value;
        }
        public static bool operator ==(Long6 value1, Long6 value2)
        {
            return value1._Value == value2._Value;
        }
        /// <summary>
        /// Comparing with an int widens the int to long, so a Long6 holding 5 equals the int 5.
        /// </summary>
        public static bool operator !=(Long6 value1, int value2)
        {
            return value1._Value != value2;
        }
        public static bool operator ==(Long6 value1, int value2)
        {
            return value1._Value == value2;
        }

        /// <summary>
        /// The cast keeps only the low 32 bits in an unchecked context, so 0x100000005 silently
        /// becomes 5.
        /// </summary>
        public static implicit operator int(Long6 d)
        {
            return (int)d._Value;
        }
        public static implicit operator long(Long6 d)
        {
            return d._Value;
        }

        /// <summary>
        /// Lets an int be assigned straight to a Long6 field, as in Long6 id = 7.
        /// </summary>
        public static implicit operator Long6(int value)
        {
            return new Long6(value);
        }

    }
    /// <summary>
    /// Identifies the message kind. It is kept out of the field list and written on its own as the
    /// first byte by WriteToBuffer.
    /// </summary>
    public short m_sType;
    /// <summary>
    /// Ordered list of the fields that make up the message body. Init fills it, and both the read
    /// and the write path share it.
    /// </summary>
    private List<FieldInfo> m_listFieldInfo = new List<FieldInfo>();

    public MsgBase()
    {

    }

    /// <summary>
    /// Each call appends the fields again, so calling Init twice on one instance lists every field
    /// twice. GetFields with no flags returns public fields only, so private state such as
    /// m_listFieldInfo stays off the wire.
    /// </summary>
    public void Init()
    {
        FieldInfo[] fieldInfos = GetType().GetFields();
        foreach (FieldInfo kInfo in fieldInfos)
        {
            if (kInfo.Name == "m_sType")
                continue;

            m_listFieldInfo.Add(kInfo);
        }
        // For fields btType, iGold and usStar the sorted order is btType, iGold, usStar, and that
        // is the order they are read and written.
        m_listFieldInfo.Sort(CompareByName);

        // The layout is logged at error level: the type number, then one name and field type per
        // line.
        string szResult = m_sType + " - ";
        foreach (FieldInfo kInfo in m_listFieldInfo)
        {
            szResult += "\n" + kInfo.Name + " : " + kInfo.FieldType;
        }
        Debug.LogError(szResult);
    }

    public int ReadFromBuffer(Byte[] bt, int len)
    {
        return 0;
    }

    /// <summary>
    /// Fills each field from bt in the sorted order set by Init, so the bytes must come from
    /// WriteToBuffer of the same class. It does not read the type byte that WriteToBuffer writes
    /// first. Fields of unsupported types reach the default branch and keep their value without
    /// consuming bytes. Returns bt.Count after the reads.
    /// </summary>
    public int ReadFromBuffer(ByteArray bt)
    {
        foreach (FieldInfo kInfo in m_listFieldInfo)
        {
            Type eType = kInfo.FieldType;
            switch (System.Type.GetTypeCode(eType))
            {
                case TypeCode.Byte:
                    kInfo.SetValue(this, bt.readUnsignedByte());
                    break;
                case TypeCode.Boolean:
                    kInfo.SetValue(this, bt.readBool());
                    break;
                case TypeCode.Char:
                    kInfo.SetValue(this, (char)bt.readUnsignedByte());
                    break;
                case TypeCode.SByte:
                    // The value read is a byte and is reinterpreted as an sbyte.
                    kInfo.SetValue(this, (sbyte)bt.readUnsignedByte());
                    break;
                case TypeCode.UInt16:
                    // The two bytes come back as a uint and are narrowed to UInt16, because
                    // SetValue does not narrow a boxed uint into a ushort field.
                    uint i16 = bt.readUInt(2);
                    kInfo.SetValue(this, (UInt16)i16);
                    break;
                case TypeCode.UInt32:
                    kInfo.SetValue(this, bt.readUInt(4));
                    break;
                case TypeCode.UInt64:
                    // readLong(8) returns a signed long, and its bits are cast to UInt64 for the
                    // same reason.
                    kInfo.SetValue(this, (UInt64)bt.readLong(8));
                    break;
                case TypeCode.Int16:
                    kInfo.SetValue(this, ByteArray.readShort(bt));
                    break;
                case TypeCode.Int32:
                    kInfo.SetValue(this, ByteArray.readInt(bt));
                    break;
                case TypeCode.Int64:
                    kInfo.SetValue(this, bt.readLong());
                    break;
                case TypeCode.Single:
                    // The four bytes are taken in stream order and handed to BitConverter,
                    // mirroring BitConverter.GetBytes in WriteToBuffer. Both sides therefore use
                    // the host byte order, not the big-endian order written for UInt32.
                    Byte[] f32 = new Byte[] { bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte() };
                    Single fS = BitConverter.ToSingle(f32, 0);
                    kInfo.SetValue(this, fS);
                    break;
                case TypeCode.Double:
                    // Same scheme as Single, with eight bytes for a double.
                    Byte[] f64 = new Byte[] { bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte(), bt.readUnsignedByte() };
                    Double fD = BitConverter.ToDouble(f64, 0);
                    kInfo.SetValue(this, fD);
                    break;
                case TypeCode.String:
                    String str = ByteArray.readUtf8_len(bt);
                    kInfo.SetValue(this, str);
                    break;
                default:
                    // Any type whose full name contains Long6 takes six bytes. Other types are
                    // skipped.
                    if (kInfo.FieldType.ToString().IndexOf("Long6") != -1)
                    {
                        Long6 var = new Long6(bt.readLong(6));
                        kInfo.SetValue(this, var);
                    }
                    break;
            }
        }
        return bt.Count;
    }

    public int WriteToBuffer(Byte[] bt, int len)
    {
        return len;
    }

    /// <summary>
    /// Builds a new ByteArray on each call: one type byte, then every listed field in Init's order.
    /// The cast keeps only the low 8 bits of m_sType, so a type must lie in 0 to 255 to arrive
    /// unchanged; 300 would go out as 44.
    /// </summary>
    public ByteArray WriteToBuffer()
    {
        ByteArray bt = new ByteArray();
        bt.writeByte((byte)m_sType);

        // 组装协议发送包头
        // --------- ---------
        // 功能字段  参数字段
        //

        foreach (FieldInfo kInfo in m_listFieldInfo)
        {
            Type eType = kInfo.FieldType;
            switch (System.Type.GetTypeCode(eType))
            {
                case TypeCode.Byte:
                    byte b8 = (byte)kInfo.GetValue(this);
                    bt.writeByte(b8);
                    break;
                // Boolean fields write one byte, which ReadFromBuffer reads.
                case TypeCode.Boolean:
                    bt.writeBool((bool)kInfo.GetValue(this));
                    break;
                case TypeCode.Char:
                    // Only the low 8 bits of the char are written, matching the single byte
                    // ReadFromBuffer reads; 'A' goes out as 0x41.
                    char ch = (char)kInfo.GetValue(this);
                    bt.writeByte((byte)ch);
                    break;
                case TypeCode.SByte:
                    sbyte s8 = (sbyte)kInfo.GetValue(this);
                    // An sbyte field is written as a single byte, as reading takes a single
                    // byte.
                    bt.writeByte((byte)s8);
                    break;
                case TypeCode.UInt16:
                    ushort usInt = (ushort)kInfo.GetValue(this);
                    bt.writeI(usInt, 2);
                    break;
                case TypeCode.UInt32:
                    UInt32 ui32 = (UInt32)kInfo.GetValue(this);
                    // Big-endian by hand: 0x12345678 is written as 12 34 56 78.
                    Byte[] b0 = new byte[4];
                    b0[0] = (byte)((ui32 >> 24) & 0xFF);
                    b0[1] = (byte)((ui32 >> 16) & 0xFF);
                    b0[2] = (byte)((ui32 >> 8) & 0xFF);
                    b0[3] = (byte)(ui32 & 0xFF);
                    bt.writeBytes(b0);
                    break;
                case TypeCode.UInt64:
                    UInt64 ui64 = (UInt64)kInfo.GetValue(this);
                    // Same big-endian layout over eight bytes, most significant byte first.
                    Byte[] byx = new byte[8];
                    byx[0] = (byte)((ui64 >> 56) & 0xFF);
                    byx[1] = (byte)((ui64 >> 48) & 0xFF);
                    byx[2] = (byte)((ui64 >> 40) & 0xFF);
                    byx[3] = (byte)((ui64 >> 32) & 0xFF);
                    byx[4] = (byte)((ui64 >> 24) & 0xFF);
                    byx[5] = (byte)((ui64 >> 16) & 0xFF);
                    byx[6] = (byte)((ui64 >> 8) & 0xFF);
                    byx[7] = (byte)(ui64 & 0xFF);
                    bt.writeBytes(byx);
                    break;
                case TypeCode.Int32:
                    int i32 = (int)kInfo.GetValue(this);
                    bt.writeI(i32);
                    break;
                case TypeCode.Int64:
                    long l64 = (long)kInfo.GetValue(this);
                    // Int64, Single, Int16 and Double go through BitConverter.GetBytes, which
                    // follows the host byte order. On a little-endian device the long 1 is written
                    // as 01 00 00 00 00 00 00 00.
                    bt.writeBytes(BitConverter.GetBytes(l64));
                    break;
                case TypeCode.Single:
                    float fl = (float)kInfo.GetValue(this);
                    bt.writeBytes(BitConverter.GetBytes(fl));
                    break;
                case TypeCode.Int16:
                    Int16 i16 = (Int16)kInfo.GetValue(this);
                    bt.writeBytes(BitConverter.GetBytes(i16));
                    break;
                case TypeCode.Double:
                    double dl = (double)kInfo.GetValue(this);
                    bt.writeBytes(BitConverter.GetBytes(dl));
                    break;
                case TypeCode.String:
                    string str = (string)kInfo.GetValue(this);
                    // The length prefix counts UTF-8 bytes, not chars; "é" has length 1 but
                    // encodes to 2 bytes.
                    Byte[] strBytes = System.Text.Encoding.UTF8.GetBytes(str);
                    bt.writeI(strBytes.Length, 2);
                    bt.writeBytes(strBytes);
                    break;
                default:
                    if (kInfo.FieldType.ToString().IndexOf("Long6") != -1)
                    {
                        Long6 lo6 = (Long6)kInfo.GetValue(this);
                        long l6 = (long)lo6;
                        // Only the low 48 bits are sent, most significant first: 0x0102030405
                        // becomes 00 01 02 03 04 05.
                        Byte[] b6 = new byte[6];
                        b6[0] = (byte)((l6 >> 40) & 0xFF);
                        b6[1] = (byte)((l6 >> 32) & 0xFF);
                        b6[2] = (byte)((l6 >> 24) & 0xFF);
                        b6[3] = (byte)((l6 >> 16) & 0xFF);
                        b6[4] = (byte)((l6 >> 8) & 0xFF);
                        b6[5] = (byte)(l6 & 0xFF);
                        bt.writeBytes(b6);
                    }
                    else
                    {
                        // An unsupported field is logged and skipped, and the remaining fields are
                        // still written.
                        Debug.Log("NetClient Error, Sending unsupported variable type");
                    }
                    break;
            }
        }
        return bt;
    }

    /// <summary>
    /// Empty here. Main calls Log on each received message, and on requests before sending them, so
    /// message classes can override it to print their fields.
    /// </summary>
    public virtual void Log()
    {

    }

    /// <summary>
    /// Comparison used by Init's sort. String.CompareTo is culture-sensitive, and its result is
    /// clamped to -1, 0 or 1.
    /// </summary>
    private int CompareByName(FieldInfo kFileInfo1, FieldInfo kFileInfo2)
    {
        int iResult = kFileInfo1.Name.CompareTo(kFileInfo2.Name);
        if (iResult < 0)
            return -1;
        if (iResult > 0)
            return 1;
        return 0;
    }
}
