/*
 * Reads a whole file into a new byte array, looping until the stream's length is read or Read
 * returns zero. The ref count is the success signal: it is zero after any exception, a short read
 * or an empty file. An empty file also yields a null array, so callers should test the count, not
 * the array.
 */
using UnityEngine;
using System.IO;

public class FileLoader
{		
	public static byte[] Read ( string szFilePath, ref int iBytesReaded )
	{
		iBytesReaded = 0;
		int iFileLength = 0;
		byte[] arBuffer = null;
		try
		{
			using (FileStream fileStream = new FileStream(szFilePath, FileMode.Open, FileAccess.Read))
			{
			    int iBytesRemained = (int)fileStream.Length;
				iFileLength = iBytesRemained;
			    if (iBytesRemained > 0)
			    {
					arBuffer = new byte[iBytesRemained];
			        while (iBytesRemained > 0)
			        {
			            int iReaded = fileStream.Read(arBuffer, iBytesReaded, iBytesRemained);
			            if (iReaded == 0)
			            {
			                break;
			            }
			            iBytesReaded += iReaded;
			            iBytesRemained -= iReaded;
			        }
			    }
			} 
		}
		catch ( System.Exception pkException )
		{
			Debug.Log ( pkException.Message );
			iBytesReaded = 0;
		}
		
		if ( iFileLength != iBytesReaded )
		{
			iBytesReaded = 0;	
		}
	  
		return arBuffer;
	}	
}
