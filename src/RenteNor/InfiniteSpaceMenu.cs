/*
 * Builds the Infinite Space menu screen: a back button, a leaderboard button that only shows a
 * dialog, two level buttons with a thumbnail or lock overlay, high score text, and three medal
 * slots per level. Load points the camera at this menu, loads the texture atlas named by
 * configName, then creates every sprite and text instance. Each one is recorded in one of two
 * linked lists. CleanUp walks those lists to destroy everything, and GoBack calls it before
 * switching to the mode select menu. A medal appears when a level's score meets the matching
 * LevelManager threshold, and the second level's score is fixed at zero.
 */
using UnityEngine;
using System.Collections.Generic;
using RenteNor;
using GameAnalyticsSDK.Net;
using System.Xml.Serialization;

using API;

namespace RenteNor
{
	public class InfiniteSpaceMenu : MenuBase 
	{
		private const string bronzeMetalName = "infiniteSpaceMedal_BRONZE.png";
		private const string silverMetalName = "infiniteSpaceMedal_SILVER.png";
		private const string goldMetalName =   "infiniteSpaceMedal_GOLD.png";
		private const string spriteBackingName = "button_backing.png";
		private const string backButtonName = "back.png";
		private const string playGameLeaderboardSpriteName = "games_leaderboards_white.png";
		private const string leaderboardSpriteName = "button_Leaderboard.png";
		
		/// <summary>
		/// Public, so it is assigned outside this class; Load hands it to _manager to choose which
		/// texture atlas gets loaded.
		/// </summary>
		public string configName;
		
		private UIText _font;
		private Color scoreTextColor = new Color(0.8f, 0.8f, 0.8f);
		/// <summary>
		/// Every sprite Load creates is added here so CleanUp can destroy it; textDestruct plays
		/// the same role for text instances added through BuildText.
		/// </summary>
		private LinkedList<UISprite> destructables;
		private LinkedList<UITextInstance> textDestruct;
		
		
		public InfiniteSpaceMenu()
		{
		}
		
		/// <summary>
		/// The tracking lists are created after base setup; Load, the Build helpers and CleanUp all
		/// dereference them, so Load must not run before Awake.
		/// </summary>
		protected override void Awake(){
			base.Awake();
			destructables = new LinkedList<UISprite>();
			textDestruct = new LinkedList<UITextInstance>();
		}

		/// <summary>
		/// Back is handled only in the Primary state, which Load sets last; in any other state the
		/// press does nothing. Cleanup runs first so this screen's sprites and text don't remain
		/// under the next menu.
		/// </summary>
		protected override void GoBack()
		{
			switch(state)
			{
			case ShowState.Primary:
				CleanUp();
				GoToMenu(MenuBase._modeSelect);
				break;
			}
		}
		
		public override void Load ()
		{
			Camera.main.GetComponent<CameraOrthelloSmoothMoveToPosition>().target = cameraTarget.position;
			
			// The config name must be set before loadTextureAndPrepareForUse, since every sprite
			// built from _manager below draws from that atlas.
			_manager.texturePackerConfigName = configName;
			_manager.loadTextureAndPrepareForUse();
			
			_font = new UIText(_commonManager, font1Name, font1Tex);
			
			var longest = GameProgress.instance.longestSpace;
			// The second level has no stored score, so it stays 0 and earns no medal unless a
			// threshold is zero or below.
			var longestTwo = 0;

			destructables.AddLast(CreateBackButton(_commonManager, backButtonName));
			
			var playGameLeaderboardButton = BuildButton(_manager, playGameLeaderboardSpriteName, UIxAnchor.Right, UIyAnchor.Bottom);
			playGameLeaderboardButton.positionFromBottomRight(-0.1f, -0.07f, UIyAnchor.Bottom, UIxAnchor.Right);
			AttatchAnimations(playGameLeaderboardButton, () =>
			                  {
					UserDialog.ShowDialog("Leaderboards",
					                      "Leaderboards not available on this platform.",
					                      "Ok",
					                      null,
					                      null);
				});
			destructables.AddLast(playGameLeaderboardButton);

			
			var headingText = BuildText("INFINITE\nSPACE", 1f, Color.gray, -2);
			headingText.positionFromTop(0.025f, -0.38f);
			var scoreHeading = BuildText("HIGH\nSCORE", 1f, Color.white, -2);
			scoreHeading.positionFromTop(0.025f, _rowHoriOffset2);
			
			var bronzeText = BuildText("BRONZE", 1f, scoreTextColor, -2);
			bronzeText.positionFromTop(0.055f, -0.18f);
			var silverText = BuildText("SILVER", 1f, scoreTextColor, -2);
			silverText.positionFromTop(0.055f, 0f);
			var goldText = BuildText("GOLD", 1f, scoreTextColor, -2);
			goldText.positionFromTop(0.055f, 0.18f);
			
			// Tapping locks screen rotation, forces the preferred portrait orientation, then loads
			// the InfiniteSpace scene.
			var levelOne = AttatchAnimations(BuildButton(_commonManager, spriteBackingName, UIxAnchor.Right, UIyAnchor.Bottom),
			                                 ()=>{
					ScreenRotationManager.Lock();
					Screen.orientation = ScreenRotationManager.preferredPortrait;
					Loading.Load("InfiniteSpace");
				});
			destructables.AddLast(levelOne);
			levelOne.positionFromLeft(-0.2f, 0f);
			
			// positionFromLeft supplies the row's y; x is then replaced by the heading's x so both
			// level buttons sit in one column under the heading.
			levelOne.SetPosition(new Vector2(headingText.position.x , levelOne.position.y));
			
			var levelOneThumb = BuildSprite(_manager, "levelButton_S1.png", UIxAnchor.Right, UIyAnchor.Bottom, depth: -4);
			levelOneThumb.parentUIObject = levelOne;
			levelOneThumb.positionCenter();
			destructables.AddLast(levelOneThumb);

			
			var levelTwo = AttatchAnimations(BuildButton(_commonManager, spriteBackingName, UIxAnchor.Right, UIyAnchor.Bottom),
			                                 ()=>{
					UserDialog.ShowDialog("Space Two",
					                      "Currently not available.",
					                      "Ok",
					                      null,
					                      null);
				});
			
			destructables.AddLast(levelTwo);
			levelTwo.positionFromLeft(0.15f, 0f);
			
			levelTwo.SetPosition(new Vector2(headingText.position.x , levelTwo.position.y));
			
			var levelTwoLock = BuildSprite(_manager, "LockImage.png", UIxAnchor.Right, UIyAnchor.Bottom, depth:-4);
			levelTwoLock.parentUIObject = levelTwo;
			levelTwoLock.positionCenter();
			destructables.AddLast(levelTwoLock);

			
			// Each score is placed at the score heading's x and its level button's y, so it lines
			// up with its row.
			var levelOneScoreText = BuildText(longest.ToString(), 2.1f, Color.white, -2);
			levelOneScoreText.position = new Vector3(scoreHeading.position.x, levelOne.position.y);

			var levelTwoScoreText = BuildText(longestTwo.ToString(), 2.1f, Color.white, -2);
			levelTwoScoreText.position = new Vector3(scoreHeading.position.x, levelTwo.position.y);
			
			// Each backing takes its x from the BRONZE, SILVER or GOLD label and its y from the
			// level row, forming a grid.
			var levelOneBrozeBacking = BuildMedalBacking(bronzeText.position.x, levelOne.position.y, LevelManager.instance.bronze);
			var levelOneSilverBacking = BuildMedalBacking(silverText.position.x, levelOne.position.y, LevelManager.instance.silver);
			var levelOneGoldBacking = BuildMedalBacking(goldText.position.x, levelOne.position.y, LevelManager.instance.gold);
			
			var levelTwoBrozeBacking = BuildMedalBacking(bronzeText.position.x, levelTwo.position.y, LevelManager.instance.bronze);
			var levelTwoSilverBacking = BuildMedalBacking(silverText.position.x, levelTwo.position.y, LevelManager.instance.silver);
			var levelTwoGoldBacking = BuildMedalBacking(goldText.position.x, levelTwo.position.y, LevelManager.instance.gold);
			
			// Thresholds are checked independently, e.g. with bronze 100, silver 200, gold 300 and
			// longest 250, the bronze and silver sprites are drawn but not gold.
			if (longest >= LevelManager.instance.bronze)
				BuildMedalSprite(bronzeMetalName, levelOneBrozeBacking);
			
			if (longest >= LevelManager.instance.silver)
				BuildMedalSprite(silverMetalName, levelOneSilverBacking);
			
			if (longest >= LevelManager.instance.gold)
				BuildMedalSprite(goldMetalName, levelOneGoldBacking);
			
			if (longestTwo >= LevelManager.instance.bronze)
				BuildMedalSprite(bronzeMetalName, levelTwoBrozeBacking);
			
			if (longestTwo >= LevelManager.instance.silver)
				BuildMedalSprite(silverMetalName, levelTwoSilverBacking);
			
			if (longestTwo >= LevelManager.instance.gold)
				BuildMedalSprite(goldMetalName, levelTwoGoldBacking);
						
			state = ShowState.Primary;
		}
		
		/// <summary>
		/// The scale is multiplied by ScaleFactorToFit to suit the screen; position defaults to 0,0
		/// because callers reposition the text afterwards.
		/// </summary>
		private UITextInstance BuildText(string text, float scale, Color color, int depth = -2, float xPos = 0, float yPos = 0)
		{
			var r = _font.addTextInstance(text, xPos, yPos, scale * ScaleFactorToFit, depth, color);
			textDestruct.AddLast(r);
			return r;
		}
		
		/// <summary>
		/// The required score text is parented to the backing and placed near its bottom, scaled by
		/// buttonTapScale and then ScaleFactorToFit inside BuildText.
		/// </summary>
		private UISprite BuildMedalBacking(float xPos, float yPos, int scoreRequired)
		{
			var backing = BuildSprite(_commonManager, spriteBackingName, UIxAnchor.Right, UIyAnchor.Bottom, depth:0);
			backing.SetPosition(new Vector2(xPos, yPos));
			destructables.AddLast(backing);
			
			var pntsText = BuildText(scoreRequired.ToString(), buttonTapScale, Color.gray);
			pntsText.parentUIObject = backing;
			pntsText.positionFromBottom(-0.3f);
			
			return backing;
		}
		
		/// <summary>
		/// The medal comes from the menu's own atlas and is centered on its backing at depth -2.
		/// </summary>
		private UISprite BuildMedalSprite(string image, UISprite parent)
		{
			var sprite = BuildSprite(_manager, image, UIxAnchor.Right, UIyAnchor.Bottom, depth:-2);
			sprite.parentUIObject = parent;
			sprite.positionCenter();
			destructables.AddLast(sprite);
			
			return sprite;
		}

		/// <summary>
		/// Each tracked item is destroyed and then both lists are emptied, so a later Load starts
		/// from empty lists and nothing is destroyed twice.
		/// </summary>
		private void CleanUp()
		{
			_darkGui.ClearSprites();
			
			foreach(var s in destructables)
				s.destroy();
			foreach(var t in textDestruct)
				t.destroy();
			
			destructables.Clear();
			textDestruct.Clear();
		}
	}
}
