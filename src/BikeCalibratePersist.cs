/*
 * Saves and restores a bike's calibration, which is steering and left brake ranges plus eight
 * button IDs, as a text file in Unity's persistent data folder named after the bike ID. Save and
 * Load use the same fixed order of twelve newline-separated integers, so a field added or moved
 * must change both methods together.
 */
using UnityEngine;
using System.IO;

public class BikeCalibratePersist {

	public int m_iMinSteering;
	public int m_iMaxSteering;

	public int m_iMinLeftBreak;
	public int m_iMaxLeftBreak;

	public int m_iBtnLUpID;
	public int m_iBtnLLeftID;
	public int m_iBtnLRightID;
	public int m_iBtnLDownID;
	public int m_iBtnRUpID;
	public int m_iBtnRLeftID;
	public int m_iBtnRRightID;
	public int m_iBtnRDownID;

	public void Save(string szBikeID)
	{
		string szPath = GetPersistFilePath( szBikeID );

		string szData = "" + this.m_iMinSteering + '\n' +
							this.m_iMaxSteering + '\n' +
							this.m_iMinLeftBreak + '\n' +
							this.m_iMaxLeftBreak + '\n' +
							this.m_iBtnLUpID + '\n' +
							this.m_iBtnLLeftID + '\n' +
							this.m_iBtnLRightID + '\n' +
							this.m_iBtnLDownID + '\n' +
							this.m_iBtnRUpID + '\n' +
							this.m_iBtnRLeftID + '\n' +
							this.m_iBtnRRightID + '\n' +
							this.m_iBtnRDownID;

		try{
			UnityEngine.Debug.Log("Write calibration data to file : " + szData);
			// Failures are only logged; the caller gets no sign that nothing was written.
			File.WriteAllText( szPath, szData);
		}catch(System.Exception ec){
			UnityEngine.Debug.Log("Write calibration data failed, Exception: " + ec.Message);
		}
	}

	public bool Load(string szBikeID)
	{
		string szPath = GetPersistFilePath( szBikeID );

		FileInfo pkPersistFileInfo = new FileInfo (szPath);
		if( !pkPersistFileInfo.Exists ){
			UnityEngine.Debug.Log ("Found no calibration data : " + szPath);
			return false;
		}

		// get file if found
		bool bSucceed = false;

		try{
			string szData = File.ReadAllText( szPath );
			
			string[] arrData = szData.Split( new[]{'\n'});
			// Fewer than 12 lines leave the fields untouched and return false; extra lines are
			// ignored.
			if( arrData.Length >= 12 ){
				// A parse error on a later line leaves earlier fields already overwritten, while
				// Load still returns false.
				this.m_iMinSteering = int.Parse (arrData[0]);
				this.m_iMaxSteering = int.Parse (arrData[1]);
				this.m_iMinLeftBreak = int.Parse (arrData[2]);
				this.m_iMaxLeftBreak = int.Parse (arrData[3]);
				this.m_iBtnLUpID = int.Parse (arrData[4]);
				this.m_iBtnLLeftID = int.Parse (arrData[5]);
				this.m_iBtnLRightID = int.Parse (arrData[6]);
				this.m_iBtnLDownID = int.Parse (arrData[7]);
				this.m_iBtnRUpID = int.Parse (arrData[8]);
				this.m_iBtnRLeftID = int.Parse (arrData[9]);
				this.m_iBtnRRightID = int.Parse (arrData[10]);
				this.m_iBtnRDownID = int.Parse (arrData[11]);

				bSucceed = true;
			}
		}catch(System.Exception ec){
			UnityEngine.Debug.Log("Load calibration data failed: " + szPath + ", Exception: " + ec.Message);
		}

		return bSucceed;
	}

	public string GetPersistFilePath(string szBikeID)
	{
		// For bike ID "7" this gives the persistent data folder plus /cali7.dat.
		string szPath = UnityEngine.Application.persistentDataPath + "/cali" + szBikeID + ".dat";
		return szPath;
	}
}
