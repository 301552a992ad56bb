/*
 * Shows one time-attack entry as a title and a best clear count, tinting both texts yellow while
 * its button is held and white on release. SetData binds an entry and fills the title once, and
 * Refresh rewrites the record text from that entry.
 */
using UnityEngine;
using Data;
using PriveLio.Store;

public class TimeAttackRecordCtrl : MonoBehaviour
{
    public tk2dButton btn;
    public tk2dTextMesh textTitle;
    public tk2dTextMesh textRecord;

    [System.NonSerialized]
    public Data.TimeAttack timeAttack;

    #region MonoBehaviour methods
    void Awake()
    {
        btn.ButtonDownEvent += OnMsgButtonDown;
        btn.ButtonUpEvent += OnMsgButtonUp;
    }

    void OnMsgButtonDown(tk2dButton button)
    {
        textTitle.color = Color.yellow;
        textTitle.Commit();
        
        textRecord.color = Color.yellow;
        textRecord.Commit();
    }

    void OnMsgButtonUp(tk2dButton button)
    {
        textTitle.color = Color.white;
        textTitle.Commit();

        textRecord.color = Color.white;
        textRecord.Commit();
    }

    void Start()
    {
    }
    #endregion

    void OnChangeRecord(Data.TimeAttack record)
    {
        // Ignores notices about other entries.
        if (this.timeAttack != record)
            return;

        Refresh();
    }

    void Update()
    {
    }

    public void SetData(Data.TimeAttack timeAttack)
    {
        this.timeAttack = timeAttack;

        textTitle.text = timeAttack.title;
        textTitle.Commit();

        Refresh();
    }

    void Refresh()
    {
        // Nothing is drawn until SetData has supplied an entry.
        if (timeAttack == null)
            return;

        int count = timeAttack.record.count;

        string content 	= string.Empty;
        // Zero or more shows e.g. 3 clear; a negative count shows -.
        if (count >= 0)
        {
            content = string.Format("{0} clear", count);
        }
        else
        {
            content = "-";
        }
        
        if (textRecord.text != content)
        {
            textRecord.text				= content;
            textRecord.Commit();
        }
    }
}
