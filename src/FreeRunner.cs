/*
 * Runs the maze game mode: each level carves a random maze on a grid, builds it from cube walls
 * merged into one mesh, spawns the player after a labelled countdown, and drops meteors that leave
 * gems. Update drives the flow through flags: initial and clicked start a level, retry resets
 * counters, and playerDestroyed hands a death to the BlowUp coroutine. The score label's text is
 * both the displayed and the stored score. Other components work through Instance or the public
 * fields, such as gems lowering METEOR and Retry setting retry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random=UnityEngine.Random;

public class FreeRunner : MonoBehaviour {
	
	public bool white = false;
	public int blue;
	public int red;
	public int yellow;
	public float waitTime=2f;
	bool exploding;
	public Material gearMat;
	public Transform explosion;
	public GameObject menu;
	public GameObject Brain;
	public GameObject countDownMenu;
	public GameObject startCount;
	public GameObject levelCountMenu;
	public GameObject gameOverMenu;
	public GameObject gearCountMenu;
	public GameObject spawnCountMenu;
	public GameObject finalScoreCount;
	public GameObject FreeRunnerScoreMenu;
	public GameObject freeRunnerScoreLable;
	public bool playerDestroyed;
	public AudioClip countFinishSound;
	public AudioClip countSound;
	public GameObject menuCamera;
	public Transform spawnStart;
	GameObject spawnLevel;
	GameObject directory;
	public GameObject userPlayer;
	public int level = 1;
	public int gears;
	public int spawnCount;
	public int finalScore;
	/// <summary>
	/// Score needed per level: clearing level n takes a total score of points * n.
	/// </summary>
	public int points = 50;
	public Transform gemBonusPrefab;
	public Transform player;
	[Range(10,100)]
	public int width;
	[Range(10,100)]
	public int height;
	public Material brick;
	public List<Texture> textureList = new List<Texture>();
	public bool retry;
	bool bonusGem;
    private List<Vector3> blocks = new List<Vector3>();
    private Vector3 meteorVector;
    public int METEOR;
    public Transform meteorPrefab;
    private bool meteorStart;
    private bool clicked;
    private Vector3 cornerMeteor;
	/// <summary>
	/// Grid indexed [x, y], where 1 is wall and 0 is carved path; rebuilt for each level by
	/// GenerateMaze.
	/// </summary>
	private int[,] Maze;
    private List<Vector3> pathMazes = new List<Vector3>();
	/// <summary>
	/// Backtracking stack for CreateMaze; GenerateMaze seeds it with (1,1) and CreateMaze runs
	/// until it is empty.
	/// </summary>
	private Stack<Vector2> _tiletoTry = new Stack<Vector2>();
	
	/// <summary>
	/// The four orthogonal steps, used both to list candidate cells and to count the walls around a
	/// cell.
	/// </summary>
	private List<Vector2> offsets = new List<Vector2>() {
		new Vector2(0, 1),
		new Vector2(0, -1),
		new Vector2(1, 0),
		new Vector2(-1, 0),
	};
	
	private System.Random rnd = new System.Random();
	private int _width;
	private int _height;
	private Vector2 _currentTile;

	
	public Vector2 CurrentTile {
		get {
			return _currentTile;
		} 
		
		// Rejects the outer border and any cell whose coordinates are both even; those cells stay
		// walls as pillars. For example (1,1) and (2,1) pass, while (2,2) throws.
		private set {
			if (value.x < 1 || value.x >= width - 1 || value.y < 1 || value.y >= height - 1)
			{
				throw new ArgumentException("CurrentTile must be within the one tile border all around the maze");
			}
			else if (value.x % 2 == 1 || value.y % 2 == 1) 
			{
				_currentTile = value;
			} 
			else 
			{
				throw new ArgumentException("The current square must not be both on an even X-axis and an even Y-axis, to ensure we can get walls around all tunnels");	
			}
		}
	}

	public bool initial;
	static FreeRunner instance;
	public static FreeRunner Instance { get { return instance; } }
	void Awake () {
		instance = this;
	}
	/// <summary>
	/// Loads every texture in the LevelTexture resources folder; Update picks one at random as the
	/// wall texture for each level.
	/// </summary>
	void Start () {
        gearMat.SetColor("_MainTint", Color.white);
		object[] levelTextures = Resources.LoadAll("LevelTexture", typeof(Texture));
		foreach (object texture in levelTextures)
		{
			textureList.Add(texture as Texture);
		}
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	/// <summary>
	/// Fills the grid with walls, carves it from (1,1), then places a 2-unit cube at (x*2, 0, y*2)
	/// for each wall cell, so cell (3,4) becomes a cube at (6,0,8). Walls are parented to directory
	/// so MeshCombine can merge them and Destroy(directory) removes the whole level.
	/// </summary>
	private void GenerateMaze() {
		blocks.Clear();
		Maze = new int[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				Maze[x, y] = 1;
			}
		}
		
		CurrentTile = Vector2.one;
		_tiletoTry.Push(CurrentTile);
		
		// CreateMaze depends on both the all-wall grid and the seeded stack from the steps above.
		Maze = CreateMaze();

		GameObject wall = null;
		for (int x = 0; x <= Maze.GetUpperBound(0); x++) {
			for (int y = 0; y <= Maze.GetUpperBound(1); y++) {
				if (Maze[x, y] == 1) {
                    wall = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    wall.transform.localScale = wall.transform.localScale * 2;
					wall.transform.position = new Vector3(x * wall.transform.localScale.x, 0, y * wall.transform.localScale.y);
					// Wall positions go into blocks only when a brick material is set;
					// MeteorShower draws meteor targets and the bonus gem spot from this list, so
					// it needs at least one entry.
					if (brick!=null){
						wall.renderer.castShadows = false;
						wall.renderer.receiveShadows = false;
						blocks.Add(wall.transform.position);
					}
					wall.transform.parent = directory.transform;

				}else if (Maze[x, y] == 0) {
					pathMazes.Add(new Vector3(x, 0, y));
				}
			}
		}
		// Enabling MeshCombine only now makes its Start run after every wall cube is a child, so
		// all walls end up in one mesh and collider.
		directory.GetComponent<MeshCombine>().enabled = true;
		StartCoroutine("CountDown");
	}
	/// <summary>
	/// Runs up to its first yield inside StartCoroutine, so userPlayer already points to the new
	/// player when GenerateMaze returns. The player gets its controller and meteors begin only
	/// after about five seconds.
	/// </summary>
	IEnumerator CountDown(){
		Transform spawn = Instantiate(spawnStart, Vector3.zero, Quaternion.Euler(0, 0, 0)) as Transform;
		spawn.parent = directory.transform;
		Transform newPlayer = Instantiate (player, Vector3.zero, transform.rotation) as Transform;
		newPlayer.position = spawn.position;
		// Starts the player one unit above the spawn point.
		newPlayer.Translate(Vector3.up);
		userPlayer = newPlayer.gameObject;
		countDownMenu.SetActive(true);
		gameObject.GetComponent<AudioListener>().enabled = true;
		yield return new WaitForSeconds(2);
		startCount.GetComponent<UILabel>().text = "GET READY";
		audio.clip = countSound;
		gameObject.GetComponent<AudioSource>().enabled = true;
		audio.Play();
		yield return new WaitForSeconds(1);
		startCount.GetComponent<UILabel>().text = "GET SET";
		audio.clip = countSound;
		audio.Play();
		yield return new WaitForSeconds(1);
		startCount.GetComponent<UILabel>().text = "G0";
		audio.clip = countFinishSound;
		audio.Play();
		yield return new WaitForSeconds(1);
		gameObject.GetComponent<AudioSource>().enabled = false;
		// Listening moves from this object to the player, leaving one listener active.
		gameObject.GetComponent<AudioListener>().enabled = false;
		userPlayer.GetComponent<AudioListener>().enabled = true;
		startCount.GetComponent<UILabel>().text = string.Empty;
		countDownMenu.SetActive(false);
		userPlayer.GetComponent<AndroidFreeRunnerController>().enabled = true;
		meteorStart = true;
	}
	
	void Update ()
	{
		// Builds a level whenever both flags are false: at the first enabled frame, after retry,
		// and after a level is cleared. Adding MeshCombine also adds the MeshRenderer, MeshFilter
		// and MeshCollider it requires, which is why the renderer can be set right away.
		if(!initial && !clicked){

            menu.SetActive(false);
            freeRunnerScoreLable.GetComponent<UILabel>().enabled = true;
			
			clicked = true;

			GameObject newDirectory = new GameObject();
			newDirectory.name = "FreeRunnerDirectory";
			newDirectory.AddComponent<MeshCombine>().enabled = false;
			// Integer Random.Range excludes its upper bound, so any loaded texture can be picked;
			// at least one texture must have loaded.
			brick.mainTexture = textureList[Random.Range(0,textureList.Count)];
			newDirectory.renderer.sharedMaterial = brick;
			newDirectory.renderer.castShadows = false;
			newDirectory.renderer.receiveShadows = false;
			directory = newDirectory;
			menuCamera.GetComponent<Camera>().enabled = false;
			FreeRunnerScoreMenu.SetActive(true);
            freeRunnerScoreLable.transform.parent.GetComponent<UIPanel>().alpha = 1;
			
			initial = true;
			GenerateMaze();
		}
		// Only counters and flags are reset here; because the build block runs earlier in Update,
		// the new maze appears on the next frame.
		if(retry){
            gearMat.SetColor("_MainTint", Color.white);
            freeRunnerScoreLable.GetComponent<UILabel>().text = "0";
			clicked = false;
			gears = 0;
			spawnCount = 0;
			level = 1;
			retry = false;
			initial = false;
			bonusGem = false;
		}
		if(userPlayer!=null){
			// From level 6 on, the run ends with a message and the same explosion as a fall.
			if (level >= 6){
				startCount.GetComponent<UILabel>().text = "Trial Up Please Purchase";
				countDownMenu.SetActive(true);
				StartCoroutine("Boom");
			}			
			// The label text must always parse as an integer. The score carries over between
			// levels, so with points 50, level 1 ends at a total of 50 and level 2 at 100.
			int totalScore = int.Parse(freeRunnerScoreLable.GetComponent<UILabel>().text);
			if (totalScore >= points * level){
				Destroy(directory);
				Destroy(userPlayer);
				level++;
                METEOR = 0;
				initial =false;
				clicked = false;
                meteorStart = false;
				bonusGem = false;
				
				// Calling Update again with both flags cleared builds the next level at once; its
				// countdown assigns the new userPlayer before the rest of this call continues.
				Update();
			}
			if(userPlayer.transform.position.y <= -100f){
                StartCoroutine("Boom");
            }
            if(meteorStart) {
                // This schedules MeteorShower every frame; each spawn cancels all pending calls,
                // so roughly one meteor arrives per waitTime.
                Invoke("MeteorShower", waitTime);
            }
		}
		if(playerDestroyed){
			playerDestroyed = false;
			StartCoroutine("BlowUp");
		}
	}
	/// <summary>
	/// The exploding flag stops a second explosion when Boom is started twice before the player is
	/// gone. The zero wait delays setting playerDestroyed, which Update then turns into BlowUp.
	/// </summary>
	IEnumerator Boom(){
        if(!exploding){
            exploding = true;
			menu.SetActive(false);
			Instantiate(explosion, transform.position, transform.rotation);
			Destroy(userPlayer);
			yield return new WaitForSeconds(0);
	    	exploding = false;
			playerDestroyed = true;
		}
	}
	/// <summary>
	/// After five seconds this shows the game over screen with the totals. Levels Completed is
	/// level - 1 because level holds the level in progress, and destroying directory clears the
	/// walls, meteors and gems of the run.
	/// </summary>
	IEnumerator BlowUp(){	
		yield return new WaitForSeconds(5);
		countDownMenu.SetActive(false);
		gameOverMenu.SetActive(true);
		freeRunnerScoreLable.GetComponent<UILabel>().enabled = false;
		bonusGem = false;
        METEOR = 0;
        meteorStart = false;
		Destroy(directory);
		menuCamera.GetComponent<AudioListener>().enabled = true;
		clicked = false;
		finalScoreCount.GetComponent<UILabel>().text = freeRunnerScoreLable.GetComponent<UILabel>().text;
		levelCountMenu.GetComponent<UILabel>().text = "               Levels Completed : " + (level-1).ToString();
		gearCountMenu.GetComponent<UILabel>().text = "    Total Gems Collected : " + gears.ToString();
		spawnCountMenu.GetComponent<UILabel>().text = "Yellow Gems Collected : " + spawnCount.ToString();
		startCount.GetComponent<UILabel>().text = string.Empty;
		menu.SetActive(true);
	}
	/// <summary>
	/// Spawns up to ten meteors per level while meteorStart holds; gems lower METEOR when they go,
	/// which makes room for more. Each meteor starts at one of four corners 25 units up and flies
	/// to a random wall position, and the first spawn of a level also places the bonus gem on a
	/// random wall position.
	/// </summary>
	private void MeteorShower(){
        if (METEOR != 10 && meteorStart) {
            Vector3 block = blocks[Random.Range(0, blocks.Count)];
            meteorVector = blocks[Random.Range(0, blocks.Count)];
            // Range(1, 5) yields 1 to 4, one value per corner.
            int startChoice = Random.Range(1, 5);
            if (startChoice == 1)
            {
                cornerMeteor = new Vector3(-50, 25, -50);
            }
            if (startChoice == 2)
            {
                cornerMeteor = new Vector3(-50, 25, 100);
            }
            if (startChoice == 3)
            {
                cornerMeteor = new Vector3(100, 25, 100);
            }
            if (startChoice == 4)
            {
                cornerMeteor = new Vector3(100, 25, -50);
            }
            Transform meteor = Instantiate(meteorPrefab, cornerMeteor, transform.rotation) as Transform;
            meteor.parent = directory.transform;
            meteor.GetComponent<MeteorStrike>().aimPoint = meteorVector;
            METEOR++;
            if (!bonusGem) {
                Transform newBonusGem = Instantiate(gemBonusPrefab, block, transform.rotation) as Transform;
                newBonusGem.parent = directory.transform;
                bonusGem = true;
            }
            CancelInvoke("MeteorShower");
        }
	}
	
	
	/// <summary>
	/// Depth-first carving: open the current cell, then step to a random valid neighbour while
	/// pushing the current one, or backtrack by popping when none is left. Each new cell touches
	/// only the cell it came from, so the tunnels form a tree without loops.
	/// </summary>
	public int[,] CreateMaze()
	{
		while (_tiletoTry.Count > 0)
		{
			Maze[(int)CurrentTile.x, (int)CurrentTile.y] = 0;
			List<Vector2> neighbors = GetValidNeighbors(CurrentTile);
			
			if (neighbors.Count > 0)
			{
				_tiletoTry.Push(CurrentTile);
				CurrentTile = neighbors[rnd.Next(neighbors.Count)];
			}
			else 
			{
				CurrentTile = _tiletoTry.Pop();
			}
		}
		return Maze;
	}
	
	/// <summary>
	/// A neighbour qualifies if it is not an even/even pillar, is still wall, and borders open
	/// space only on the side of the current cell. No bounds check is needed because current cells
	/// stay inside the border, so neighbours fall within 0 to width-1.
	/// </summary>
	private List<Vector2> GetValidNeighbors(Vector2 centerTile)
	{
		List<Vector2> validNeighbors = new List<Vector2>();
		
		
		foreach (Vector2 offset in offsets)
		{
			Vector2 toCheck = new Vector2(centerTile.x + offset.x, centerTile.y + offset.y);
			
			if (toCheck.x % 2 == 1 || toCheck.y % 2 == 1)
			{
				if(Maze[(int)toCheck.x, (int)toCheck.y] == 1) {
					if(HasThreeWallsIntact(toCheck)) {
						validNeighbors.Add(toCheck);
					}
				}
			}
		}
		
		
		return validNeighbors;
	}
	
	/// <summary>
	/// Cells outside the grid do not count as walls, so a border cell never reaches three and is
	/// never carved; for example (0,1) beside open (1,1) counts only (0,0) and (0,2).
	/// </summary>
	private bool HasThreeWallsIntact(Vector2 tileToCheck)
	{
		int intactWallCounter = 0;
		
		
		foreach (Vector2 offset in offsets)
		{
			Vector2 neighbourToCheck = new Vector2(tileToCheck.x + offset.x, tileToCheck.y + offset.y);
			
			if (IsInside(neighbourToCheck) && Maze[(int)neighbourToCheck.x, (int)neighbourToCheck.y] == 1)
			{
				intactWallCounter++;
			}
		}
		
		return intactWallCounter == 3;
	}
	
	private bool IsInside(Vector2 p)
	{
		return p.x >= 0 && p.y >= 0 && p.x < width && p.y < height;
	}

}
