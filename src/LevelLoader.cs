/*
 * Loads tab-separated enemy and level tables over WWW and turns them into data that GameManager
 * holds. LoadEnemyDatas fills m_enemyDatas, and it must finish before LoadLevelDatas, because
 * Enemy rows look up that dictionary. LoadLevelDatas parses one level script, sets up background
 * layer components found in the scene, and collects into m_levelStreamingAssets the names of the
 * asset bundles the level needs. LoadlevelStreamingAssets then downloads those bundles, hands
 * their main assets to GameManager and clears the list. Each loader is an iterator that yields
 * once per frame while its request is pending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class LevelLoader : MonoBehaviour
{
	/// <summary>
	/// Zero-based index into the split lines of a level file. That row must begin with "//", and
	/// from column 3 on it holds the X percent positions used by the columns of Enemy and Item
	/// rows.
	/// </summary>
	private const int POSITION_LINE = 11;

	/// <summary>
	/// Written by LoadEnemyDatas and read by Enemy rows in LoadLevelDatas. It stays null until a
	/// load succeeds.
	/// </summary>
	private	Dictionary<int, EnemyData >	m_enemyDatas = null;
	
	/// <summary>
	/// Each record has eight fixed columns: ID, prefab type, material ID, score, behavior
	/// "type,p1,p2…", reward ID, explosion type and armor HPs "h1,h2…". Groups of seven weapon
	/// columns follow. A record with too few columns is skipped. Most failed fixed fields end the
	/// whole record loop instead, so that record and every later one are dropped, and the records
	/// parsed before it are returned.
	/// </summary>
	public static Dictionary<int, EnemyData> ParseEnemyDatas(string szContent)
	{
		Dictionary<int, EnemyData> enemyDatas = new Dictionary<int, EnemyData>();
		
		// Splitting on both endings accepts LF and CRLF files. Blank lines and the empty string
		// after a trailing newline are skipped by the length check below.
		string[] records = szContent.Split(new string[]{"\n", "\r\n"}, StringSplitOptions.None);
		int iRecords = records.Length;

		for (int iRecord = 0; iRecord < iRecords; iRecord++)
		{
			string szRecord = records[iRecord];
			if (szRecord.Length <= 0)
			{
				continue;
			}

			string[] items = szRecord.Split('\t');
			if (items[0].StartsWith("//"))
			{
				continue;
			}

			// The continue here skips only this record, unlike the breaks further down.
			if (items.Length < 8)
			{
				Debug.LogWarning("[GameManager] error parse enemy data " + szRecord);
				continue;
			}

			EnemyData enemyData = new EnemyData();

			if (int.TryParse(items[0], out enemyData.m_iID) == false)
			{
				Debug.LogWarning("error parse EnemyData ID " + items[0]);
				break;
			}

			if (int.TryParse(items[1], out enemyData.m_iPrefabType) == false)
			{
				Debug.LogWarning("error parse EnemyData prefab type " + items[1]);
				break;
			}

			if (int.TryParse(items[2], out enemyData.m_iMaterialID) == false)
			{
				Debug.LogWarning("error parse EnemyData material ID " + items[2]);
				break;
			}

			if (int.TryParse(items[3], out enemyData.m_iScore) == false)
			{
				Debug.LogWarning("error parse EnemyData score " + items[3]);
				break;
			}

			bool bError = false;
			// The first comma value is the behavior type and the rest become float parameters. For
			// example, "2,1.5,3" gives type 2 and params [1.5, 3]. With a single value,
			// m_fTypeParams is left unassigned.
			string[] szTempSplit = items[4].Split(',');			
			int iLength = szTempSplit.Length;
			if (iLength > 0)
			{
				if (int.TryParse(szTempSplit[0], out enemyData.m_iBehaviorType) == false)
				{
					Debug.LogWarning("error parse EnemyData behavoir type " + items[4]);
					break;
				}

				if (iLength > 1)
				{
					float[] fTypeParams = new float[iLength - 1];
					for (int i = 0; i < iLength - 1; i++)
					{
						if (float.TryParse(szTempSplit[i + 1], out fTypeParams[i]) == false)
						{
							bError = true;
							break;
						}
					}
					
					if (bError == true)
					{
						Debug.LogWarning("error parse EnemyData weapon params " + items[4]);
						// This break sits outside the inner loop, so it leaves the record loop
						// itself.
						break;
					}

					enemyData.m_fTypeParams = fTypeParams;
				}
			}

			if (int.TryParse(items[5], out enemyData.m_iRewardID) == false)
			{
				Debug.LogWarning("error parse EnemyData behavoir type " + items[5]);
				break;
			}

			if (int.TryParse(items[6], out enemyData.m_iExplosionType) == false)
			{
				Debug.LogWarning("error parse EnemyData explosion type " + items[6]);
				break;
			}

			bError = false;
			// For example, "10,20" gives armor HPs [10, 20]. An empty column fails the float parse
			// and also ends the record loop.
			szTempSplit = items[7].Split(',');			
			iLength = szTempSplit.Length;
			if (iLength > 0)
			{
				float[] fArmorHPs = new float[iLength];
				for (int i = 0; i < iLength; i++)
				{
					if (float.TryParse(szTempSplit[i], out fArmorHPs[i]) == false)
					{
						bError = true;
						break;
					}
				}
				
				if (bError == true)
				{
					Debug.LogWarning("error parse EnemyData armor hp " + items[7]);
					break;
				}

				enemyData.m_fArmorHPs = fArmorHPs;
			}

			const int iStartWeaponDataItemIndex = 8;

			// Only whole groups of seven are counted. For example, 22 columns give (22 - 8) / 7 =
			// 2 weapons, and 21 columns give 1; leftover columns are ignored.
			int iWeaponDatas = (items.Length - iStartWeaponDataItemIndex) / 7;
			if (iWeaponDatas > 0)
			{
				EnemyWeaponData[] weaponDatas = new EnemyWeaponData[iWeaponDatas];
				int iIndex = iStartWeaponDataItemIndex;
				// A break inside this loop ends only the weapon loop. The enemy is still added,
				// and any slots not yet filled stay null.
				for (int i = 0; i < iWeaponDatas; i++)
				{
					EnemyWeaponData weaponData = new EnemyWeaponData();

					bError = false;
					szTempSplit = items[iIndex].Split(',');			
					iLength = szTempSplit.Length;
					if (iLength > 0)
					{
						// An empty weapon type ends the weapon list early. The array is still
						// assigned below with its trailing null slots, which is why LoadLevelDatas
						// checks each entry for null.
						if (szTempSplit[0].Length == 0)
						{
							break;
						}

						if (int.TryParse(szTempSplit[0], out weaponData.m_iType) == false)
						{
							Debug.LogWarning("error parse EnemyData weapon type " + items[iIndex]);
							break;
						}
						
						if (iLength > 1)
						{
							float[] fTypeParams = new float[iLength - 1];
							for (int j = 0; j < iLength - 1; j++)
							{
								if (float.TryParse(szTempSplit[j + 1], out fTypeParams[j]) == false)
								{
									bError = true;
									break;
								}
							}
							
							if (bError == true)
							{
								Debug.LogWarning("error parse EnemyData weapon params " + items[iIndex]);
								break;
							}

							weaponData.m_fTypeParams = fTypeParams;
						}
					}

					// iIndex advances once per column. Each weapon uses seven columns, so weapon i
					// starts at column 8 + 7i.
					iIndex++;
					
					if (float.TryParse(items[iIndex], out weaponData.m_fBulletDamage) == false)
					{
						Debug.LogWarning("error parse EnemyData weapon bullet damage " + items[iIndex]);
						break;
					}

					iIndex++;
					
					if (float.TryParse(items[iIndex], out weaponData.m_fBulletSpeed) == false)
					{
						Debug.LogWarning("error parse EnemyData weapon bullet speed " + items[iIndex]);
						break;
					}

					iIndex++;
					
					if (int.TryParse(items[iIndex], out weaponData.m_iBulletType) == false)
					{
						Debug.LogWarning("error parse EnemyData bullet type " + items[iIndex]);
						break;
					}
					
					iIndex++;

					// An empty trigger animation index ends the weapon loop before this weapon is
					// stored.
					if (items[iIndex].Length == 0)
					{
						break;
					}

					if (int.TryParse(items[iIndex], out weaponData.m_iTriggerAnimationIndex) == false)
					{
						Debug.LogWarning("error parse EnemyData shoot animation index " + items[iIndex]);
						break;
					}
					
					iIndex++;

					// "1.5,0.5" gives a shoot interval of 1.5 and a first interval of 0.5. "2"
					// sets both to 2.
					szTempSplit = items[iIndex].Split(',');			
					iLength = szTempSplit.Length;
					if (iLength > 0)
					{
						if (float.TryParse(szTempSplit[0], out weaponData.m_fShootInterval) == false)
						{
							Debug.LogWarning("error parse EnemyData shoot interval " + items[iIndex]);
							break;
						}

						if (iLength > 1)
						{
							if (float.TryParse(szTempSplit[1], out weaponData.m_fFirstShootInterval) == false)
							{
								Debug.LogWarning("error parse EnemyData first shoot interval " + items[iIndex]);
								break;
							}
						}
						else				
						{
							weaponData.m_fFirstShootInterval = weaponData.m_fShootInterval;
						}
					}

					iIndex++;

					bError = false;
					// Muzzle IDs are comma-separated integers. Any bad entry ends the weapon loop
					// without storing this weapon.
					szTempSplit = items[iIndex].Split(',');			
					iLength = szTempSplit.Length;
					if (iLength > 0)
					{
						int[] iMuzzleIDs = new int[iLength];
						for (int j = 0; j < iLength; j++)
						{
							if (int.TryParse(szTempSplit[j], out iMuzzleIDs[j]) == false)
							{
								bError = true;
								break;
							}
						}
						
						if (bError == true)
						{
							Debug.LogWarning("error parse EnemyData shoot positions " + items[iIndex]);
							break;
						}
						
						weaponData.m_iMuzzleIDs = iMuzzleIDs;
					}
					
					iIndex++;

					// A weapon is stored only after all seven of its columns parsed.
					weaponDatas[i] = weaponData;
				}
				
				enemyData.m_weaponDatas = weaponDatas;
			}
			
			// Dictionary.Add throws ArgumentException when an ID repeats, and that exception ends
			// the parse.
			enemyDatas.Add(enemyData.m_iID, enemyData);
		}
		
		return enemyDatas;
	}
	
	/// <summary>
	/// m_enemyDatas is nulled first, so a failed request or empty text leaves it null rather than
	/// stale.
	/// </summary>
	public IEnumerator LoadEnemyDatas()
	{
		// enemy datas
		m_enemyDatas = null;
		
		string szWWWPath = WWWManager.getWWWLoadingPath(eResourceType.DATA, "enemies", eAssetType.TEXT);
		WWW www = new WWW(szWWWPath);		
		if (www == null)
		{
			Debug.LogWarning("[GameManager] load enemy data null www");
		}
		else
		{
			while (!www.isDone)
			{
				yield return null;
			}
			
			if (www.error != null)
			{
				Debug.LogWarning("[GameManager] load enemy data error = " + www.error);
				yield break;
			}
			
			string szContent = www.text;
			
			if (szContent == null || szContent.Length == 0)
			{
				Debug.Log("[GameManager] loaded enemy data text empty");
				yield break;
			}
			
			m_enemyDatas = ParseEnemyDatas(szContent);
		}
	}
	
	/// <summary>
	/// The numeric values 0, 1 and 2 become the high byte of the IDs computed below.
	/// </summary>
	private enum EAssetType
	{
		ENEMY,
		ENEMY_MATERIAL,
		ENEMY_BULLET,
	}
	
	/// <summary>
	/// The kind goes into the bits above bit 24 and the ID into the bits below. For example,
	/// ENEMY_MATERIAL with ID 3 gives (1 &lt;&lt; 24) + 3 = 16777219. IDs below 2^24 of different
	/// kinds therefore never collide in one dictionary.
	/// </summary>
	private int ComputeStreamingAssetID(EAssetType eAssetType, int iID)
	{
		int iStreamingAssetID = ((int)eAssetType << 24) + iID;
		return iStreamingAssetID;
	}
	
	/// <summary>
	/// Bundle names queued by LoadLevelDatas, then consumed and cleared by
	/// LoadlevelStreamingAssets.
	/// </summary>
	private List<string> m_levelStreamingAssets = null;
	
	/// <summary>
	/// Each data row reads "time TAB command TAB arguments…". The results build up in locals and
	/// are copied to GameManager only at the end. An early yield break on a request error or empty
	/// text skips that copy, so GameManager keeps its earlier values.
	/// </summary>
	public IEnumerator LoadLevelDatas(int iLevel)
	{
		// Reset first, so a failed load leaves nothing queued for LoadlevelStreamingAssets.
		m_levelStreamingAssets = null;
		
		// load TEXT
		// LEVEL DATA
		float		fTestSkipLevelTime = 0f;
		float		fLevelTime = 0f;
		float		fLevelEndTime = 0f;
		List<LevelData> levelDataList = null;
		int			iMissionType = 0;
		int[]		iLevelMissionParams = null;
		BackgroundTextureData bgTextureData = new BackgroundTextureData();

		GameManager gameManager = GameManager.GetInstance();

		string szName = "leveldata"	+ iLevel;

		string szWWWPath = WWWManager.getWWWLoadingPath(eResourceType.DATA, szName, eAssetType.TEXT);
		WWW www = new WWW(szWWWPath);		
		if (www == null)
		{
			Debug.LogWarning("[GameManager] load level data " + szName + " null www");
		}
		else
		{
			while (!www.isDone)
			{
				yield return null;
			}
			
			if (www.error != null)
			{
				Debug.LogWarning("[GameManager] load level data " + szName + " error = " + www.error);
				yield break;
			}
			
			string szContent = www.text;
			
			if (szContent == null || szContent.Length == 0)
			{
				Debug.Log("[GameManager] loaded level data text empty");
				yield break;
			}

			// Holds the 5-character prefix "enemy". Each bundle name is appended, read, and then
			// trimmed back to that prefix.
			StringBuilder sb = new StringBuilder("enemy", 16);

			string[] szTempSplit = null;
			Transform tempTransform = null;
			Transform backgroundTransform = null;
			// If no object named Background exists, every background command below does nothing.
			GameObject backgroundObject = GameObject.Find("Background");
			if (backgroundObject != null)
			{
				backgroundTransform = backgroundObject.transform;
			}

			levelDataList = new List<LevelData>();
			m_levelStreamingAssets = new List<string>();
			// Names dedupe the texture names, and the computed IDs dedupe enemy-derived bundles,
			// so each bundle is queued at most once.
			Dictionary<string, bool> streamingAssetsNames = new Dictionary<string, bool>();
			Dictionary<int, bool> streamingAssetsIDs = new Dictionary<int, bool>();

			int[] iXPositions = null;
			string[] szLines = szContent.Split(new string[]{"\n", "\r\n"}, StringSplitOptions.None);
			int iTotalLines = szLines.Length;
			for (int iLine = 0; iLine < iTotalLines; iLine++)
			{
				string szLine = szLines[iLine];
				if (szLine.Length <= 0)
				{
					continue;
				}
				
				string[] szSplit = szLine.Split('\t');

				if (szSplit[0].StartsWith("//"))	
				{
					// Only the "//" row at POSITION_LINE is read. For example,
					// "//\ta\tb\t10\t50\t90" gives [10, 50, 90]. A non-numeric entry stops
					// filling, and the remaining slots stay 0.
					if (iXPositions == null && iLine == POSITION_LINE)
					{
						iXPositions = new int[szSplit.Length - 3];
						for (int i = 3; i < szSplit.Length; i++)
						{
							if (int.TryParse(szSplit[i], out iXPositions[i - 3]) == false)
							{
								break;
							}
						}
					}

					continue;
				}
				else if (szSplit.Length < 2)
				{
					Debug.LogWarning("[GameManager] error parse level data " + szLine);
					continue;
				}
				
				// LEVEL DATA
				float fTime;
				if (float.TryParse(szSplit[0], out fTime) == false)
				{
					Debug.LogWarning("error parse LevelData time " + szSplit[0]);
					continue;
				}

				int iCommandType;
				if (int.TryParse(szSplit[1], out iCommandType) == false)
				{
					Debug.LogWarning("error parse LevelData command type " + szSplit[1]);
					continue;
				}
				
				LevelData.ECommandType eCommandType = (LevelData.ECommandType)iCommandType;
				
				int iLength;
				// Nothing follows the switch in the loop body, so continue and break both move on
				// to the next line. Inside the Enemy and Item loops, break ends only that loop.
				switch (eCommandType)
				{
				case LevelData.ECommandType.Mission:
					if (szSplit.Length < 3)
					{
						continue;
					}
					
					// "3,10,20" gives mission type 3 and params [10, 20]. A later Mission row
					// overwrites both.
					szTempSplit = szSplit[2].Split(',');
					
					iLength = szTempSplit.Length;
					if (iLength == 0)
					{
						Debug.LogWarning("error parse Mission type " + szSplit[2]);
						continue;
					}
					
					if (int.TryParse(szTempSplit[0], out iMissionType) == false)
					{
						Debug.LogWarning("error parse Mission type " + szSplit[2]);
						continue;
					}

					bool bError = false;
					if (iLength > 1)
					{
						iLevelMissionParams = new int[iLength - 1];
						for (int i = 0; i < iLength - 1; i++)
						{
							if (int.TryParse(szTempSplit[i + 1], out iLevelMissionParams[i]) == false)
							{
								bError = true;
								break;
							}
						}
					}

					if (bError == true)
					{
						Debug.LogWarning("error parse Mission params " + szSplit[2]);
						continue;
					}

					break;
					
				case LevelData.ECommandType.BackgroundA:
					if (szSplit.Length < 4)
					{
						continue;
					}

					if (backgroundTransform == null)
					{
						break;
					}

					// The speed is written straight into the Layer1 component. The texture name
					// list is kept in bgTextureData, and each new name is queued once. Layer2
					// below works the same way.
					tempTransform = backgroundTransform.Find("Layer1");
					if (tempTransform != null)
					{
						BackgroundLayer bgLayer = tempTransform.gameObject.GetComponent<BackgroundLayer>();
						if (bgLayer != null)
						{
							if (float.TryParse(szSplit[2], out bgLayer.m_fMoveSpeed) == false)
							{
								Debug.LogWarning("error parse BackgroundA speed " + szSplit[2]);
								break;
							 }

							szTempSplit = szSplit[3].Split(',');
							
							iLength = szTempSplit.Length;
							if (iLength > 0)
							{
								bgTextureData.m_layer1TextureNames = szTempSplit;
								for (int i = 0; i < iLength; i++)
								{
									if (streamingAssetsNames.ContainsKey(szTempSplit[i]) == false)
									{
										m_levelStreamingAssets.Add(szTempSplit[i]);
										streamingAssetsNames[szTempSplit[i]] = true;
									}
								}
							}
						}
					}

					break;

				case LevelData.ECommandType.BackgroundB:
					if (szSplit.Length < 4)
					{
						continue;
					}

					if (backgroundTransform == null)
					{
						break;
					}

					tempTransform = backgroundTransform.Find("Layer2");
					if (tempTransform != null)
					{
						BackgroundLayer bgLayer = tempTransform.gameObject.GetComponent<BackgroundLayer>();
						if (bgLayer != null)
						{
							if (float.TryParse(szSplit[2], out bgLayer.m_fMoveSpeed) == false)
							{
								Debug.LogWarning("error parse BackgroundB speed " + szSplit[2]);
								break;
							 }

							szTempSplit = szSplit[3].Split(',');
							
							iLength = szTempSplit.Length;
							if (iLength > 0)
							{
								bgTextureData.m_layer2TextureNames = szTempSplit;
								for (int i = 0; i < iLength; i++)
								{
									if (streamingAssetsNames.ContainsKey(szTempSplit[i]) == false)
									{
										m_levelStreamingAssets.Add(szTempSplit[i]);
										streamingAssetsNames[szTempSplit[i]] = true;
									}
								}
							}
						}
					}

					break;
					
				case LevelData.ECommandType.AsteroidLayer:
					if (szSplit.Length < 3)
					{
						continue;
					}

					if (backgroundTransform == null)
					{
						break;
					}

					tempTransform = backgroundTransform.Find("Layer3");
					if (tempTransform != null)
					{
						AsteroidLayer asteroidLayer = tempTransform.gameObject.GetComponent<AsteroidLayer>();
						if (asteroidLayer != null)
						{
							// The texture name is queued even when the optional columns are
							// absent. Columns 3 to 5 (color, max speed, emission rate) are applied
							// in order, and the first one that is missing or invalid stops the
							// rest.
							bgTextureData.m_layer3TextureName = szSplit[2];

							if (streamingAssetsNames.ContainsKey(szSplit[2]) == false)
							{
								m_levelStreamingAssets.Add(szSplit[2]);
								streamingAssetsNames[szSplit[2]] = true;
							}

							if (szSplit.Length < 4)
							{
								break;
							}

							szTempSplit = szSplit[3].Split(',');
							
							iLength = szTempSplit.Length;
							if (iLength != 3)
							{
								break;
							}

							byte colorR;
							if (byte.TryParse(szTempSplit[0], out colorR) == false)
							{
								break;
							}

							byte colorG;
							if (byte.TryParse(szTempSplit[1], out colorG) == false)
							{
								break;
							}
							
							byte colorB;
							if (byte.TryParse(szTempSplit[2], out colorB) == false)
							{
								break;
							}

							// Each component must parse as a byte from 0 to 255. For example,
							// "255,128,0" gives Color32(255, 128, 0, 255).
							asteroidLayer.Color = new Color32(colorR, colorG, colorB, 255);

							if (szSplit.Length < 5)
							{
								break;
							}

							float fSpeedMax;
							if (float.TryParse(szSplit[4], out fSpeedMax) == false)
							{
								break;
							}

							asteroidLayer.SpeedMax = fSpeedMax;

							if (szSplit.Length < 6)
							{
								break;
							}

							float fEmissionRate;
							if (float.TryParse(szSplit[5], out fEmissionRate) == false)
							{
								break;
							}

							asteroidLayer.EmissionRate = fEmissionRate;
						}
					}
					
					break;
					
				case LevelData.ECommandType.CloudLayer:
					if (szSplit.Length < 4)
					{
						continue;
					}
					
					if (backgroundTransform == null)
					{
						break;
					}
					
					tempTransform = backgroundTransform.Find("Layer4");
					if (tempTransform != null)
					{
						CloudLayer cloudLayer = tempTransform.gameObject.GetComponent<CloudLayer>();
						if (cloudLayer != null)
						{
							float fFarSpeed;
							// Both speeds must parse before either one is applied. The layer is
							// activated only when both succeed.
							if (float.TryParse(szSplit[2], out fFarSpeed) == false)
							{
								Debug.LogWarning("error parse CloudLayer far speed " + szSplit[2]);
								break;
							 }

							float fNearSpeed;
							if (float.TryParse(szSplit[3], out fNearSpeed) == false)
							{
								Debug.LogWarning("error parse CloudLayer near speed " + szSplit[3]);
								break;
							 }

							cloudLayer.SetFarSpeed(fFarSpeed);
							cloudLayer.SetNearSpeed(fNearSpeed);

							cloudLayer.gameObject.SetActive(true);
						}
					}
					
					break;
					
				case LevelData.ECommandType.BackgroundMusic:
					if (szSplit.Length < 4)
					{
						continue;
					}

					// Column 2 is the volume and column 3 is passed as the music name.
					float fVolume = 1f;
					if (float.TryParse(szSplit[2], out fVolume) == false) 
					{
						Debug.LogWarning("error parse Background Music volume " + szSplit[2]);
						break;
					}
					
					if (gameManager != null) 
					{
						gameManager.SetBackgroundMusic(fVolume, szSplit[3]);
					}
					
					break;
					
				case LevelData.ECommandType.Enemy:
					if (szSplit.Length < 3)
					{
						continue;
					}

					int iYPosPercent;
					if (int.TryParse(szSplit[2], out iYPosPercent) == false)
					{
						Debug.LogWarning("error parse LevelEnemyData y percent " + szSplit[2]);
						break;
					}
					
					// Column 3 + i holds an enemy ID placed at iXPositions[i], and empty cells
					// leave that position unused. The position header row must already have been
					// read.
					for (int i = 0; i < iXPositions.Length; i++)
					{
						if (3 + i >= szSplit.Length)
						{
							break;
						}

						if (szSplit[3 + i].Length == 0)
						{
							continue;
						}

						LevelEnemyData levelEnemyData = new LevelEnemyData(fTime, eCommandType);
						levelEnemyData.m_iYPosPercent = iYPosPercent;
						levelEnemyData.m_iXPosPercent = iXPositions[i];
					
						int iEnemyID;
						if (int.TryParse(szSplit[3 + i], out iEnemyID) == false)
						{
							Debug.LogWarning("error parse LevelEnemyData ID " + szSplit[3 + i]);
							break;
						}

						// On a miss, TryGetValue sets m_enemyData to null and no bundles are
						// queued, but the entry is still added below.
						if (m_enemyDatas.TryGetValue(iEnemyID, out levelEnemyData.m_enemyData) == true)
						{
							int iStreamingAssetID = ComputeStreamingAssetID(EAssetType.ENEMY, levelEnemyData.m_enemyData.m_iPrefabType);
							if (streamingAssetsIDs.ContainsKey(iStreamingAssetID) == false)
							{
								// For example, prefab type 2 gives "enemy2", material 3 gives
								// "enemymat3" and bullet type 4 gives "enemybullet4".
								sb.Append(levelEnemyData.m_enemyData.m_iPrefabType);
								m_levelStreamingAssets.Add(sb.ToString());
								sb.Remove(5, sb.Length - 5);
								streamingAssetsIDs[iStreamingAssetID] = true;
							}
							
							iStreamingAssetID = ComputeStreamingAssetID(EAssetType.ENEMY_MATERIAL, levelEnemyData.m_enemyData.m_iMaterialID);
							if (streamingAssetsIDs.ContainsKey(iStreamingAssetID) == false)
							{
								sb.Append("mat");
								sb.Append(levelEnemyData.m_enemyData.m_iMaterialID);
								m_levelStreamingAssets.Add(sb.ToString());
								sb.Remove(5, sb.Length - 5);
								streamingAssetsIDs[iStreamingAssetID] = true;
							}
							
							EnemyWeaponData[] weaponDatas = levelEnemyData.m_enemyData.m_weaponDatas;
							if (weaponDatas != null && weaponDatas.Length > 0)
							{
								// "bullet" is appended once. Each bullet name is then trimmed back
								// to the 11 characters of "enemybullet", and after the loop the
								// builder returns to "enemy".
								sb.Append("bullet");

								for (int j = 0; j < weaponDatas.Length; j++)
								{
									EnemyWeaponData weaponData = weaponDatas[j];
									if (weaponData == null)
									{
										continue;
									}

									// Weapons of type 0 add no bullet bundle.
									if (weaponData.m_iType == 0)
									{
										continue;
									}
										
									iStreamingAssetID = ComputeStreamingAssetID(EAssetType.ENEMY_BULLET, weaponData.m_iBulletType);
									if (streamingAssetsIDs.ContainsKey(iStreamingAssetID) == false)
									{
										sb.Append(weaponData.m_iBulletType);
										m_levelStreamingAssets.Add(sb.ToString());
										sb.Remove(11, sb.Length - 11);
										streamingAssetsIDs[iStreamingAssetID] = true;
									}
								}
								
								sb.Remove(5, sb.Length - 5);
							}
						}
						
						levelDataList.Add(levelEnemyData);
					}
					break;

				case LevelData.ECommandType.Item:
					if (szSplit.Length < 3)
					{
						continue;
					}

					for (int i = 0; i < iXPositions.Length; i++)
					{
						if (3 + i >= szSplit.Length)
						{
							break;
						}

						if (szSplit[3 + i].Length == 0)
						{
							continue;
						}

						LevelItemData levelItemData = new LevelItemData(fTime, eCommandType);
						levelItemData.m_iXPosPercent = iXPositions[i];
							
						// A bad cell ends this row's loop. Items already added from earlier
						// columns stay.
						if (int.TryParse(szSplit[3 + i], out levelItemData.m_iPrefabType) == false)
						{
							Debug.LogWarning("error parse ItemData prefab type " + szSplit[3 + i]);
							break;
						}

						levelDataList.Add(levelItemData);
					}
					break;
					
				case LevelData.ECommandType.ParkourAsteroid:
					// The five fields are max count, frequency, percent, min interval and max
					// interval. If any fails to parse, the asteroid entry is not added.
					if (szSplit.Length < 7)
					{
						continue;
					}

					LevelAsteroidData asteroidData = new LevelAsteroidData(fTime, eCommandType);
					
					if (int.TryParse(szSplit[2], out asteroidData.m_iMaxCount) == false)
					{
						Debug.LogWarning("error parse AsteroidData max count type " + szSplit[2]);
						break;
					}

					if (int.TryParse(szSplit[3], out asteroidData.m_iFrequency) == false)
					{
						Debug.LogWarning("error parse AsteroidData frequency type " + szSplit[3]);
						break;
					}

					if (int.TryParse(szSplit[4], out asteroidData.m_iPercent) == false)
					{
						Debug.LogWarning("error parse AsteroidData frequency type " + szSplit[4]);
						break;
					}

					if (float.TryParse(szSplit[5], out asteroidData.m_fMinInterval) == false)
					{
						Debug.LogWarning("error parse AsteroidData min interval type " + szSplit[5]);
						break;
					}

					if (float.TryParse(szSplit[6], out asteroidData.m_fMaxInterval) == false)
					{
						Debug.LogWarning("error parse AsteroidData max interval type " + szSplit[6]);
						break;
					}

					levelDataList.Add(asteroidData);
					break;
					
				case LevelData.ECommandType.Warning:
					if (szSplit.Length < 2)
					{
						continue;
					}
					
					// The Warning entry carries only its time and command.
					LevelData warningData = new LevelData(fTime, eCommandType);
					levelDataList.Add(warningData);
					break;

				case LevelData.ECommandType.SkipTime:
					if (szSplit.Length < 3)
					{
						continue;
					}

					if (float.TryParse(szSplit[2], out fTestSkipLevelTime) == false)
					{
						Debug.LogWarning("error parse SkipTime " + szSplit[2]);
						break;
					}

					// SkipTime sets both the test skip time and the starting level time to the
					// same value.
					fLevelTime = fTestSkipLevelTime;
					break;

				case LevelData.ECommandType.End:
					// The last End row seen sets the level end time.
					fLevelEndTime = fTime;
					break;
				}
			}
		}

		// This is reached after a full parse, and also when the request object was null, in which
		// case the defaults and null lists are written.
		if (gameManager != null)
		{
			gameManager.TestSkipLevelTime = fTestSkipLevelTime;
			gameManager.LevelTime = fLevelTime;
			gameManager.LevelEndTime = fLevelEndTime;
			gameManager.LevelDatas = levelDataList;
			gameManager.MissionType = iMissionType;
			gameManager.LevelMissionParams = iLevelMissionParams;
			gameManager.BGTextureData = bgTextureData;
		}
	}

	/// <summary>
	/// Does nothing unless LoadLevelDatas queued names since the last run.
	/// </summary>
	public IEnumerator LoadlevelStreamingAssets()
	{
		// load level streamingassets aka load prefabs
		if (m_levelStreamingAssets == null || m_levelStreamingAssets.Count== 0)
		{
			yield break;
		}
		
		Dictionary<string, UnityEngine.Object> levelAssetBundles = new Dictionary<string, UnityEngine.Object>();

		int iIndex = 0;
		while (iIndex < m_levelStreamingAssets.Count)
		{
			// Bundles are loaded one at a time. A failed request is logged and skipped, so that
			// name is missing from the result.
			string szWWWPath = WWWManager.getWWWLoadingPath(eResourceType.MAP, m_levelStreamingAssets[iIndex], eAssetType.NUM);
			WWW www = new WWW(szWWWPath);			
			
			if (www == null)
			{
				Debug.LogWarning("[GameManager] load level streaming asset " + m_levelStreamingAssets[iIndex] + " null www");
			}
			else
			{
				while (!www.isDone)
				{
					yield return null;
				}
				
				if (www.error != null)
				{
					Debug.LogWarning("[GameManager] load level streaming asset " + m_levelStreamingAssets[iIndex] + " error = " + www.error);
					iIndex++;
					continue;
				}

				if (www.assetBundle != null)
				{
					// Only the main asset is kept, keyed by bundle name. Unload(false) frees the
					// bundle while leaving already loaded objects usable. Add throws if a name
					// repeats.
					levelAssetBundles.Add(m_levelStreamingAssets[iIndex], www.assetBundle.mainAsset);
					www.assetBundle.Unload(false);
					www.Dispose();
					www = null;
				}
			}

			iIndex++;
			// Yields one frame between downloads.
			yield return null;
		}

		// Clearing the list makes a second call return at once until LoadLevelDatas runs again.
		m_levelStreamingAssets = null;

		GameManager gameManager = GameManager.GetInstance();
		if (gameManager != null)
		{
			gameManager.LevelAssetBundles = levelAssetBundles;
		}
	}
}
