/*
 * A growable byte buffer built on List<Byte> with a read cursor, used to build and parse packets.
 * Writes append at the end and move the cursor to Count, so a freshly written buffer has nothing
 * available until position is set back. Reads start at position and advance it. Single bytes and
 * count-sized integers are big-endian, while the fixed four- and eight-byte reads and writes use
 * BitConverter and follow the machine byte order. Strings are UTF-16 with no prefix, or UTF-8 with
 * a two-byte big-endian length prefix.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;


public class ByteArray : List<Byte>
{
    /// <summary>
    /// Bytes left between the cursor and the end. Only the position setter keeps this in step with
    /// m_iPosition, so the cursor must be moved through position and not through the field.
    /// </summary>
    int m_iAvailable = 0;
    int m_iPosition = 0;

    public ByteArray()
    {
        position = 0;
    }

    // ---
    public ByteArray( List<Byte> initBt )
    {
        // A null source leaves the buffer empty, with the cursor at its default of 0.
        if( initBt == null )
            return;

        AddRange( initBt );
        position = 0;
    }

    // ---
    public ByteArray( Byte[] initBt )
    {
        if( initBt == null )
            return;

        AddRange( initBt );
        position = 0;
    }

    // ---
    public ByteArray( ByteArray bts, int pos, int length )
    {
        // Copies bts[pos .. pos+length) and then rewinds, because writeBytes leaves the cursor at
        // the end. Array.Copy throws if the range runs past bts.
        writeBytes( bts, pos, length );
        position = 0;
    }

    // ---
    public int position
    {
        set
        {
            // Clamps the cursor into 0..Count and recomputes available. Example: with 10 bytes,
            // setting 12 gives position 10 and available 0, and setting -3 gives position 0 and
            // available 10.
            if( this.Count == 0 )
            {
                m_iPosition = 0;
            }
            else if( value < 0 )
            {
                m_iPosition = 0;
            }
            else if( value > this.Count )
            {
                m_iPosition = this.Count;
            }
            else
            {
                m_iPosition = value;
            }

            m_iAvailable = this.Count - m_iPosition;
        }

        get
        {
            return m_iPosition;
        }
    }

    public int available { get { return m_iAvailable; } }

    /// <summary>
    /// 清除所有值，function概念參考VB.Net
    /// </summary>
    public void removeAllObject()
    {
        Clear();
        position = 0;
    }

    // **************************************************
    // 寫資料到 ByteArray 的後面
    public void writeByte( byte bt )
    {
        Add( bt );
        position = Count;
    }

    public void writeByte( int bt )
    {
        // The cast keeps only the low eight bits, so 0x1FF is stored as 0xFF.
        Add( (byte)bt );
        position = Count;
    }

    public void writeBytes( ByteArray bts )
    {
        AddRange( bts );
        position = Count;
    }

    public void writeBytes( ByteArray bts, int pos )
    {
        // Appends bts from pos to its end. A pos equal to bts.Count appends nothing; a pos past
        // the end gives a negative length, and new byte[] throws.
        int len = bts.Count - pos;
        Byte[] data = new byte[len];
        Array.Copy( bts.ToArray(), pos, data, 0, len );
        AddRange( data );
        position = Count;
    }

    public void writeBytes( ByteArray bts, int pos, int length )
    {
        Byte[] data = new byte[length];
        Array.Copy( bts.ToArray(), pos, data, 0, length );
        AddRange( data );
        position = Count;
    }

    public void writeBytes( byte[] bts )
    {
        AddRange( bts );
        position = Count;
    }

    public void writeBytes( byte[] bts, int pos )
    {
        int len = bts.Length - pos;
        Byte[] data = new byte[len];
        Array.Copy( bts, pos, data, 0, len );
        AddRange( data );
        position = Count;
    }

    public void writeBytes( byte[] bts, int pos, int length )
    {
        Byte[] data = new byte[length];
        Array.Copy( bts, pos, data, 0, length );
        AddRange( data );
        position = Count;
    }

    public void writeBool( bool bValue )
    {
        // True is stored as 0xFF and false as 0x00. readBool treats only 0xFF as true, so any
        // other byte reads as false.
        if( bValue )
            Add( 0xFF );
        else
            Add( 0x00 );
        position = Count;
    }

    public void writeS( string str )
    {
        // Writes the raw UTF-16 bytes with no length prefix, so the reader must know the length or
        // read to the end with readString().
        writeBytes( writeString( str ) );
    }

    public void writeI( int value )
    {
        // Four bytes in machine order from BitConverter, matched by readInt() without a count.
        writeBytes( BitConverter.GetBytes( value ) );
    }

    public void writeI( int value, int count )
    {
        // Writes the low count bytes big-endian, matched by readInt(count) or readUInt(count).
        writeBytes( writeInt( value, count ) );
    }

    public void writeL( Int64 value )
    {
        writeBytes( BitConverter.GetBytes( value ) );
    }

    public void writeL( Int64 value, int count )
    {
        writeBytes( writeLong( value, count ) );
    }

    public byte readUnsignedByte()
    {
        // Past the end this logs and returns 0 instead of throwing, so count-based reads that run
        // out treat the missing bytes as zero.
        if( m_iAvailable <= 0 )
        {
            Debug.Log( "ByteArray陣列取值已到盡頭!!" );
            return 0;
        }

        byte bvalue = this[m_iPosition];
        position++;
        return bvalue;
    }

    public bool readBool()
    {
        byte bvalue = readUnsignedByte();
        if( bvalue == 0xFF )
            return true;
        else
            return false;
    }

    public Int32 readInt()
    {

        return readInt( this );
    }

    public Int32 readInt( int count )
    {
        return readInt( this, count );
    }

    public UInt32 readUInt( int count )
    {
        return readUInt( this, count );
    }

    public Int64 readLong()
    {
        return readLong( this );
    }

    public Int64 readLong( int count )
    {
        return readLong( this, count );
    }

    public UInt64 readULong( int count )
    {
        return readULong( this, count );
    }

    public string readString()
    {
        return readString( this );
    }

    public string readString( int iLength )
    {
        return readString( this, iLength );
    }

    public static Int32 readInt( ByteArray bt )
    {
        Byte[] btInt = new byte[4];
        // Copies from a snapshot of the whole list. Array.Copy throws if fewer than four bytes
        // remain after position.
        Array.Copy( bt.ToArray(), bt.position, btInt, 0, 4 );
        bt.position = bt.position + 4;

        Int32 ivalue = BitConverter.ToInt32( btInt, 0 );

        return ivalue;
    }

    public static Int32 readInt( ByteArray bt, int count )
    {
        // The unsigned result is reinterpreted, so a count of 2 can never give a negative value;
        // only a full four-byte read can set the sign bit.
        return (Int32)readUInt( bt, count );
    }

    public static UInt32 readUInt( ByteArray bt, int count )
    {
        UInt32 result = 0;
        // Builds the value most significant byte first. Example: bytes 0x01 0x02 with count 2 give
        // 0x0102 = 258. Counts above four shift the earliest bytes out of the 32-bit result.
        for( ; count > 0; count-- )
        {
            result <<= 8;
            result += bt.readUnsignedByte();
        }
        return result;
    }

    public static Int64 readLong( ByteArray bt )
    {
        Byte[] btInt = new byte[8];
        Array.Copy( bt.ToArray(), bt.position, btInt, 0, 8 );
        bt.position = bt.position + 8;

        Int64 ivalue = BitConverter.ToInt64( btInt, 0 );

        return ivalue;
    }

    public static Int64 readLong( ByteArray bt, int count )
    {
        return (Int64)readULong( bt, count );
    }

    public static UInt64 readULong( ByteArray bt, int count )
    {
        UInt64 result = 0;
        for( ; count > 0; count-- )
        {
            result <<= 8;
            result += bt.readUnsignedByte();
        }
        return result;
    }

    public static string readString( ByteArray bt )
    {
        return readString( bt, 0 );
    }

    // ---
    public static string readString( ByteArray bt, int iLength )
    {
        int length = iLength;

        // A length of 0 means read everything from the cursor to the end of the buffer.
        if( length == 0 )
            length = bt.Count - bt.position;

        Byte[] btString = new byte[length];

        Array.Copy( bt.ToArray(), bt.position, btString, 0, length );
        bt.position = bt.position + length;

        // UnicodeEncoding with default settings decodes little-endian UTF-16, which matches the
        // Encoding.Unicode bytes that writeString produces.
        UnicodeEncoding UE = new UnicodeEncoding();
        string strUnicode = UE.GetString( btString );

        return strUnicode;
    }

    public static ByteArray writeUTF8String( string str )
    {
        return new ByteArray( Encoding.UTF8.GetBytes( str ) );
    }

    public static ByteArray writeString( string str )
    {
        return new ByteArray( Encoding.Unicode.GetBytes( str ) );
    }

    public static ByteArray writeInt( Int32 value )
    {
        Byte[] btInt = BitConverter.GetBytes( value );

        ByteArray bt = new ByteArray();
        bt.writeBytes( btInt );

        return bt;
    }

    public static ByteArray writeInt( Int32 value, int count )
    {
        ByteArray bt1 = new ByteArray();
        bt1.position = 0;

        Int32 temp = value;
        for( ; count > 0; count-- )
        {
            // Takes the low byte first, and the arithmetic shift then brings the next byte down. A
            // negative value keeps shifting in 1 bits, so -1 with count 3 gives FF FF FF.
            bt1.writeByte( (byte)(temp & 0xFF) );
            temp = temp >> 8;
        }

        ByteArray bt2 = new ByteArray();
        bt2.position = 0;
        // Reverses the low-first bytes into big-endian order. Example: value 0x1234 with count 2
        // gives bt1 = 34 12 and bt2 = 12 34.
        for( int c = bt1.Count - 1; c >= 0; c-- )
        {
            bt2.writeByte( bt1[c] );
        }

        return bt2;
    }

    public static ByteArray writeLong( Int64 value )
    {
        Byte[] btInt = BitConverter.GetBytes( value );

        ByteArray bt = new ByteArray();
        bt.writeBytes( btInt );

        return bt;
    }

    public static ByteArray writeLong( Int64 value, int count )
    {
        ByteArray bt1 = new ByteArray();
        bt1.position = 0;

        Int64 temp = value;
        for( ; count > 0; count-- )
        {
            // Same low-byte-first loop as writeInt, but on a 64-bit value, so counts up to eight
            // carry real bytes.
            bt1.writeByte( (byte)(temp & 0xFF) );
            temp = temp >> 8;
        }

        ByteArray bt2 = new ByteArray();
        bt2.position = 0;
        for( int c = bt1.Count - 1; c >= 0; c-- )
        {
            bt2.writeByte( bt1[c] );
        }

        return bt2;
    }

    public static UInt16 readUShort( ByteArray bt )
    {
        Byte[] btInt = new byte[2];
        Array.Copy( bt.ToArray(), bt.position, btInt, 0, 2 );
        bt.position = bt.position + 2;

        // Big-endian, unlike readShort below, which uses BitConverter's machine order. Example:
        // bytes 0x01 0x00 give 256.
        UInt16 iUShort = (UInt16)((btInt[0] << 8) + btInt[1]);

        return iUShort;
    }

    public static Int16 readShort( ByteArray bt )
    {
        Byte[] btInt = new byte[2];
        Array.Copy( bt.ToArray(), bt.position, btInt, 0, 2 );
        bt.position = bt.position + 2;

        Int16 iUShort = BitConverter.ToInt16( btInt, 0 );

        return iUShort;
    }

    public static Byte[] readByte_len( ByteArray bt )
    {
        // Needs two bytes for the big-endian length prefix; otherwise it returns null without
        // moving the cursor.
        if( bt.Count < bt.position + 2 )
            return null;

        UInt16 length = (UInt16)((bt[bt.position] << 8) + (bt[bt.position + 1]));
        bt.position += 2;

        // A short payload returns null, but by then the cursor has already moved past the prefix.
        if( bt.Count < bt.position + length )
            return null;

        Byte[] bytes = new Byte[length];
        for( int i = 0; i < length; i++ )
            bytes[i] = bt[bt.position + i];
        bt.position += length;

        return bytes;
    }

    public static string readUtf8_len( ByteArray bt )
    {
        // A missing or short payload gives an empty string, just as a zero-length string does.
        Byte[] bytes = ByteArray.readByte_len( bt );
        if( bytes != null )
            return Encoding.UTF8.GetString( bytes );
        else
            return String.Empty;
    }

    //带长度的utf8编码字符
    public static void writeUtf8_len( ByteArray bt, string msg )
    {
        // The prefix is the UTF-8 byte count, written as two big-endian bytes that readByte_len
        // reads back. Only the low 16 bits of the length are written.
        Byte[] utf8_data = Encoding.UTF8.GetBytes( msg );
        bt.writeI( utf8_data.Length, 2 );
        bt.writeBytes( utf8_data );
    }
}
