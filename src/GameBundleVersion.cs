/*
 * Build number and bundle ID that the startup version check sends and compares.
 */
using UnityEngine;
 
public static class GameBundleVersion
{
	public static readonly int version = 14;
	
	public static readonly string BundleID = "focus.game.spacebattlev2";
}
