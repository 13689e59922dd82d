/*
 * A Unity asset holding version numbers for build, balance and ads, plus three switches.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GlobalConfig : ScriptableObject {
	public float build_ver = 1.0f;
	public float balance_ver = 1.0f;
	public float ads_ver = 1.0f;
	public bool test_server = false;
	public bool skip_3_lvl = false;
	public bool split_binary = false;
}
