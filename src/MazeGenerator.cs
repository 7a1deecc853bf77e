/*
 * Builds a grid maze of Unity sprite objects under parentLayer and keeps them in dictionaries
 * keyed by grid axis. generate either walks a random path of sectors steps from the origin
 * (Normal) or fills a dimension by dimension square (Dimension); both destroy the previous maze,
 * then create dirt tiles, ring them with walls in fillWalls and cover everything with an 8x8 grid
 * of fog per tile in fillFogs. assignType should run before generating, because createDirt clones
 * the decoration templates and applies the tint it chooses. Callers then query dirt tiles and
 * random positions, and clear fog around points with removeFogAt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Stores;


public class MazeGenerator {
	public enum Mode {
		Unknown,
		Normal,
		Dimension,
	}


	private const int TESTING_DEBUG_FONT_SIZE = 48;
	private const float TESTING_DEBUG_TEXT_OFFSET = 0.5f;
	private const bool TESTING_SHOW_AXIS = false;
	private const bool TESTING_SHOW_INDEX = false;
	private const bool TESTING_SHOW_SECTOR_INDEX = false;
	private const bool TESTING_SHOW_GRIDS_LINE = false;
	private const bool TESTING_SHOW_SMALLER_FOG = false;
	private const bool TESTING_SHOW_WALL = true;

	/// <summary>
	/// World units per grid cell: getTilePos multiplies an axis by it and getTileAxis divides and
	/// rounds, so axis (2,-1) sits at (10,-5).
	/// </summary>
	private const float TILE_SIZE = 5f;
	/// <summary>
	/// Each tile is split into 8x8 fog cells, each 5/8 = 0.625 units wide.
	/// </summary>
	private const int FOG_DIMENSION = 8; // unit: tile
	/// <summary>
	/// removeFogAt multiplies this by the fog cell size, so the cleared radius is 5 fog cells,
	/// about 3.1 world units.
	/// </summary>
	private const int REMOVE_FOG_RANGE = 5; // unit: tile
	private const int DECORATION_NUMBER = 10; // the number of grass/skull/stone/hole for each tile


	// pass from home
	public Transform parentLayer;
	/// <summary>
	/// Number of walk steps in Normal mode; dimension is the square's side length in Dimension
	/// mode.
	/// </summary>
	public int sectors;
	public int dimension;
	public Mode mode;

	/// <summary>
	/// Set and cleared around each generator run so a generate call arriving mid-run is logged and
	/// ignored.
	/// </summary>
	private bool bGenerating = false; // it's generating maze
	/// <summary>
	/// Running number given to Tile.index by both createDirt and createWall and reset per
	/// generation, so dirt and wall tiles share one sequence.
	/// </summary>
	private int currIndex = 0;
	private Land.Type type = Land.Type.Plain;

	// <pos, tile>
	private Dictionary<Vector2, Tile> map = new Dictionary<Vector2, Tile>();

	private Dictionary<Vector2, Tile> dirtMap = new Dictionary<Vector2, Tile>();// for dirt tiles only
	private Dictionary<Vector2, Tile> wallMap = new Dictionary<Vector2, Tile>();// for wall tiles only
	/// <summary>
	/// The origin tile is put at entry 0 in both modes; the begin and final position helpers rely
	/// on this order.
	/// </summary>
	private List<Tile> dirtList = new List<Tile>(); // index -> tile
	private Dictionary<Vector2, GameObject> fogMap = new Dictionary<Vector2, GameObject>();
	/// <summary>
	/// Inactive template objects cloned by createDirt; assignType sets their order, which
	/// Utils.decideIndex indexes into.
	/// </summary>
	private List<GameObject> decorations = new List<GameObject>();



	public MazeGenerator() { }



	public void assignType(Land.Type aType) {
		this.type = aType;

		// Earlier templates are destroyed first so repeated calls do not pile up hidden objects.
		foreach(var decoration in this.decorations) {
			UnityEngine.Object.Destroy(decoration);
		}
		this.decorations.Clear();

		var grass = Utils.createSpriteGameObject("dirt_grass_2"); grass.name = "Grass";
		var stone = Utils.createSpriteGameObject("dirt_stone_2"); stone.name = "Stone";
		var hole = Utils.createSpriteGameObject("dirt_hole_2"); hole.name = "Hole";
		var skull = Utils.createSpriteGameObject("dirt_skull"); skull.name = "Skull";
		grass.SetActive(false);
		stone.SetActive(false);
		hole.SetActive(false);
		skull.SetActive(false);


		// Every listed type gets the same four templates; only the order differs.
		switch(type) {
			case Land.Type.Plain: 	// grass -> stone -> hole -> skull
				this.decorations.Add(grass);
				this.decorations.Add(stone);
				this.decorations.Add(hole);
				this.decorations.Add(skull);
				break;
			case Land.Type.Rocky:	// stone -> hole -> grass -> skull
				this.decorations.Add(stone);
				this.decorations.Add(hole);
				this.decorations.Add(grass);
				this.decorations.Add(skull);
				break;
			case Land.Type.Forest:	// hole -> grass -> stone -> skull
				this.decorations.Add(hole);
				this.decorations.Add(grass);
				this.decorations.Add(stone);
				this.decorations.Add(skull);
				break;
			case Land.Type.Swamp:	// skull -> hole -> stone -> grass
				this.decorations.Add(skull);
				this.decorations.Add(hole);
				this.decorations.Add(stone);
				this.decorations.Add(grass);
				break;
		}
	}


	public void generate() {
		switch (this.mode) {
			case Mode.Normal:
				generateByNormal();
				break;
			case Mode.Dimension:
				generateByDimension();
				break;
		}
	}


	private void generateByNormal() {
		if ( !this.bGenerating ) {
			Utils.log("================= generate maze sectors: " + sectors);
			this.bGenerating = true;
			this.currIndex = 0;
			Vector2 currAxis = Vector2.zero;

			// destroy all objects in the map
			foreach(var tileObj in this.map.Values) {
				// map holds walls as well as dirt after fillWalls, so this loop removes both.
				if (tileObj != null) {
					UnityEngine.Object.Destroy(tileObj.gameObject);
				}
			}
			this.map.Clear();

			this.dirtMap.Clear();
			this.wallMap.Clear();
			clearFog();
			this.dirtList.Clear();


			// create beginning point
			var beginTile = createDirt(currAxis, 0);
			// The origin tile gets sector 0 and becomes dirtList entry 0.
			this.map.Add(currAxis, beginTile);
			this.dirtMap.Add(currAxis, beginTile);
			this.dirtList.Add(beginTile);


			for(int i = 0; i < sectors; i++) {
				bool bFind = false;
				Vector2 nextAxis = Vector2.zero;


				// try to find continue pos near the current pos (random)
				int startIndex = Utils.randomInt(4);
				// Tries the four directions from a random start, e.g. startIndex 2 tests 2,3,4,5,
				// wrapped to 2,3,0,1. A neighbour qualifies if it is empty and at least two of its
				// own four neighbours are empty, so the walk keeps room to go on.
				for(int j = 0; j < 4; j++) {
					nextAxis = getNextAxisByIndex(currAxis, startIndex + j);

					int count = 0;
					if( !this.map.ContainsKey(nextAxis) ) {
						for(int k = 0; k < 4; k++) {
							Vector2 testAxis = getNextAxisByIndex(nextAxis, k);
							if ( !this.map.ContainsKey(testAxis) ) {
								count++;
								if (count >= 2) {
									bFind = true;
									break;
								}
							}
						}

						if (count >= 2) {
							break;
						}
					}
				}


				// confirm the axis is not dead-end
				if( !bFind ) {
					// Fallback with one more step of look-ahead: for each empty neighbour, every
					// empty cell next to it has its own empty neighbours counted, and a total of
					// two qualifies; count restarts per candidate.
					Utils.logWarning("It seems to be dead-end... " + this.currIndex);

					int count = 0;
					// check which next not dead-end
					for(int j = 0; j < 4; j++) {
						nextAxis = getNextAxisByIndex(currAxis, startIndex + j);
						if ( !this.map.ContainsKey(nextAxis) ) {
							count = 0;
							for(int k = 0; k < 4; k++) {
								Vector2 testAxis = getNextAxisByIndex(nextAxis, k);
								if ( !this.map.ContainsKey(testAxis) ) {
									for(int l = 0; l < 4; l++) {
										Vector2 testAxis2 = getNextAxisByIndex(testAxis, l);
										if ( !this.map.ContainsKey(testAxis2) ) {
											count++;
											if (count >= 2) {
												bFind = true;
												break;
											}
										}
									}
								}

								if (count >= 2) {
									break;
								}
							}
						}

						if (count >= 2) {
							break;
						}
					}
				}


				// confirm the axis is not dead-end (the third time)
				if( !bFind ) {
					// The walk stops early here, leaving fewer than sectors steps and no tile
					// marked final.
					Utils.logWarning("It's really dead-end!!!");
					break;
				}


				if ( bFind ) {
					currAxis = nextAxis;
					if ( !this.map.ContainsKey(currAxis) ) {
						// The sector equals the walk step, so only the tile placed on step sectors
						// is flagged final.
						int aSector = (i+1);
						var newTile = createDirt(currAxis, aSector, (aSector == sectors));
						if (aSector == sectors) {
							newTile.bIsFinal = true;
						}
						this.map.Add(currAxis, newTile);

						this.dirtMap.Add(currAxis, newTile);
						this.dirtList.Add(newTile);
					}
					else {
						Utils.log("the map has already contain the axis: " + currAxis);
					}
				}
			}


			// Walls are added after all dirt so every dirt tile is ringed, and fog after walls so
			// it covers both.
			fillWalls();

			fillFogs();

			GC.Collect();

			this.bGenerating = false;
		}
		else {
			Utils.log("it's generating map...");
		}
	}


	private void generateByDimension() {
		if ( !this.bGenerating ) {
			Utils.log("================= generate maze: " + dimension + "x" + dimension);
			this.bGenerating = true;
			this.currIndex = 0;
			Vector2 currAxis = Vector2.zero;

			// destroy all objects in the map
			foreach(var tileObj in this.map.Values) {
				if (tileObj != null) {
					UnityEngine.Object.Destroy(tileObj.gameObject);
				}
			}
			this.map.Clear();

			this.dirtMap.Clear();
			this.wallMap.Clear();
			clearFog();
			this.dirtList.Clear();


			// Centres the square on the origin: dimension 5 gives -2..2, and dimension 4 gives
			// -2..1 after the even-size decrement.
			int beginIndex = -this.dimension/2;
			int endIndex = this.dimension/2;

			if (this.dimension % 2 == 0) {
				endIndex--;
			}
			// Counts every cell row by row, so each tile's sector is its position in that order,
			// e.g. with dimension 3 the origin gets 4.
			int aSector = 0;
			for(int roll = beginIndex; roll <= endIndex; roll ++) {
				for(int column = beginIndex; column <= endIndex; column ++) {
					currAxis.x = roll;
					currAxis.y = column;

					if (!this.map.ContainsKey(currAxis)) {
						var newTile = createDirt(currAxis, aSector);
						this.map.Add(currAxis, newTile);

						this.dirtMap.Add(currAxis, newTile);
						// No tile is marked final in this mode, so for dimension above 1 the
						// final-position helper gets the last cell added, the (endIndex, endIndex)
						// corner.
						if (roll == 0 && column == 0) {
							this.dirtList.Insert(0, newTile); // always put beginTile to the first tile
						}
						else {
							this.dirtList.Add(newTile);
						}
					}
					aSector++;
				}
			}


			fillWalls();

			fillFogs();

			GC.Collect();

			this.bGenerating = false;
		}
		else {
			Utils.log("it's generating map...");
		}
	}


	/// <summary>
	/// Wraps the index into 0..3 and adds one to pick a Const.Direction, so callers can add a
	/// random start to a loop counter.
	/// </summary>
	private Vector2 getNextAxisByIndex(Vector2 orgAxis, int index) {
		Const.Direction dir = (Const.Direction)((index % 4) + 1);
		return getNextAxis(orgAxis, dir);
	}


	private Vector2 getNextAxis(Vector2 orgAxis, Const.Direction dir) {
		Vector2 retAxis = orgAxis;
		float count = 1f; // used to control open-area
		float delta = 1f * count;

		switch(dir) {
			case Const.Direction.Left:	retAxis.x -= delta; break;
			case Const.Direction.Right: retAxis.x += delta; break;

			case Const.Direction.Down: 	retAxis.y -= delta; break;
			case Const.Direction.Up: 	retAxis.y += delta; break;
		}

		return retAxis;
	}


	/// <summary>
	/// Returns null when the Dirt prefab cannot be loaded.
	/// </summary>
	private Tile createDirt(Vector2 axis, int sector, bool bIsFinal = false) {
		// create tile object
		var tmpTile = Utils.getPrefab("Dirt");
		if (tmpTile != null) {
			var tileObj = GameObject.Instantiate(tmpTile) as GameObject;
			tileObj.transform.SetParent(this.parentLayer);

			// setup the bounds
			var bounds = Utils.getSpriteActualSize(tileObj); // the ground tile will have bound issues if not use "actual" width & height
			// Scales the sprite so its width becomes TILE_SIZE, e.g. a 2.5-unit sprite gets scale
			// 2.
			float size = bounds.x;
			float scale = TILE_SIZE/size;
			tileObj.transform.localScale = new Vector2(scale, scale);

			// setup the position
			var pos = getTilePos(axis);
			tileObj.transform.position = pos;

			// Draw order: dirt -32767, decorations -32766, walls -32765, fog 32767, so fog is
			// drawn over everything.
			Utils.setSortingOrder(tileObj, -32767);


			switch(this.type) {
				case Land.Type.Plain:	{
					} break;
				case Land.Type.Rocky:	{
					// #a5806c, 165,128,108,255
					Utils.setColor(tileObj, new Color32(165, 128, 108, 255));
					} break;
				case Land.Type.Forest:	{
					// #6ba566, 107,165,102,255
					Utils.setColor(tileObj, new Color32(107, 165, 102, 255));
					} break;
				case Land.Type.Swamp:	{
					// #7f43d8, 127,67,216,255
					Utils.setColor(tileObj, new Color32(127, 67, 216, 255));
					} break;
			}


			var tile = tileObj.GetComponent<Tile>();
			tile.index = this.currIndex++;
			tile.sector = sector;

			if (this.decorations != null) {
				for(int i=0; i<DECORATION_NUMBER; i++) {
					var index = Utils.decideIndex(this.decorations.Count);
					var decoPrefab = this.decorations[index];
					var decoObj = GameObject.Instantiate(decoPrefab) as GameObject;
					var decoSize = Utils.getBoundarySize(decoObj);
					// Picked in world space with no padding, from the tile's bounds, before the
					// clone is parented.
					var decoPos = getARandomPosInTile(tile, 0f);

					decoObj.transform.SetParent(tileObj.transform);
					// Counters the parent's scale so decorations keep their own size, e.g. tile
					// scale 2 gives 0.5.
					decoObj.transform.localScale = new Vector2(1f/scale, 1f/scale);
					decoObj.transform.position = decoPos;
					Utils.setSortingOrder(decoObj, -32766);
					decoObj.SetActive(true);


					// Instantiate appends (Clone) to the template names set in assignType; the
					// comparison ignores case.
					if (string.Compare(decoObj.name, "Hole(Clone)", true) == 0) {
						// random change the size of the hole
						float holeScale = decoObj.transform.localScale.x;
						// Widths multiply the counter-scale by Utils.randomWithin(1,3) and heights
						// by (1,2), and holes are drawn half transparent.
						var holeScaleRatioX = Utils.randomWithin(1f, 3f) * holeScale;
						var holeScaleRatioY = Utils.randomWithin(1f, 2f) * holeScale;
						decoObj.transform.localScale = new Vector2(holeScaleRatioX, holeScaleRatioY);

						Utils.setOpacity(decoObj, 0.5f); // 50%
					}
					else if (string.Compare(decoObj.name, "Stone(Clone)", true) == 0) {
						// random change the size of the stone
						float stoneScale = decoObj.transform.localScale.x;
						var stoneScaleRatioX = Utils.randomWithin(0.8f, 1.2f) * stoneScale;
						var stoneScaleRatioY = Utils.randomWithin(0.7f, 1f) * stoneScale;
						decoObj.transform.localScale = new Vector2(stoneScaleRatioX, stoneScaleRatioY);
					}
				}
			}


			return tile;
		}

		return null;
	}


	private Tile createWall(Vector2 axis, int sector) {
		// create tile object
		var tmpTile = Utils.getPrefab("Wall");
		if (tmpTile != null) {
			var tileObj = GameObject.Instantiate(tmpTile) as GameObject;
			tileObj.transform.SetParent(this.parentLayer);

			// setup the bounds
			var bounds = Utils.getSpriteActualSize(tileObj); // the ground tile will have bound issues if not use "actual" width & height
			float size = bounds.x;
			float scale = TILE_SIZE/size;
			tileObj.transform.localScale = new Vector2(scale, scale);

			// setup the position
			var pos = getTilePos(axis);
			tileObj.transform.position = pos;

			Utils.setSortingOrder(tileObj, -32765);


			// set sprite
			int index = Utils.decideIndex(3);
			string spriteName = "wall_" + (index+1);

			var sprite = Utils.getSpriteFromSheet(spriteName);
			Utils.changeSprite(tileObj, sprite);

			var tile = tileObj.GetComponent<Tile>();
			tile.index = this.currIndex++;
			// A wall takes the sector of the dirt tile whose pass created it.
			tile.sector = sector;

			return tile;
		}

		return null;
	}


	private GameObject createFog(Vector2 pos) {
		var tmpObj = Utils.getPrefab("Fog");
		if (tmpObj != null) {
			var obj = GameObject.Instantiate(tmpObj) as GameObject;
			obj.name = "Fog";
			obj.transform.SetParent(this.parentLayer);
			obj.transform.position = pos;

			float size = 1.6666666f;
			obj.transform.localScale = new Vector2(size, size);
			Utils.setSortingOrder(obj, 32767);

			return obj;
		}

		Utils.log("cannot retrieve the prefab!");
		return null;
	}


	private void fillWalls() {
		int distance = 1;
		// Adding to a dictionary while enumerating it throws, so walls go into this copy; this
		// also means only tiles present before the call, the dirt, get walls.
		var oldMap = new Dictionary<Vector2, Tile>(this.map); // copy original map
		int index = 0;

		// Note: we have to iterate original map, not iterate this.map...
		foreach(var axis in this.map.Keys) {
			// get tile's info
			var tile = getTile(axis);
			if (tile != null) {
				int sector = tile.sector;

				// Visits the eight neighbours, diagonals included; a lone dirt tile at the origin
				// gets walls at all eight, giving nine map entries.
				for(int row = -distance; row <= distance; row ++) {
					for(int column = -distance; column <= distance; column ++) {
						if (row == 0 && column == 0) {
							continue;
						}

						float aRow = axis.x + row;
						float aColumn = axis.y + column;
						Vector2 aAxis = new Vector2(aRow, aColumn);
						// Checking the copy stops a cell shared by two dirt tiles getting two
						// walls; the first dirt tile to reach it sets its sector.
						if ( !oldMap.ContainsKey(aAxis) ) {
							// create wall tile

							// 1. add wall tiles to map
							var newTile = createWall(aAxis, sector);
							oldMap.Add(aAxis, newTile);

							// 2. add wall tiles to wall map
							this.wallMap.Add(aAxis, newTile);
						}
					}
				}
			}

			index++;
		}

		// all map collection copy to this.map
		this.map = oldMap;
	}


	private void fillFogs() {
		int index = 0;
		float startPosOffset = TILE_SIZE/2;
		float tileSize = TILE_SIZE/FOG_DIMENSION;
		float halfTileSize = tileSize/2;

		// Covers every map entry, walls included, with 64 fog objects; for axis (0,0) the centres
		// run from -2.1875 to 2.1875 in 0.625 steps on each axis.
		foreach(var axis in this.map.Keys) {
			Vector2 tilePos = getTilePos(axis);

			// the fog's positions are corresponds to an 8x8 tiles matrix
			// which original point is tile's left.top point 
			Vector2 leftTop = tilePos;
			leftTop.x -= startPosOffset;
			leftTop.y -= startPosOffset;

			for(int row = 0; row < FOG_DIMENSION; row++) {
				for(int column = 0; column < FOG_DIMENSION; column++) {
					float x = leftTop.x + halfTileSize + (column*tileSize);
					float y = leftTop.y + halfTileSize + (row*tileSize);
					Vector2 fogPos = new Vector2(x, y);

					if ( !this.fogMap.ContainsKey(fogPos) ) {
						var fog = createFog(fogPos);

						// add to fog map
						this.fogMap.Add(fogPos, fog);
					}
				}
			}
			index++;
		}
	}


	/// <summary>
	/// Finds the tile by rounding, then the fog cell by truncating the offset from the tile's
	/// corner, using fillFogs' arithmetic so results can match fogMap keys. E.g. pos (1,0): offset
	/// (3.5,2.5), column 5, row 4, giving (0.9375, 0.3125).
	/// </summary>
	public Vector2 findFogPos(Vector2 pos) {
		float tileSize = TILE_SIZE/FOG_DIMENSION;
		float halfTileSize = tileSize/2;

		// calculate which tile the pos in
		var axis = getTileAxis(pos);

		// calculate which fog the pos in
		Vector2 tilePos = getTilePos(axis);
		float startPosOffset = TILE_SIZE/2;
		Vector2 leftTop = tilePos;
		leftTop.x -= startPosOffset;
		leftTop.y -= startPosOffset;

		float newPosX = pos.x - leftTop.x;
		float newPosY = pos.y - leftTop.y;
		int currentColumn = (int)(newPosX/tileSize);
		int currentRow = (int)(newPosY/tileSize);

		// the fog's positions are corresponds to an 8x8 tiles matrix
		float x = leftTop.x + (halfTileSize + (currentColumn*tileSize));
		float y = leftTop.y + (halfTileSize + (currentRow*tileSize));
		Vector2 fogPos = new Vector2(x, y);

		return fogPos;
	}


	/// <summary>
	/// Clears a disc around the fog cell holding pos: offset (row, column) is kept when its length
	/// is at most 5, so (3,4) is cleared and (4,4), length 5.66, is not. Missing keys are skipped,
	/// so repeated calls do nothing more.
	/// </summary>
	public void removeFogAt(Vector2 pos) {
		int distanceInRange = REMOVE_FOG_RANGE; // unit: tile

		float tileSize = TILE_SIZE/FOG_DIMENSION;

		// we always remove the fog that is the center of all
		Vector2 targetFogPos = findFogPos(pos);

		float posX = targetFogPos.x;
		float posY = targetFogPos.y;


		// prepare to remove fogs
		for(int row = -distanceInRange; row <= distanceInRange; row ++) {
			for(int column = -distanceInRange; column <= distanceInRange; column ++) {
				// calculate distance of two positions
				float distance = Vector2.Distance( new Vector2(row, column), Vector2.zero );
				if (distance > distanceInRange) {
					continue;
				}


				float x = posX + row*tileSize;
				float y = posY + column*tileSize;

				var posKey = new Vector2(x, y);
				if ( this.fogMap.ContainsKey(posKey) ) {
					var tmpObj = this.fogMap[posKey];
					UnityEngine.Object.Destroy(tmpObj);
					this.fogMap.Remove(posKey);
				}

			}
		}
	}


	public void clearFog() {
		foreach(var entry in this.fogMap) {
			var tmpObj = entry.Value;
			UnityEngine.Object.Destroy(tmpObj);
		}
		this.fogMap.Clear();
	}


	public Vector2 getTilePos(Vector2 axis) {
		return new Vector2(axis.x*TILE_SIZE, axis.y*TILE_SIZE);
	}


	/// <summary>
	/// Rounds to the nearest cell, so any point within 2.5 units of a tile centre maps to it, e.g.
	/// (7.4,-2.6) gives (1,-1).
	/// </summary>
	public Vector2 getTileAxis(Vector2 pos) {
		float x = Mathf.Round(pos.x/TILE_SIZE);
		float y = Mathf.Round(pos.y/TILE_SIZE);
		return new Vector2(x, y);
	}


	public Tile getTile(Vector2 axis) {
		if (this.map.ContainsKey(axis)) {
			var tileObj = this.map[axis];
			if (tileObj != null) {
				return ((Component)tileObj).GetComponent<Tile>();
			}

			Utils.logWarning("the game object in the axis is null! " + axis);
		}
		else {
			Utils.logWarning("the map doesn't contain the axis: " + axis);
		}

		return null;
	}


	public int getDirtCount() {
		return this.dirtList.Count;
	}
	public Tile getDirtByIndex(int index) {
		if(index < this.dirtList.Count) {
			var tile = this.dirtList[index];
			return tile;
		}

		return null;
	}
	/// <summary>
	/// Returns a new copy each call, so callers may change it; bSkipFirst drops the begin tile.
	/// </summary>
	public List<Tile> getDirtList(bool bSkipFirst = false) {
		var list = new List<Tile>(this.dirtList);
		if (bSkipFirst) {
			list.RemoveAt(0);
		}

		return list;
	}
	public List<Vector2> getDirtAxisList() {
		return this.dirtMap.Keys.ToList();
	}


	public Tile getARandomDirt(bool bSkipFirst = false) {
		var list = getDirtList(bSkipFirst);
		if (list.Count > 0) {
			int index = Utils.randomInt(list.Count);
			return list[index];
		}

		return null;
	}


	public Vector2 getARandomPosInBeginTile() {
		var randomTile = this.dirtList[0];
		return getARandomPosInTile(randomTile); // must be dirt tile
	}
	public Vector2 getARandomPosInFinalTile() {
		// In Normal mode this is the final tile only when the walk finished all sectors steps;
		// otherwise it is the last tile placed.
		var randomTile = this.dirtList[this.dirtList.Count-1];
		return getARandomPosInTile(randomTile); // must be dirt tile
	}


	/// <summary>
	/// Padding keeps the point away from the edges: a 5-unit tile at (10,0) with padding 0.5 starts
	/// at x 8 and adds Utils.random(4). A null tile gives the zero vector.
	/// </summary>
	public Vector2 getARandomPosInTile(Tile tileObj, float padding = 0.5f) {
		if (tileObj != null) {
			// get object coordinate
			var size = Utils.getBoundarySize(tileObj);
			var objPos = tileObj.transform.position;

			float startX = objPos.x - (size.x/2) + padding;
			float startY = objPos.y - (size.y/2) + padding;
			float endX = Utils.random(size.x - (padding*2));
			float endY = Utils.random(size.y - (padding*2));

			return new Vector2(startX + endX, startY + endY);
		}

		return Vector2.zero;
	}
}
