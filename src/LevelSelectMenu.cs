/*
 * Builds and runs a paged, horizontally scrolling level-select screen for one world. LoadWorld
 * walks LevelManager.instance in order and skips levels whose environment the chosen World lacks.
 * It lays the rest out twelve to a page (three rows of four columns), opening a fresh page for
 * each new environment and whenever a page fills; each level gets a tinted button, progress
 * badges, optional lock and hidden-point markers, and a tap handler once the previous level is
 * complete. Pages are blank sprites inside primaryScrollable, and environmentPages,
 * environmentStartPages and levelPageMap record which page holds what. The UpdateButtons
 * coroutine, GoToPage and the arrow and environment buttons keep _currentPage, the title and the
 * page-button highlights in step, and CleanUp tears everything down and clears the maps so
 * LoadWorld can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class LevelSelectMenu : MenuBase
{
	/// <summary>
	/// Y and X pixel offsets passed to pixelsFromCenter for a Normal level's name text; each is
	/// multiplied by the scale factor and rounded first.
	/// </summary>
	private const float _textXOffset = 18f;
	private const float _textYOffset = 8f;
	private const float _pageButtonOffset = 0.2f;

	//-------------------
	// level button sprite data

	private const string levelButtonName = "level_button.png";
	/// <summary>
	/// Shown in place of a cutscene's own icon until the level before it is complete, and returned
	/// by FindCutsceneSpriteName when no entry matches.
	/// </summary>
	private const string cutsceneLockedName = "levelSelect_MovieLocked.png";
	private const string backButtonIconName = "back.png";
	private const string nextPageName = "level_select_arrow.png";

	/// <summary>
	/// Each badge has an earned and a not-earned sprite; LoadWorld picks one from the platform
	/// progress flags once a platform level is complete.
	/// </summary>
	private const string orbPointName = "level_orb.png";
	private const string orbPointLockedName = "level_orb_no.png";

	private const string animalPointName = "level_baby.png";
	private const string animalPointLockedName = "level_baby_caged.png";

	private const string heartPointName = "level_heart.png";
	private const string heartPointLockedName = "level_heart_broke.png";

	private const string pageArrowSpriteName = "level_select_arrow.png";
	
	private const string starPointName = "point_Star.png";

    private const string crowmartName = "crowmart.png";

    private const string buttonStroke = "level_button_stroke.png";

    private const string lockName = "Book_LockBox.png";

	// bone bucket sprite offsets
	private const int pointColumnOffset = -61;
	/// <summary>
	/// Pixel offsets from a button's center for the three badges in the left column, scaled by
	/// ScaleFactorToFit when placed; star badges sit 3 pixels lower in y than these slots.
	/// </summary>
	private const int topPoint = -38;
	private const int middlePoint = 6;
	private const int bottomPoint = 46;
	/// <summary>
	/// Offsets for the hidden-point marker built by BuildHiddenPoint: x 70 and y -48 pixels from
	/// the button's center before scaling.
	/// </summary>
	private const int hiddenPointYOffset = -48;
	private const int hiddenPointXOffset = 70;

	/// <summary>
	/// Horizontal offset of the environment or per-level icon drawn on each platform, space and
	/// fall button.
	/// </summary>
	private const int levelIconXOffset = 22;

	/// <summary>
	/// Multiplies button, badge and text sizes; at 1 it leaves them at their scaled size.
	/// </summary>
	private const float levelSelectScaler = 1f;
	//------------

    // a little fudgy but cleaner than before ->
    private static readonly float[] levelRows = new float[3] {-0.32f, -0.1f, 0.12f};
    /// <summary>
    /// Screen-fraction positions for the 3 × 4 grid, giving twelve buttons per page; LoadWorld
    /// shifts each column by the scrollable's side margin before use, and both arrays are walked in
    /// array order.
    /// </summary>
    private static readonly float[] levelColumns = new float[4] {-0.320687f, -0.106229f, 0.106229f, 0.320687f};

	/// <summary>
	/// This the world number that is to be loaded and should be set before the menu is loaded (non-zero index)
	/// </summary>
    [Tooltip("This the world number that is to be loaded and should be set before the menu is loaded (non-zero index)")]
    public static int activeWorld = 1;
	
	public string configName;	// this is the texture packer config
	
	
	
	//Cutscenes only have 2 images, so this loop is a little redundant, but keep it extendable.
	[System.Serializable]
	public class LevelIcon
	{
        /// <summary>
        /// Level name matched against LevelDetails.name, and the sprite used for that cutscene's
        /// button once it is unlocked.
        /// </summary>
        public string name;
        public string iconName;
	}
	
	/// <summary>
	/// Filled by Reset in LevelManager order; read by FindCutsceneSpriteName.
	/// </summary>
	public LevelIcon[] cutscenes;
	
	[System.Serializable]
	public class WorldEnvironment
	{
		// the title of the environment page ("The Forest", "Cornfield");
        public string Name;
		/// <summary>
		/// Optional sprite centered on this environment's page when the world has no levels for it.
		/// </summary>
		public string emptyEnvImage;
		
		/// <summary>
		/// Matched against LevelDetails.environment; levels whose environment is not listed in the
		/// active World are skipped.
		/// </summary>
		public LevelEnvironment environment;
		
		// this multiplies into level buttons
		public Color buttonColorMuiltiplier = Color.white;
		
		// don't mess with this
		private WorldEnvironment() {
			// Both flags are set during LoadWorld: foundLevels when any level of this environment
			// is placed, unlocked when the level before its first level is complete.
			unlocked = false;
			foundLevels = false;
		}
		
		public bool unlocked { get; set; }
		public bool foundLevels { get; set; }
	}
	
	/// <summary>
	/// One selectable world; LoadWorld picks it by the 1-based activeWorld and uses only the
	/// environments listed here.
	/// </summary>
	[System.Serializable]
	public class World
	{
		
		// don't really need this but i'll keep it in for potential calumni :P
		public string name;
		
		// each world is made up of many environments
		public WorldEnvironment[] environments;

		/// <summary>
		/// Determines whether this instance contains environment envir.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance contains environment envir; otherwise, <c>false</c>.
		/// </returns>
		public bool ContainsEnvironment(LevelEnvironment envir)
		{
			// Linear scan comparing enum values; the first match wins, and an empty array gives
			// false.
			foreach (WorldEnvironment env in environments) {
				if (envir == env.environment) {
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets the environment.
		/// </summary>
		/// <returns>
		/// The environment.
		/// </returns>
		/// <param name='envir'>
		/// Envir.
		/// </param>
		public WorldEnvironment GetEnvironment(LevelEnvironment envir)
		{
			// Returns null when the environment is not part of this world, which LoadWorld uses to
			// skip other worlds' levels; UpdatePageItems reads Name from the result, so it relies
			// on the current environment being listed.
			foreach (WorldEnvironment env in environments) {
				if (envir == env.environment) {
					return env;
				}
			}
			return null;
		}
	}
	
	
	/// <summary>
	/// Indexed by activeWorld - 1.
	/// </summary>
	public World[] worlds;
	
	/// <summary>
	/// Environment of the page in view; UpdatePageItems and EnvironmentDistance highlight the page
	/// button that matches it.
	/// </summary>
	private LevelEnvironment currentEnvironment;
	/// <summary>
	/// 1-based page in view once loading is done; during LoadWorld it counts pages as they are
	/// built, so it ends equal to the page count.
	/// </summary>
	private int _currentPage = 0;
	/// <summary>
	/// Set to the page of the last level, in LevelManager order, that is playable but not yet
	/// completed; otherwise keeps its previous value.
	/// </summary>
	public int currentLevelPage = 1;
	
	// are we scrolling the level buttons
	private bool primaryScrolling = false;
	
	// left as a number incase we wanna do fancy stuff with it? who knows
	// less confusing to manage as early start numbers though
	// map 0,1 -> Environment1; 2,3 -> Environemnt2
	private IDictionary<int, LevelEnvironment> environmentPages;
	
	// maps the starting page for each environment for faster look-ups
	private IDictionary<LevelEnvironment, int>	environmentStartPages;
	
	/// <summary>
	/// _font writes level names, the title and '?' markers; _pageManager is a separate UIToolkit
	/// sharing _manager's material that holds only the blank page sprites.
	/// </summary>
	private UIText _font;
	private UIToolkit _pageManager;

	//-----------
	// Containers

	private UICustomHorizontalScrollable primaryScrollable;
	/// <summary>
	/// Row of per-environment page buttons, centered horizontally near the bottom by LoadWorld.
	/// </summary>
	private UIHorizontalLayout	pageButtonContainer;

	private ICollection<UIButton> levelButtons;
	/// <summary>
	/// Level name to the page it was placed on; Dictionary.Add throws on a duplicate key, so level
	/// names must be unique.
	/// </summary>
	private IDictionary<string, int> levelPageMap;
	private List<PageSprite> pageButtons;		// all the links to quickly tween the 'unkown' sprites
	
	// to make it easier to clean up the menu as we leave the menu
	
	private UITextInstance pageText;									// the page text
	/// <summary>
	/// Each object LoadWorld creates goes into one of these collections so CleanUp can destroy it.
	/// </summary>
	private LinkedList<UISprite>	destructables;						// levelButtons
	private LinkedList<UITextInstance>	destructableText;				// levelButton Text
	private UIButton goLeftButton;										// left scrolling button
	private UIButton goRightButton;										// right scrolling button
	/// <summary>
	/// Badges, highlights, locks and hidden-point markers made by BuildPointSprite.
	/// </summary>
	private List<UISprite> pointSprites;
	/// <summary>
	/// Blank page sprites in page order; Last is always the page being filled, and buttons and
	/// badges are reparented onto it so they scroll with the page.
	/// </summary>
	private LinkedList<UISprite> pageBlanks;


	//-------------------
	
	private GameObject pageManagerGO;
	
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset; this rebuilds
	/// cutscenes from each Cutscene level in LevelManager order, numbering from 1.
	/// </summary>
	protected void Reset()
	{
		// The cutscene icon names are numbered in list order with two digits, for example the 3rd
		// is levelSelect_Movie03.png and the 12th is levelSelect_Movie12.png.
		List<LevelIcon> cutsceneButtonSprites = new List<LevelIcon>();
		int currentCutScenes = 1;
		foreach(LevelDetails details in LevelManager.instance) {
			if (details.type == LevelType.Cutscene) {
				cutsceneButtonSprites.Add(new LevelIcon() { name = details.name, 
					iconName = string.Format("levelSelect_Movie{0:00}.png", currentCutScenes++) });
			}
		}
		cutscenes = cutsceneButtonSprites.ToArray();
	}
	

	/// <summary>
	/// Allocates the collections and containers once; LoadWorld and CleanUp then reuse them on
	/// every visit.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		levelButtons = new List<UIButton>(LevelManager.instance.Count);
		environmentPages = new Dictionary<int, LevelEnvironment>();
		environmentStartPages = new Dictionary<LevelEnvironment, int>();
		levelPageMap = new Dictionary<string, int>();
		destructables = new LinkedList<UISprite>();
		destructableText = new LinkedList<UITextInstance>();
		pageButtons = new List<PageSprite>();

		primaryScrollable = new UICustomHorizontalScrollable(_manager, 0);
		pageButtonContainer = new UIHorizontalLayout(0);

		pointSprites = new List<UISprite>();
		pageBlanks = new LinkedList<UISprite>();

		// A touch that moves past the scrollable's minimum marks a drag, and the flag stays set
		// until scrolling ends, so level tap handlers ignore taps made while dragging.
		primaryScrollable.onTouchMinReach += () => {
			primaryScrolling = true; 
		};
		primaryScrollable.onScrollEnd += () => {
			primaryScrolling = false;
		};

		primaryScrolling = false;
	}
	
	/// <summary>
	/// Undoes LoadWorld: stops the polling coroutine, destroys its sprites, text and buttons,
	/// empties both containers and destroys the page sprite manager. The maps must be cleared last,
	/// or the next LoadWorld's Dictionary.Add calls would throw on duplicate keys.
	/// </summary>
	private void CleanUp()
	{
		// Stopping by name works because UpdateButtons is started by name; StopCoroutine with a
		// string only stops coroutines started that way.
		StopCoroutine("UpdateButtons");
		_darkGui.ClearSprites();
		pageText.destroy();
		goLeftButton.destroy();
		goRightButton.destroy();
		foreach(UISprite sprite in destructables) {
			sprite.destroy();
		}
		destructables.Clear();
		foreach(UITextInstance text in destructableText)
		{ 
			text.destroy();
		}
		destructableText.Clear();

		foreach(UISprite sprite in pointSprites)
		{
			sprite.destroy();
		}
		pointSprites.Clear();

		foreach(UIButton button in levelButtons)
		{
			button.destroy();
		}
		levelButtons.Clear();

		pageButtonContainer.beginUpdates();
		foreach(PageSprite page in pageButtons)
		{
			pageButtonContainer.removeChild(page.button, true);
		}
		pageButtonContainer.endUpdates();
		pageButtons.Clear();
		// Scrolls back to the first page before the pages are removed, so the next load starts at
		// offset 0.
		primaryScrollable.scrollTo(0, false);
		primaryScrollable.beginUpdates();
		foreach(UISprite page in pageBlanks)
		{
			primaryScrollable.removeChild(page, true);
		}
		primaryScrollable.Clear();
		primaryScrollable.endUpdates();
		primaryScrollable.hidden = true;
		pageBlanks.Clear();
		
		// Destroying the GameObject also removes the UIToolkit that held the blank page sprites.
		Destroy(pageManagerGO);
		
		environmentPages.Clear();
		environmentStartPages.Clear();
		levelPageMap.Clear();
	}
	
	/// <summary>
	/// Leaves for the mode select menu only from the Primary state; other states ignore the back
	/// action.
	/// </summary>
	protected override void GoBack()
	{
		switch(state){
		case ShowState.Primary:
			CleanUp();
			GoToMenu(_modeSelect);
			break;
		}
	}

	// the usual load. 
	public override void Load()
	{
		LoadWorld(activeWorld);
	}
	
	/// <summary>
	/// worldNumber is 1-based; it is clamped to the worlds array and written back to activeWorld,
	/// so asking for 0 loads world 1 and asking for 5 with two worlds loads world 2.
	/// </summary>
	public void LoadWorld(int worldNumber)
	{
		worldNumber--;
		
		// clip to the worlds array
		if (worldNumber < 0) worldNumber = 0;
		else if (worldNumber > worlds.Length-1) worldNumber = worlds.Length-1;

		activeWorld = worldNumber + 1;
		
		Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;
		
		_manager.texturePackerConfigName = configName;
		_manager.loadTextureAndPrepareForUse();

		_font = new UIText( _commonManager, font3Name, font3Tex );
		
		float scaleFactor = ScaleFactorToFit;
		
		// clear out the current values and start the loader loop
		_currentPage = 0;
		
		_darkGui.AddBackground(3, .6f, "black.png");
		
		pageManagerGO = new GameObject("Screen Sprite Manager");
		//disable the manager game object so that it doesn't start before we set the texture name
		pageManagerGO.SetActive(false);
		pageManagerGO.transform.parent = UI.instance.gameObject.transform;
		_pageManager = pageManagerGO.AddComponent<UIToolkit>();
		_pageManager.material = _manager.material;
		pageManagerGO.SetActive(true);

		primaryScrollable.hidden = false;
		primaryScrollable.spacing = Mathf.RoundToInt(60 * scaleFactor);
		primaryScrollable.clipping = false;

		// A higher render queue makes Unity draw the common manager's sprites, such as the back
		// button and fonts, after this menu's sprites.
		_commonManager.material.renderQueue = _manager.material.renderQueue+1;

		// Crowmart button.
		UIButton	cmButton = AttatchAnimations(BuildButton(_manager, crowmartName), new System.Action( delegate() {
			//cleanUp and go
			CleanUp();
			GoToMenu(_crowmartMenu);
		}), 0.05f);
		cmButton.positionFromBottomRight(-0.1f, -0.07f);
		destructables.AddLast(cmButton);

		UIButton	backButton = CreateBackButton(_commonManager, backButtonIconName);
		destructables.AddLast(backButton);
		
		//find values used for the scroll container
		{
			
			// Each scroll page is one screen wide while the touch area is 80% of it; the container
			// is centered by half the leftover width, so at 1024 pixels wide and a matching touch
			// frame of 819.2, xPosMin is 102.4.
			primaryScrollable.beginUpdates();
			primaryScrollable.pagingEnabled = true;
			primaryScrollable.pageWidth = Screen.width;
			primaryScrollable.setSize( Screen.width * 0.8f, Screen.height * 0.75f );

			float containerWidth = this.primaryScrollable.touchFrame.width;
			
			float xPosMin = (Screen.width - containerWidth) / 2;
			float yPosMin = 0f;
			
			primaryScrollable.position = new Vector3(xPosMin, yPosMin, 0);
			
			primaryScrollable.edgeInsets = new UIEdgeInsets(0, 0, 0, -Mathf.RoundToInt(xPosMin * 2));
		}
		
		
		// build level selector buttons
		
		System.Collections.IEnumerator levelRowEnumerator = levelRows.GetEnumerator(); 
		
		// correct set of columns
		List<float> levelColumns = new List<float>(LevelSelectMenu.levelColumns.Length);

		// Fraction of the screen to the left of the container; with an 80% wide frame it is 0.1,
		// so the first column moves from -0.320687 to -0.420687.
		float containerPositionXPercent = (Screen.width - primaryScrollable.touchFrame.width) / 2 / Screen.width;
        foreach (float col in LevelSelectMenu.levelColumns)
		{
			levelColumns.Add(col - containerPositionXPercent);
		}
		
		System.Collections.IEnumerator levelColumnEnumerator = levelColumns.GetEnumerator(); 
		
		pageButtonContainer.beginUpdates();
		// Only tested against 0: it becomes nonzero after the first accepted level, so that level
		// always opens a new environment page even if its environment equals lastEnvironment's
		// starting value.
		int levelsPerPage = 0;
		LevelEnvironment lastEnvironment = worlds[worldNumber].environments[0].environment;   // big assumption,  the first world map specified will be the first environment used
		Color environmentButtonTint = Color.white;
		foreach(LevelDetails details in LevelManager.instance)
		{
			// Levels of one environment must be contiguous in LevelManager order; if an
			// environment came back after another, BuildNewEnvironmentPage would Add its start
			// page again and throw.
			if (levelsPerPage == 0 || lastEnvironment != details.environment) {
				// we are on a new environment
				WorldEnvironment worldEnv = worlds[worldNumber].GetEnvironment(details.environment);
				
				// no such environment, ignore and keep searching for valid environments
				if (null == worldEnv) { continue; }

				levelsPerPage++;
				// Reset followed by MoveNext puts both enumerators on their first row and column.
				levelRowEnumerator.Reset();
				levelRowEnumerator.MoveNext();
				levelColumnEnumerator.Reset();
				levelColumnEnumerator.MoveNext();
		
				// create the new page
				_currentPage++;	
				
				// set up the rest
				lastEnvironment = details.environment;;
				worldEnv.foundLevels = true;
				
				environmentButtonTint = worldEnv.buttonColorMuiltiplier;
				// An environment counts as unlocked when the level before its first level here is
				// complete.
				if ((GameProgress.instance.IsPreviousCompleted(details.name))) {
					BuildNewEnvironmentPage(true, lastEnvironment, worldEnv);
				} else {
					BuildNewEnvironmentPage(false, lastEnvironment, worldEnv);
				}
			} 
			else {
				// check to see if we need a new page of horizontal buttons
				if (!levelColumnEnumerator.MoveNext())
				{
					//make a new page
					levelColumnEnumerator.Reset();
					levelColumnEnumerator.MoveNext();
					
					if (!levelRowEnumerator.MoveNext())
					{
						levelRowEnumerator.Reset();
						levelRowEnumerator.MoveNext();
						
						// create the new page
						_currentPage++;
						
						environmentPages.Add(_currentPage, details.environment);
						BuildNewPage();
					}
				}
			}
			
			// Recorded before the button exists so FindLevelPage can later return this page for
			// LastRequestedLevel.
			levelPageMap.Add(details.name, _currentPage);
			
			bool  previousCompleted = GameProgress.instance.IsPreviousCompleted(details.name);
			bool  thisCompleted = GameProgress.instance[details.name].completed;
			// Levels without a purchase key are always unlocked; otherwise the purchase decides,
			// and a lock sprite is drawn when it is missing.
			bool  thisUnlocked = string.IsNullOrEmpty(details.purchase)?true:GameProgress.instance.IsPurchaseOrSuperStored(details.purchase);
			

			string spriteName = levelButtonName;
			Color tintedColor;

			// Three shades by progress: locked when neither this nor the previous level is done,
			// current when only the previous is done, completed otherwise; a current level in an
			// environment tinted (1, 0.5, 0.5, 1) ends up (0.6, 0.3, 0.3, 1).
			if (!thisCompleted && !previousCompleted)							//locked
			{
				tintedColor = new Color(.2f, .2f, .2f, 1f);
			}
			else if (!thisCompleted && previousCompleted)						//incomplete
			{
				tintedColor = new Color(.6f, .6f, .6f, 1f);
			}
			else																//completed
			{
				tintedColor = new Color(1f, 1f, 1f, 1f);
			}
			
			
			// Cutscenes show their own icon only after the previous level is complete;
			// FindCutsceneSpriteName matches by level name.
			if ( details.type == LevelType.Cutscene ) {
				// we need the next button's icon
				if (previousCompleted) {
					spriteName = FindCutsceneSpriteName(details.name);
				}
				else {
					spriteName = cutsceneLockedName;
				}
			}
			
			//build the buttons and position them
			
			UISprite pageParent = pageBlanks.Last.Value;
			// The grid slot comes from the current enumerator values, passed to BuildButton as
			// positions with left and top anchors.
			UIButton levelButton = BuildButton( _manager, spriteName, UIxAnchor.LeftMargin, UIyAnchor.TopMargin, (float)levelColumnEnumerator.Current, (float)levelRowEnumerator.Current, 0 );
			levelButton.setSize(levelButton.width * levelSelectScaler, levelButton.height * levelSelectScaler);
			levelButton.SetBothOffsets(buttonTouchOffsets);
			levelButton.centerize();
			levelButton.autoRefreshPositionOnScaling = false;
			// Environment tint applies to all levels but cutscenes, whose artwork keeps only the
			// progress shade.
			if (details.type != LevelType.Cutscene) {
				levelButton.color = tintedColor * environmentButtonTint;
			}
			else {
				levelButton.color = tintedColor;
			}
			levelButtons.Add(levelButton);

			// Copy for the closures below: with older C# compilers the foreach variable is shared
			// across iterations, so a handler would otherwise see the last level.
			LevelDetails details1 = details;
			List<UIObject> pointSpriteList = new List<UIObject>();

			// The next level to play gets a white stroke outline and makes its page the one stored
			// in currentLevelPage.
			if (!thisCompleted && previousCompleted) {
				pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, buttonStroke, 0, 0, Color.white));
				currentLevelPage = _currentPage;
			}
			switch (details.type)
			{
			// Platform levels show the environment icon, then on completion three badges for orbs,
			// animal and heart in the left column.
			case LevelType.Platform:
				PlatformProgress platform = (PlatformProgress)GameProgress.instance[details.name].detail;
				pointSprites.Add(BuildPointSprite (levelButton, pointSpriteList, pageParent, GetLevelIconName(lastEnvironment), levelIconXOffset, 0, tintedColor));
				if (thisCompleted) {
					pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, platform.allOrbsCollected ? orbPointName : orbPointLockedName,  pointColumnOffset, middlePoint, tintedColor));
					pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, platform.animalCollected ? animalPointName : animalPointLockedName , pointColumnOffset, topPoint, tintedColor));
					pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, platform.didntLoseHeart ? heartPointName : heartPointLockedName , pointColumnOffset, bottomPoint, tintedColor));
				}
				break;
			// Space and fall levels show a per-level icon and, once completed, a star for each set
			// star flag, offset 3 pixels from the badge slots and scaled by buttonTapScale.
			case LevelType.Space:
					pointSprites.Add(BuildPointSprite (levelButton, pointSpriteList, pageParent, GetBreakawayButtonIcon(details.name), levelIconXOffset, 0, tintedColor));
				if (thisCompleted) {
					SpaceProgress space = (SpaceProgress)GameProgress.instance[details.name].detail;
					
					if (space.oneStar) {
						pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, starPointName,  pointColumnOffset, topPoint - 3, Color.white, buttonTapScale));
					}
					if (space.twoStars) {
						pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, starPointName, pointColumnOffset, middlePoint - 3, Color.white, buttonTapScale));
					}
					if (space.threeStars) {
						pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, starPointName, pointColumnOffset, bottomPoint - 3, Color.white, buttonTapScale));
					}
				}
				break;
			case LevelType.Fall:
				pointSprites.Add(BuildPointSprite (levelButton, pointSpriteList, pageParent, GetBreakawayButtonIcon(details.name), levelIconXOffset, 0, tintedColor));
				if (thisCompleted) {
					FallingProgress colossal = (FallingProgress)GameProgress.instance[details.name].detail;
					
					if (colossal.oneStar) {
						pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, starPointName, pointColumnOffset, topPoint - 3, Color.white, buttonTapScale));
					}
					if (colossal.twoStars) {
						pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, starPointName, pointColumnOffset, middlePoint - 3, Color.white, buttonTapScale));
					}
					if (colossal.threeStars) {
						pointSprites.Add( BuildPointSprite (levelButton, pointSpriteList, pageParent, starPointName, pointColumnOffset, bottomPoint - 3, Color.white, buttonTapScale));
					}					
				}
				break;
			}

			// Any hidden collectible type adds a marker at the hidden-point offsets.
			if (details.hidden != LevelHidden.None) {
				pointSprites.Add( BuildHiddenPoint(details, levelButton, pointSpriteList, pageParent, hiddenPointXOffset, hiddenPointYOffset, tintedColor) );
			}
			
			
			UITextInstance text = null;
			// Only Normal levels get their name written on the button; the text is placed relative
			// to the button, then moved onto the page sprite so it scrolls with the page.
			if (details.type == LevelType.Normal) {
				text = _font.addTextInstance( details.name, 0, 0, scaleFactor * levelSelectScaler * 1.5f, -2 );
				text.alignMode = UITextAlignMode.Center;
				text.verticalAlignMode = UITextVerticalAlignMode.Middle;
				text.parentUIObject = levelButton;
				text.pixelsFromCenter(Mathf.RoundToInt(_textYOffset * scaleFactor), Mathf.RoundToInt(_textXOffset * scaleFactor), UIyAnchor.TopMargin, UIxAnchor.LeftMargin );
				
				text.parentUIObject = pageBlanks.Last.Value;

				if (!thisCompleted && previousCompleted) {
					text.color = Color.white;
				} else {
					text.color = tintedColor;
				}
				
				destructableText.AddLast(text);
			}
			
			// Only levels whose previous level is complete get a tap handler; locked buttons do
			// nothing when tapped.
			if (previousCompleted) {
				levelButton.onTouchUpInside += delegate(UIButton button) {
					// Ignoring taps while primaryScrolling is set keeps a swipe from launching a
					// level.
					if (! primaryScrolling) {
						
						// deal with the text being removed from the page manager
						if (null != text) { text.parentUIObject = levelButton; }
						// deal with the point sprites
						for (int i=0; i < pointSpriteList.Count; i++) {   // get rid of
							pointSpriteList[i].parentUIObject = levelButton;
						}

						// For the levels named "cutScene3" and "4-1", while neither "4-1" nor "P"
						// is completed, a warning dialog must be confirmed before
						// PurchaseUtil.LoadGateOrLevel runs; all other levels load directly.
						if ((!GameProgress.instance["4-1"].completed) && (!GameProgress.instance["P"].completed) && ((details1.name == "cutScene3") || (details1.name == "4-1")))
						{
							ButtonAction(levelButton, () => {
								UserDialog.ShowDialog("Sand World", "All abilities will be unlocked for you BUT you will miss out on any tutorials you have not witnessed. Additionally, difficulty here may be much higher than you are used to. Are you STILL sure you want to try?", "Cancel", new DialogAction("Enter", () => {
									PurchaseUtil.LoadGateOrLevel(details1.name);
								}), null);
							});
						}
						else
						{
							ButtonAction(levelButton, () => {
								PurchaseUtil.LoadGateOrLevel(details1.name);
							});
						}
					}
				};
			}
			
			if (! thisUnlocked) {
				// zIndex -7 sets the lock's draw order relative to the button's other sprites.
				UISprite lockSprite = BuildPointSprite(levelButton, pointSpriteList, pageParent, lockName, 0, 0, Color.white);
				lockSprite.zIndex = -7;
				pointSprites.Add(lockSprite);
			}
			
						
			// The button is attached to the page last, after all its badges have been placed
			// relative to it.
			levelButton.parentUIObject = pageParent;
			
		}
		
		// Environments with no levels still get a locked page, appended after all filled pages,
		// with their optional empty image.
		foreach(WorldEnvironment env in worlds[worldNumber].environments)
		{
			if (!env.foundLevels)
			{
				// we have an empty environment. Account for it.
				_currentPage++;
				BuildNewEnvironmentPage(false, env.environment, env);
				if (!string.IsNullOrEmpty(env.emptyEnvImage))
				{
					UISprite emptyWorldImage = BuildSprite( _manager, env.emptyEnvImage, UIxAnchor.LeftMargin, UIyAnchor.TopMargin, 0, 0 );
						emptyWorldImage.parentUIObject = pageBlanks.Last.Value;
						emptyWorldImage.positionFromCenter(0f, -0.1f);
						destructables.AddLast(emptyWorldImage);
				}
			}
		}

		// left/right scrolling buttons   - also puts the logic in place for the buttons
		goRightButton = UIButton.create( _manager, nextPageName, nextPageName, 0,  0, -8 );
		ScaleToFit(goRightButton);
		goRightButton.positionFromRight(_bottomExtraOffset, 0.01f);
		
		goRightButton.onTouchUpInside += delegate(UIButton button) {
			if (GoToPage(_currentPage+1))
			  MenuBase._menuSound.PlayGenericSound("Swipe");
		};
		
		goLeftButton = UIButton.create( _manager, nextPageName, nextPageName, 0, 0, -8 );
		goLeftButton.centerize();
		// The left arrow reuses the right arrow sprite, flipped by a 180 degree turn about Y after
		// its pivot is centered.
		goLeftButton.eulerAngles = new Vector3(0f,180f,0f); 
		ScaleToFit(goLeftButton);
		goLeftButton.positionFromLeft(_bottomExtraOffset, 0.01f);
		
		goLeftButton.onTouchUpInside += delegate(UIButton button) {
			if (GoToPage(_currentPage-1))
			   MenuBase._menuSound.PlayGenericSound("Swipe");
		};
		
		primaryScrollable.endUpdates();
		
		
		// build the page title text  
		
		pageText = _font.addTextInstance(worlds[worldNumber].environments[0].Name, 0, 0, 1f * ScaleFactorToFit, 0, Color.white);
		this.pageText.positionFromTop(0.04f, 0f);
		
		
		// page buttons
		
		_currentPage = 1;	// start at page 1
		currentEnvironment = FindPageEnvironment(_currentPage);
		// This first pass sets page button colors and starts scale tweens; the later call with
		// duration 0 stops those tweens and sets the scales at once after the container is
		// positioned.
		UpdatePageItems(currentEnvironment, 0.25f);
		
		//position the page buttons container
		pageButtonContainer.spacing = Mathf.RoundToInt(5 * scaleFactor);
		pageButtonContainer.autoRefreshPositionOnScaling = false;
		// The left inset centers the row: screen width minus n buttons and n-1 gaps, halved; 1024
		// wide with four 64-pixel buttons and spacing 5 gives (1024 - 271) / 2 = 376.5, rounded to
		// 376. Reading pageButtons[0] requires at least one environment.
		pageButtonContainer.pixelsFromBottomLeft( 
		                                         Mathf.RoundToInt(150 * scaleFactor), 
		                                         Mathf.RoundToInt(
		                                                          (Screen.width 
		                                                 		- (pageButtons[0].button.width * pageButtons.Count
		                                                    	 + pageButtonContainer.spacing * (pageButtons.Count-1)))
		                                         / 2));
		pageButtonContainer.endUpdates();
		UpdatePageItems(currentEnvironment, 0f);
			
		StartCoroutine("UpdateButtons");
		
		state = ShowState.Primary;
		
		// Returns to the page of the last requested level; a name that was not placed gives -1,
		// which GoToPage rejects. Level "4-6", once completed, goes to page 2 instead.
		if (!string.IsNullOrEmpty(LevelManager.instance.LastRequestedLevel))
		{
			if (LevelManager.instance.LastRequestedLevel == "4-6" && GameProgress.instance["4-6"].completed) { GoToPage(2); }
			else { GoToPage(FindLevelPage(LevelManager.instance.LastRequestedLevel)); }
		}
	}
	
	// sets the page buttons and visiblity of the next and previous page buttons
	IEnumerator UpdateButtons()
	{
		// Runs every frame while the menu is up and polls the scrollable, because swipes change
		// the page without calling GoToPage; it syncs _currentPage, refreshes highlights on an
		// environment change, and hides the left arrow on page 1 and the right arrow on the last
		// page.
		while (true) {
			int page = primaryScrollable.getPageNumber() + 1;
			if (_currentPage != page) {
				_currentPage = page;
				
				LevelEnvironment envir = FindPageEnvironment(_currentPage);
				if (currentEnvironment != envir) {
					currentEnvironment = envir;
					UpdatePageItems(currentEnvironment, 0.25f);
				}
				
			}
			
			// behaviour for scrolling buttons
			if (page == 1) {
				goLeftButton.hidden = true;
			}
			else {
				goLeftButton.hidden = false;
			}
			
			// environmentPages holds one entry per page, keyed 1 to N, so its count is the last
			// page number.
			if ( page == environmentPages.Count ) {
				goRightButton.hidden = true;
			}
			else {
				goRightButton.hidden = false;
			}
			yield return null;
		}
	}
	
	// whether we on this page or not this will do it's best to change to that page
	// Returns -  true if settings the page of if page is already set to that page
	public bool GoToPage( int	pageNumber )
	{
		// check if valid
		if (pageNumber > 0 && pageNumber <= environmentPages.Count)
		{
			// Valid pages are 1 to environmentPages.Count; anything else, including -1 from
			// FindLevelPage or FindEnvironmentStartPage, returns false without scrolling. The
			// scrollable counts from 0, hence pageNumber - 1.
			primaryScrollable.scrollToPage(pageNumber - 1);
			// True only when the page differs from the current one: on page 3, GoToPage(3) still
			// scrolls but returns false.
			bool ret = (!(_currentPage == pageNumber));
			_currentPage = pageNumber;

			LevelEnvironment envir = FindPageEnvironment(_currentPage);
			if (currentEnvironment != envir) {
				currentEnvironment = envir;
				UpdatePageItems(currentEnvironment, 0.25f);
			}
			
			return ret;
		}
		
		return false;
	}
	/// <summary>
	/// Returns -1 for a name that was not placed, which GoToPage treats as invalid.
	/// </summary>
	public int FindLevelPage(string levelName)
	{
		if (levelPageMap.ContainsKey(levelName))
		{
			return levelPageMap[levelName];
		}
		return -1;
	}

	/// <summary>
	/// Creates a badge on the button's manager, sizes it by the screen scale, places it x and y
	/// pixels from the button's center, then reparents it to the page so it scrolls with it; it is
	/// also added to buttonList for the tap handler. pointColumnOffset -61 at scale 2 becomes -122
	/// before the division by UI.scaleFactor.
	/// </summary>
	public static UISprite BuildPointSprite(UIButton parent, List<UIObject> buttonList, UISprite pageParent, string spriteName, int x, int y, Color color, float scaler = 1)
	{		
		UISprite sprite = parent.manager.addSprite(spriteName);
		float scaleFactorToFit = ScaleFactorToFit;
		sprite.setSize(sprite.width * scaleFactorToFit * levelSelectScaler * scaler, sprite.height * scaleFactorToFit * levelSelectScaler * scaler);

		// Parented to the button first so pixelsFromCenter measures from the button.
		sprite.parentUIObject = parent;

		//Scale the point only when placing it for programmer precision.
		sprite.pixelsFromCenter(Mathf.RoundToInt(y * scaleFactorToFit * levelSelectScaler)/UI.scaleFactor, Mathf.RoundToInt(x * scaleFactorToFit * levelSelectScaler)/UI.scaleFactor);

		sprite.parentUIObject = pageParent;

		sprite.color = color;
		buttonList.Add(sprite);
		return sprite;
	}
	
	// creates an unknown world or a known world
	private UIButton BuildPageButton( string spriteName, LevelEnvironment environment )
	{
		// The handler jumps to the environment's first page; an environment with no start page
		// gives -1 and nothing happens. Registering in pageButtons lets UpdatePageItems restyle
		// the button.
		UIButton button = BuildButton( _manager, spriteName, UIxAnchor.LeftMargin, UIyAnchor.TopMargin, 0, 0 );
		button.onTouchUpInside += delegate(UIButton b) {
			if (inputAllowed && GoToPage(FindEnvironmentStartPage(environment))) {
				MenuBase._menuSound.PlayGenericSound("Swipe");
			}
		};
		pageButtons.Add(new PageSprite(environment, button));
		return button;
	}

	private void BuildNewEnvironmentPage( bool unlocked, LevelEnvironment levelEnvi, WorldEnvironment worldEnvi) {
		
		// Records the environment's first page both ways; both maps use Add, so each environment
		// may start only one page per load.
		environmentStartPages.Add( levelEnvi, _currentPage );
		environmentPages.Add( _currentPage, levelEnvi );
		BuildNewPage();
		if (unlocked) {
			worldEnvi.unlocked = true;
			pageButtonContainer.addChild( BuildPageButton( GetPageButtonName(levelEnvi), levelEnvi) );
		}
		else {
			// make title underscores
			string worldNameUnkown = worldEnvi.Name;
			// Masks the title with '?' per character, keeping spaces, so "The Forest" becomes "???
			// ??????"; the masked name is written back to worldEnvi.Name, which the page title
			// then shows.
			StringBuilder builder = new StringBuilder(worldNameUnkown.Length, worldNameUnkown.Length);
			for (int i=0; i < builder.MaxCapacity; i++) {
				if (worldNameUnkown[i] == ' ') 
					builder.Append(' ');
				else
					builder.Append('?');
			}
			worldEnvi.Name = builder.ToString();
			
			pageButtonContainer.addChild( BuildPageButton( "unknown_select.png", levelEnvi) );
		}
	}

	private void BuildNewPage() {
		
		// Invisible page-sized sprite with a zero UV rect that parents one page of buttons; its
		// width is the screen width, matching pageWidth, so each scroll page holds exactly one.
		UISprite levelButtonPage = new UISprite( new Rect( 0, 0, Screen.width, primaryScrollable.height ), -1, UIUVRect.zero );
		_pageManager.addSprite(levelButtonPage);
		pageBlanks.AddLast(levelButtonPage);
		primaryScrollable.addChild( levelButtonPage );
		
	}
	
	
	/// <summary>
	/// Builds and attaches the hidden point on a levelButton
	/// </summary>
	/// <param name='ld'>
	/// LevelDetails
	/// </param>
	/// <param name='color'>
	/// Tint color
	/// </param>
	private UISprite BuildHiddenPoint(LevelDetails ld, UIButton parent, List<UIObject> buttonList, UISprite pageParent, int x, int y, Color color, float scaler = 1f)
	{
		// Draws a notification marker, then either the hidden item's icon or a gray '?'. The icon
		// appears when the item is collected or its reveal purchase is active; revealed but
		// uncollected shows it grayed, and the marker takes the same tint.
		UISprite point = BuildPointSprite(parent, buttonList, pageParent, "notification.png", x, y, color, scaler);

		string icon = string.Empty;
		Color iconTint = Color.white;
		//deal with the transmission only having an icon until found...
		switch (ld.hidden)
		{
		case LevelHidden.Heart:
			if (GameProgress.instance.IsPurchaseActive("RevealHearts") || GameProgress.instance.IsHiddenPointCollected(ld)) {
				icon = heartPointName;
				
				if (GameProgress.instance.IsPurchaseActive("RevealHearts") && !GameProgress.instance.IsHiddenPointCollected(ld))
					iconTint = Color.gray;		
			}

			break;
		case LevelHidden.Transmission:
			if (GameProgress.instance.IsPurchaseActive("RevealTransmissions") || GameProgress.instance.IsHiddenPointCollected(ld)) {
				icon = "notification_spaceman.png";

				if (GameProgress.instance.IsPurchaseActive("RevealTransmissions") && !GameProgress.instance.IsHiddenPointCollected(ld))
					iconTint = Color.gray;
				}
			break;
		case LevelHidden.Collection:
			if (GameProgress.instance.IsPurchaseActive("RevealCollection") || GameProgress.instance.IsHiddenPointCollected(ld)) {
				icon = "notification_collection.png";

				if (GameProgress.instance.IsPurchaseActive("RevealCollection") && !GameProgress.instance.IsHiddenPointCollected(ld))
					iconTint = Color.grey;
			}
			break;
		}

		if (icon != string.Empty) {
			UISprite sprite = BuildSprite(_manager, icon, UIxAnchor.LeftMargin, UIyAnchor.TopMargin, 0, 0, -4);
			sprite.parentUIObject = point;

			sprite.positionCenter();

			sprite.color = iconTint;
			sprite.parentUIObject = pageParent;
			point.color = iconTint;
			buttonList.Add( sprite );
			destructables.AddLast(sprite);
			
		} else {
			// Unrevealed case: a gray '?' centered on the marker, then moved onto the page like
			// the other badges.
			UITextInstance unknoText = _font.addTextInstance("?", 0, 0, 1f * ScaleFactorToFit, -4, Color.gray, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			unknoText.parentUIObject = point;
			unknoText.positionFromCenter(_bottomOffset, 0, UIyAnchor.TopMargin, UIxAnchor.LeftMargin);
			unknoText.alignMode = UITextAlignMode.Center;
			unknoText.verticalAlignMode = UITextVerticalAlignMode.Middle;
			unknoText.parentUIObject = parent;
			unknoText.parentUIObject = pageParent;
			buttonList.Add(unknoText);
			destructableText.AddLast(unknoText);
		}
		return point;
	}
	
	// sets the next and previous buttons and the page text
	void UpdatePageItems(	LevelEnvironment currentEnvironment,
	                     	float duration = .25f)
	{
		// The title comes from the active world's entry for the environment, so the environment
		// must be listed there.
		if (null != pageText) {
			pageText.text = worlds[activeWorld-1].GetEnvironment(currentEnvironment).Name;
		}
		
		for (int i = 0; i < pageButtons.Count; i++) {
			
			UIButton button = pageButtons[i].button;
			float scale = 1.0f;
			

			// The current environment's button is white at full size; each other one is gray at
			// 70%.
			int environmentDistance = EnvironmentDistance(pageButtons[i].environment);
			if (environmentDistance != 0) {
				button.color = Color.gray;
				scale = 0.7f;
			}
			else {
				button.color = Color.white;
			}
				
			
			// A tween still running from an earlier call is stopped so two scale animations never
			// act on one button.
			if (null != pageButtons[i].ani && pageButtons[i].ani.running) {
				pageButtons[i].ani.stop();
			}

			// Any nonzero duration starts a 0.25 second tween; zero sets the scale at once.
			if (duration != 0f) {
				pageButtons[i].ani = button.scaleTo(.25f, new Vector3(scale, scale), Easing.Linear.easeInOut);
				
			} else {
				button.scale = new Vector3(scale, scale);
			}

			
		}
		
	}
	
	int EnvironmentDistance( LevelEnvironment	testEnvironment) 
	{
		// Difference of the enums' underlying values, made non-negative; callers only check
		// whether it is zero.
		return Mathf.Abs(testEnvironment - currentEnvironment);
	}
	
	public LevelEnvironment FindPageEnvironment( int page )
	{
		if (environmentPages.ContainsKey(page))
		{
			return environmentPages[page];
		}
		// Pages missing from the map fall back to DarkForest.
		return LevelEnvironment.DarkForest;
	}
	
	private int FindEnvironmentStartPage(LevelEnvironment env)
	{
		if (environmentStartPages.ContainsKey(env)) {
			return environmentStartPages[env];
		}
		return -1;
	}
	
	/// <summary>
	/// Linear search by level name; unknown names get the locked sprite.
	/// </summary>
	private string FindCutsceneSpriteName(string cutsceneName)
	{
		foreach(LevelIcon icons in cutscenes)
		{
			if (icons.name == cutsceneName)
			{
				return icons.iconName;
			}
		}
		
		return cutsceneLockedName;
	}
	
	private string GetLevelIconName(LevelEnvironment env)
	{
		// Environments without their own icon fall back to level_icon_bone.png.
		switch(env)
		{
		case LevelEnvironment.DarkForest: 
			return "level_icon_forest.png";
		case LevelEnvironment.DarkCity:
			return "level_icon_city.png";
		case LevelEnvironment.Moon: 
			return "level_icon_moon.png";
		case LevelEnvironment.Desert: 
			return "level_icon_cactus.png";
		case LevelEnvironment.SandyCity:
			return "level_icon_desertcity.png";
		default:
			return "level_icon_bone.png";
		}
	}
	
	private string GetPageButtonName(LevelEnvironment environment)
	{
		// Uses the enum member name, so LevelEnvironment.Moon gives worldSelect_Moon.png.
		return "worldSelect_" + environment.ToString() + ".png";
	}
	
	private string GetBreakawayButtonIcon(string levelName)
	{
		// Per-level icon name, so a level named 2-3 gives levelButton_2-3.png.
		return "levelButton_" + levelName + ".png";
	}

	/// <summary>
	/// Pairs a page button with its environment and its current scale animation, so UpdatePageItems
	/// can compare environments and stop a running tween.
	/// </summary>
	private class PageSprite {
		public LevelEnvironment environment;
		public UIButton button;
		public UIAnimation ani;

		public PageSprite(LevelEnvironment enviro,
		                  UIButton buttonObj)
		{
			environment = enviro;
			button = buttonObj;
		}
	}
}
