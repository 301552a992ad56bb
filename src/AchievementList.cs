/*
 * Shows the social platform's achievement descriptions as a vertical list of rows, each with a
 * title, a description, a fill icon and a percent label. The base grid builds the rows: it hands
 * each added description to LayoutAchievementItem, which names the row by a zero-padded index so
 * the sorted grid keeps insertion order. Load then fetches the player's progress and finds each
 * matching row by id. Completed rows get the earned icon and the achieved text, while partly done
 * rows get an orange partial fill and a percent label. Load only restyles rows that already exist,
 * so the descriptions must be added first.
 */
using UnityEngine;
using PriveLio;
using UnityEngine.SocialPlatforms;
using System.Linq;

public class AchievementList :  GridContainer<IAchievementDescription> {
    /// <summary>
    /// Holds the array delivered by the most recent Load callback.
    /// </summary>
    private IAchievement[] achieveList;

	public AchievementList(GameObject parent, string prefabName = "gridList") : base(parent, 500, 140, prefabName)
	{
		// Sorting by child name keeps the rows in the order they were added, because
		// LayoutAchievementItem gives them zero-padded index names.
		_grid.sorted = true;
		SetLayoutFunc( LayoutAchievementItem );
	}

	private void LayoutAchievementItem(IAchievementDescription desc, GameObject item, out bool clickable) {
		// The row is not yet in _itemList while it is being laid out, so the first row is named
		// 00000 and the second 00001.
		item.name = string.Format("{0:00000}", _itemList.Count); 
		// achievement title
		UISysFontLabel tex = PlatformUI.AddSysLabel(item, desc.hidden ? "?????" : desc.title, 30, UIWidget.Pivot.Left);
		tex.transform.SetLocalPositionXY(-127, 26);
		tex.MaxWidthPixels = 380;
		tex.MaxHeightPixels = 30;

		// achievement description
        UISysFontLabel dtex = PlatformUI.AddSysLabel(item, desc.hidden ? string.Empty : desc.unachievedDescription, 25, UIWidget.Pivot.Left);
		dtex.transform.SetLocalPositionXY(-127, -25);
		dtex.MaxWidthPixels = 380;
		dtex.MaxHeightPixels = 60;
		dtex.gameObject.name = "description";
		dtex.color = new Color32(200, 200, 200, 255);
		
		// achievement icon number
		UILabel pcent = PlatformUI.AddLabel(item, string.Empty, 1.0f, UIWidget.Pivot.Center);
		pcent.depth = 11;
		pcent.transform.SetLocalPositionXY( -190, 0);
		pcent.gameObject.name = "percent";

		// achievement icon
		var icon = NGUITools.AddWidget<UIFilledSprite>(item);
		// A vertical fill lets Load show partial progress by lowering fillAmount; every row starts
		// with a full fill.
		icon.fillDirection = UIFilledSprite.FillDirection.Vertical;
		icon.atlas = PlatformUI.Instance.platformAtlas;
		icon.spriteName = "achievement_undefined";
		icon.transform.SetLocalPositionXY( -190, 0);
		icon.fillAmount = 1.0f;
		icon.gameObject.name = "icon";
		icon.MakePixelPerfect();
		
		// achievement icon background
		var iconBg = NGUITools.AddWidget<UISprite>(item);
		iconBg.atlas = PlatformUI.Instance.platformAtlas;
		iconBg.spriteName = "achievement_blank";
		iconBg.transform.SetLocalPositionXY( -190, 0);
		iconBg.gameObject.name = "iconBG";
		iconBg.MakePixelPerfect();
		// One below the icon's depth, so the background is drawn behind the icon.
		iconBg.depth = icon.depth-1;

		AddHorizontalSeparator(item);

		// Achievement rows are not clickable, so Add attaches no button to them.
		clickable = false;
	}
	
	/// <summary>
	/// Linear search over _itemList by description id; when no row matches, Find yields a default
	/// Entry whose model and view are null.
	/// </summary>
	private Entry this[string id]
	{
		get
		{
			return _itemList.Find( item => item.model.id == id );
		}
	}

	public void Load( System.Action<int> loadDone )
	{
		// The results arrive in this callback. The rows are restyled first, then the grid is laid
		// out again and scrolled to the top, and only then does loadDone receive the number of
		// completed achievements.
		Social.LoadAchievements( (achArray) => {
			int completedNumber = 0;
			this.achieveList = achArray;

			foreach( var ach in this.achieveList ){
				var entry = this[ach.id];
				var tfmObj = entry.view.transform;
				var desc = entry.model;

				if( ach.completed )
				{
					completedNumber++;

					var iconBg 	= tfmObj.Find("iconBG").GetComponent<UISprite>();
					iconBg.spriteName = "achievement_base";

					var icon 	= tfmObj.Find("icon").GetComponent<UIFilledSprite>();
					// Earned icons come from the user atlas, where the sprite name is the
					// achievement id.
					icon.atlas = PlatformUI.Instance.userAtlas;
					icon.spriteName = ach.id;
					icon.MakePixelPerfect();
					icon.color = Color.white;
					icon.fillAmount = 1.0f;
					icon.transform.SetLocalPositionZ(-1);

					// The percent label is hidden because the earned icon replaces the progress
					// display.
					tfmObj.Find("percent").gameObject.SetActiveRecursively(false);
					tfmObj.Find("description").GetComponent<UISysFontLabel>().text = desc.achievedDescription;
				}
				else if( ach.percentCompleted > 0)
				{
					// Achievements with zero progress keep the blank layout from
					// LayoutAchievementItem untouched.
					var icon 	= tfmObj.Find("icon").GetComponent<UIFilledSprite>();
					icon.color = new Color32( 245, 131, 35, 255 );
					icon.spriteName = "achievement_blank";

					var pcent 	= tfmObj.Find("percent").GetComponent<UILabel>();
					// percentCompleted runs from 0 to 100: 25 fills a quarter of the icon and
					// shows "25%".
					icon.fillAmount = (float)ach.percentCompleted / 100;
					// G7 keeps up to seven significant digits, so 25 prints as 25% and 33.333333
					// as 33.33333%.
					pcent.text = ( (float)ach.percentCompleted ).ToString("G7") + "%";
					pcent.color = new Color32( 245, 131, 35, 255 );
				}
			}

			UpdateGrid();
			SetToTop();

			// loadDone is optional, and its count includes only completed achievements, not partly
			// done ones.
			if( loadDone != null )
				loadDone(completedNumber);
		});
	}
}
