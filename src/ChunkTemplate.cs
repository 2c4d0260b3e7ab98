/*
 * Turns a chunk's comma-separated tile-layer strings into platform templates. readTileLayerXml
 * finds the platforms and their spacing, then readLayerXml places item tiles onto them in
 * platform-local coordinates. Both walk a cursor over a grid w cells wide. readLayerXml depends on
 * the platforms list that readTileLayerXml builds, including each platform's item list, so it must
 * run second.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChunkTemplate {
	public  bool forcePoleOnPrevious=false;
	public  bool forcePoleOnNext=false;

	public  int difficulty=1;

	public  List<PlatformTemplate> platforms=new List<PlatformTemplate>();

	public struct PlatformTemplate{
		public int length;
		public int nextGap;
		public int nextHeightGap;
		public List<Platform.Tile> items;
		public int yOffset;
		public Vector2 pos;
	}

	/// <summary>
	/// Each entry is either name or name:count and uses up count cells. A '-' name marks empty
	/// cells, and any other name starts one platform of that length. With w=10, 'a:3,-:7,b:2' gives
	/// platform a at (0,0) with length 3, then the cursor wraps and b lands at (0,1).
	/// </summary>
	public  void readTileLayerXml(string layerXml,int w){
		string[] split1=layerXml.Split(new string[]{","},System.StringSplitOptions.None);
		int x=0;
		int y=0;
		int i=0;
		for(int n=0;n<split1.Length;n++){
			string[] split2=split1[n].Split(new string[]{":"},System.StringSplitOptions.None);
			int length=0;
			if(split2.Length>1){
				length=int.Parse(split2[1]);
			}else{
				length=1;
			}
			string layer=split2[0];
			if(layer!="-"){
				PlatformTemplate platform=new PlatformTemplate();
				platform.length=length;
				platform.pos=new Vector2(x,-y);
				// A platform that starts to the right of the last inserted one goes just after it.
				// Otherwise it goes to the front and becomes the new reference point.
				if(platforms.Count>0 && x>platforms[i].pos.x){
					i++;
					platforms.Insert(i,platform);
				}else{
					platforms.Insert(0,platform);
					i=0;
				}
			}
			for(int c=0;c<length;c++){
				x++;
				if(x>=w){
					x=0;y--;
				}
			}
		}

		// PlatformTemplate is a struct, so each entry is rebuilt and written back rather than
		// edited in place. For example, a platform at x=2 with length 3, followed by one at x=8,
		// gives nextGap 8-(2+3)=3. The last platform gets zero for both gaps.
		for(int p=0;p<platforms.Count;p++){
			PlatformTemplate platform=new PlatformTemplate();
			platform.items=new List<Platform.Tile>();
			platform.length=platforms[p].length;
			if(p<platforms.Count-1){
				platform.nextGap=(int)platforms[p+1].pos.x-((int)platforms[p].pos.x+platforms[p].length);
				platform.nextHeightGap=-((int)platforms[p+1].pos.y-(int)platforms[p].pos.y);
			}else{
				platform.nextGap=0;
				platform.nextHeightGap=0;
			}
			platform.pos=platforms[p].pos;
			platform.yOffset=(int)platform.pos.y;
			platforms[p]=platform;
		}
	}


	/// <summary>
	/// Uses the same name:count grid walk. Each trailing '*' adds 90 degrees and a trailing '+'
	/// sets flipped, and the '+' signs are stripped before the stars. So 'spike**+' is flipped at
	/// 180, 'spike*' becomes -90 and 'spike***' becomes 90.
	/// </summary>
	public  void readLayerXml(string layerXml,int w){
		List<Platform.Tile> items=new List<Platform.Tile>();
		string[] split1=layerXml.Split(new string[]{","},System.StringSplitOptions.None);
		int x=0;
		int y=0;
		for(int n=0;n<split1.Length;n++){
			string[] split2=split1[n].Split(new string[]{":"},System.StringSplitOptions.None);
			int length=0;
			if(split2.Length>1){
				length=int.Parse(split2[1]);
			}else{
				length=1;
			}
			string layer=split2[0];
		int rotation=0;
			bool flipped=false;
			while(layer[layer.Length-1]=='+'){
				layer=layer.Substring(0,layer.Length-1);
				flipped=true;
			}
			while(layer[layer.Length-1]=='*'){
				layer=layer.Substring(0,layer.Length-1);
				rotation+=90;	
			}

			if(rotation==90){
				rotation=-90;
			}else if(rotation==270){
				rotation=90;
			}
			for(int c=0;c<length;c++){
				if(layer!="-"){
					Platform.Tile itm=new Platform.Tile {name=layer, xT=x,yT=-y ,rotation=rotation ,flipped=flipped ,scaleX=1,scaleY=1};
					items.Add(itm);
				}
				x++;
				if(x>=w){
					x=0;y--;
				}
			}
		}

		// Scanning platforms from last to first puts each item on the first platform whose start x
		// is at or left of the item, which relies on platforms being ordered by x. Items left of
		// every platform are dropped. Adding through the struct copy works because items is a
		// shared list.
		for(int n=0;n<items.Count;n++){
			for(int p=platforms.Count-1;p>=0;p--){
				if(items[n].xT>=platforms[p].pos.x){
					Platform.Tile itm=items[n];
					itm.xT-=(int)platforms[p].pos.x;
					itm.yT-=platforms[p].yOffset;
					items[n]=itm;
					platforms[p].items.Add(items[n]);
					break;
				}
			}
		}
	}
}
