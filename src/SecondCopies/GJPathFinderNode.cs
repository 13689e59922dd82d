/*
 * A grid node with x,y coordinates, two integer cost fields and a previous-node link.
 */
using System;

[System.Serializable]
public class GJPathFinderNode{

public int x, y;
public int _g;
public int _h;
public GJPathFinderNode _came_from;

public GJPathFinderNode(int _x,int _y){
    x=_x;
    y=_y;
}

public GJPathFinderNode(){
   
}

}
