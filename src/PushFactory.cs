/*
 * Holds static flags and a server address string; the constructor, Init and Update have empty
 * bodies.
 */
using UnityEngine;

[System.Serializable]
public class PushFactory {
	
	[System.NonSerialized]static bool inited = false;
	[System.NonSerialized]static bool token_sent = false;
	
	[System.NonSerialized]static string SERVER_URL = "http://google.com";
	
	public PushFactory() {
		
	}
	
	public static void Init() {
	}
	
	public static void Update () {
	}

}
