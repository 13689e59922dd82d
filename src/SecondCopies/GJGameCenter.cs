/*
 * Holds a static achievement-report call taking an id and a percent.
 */
using System;

[System.Serializable]
public class GJGameCenter{

public static void ReportAchievement(string id,int percent){

}

}
