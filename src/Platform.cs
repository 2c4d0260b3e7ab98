/*
 * Describes one platform as a list of tiles stored by name or sprite index, then builds them into
 * game objects either all at once or twelve per call through GameController's currentBuilds queue.
 * Terrain pieces go under the root object, while hoops, mines, coins and near-left jump pads go
 * under a child object that clearObstacles hides. A platform flagged by a collapse tile can start
 * sinking at a speed set from the character's distance to its end, and resetAndClear restores its
 * height.
 */
using System.Collections.Generic;
using UnityEngine;

public class Platform {
	
	public float xPos;
	public float yPos;
	public int length;
	
	public float nextGap;
	public float nextHeightGap;
	
	public bool isTinyLog;
	
	public GameObject go;
	public GameObject itemsGo;
	
	/// <summary>
	/// Each tile sets either name or indexSprite; xT and yT are column and row, placed 1.5 units
	/// apart with rows going down.
	/// </summary>
	public struct Tile
	{
		public string name;
		public int indexSprite;
		public int xT;
		public int yT;
		public int rotation;
		public bool flipped;
		public float scaleX;
		public float scaleY;
	}
	
	public List<Tile> tiles = new List<Tile>();
	
	public int buildingIndex;
	public bool toCollapse;
	public bool collapsing;
	public float collapsingSpeed = 0.014f;
	
	public bool forcePoleOnPrevious;
	public bool forcePoleOnNext;
	
	public void storeTile(string _name, int _xT, int _yT, float _scaleX=1,float _scaleY=1)
	{
		Tile t = new Tile();
		t.name = _name;
		t.xT = _xT;
		t.yT = _yT;
		t.rotation = 0;
		t.flipped = false;

		t.scaleX = _scaleX;
		t.scaleY = _scaleY;
		
		tiles.Add(t);
	}
	
	public void storeTile(int index, int _xT, int _yT, float _scaleX=1,float _scaleY=1)
	{
		Tile t = new Tile();
		t.indexSprite = index;
		t.xT = _xT;
		t.yT = _yT;
		t.rotation = 0;
		t.flipped = false;
		
		t.scaleX = _scaleX;
		t.scaleY = _scaleY;
		
		tiles.Add(t);
	}
	
	public void addCoin(int xT, int yT)
	{
		// Rows are stored negated minus one, so the caller counts upward: row 0 is stored as -1
		// and placed at -(-1)*1.5-0.75 = 0.75 above the surface.
		storeTile("coin",xT,-yT-1,1,1);
	}

	public void setCollapsing(bool c)
	{
		// Starts only once, only for a platform flagged by a collapse tile and only while the
		// character is alive; the argument only supplies the new collapsing value.
		if(toCollapse && GameController.instance.character.deadTimer==0 && !collapsing)
		{
			// d is the distance from the character to the platform's right end, plus 7 when the
			// platform at platformNumber-1 sits lower than the one at platformNumber; speed is
			// 1/d/2.1, so d=10 gives about 0.048.
			float d = xPos+length*1.5f-GameController.instance.character.transform.position.x;
			if(GameController.instance.platforms[GameController.instance.platformNumber-1].yPos<GameController.instance.platforms[GameController.instance.platformNumber].yPos)
			{
				d += 7;
			}
			
			collapsingSpeed = 1/d/2.1f;
			GameController.instance.collapsingPlatform = this;
			collapsing = c;
			
			SoundManager.instance.playSound(SoundManager.instance.earthQuakeAudioClip,0.9f);
		}
	}
	
	
	public void resetAndClear()
	{
		// Restores the root's stored height while keeping its x, stops collapsing and hides the
		// items.
		go.transform.position = new Vector3(go.transform.position.x,yPos,go.transform.position.z);
		collapsing = false;
		clearObstacles();
	}
	
	public void launchBuild (bool allAtOnce=false) {
		
		go = new GameObject();
		go.transform.position = new Vector3(xPos,yPos,0);
		
		itemsGo = new GameObject();
		itemsGo.transform.position = go.transform.position;
		itemsGo.transform.parent = go.transform;
		
		if(length>1)
		{
			// For platforms longer than one tile, a solid box spans the full width from the root
			// and 15 units down: length 4 gives size 6 by 15 with offset (3,-7.5).
			BoxCollider2D bc = go.AddComponent<BoxCollider2D>();
			bc.enabled = false;
			bc.size = new Vector2(length*1.5f, 15);
			bc.offset = new Vector2((((float)length/2))*1.5f,-7.5f);
			bc.sharedMaterial = GameController.instance.platformMaterial;
			bc.enabled = true;
			
			go.tag = "platform";
		}
		
		// Queued platforms are built in later steps; allAtOnce builds every tile now and never
		// joins the queue.
		if(!allAtOnce)
		{
			GameController.instance.currentBuilds.Add(this);
		}
		
		if(allAtOnce)
		{
			pursueBuild(0,true);
		}
	}
	
	public void pursueBuild(int n,bool allAtOnce=false)
	{
		// n must be this platform's index in currentBuilds, since finishing removes that entry; 30
		// tiles build as 0-11, 12-23, then 24-29 on the call that removes it.
		int limit = 12;
		if(allAtOnce)
		{
			limit = tiles.Count;
		}
		
		bool toDelete = false;
		int loopMax = buildingIndex+limit;
		if(loopMax>=tiles.Count)
		{
			loopMax = tiles.Count;
			toDelete = true;
		}
		
		for(int n2=buildingIndex; n2<loopMax; n2++)
		{
			// The first chain and the hoop and coin checks are separate; the jump_pad chain ends
			// in the indexSprite fallback, which named tiles never reach because they keep index
			// 0, so sprite 0 is drawn only through the name tile1.
			if(tiles[n2].name == "tile1")
			{
				createTile(0,tiles[n2].xT,tiles[n2].yT,tiles[n2].scaleX,tiles[n2].scaleY);
			}
			else if(tiles[n2].name == "tile2")
			{
				createTile(1,tiles[n2].xT,tiles[n2].yT,tiles[n2].scaleX,tiles[n2].scaleY);
			}
			else if(tiles[n2].name == "collapse")
			{
				toCollapse = true;
			}
			else if(tiles[n2].name == "mine")
			{
				GameObject realMine = Object.Instantiate(GameController.instance.minePref);
				realMine.transform.parent = itemsGo.transform;
				realMine.transform.localPosition = new Vector3(tiles[n2].xT*1.5f+0.75f,-tiles[n2].yT*1.5f-0.75f,2);
			
				// Heights come from the same negated row, so row -3 gives height 2; mines mirror
				// except in the last column, hoops only in column 0.
				realMine.GetComponent<Mine>().height = -tiles[n2].yT-1;
				if(tiles[n2].xT<length-1)
				{
					realMine.GetComponent<Mine>().flip();
				}
			}
			
			if(tiles[n2].name == "hoop")
			{
				GameObject realHoop = Object.Instantiate(GameController.instance.hoopPref);
				realHoop.transform.parent = itemsGo.transform;
				realHoop.transform.localPosition = new Vector3(tiles[n2].xT*1.5f+0.75f,-tiles[n2].yT*1.5f+0.15f,2);
				
				realHoop.GetComponent<Hoop>().height = -tiles[n2].yT-1;
				if(tiles[n2].xT==0)
				{
					realHoop.GetComponent<Hoop>().flip();
				}
			}
			if(tiles[n2].name == "coin")
			{
				GameObject realCoin = Object.Instantiate(GameController.instance.coinPref);
				realCoin.transform.parent = itemsGo.transform;
				realCoin.transform.localPosition = new Vector3(tiles[n2].xT*1.5f+0.75f,-tiles[n2].yT*1.5f-0.75f,-3);
			}
			if(tiles[n2].name == "jump_pad")
			{
				GameObject realJumpPad = Object.Instantiate(GameController.instance.jumpPadPref);
				
				// Pads in the first five columns go under the items object and vanish with
				// clearObstacles; later ones stay with the terrain, placed at the tile corner
				// without the 0.75 centring.
				if(tiles[n2].xT<5)
				{
					realJumpPad.transform.parent = itemsGo.transform;
				}
				else
				{
					realJumpPad.transform.parent = go.transform;
				}
				realJumpPad.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			//------------------------------------------
			else if(tiles[n2].name == "leftside_A")
			{
				// tileSidePref holds plain A, B, C left then right at 0 to 5 and the cracked ones
				// at 6 to 11; left pieces sit at depth 0, right ones at -1.
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[0]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,0);
			}
			else if(tiles[n2].name == "leftside_A_crack")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[6]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,0);
			}
			else if(tiles[n2].name == "leftside_B")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[1]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,0);
			}
			else if(tiles[n2].name == "leftside_B_crack")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[7]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,0);
			}
			else if(tiles[n2].name == "leftside_C")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[2]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,0);
			}
			else if(tiles[n2].name == "leftside_C_crack")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[8]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,0);
			}
			//------------------------------------------
			else if(tiles[n2].name == "rightside_A")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[3]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "rightside_A_crack")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[9]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "rightside_B")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[4]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "rightside_B_crack")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[10]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "rightside_C")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[5]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "rightside_C_crack")
			{
				GameObject gr = Object.Instantiate(GameController.instance.tileSidePref[11]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			//--------------------
			else if(tiles[n2].name == "stump_medium")
			{
				GameObject gr = Object.Instantiate(GameController.instance.smallTilePref[0]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "stump_small")
			{
				GameObject gr = Object.Instantiate(GameController.instance.smallTilePref[1]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "stump_smaller")
			{
				GameObject gr = Object.Instantiate(GameController.instance.smallTilePref[2]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].name == "stump_tiny")
			{
				GameObject gr = Object.Instantiate(GameController.instance.smallTilePref[3]);
				gr.transform.parent = go.transform;
				gr.transform.localPosition = new Vector3(tiles[n2].xT*1.5f,-tiles[n2].yT*1.5f,-1);
			}
			else if(tiles[n2].indexSprite>0)
			{
				createTile(tiles[n2].indexSprite,tiles[n2].xT,tiles[n2].yT,tiles[n2].scaleX,tiles[n2].scaleY);
			}	
		}
		
		// The next call resumes from here.
		buildingIndex = loopMax;
		
		if(toDelete && !allAtOnce)
		{
			GameController.instance.currentBuilds.RemoveAt(n);
		}
	}
	
	public void createTile(int i, int xT, int yT, float scaleX, float scaleY, float depth = 1)
	{
		// Sprites from index 6 up sit at depth 0.5 instead of the default.
		if(i>=6)
			depth = .5f;
		
		GameObject t = Object.Instantiate(GameController.instance.tilePref);
		SpriteRenderer s = t.GetComponent<Renderer>() as SpriteRenderer;
		s.sprite = GameController.instance.tileSprites[i];
		t.transform.parent = go.transform;
		t.transform.localPosition = new Vector3(xT*1.5f,-yT*1.5f,depth);
		Vector3 v = t.transform.localScale;
		v.x = scaleX;
		v.y = scaleY;
		t.transform.localScale = v;
	}
	
	private void clearObstacles()
	{
		// Deactivating the child hides every item under it at once while the terrain remains.
		itemsGo.SetActive(false);
	}
}
