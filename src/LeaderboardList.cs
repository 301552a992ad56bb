/*
 * Builds a grid of leaderboard rows, each with a title label, a player-count label, an icon and an
 * arrow, and sends row clicks to OnLeaderboardOpen on the PlatformUI object. Each row shows a
 * loading title until a one-entry score load fills in its title and count. RefreshScoreCount
 * reloads the count for every row and finds each label by the "count" child name set during
 * layout.
 */
using System;
using PriveLio;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class LeaderboardList : GridContainer<ILeaderboard>
{
	public LeaderboardList(GameObject parent, string prefabName = "gridList")
		: base(parent, 500f, 120f, prefabName)
    {
        SetLayoutFunc(LayoutLeaderboardItem);
        _grid.sorted = true;
    }

    private void LayoutLeaderboardItem(ILeaderboard lb, GameObject item, out bool clickable)
    {
        // The name is the current item count padded to five digits, so the sorted grid keeps the
        // order rows were added: 00010 sorts after 00009, where plain 10 would sort before 9.
        item.name = string.Format("{0:00000}", _itemList.Count);

        UISysFontLabel tit = PlatformUI.AddSysLabel(item, Locale.GetString("loading"), 30, UIWidget.Pivot.Left);
        tit.gameObject.name = "title";
        tit.transform.SetLocalPositionXY(-130f, 30f);
        tit.MaxWidthPixels = 370;
        tit.MaxHeightPixels = 30;
        tit.MakePixelPerfect();

        UISysFontLabel total = PlatformUI.AddSysLabel(item, string.Empty, 25, UIWidget.Pivot.Left);
        total.gameObject.name = "count";
        total.color = new Color32(200, 200, 200, 255);
        total.transform.SetLocalPositionXY(-130f, -15f);
        total.MaxWidthPixels = 380;
        total.MaxHeightPixels = 30;
        total.MakePixelPerfect();

        UISprite userSprite = NGUITools.AddWidget<UISprite>(item);
        userSprite.atlas = PlatformUI.Instance.userAtlas;
        userSprite.spriteName = lb.id;
        userSprite.transform.localPosition = new Vector3(-200f, 0f, -1f);
        userSprite.gameObject.name = "icon";
        userSprite.MakePixelPerfect();

        UISprite rightArrow = NGUITools.AddWidget<UISprite>(item);
        rightArrow.atlas = PlatformUI.Instance.platformAtlas;
        rightArrow.spriteName = "btn_right";
        rightArrow.transform.localPosition = new Vector3(220f, 0f, 0f);
        rightArrow.gameObject.name = "right";
        rightArrow.MakePixelPerfect();

        // A one-entry range is enough to learn maxRange, the total score count shown below the
        // title.
        lb.range = new Range(1, 1);
        TaskManager.SerialLoadScore(lb, success =>
        {
            if (success)
            {
                tit.text = lb.title;
                total.text = string.Format(Locale.GetString("totalNplayers"), lb.maxRange);
            }
            else
            {
                // On failure the title is still shown, and the count reads zero.
                tit.text = lb.title;
                total.text = string.Format(Locale.GetString("totalNplayers"), 0);
            }
        });

        AddHorizontalSeparator(item);

        UIButtonMessage bm = item.AddComponent<UIButtonMessage>();
        bm.target = PlatformUI.Instance.gameObject;
        bm.functionName = "OnLeaderboardOpen";
        clickable = true;
    }

    public ILeaderboard this[string id]
    {
        get
        {
            // The id must match an existing row, because Find yields null when nothing matches.
            return _itemList.Find(item => item.model.id == id).model;
        }
    }

    public int GetIndexByID(string id)
    {
        // Returns -1 when no row has this id.
        return _itemList.FindIndex(item => item.model.id == id);
    }

    public void RefreshScoreCount()
    {
        _itemList.ForEach(entry =>
        {
            ILeaderboard lb = entry.model;
            UISysFontLabel total = entry.view.transform.Find("count").GetComponent<UISysFontLabel>();
            lb.range = new Range(1, 1);
            lb.timeScope = TimeScope.AllTime;
            // The callback ignores success, so a failed load still writes the current maxRange.
            lb.LoadScores(success =>
            {
                total.text = string.Format(Locale.GetString("totalNplayers"), lb.maxRange);
            });
        });
    }
}
