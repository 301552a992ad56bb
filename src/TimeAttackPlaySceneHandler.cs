/*
 * Runs a timed round in which the player solves randomly picked puzzles from the current
 * time-attack package until the clock runs out. OnEnterScene starts the timer and loads the first
 * level; Update counts down, draws the remaining time and calls GameOver once it passes zero. Each
 * clear reported by PuzzleCtrl bumps clearCount and loads another random level through a scale
 * tween, while puzzle data changes refresh the move, clear, flow and pipe readouts. GameOver
 * stores a new best count and opens a popup whose close message decides between going back and
 * playing again.
 */
using UnityEngine;

using Holoville.HOTween;

using Data;
using PriveLio.Store;

public class TimeAttackPlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    public tk2dTextMesh		textTime;
    public tk2dTextMesh		textFlows;
    public tk2dTextMesh		textMove;
    public tk2dTextMesh     textClear;
    public tk2dTextMesh		textPipe;
    public PuzzleCtrl		puzzleCtrl;

    /// <summary>
    /// Stops Update from ticking; set by GameOver and on leaving the scene, cleared by GameStart.
    /// </summary>
    bool		gameOver;
    [System.NonSerialized]
    public float		timeOverTick;
    [System.NonSerialized]
    public int          clearCount;

    #region IHandlerBase methods
    public void DoDataExchange()
    {
        
    }
    #endregion

    #region IGameScene methods
    public void OnEnterScene(GameObject lastScene)
    {
        Scene.ShowOverlay("TopMenu", true);
        
        GameStart();
        OnBtnNextLevel(this.gameObject);
    }
    
    public void OnLeaveScene()
    {
        gameOver = true;

        Scene.ShowOverlay("TopMenu", false);
    }
    #endregion

	void Awake()
	{
        puzzleCtrl.onChangedData += OnPuzzleChangedData;
        puzzleCtrl.onPuzzleClear += OnPuzzleClear;
	}

    void Update()
    {
        if (gameOver == true)
            return;

        // Remaining seconds; with no running round it is forced to 0 so the display reads
        // 00:00:00.
        float diff 		= timeOverTick - Time.time;
        if (timeOverTick == 0.0f)
            diff 		= 0.0f;
        int iDiff 		= (int)diff;
        // Hours, minutes and seconds from whole seconds, e.g. 3725 gives 01:02:05.
        string content	= string.Format("{0:D2}:{1:D2}:{2:D2}", iDiff / 3600, iDiff / 60 % 60, iDiff % 60);
        // Only a changed string is assigned and committed, so the mesh is not rebuilt every frame.
        if (textTime.text != content)
        {
            textTime.text	= content;
            textTime.Commit();
        }

        if (diff < 0 && timeOverTick != 0)
            GameOver();
    }

    void GameStart()
    {
        Package		package = DataContainer<Data.Root>.Data.currentTimeAttackPackage;
        Data.TimeAttack timeAttack = package.currentTimeAttack;

        gameOver 			= false;
        // One extra second makes the start show the full limit: with 60, diff begins just under
        // 61, truncates to 60 and reads 00:01:00.
        timeOverTick 		= Time.time + timeAttack.time + 1;   // compansate
        clearCount          = 0;            // clear count 

        Debug.Log("timeOverTick : " + timeOverTick + "    clearCount : " + clearCount);
    }

    void GameOver()
    {
        Package		package = DataContainer<Data.Root>.Data.currentTimeAttackPackage;
        Data.TimeAttack timeAttack = package.currentTimeAttack;

        gameOver 			= true;
        timeOverTick		= 0.0f;

        Debug.Log("End game Time Trial");

        // Stat save
        {
            // Handed to the popup through a static field before it is shown.
            TimeAttackPopupHandler.clearCount = clearCount;
            // A higher clear count, or any count when the stored one is 0, replaces the best and
            // is saved.
            if (timeAttack.record.count == 0 || clearCount > timeAttack.record.count)
            {
                timeAttack.record.count = clearCount;
                timeAttack.SaveContext();
            }

            // Closing the popup routes to OnCloseClearPopup, which reads the popup's close
            // message.
            Scene.ShowPopup("TimeAttackPopup", () => {
                OnCloseClearPopup();
            });
        }

    }

    void OnBtnPrev(GameObject obj)
    {
        Scene.Back(0.5f);
    }

    public void OnBtnNextLevel(GameObject obj)
    {
        Package		package 	= DataContainer<Data.Root>.Data.currentTimeAttackPackage;
        Data.Level	lastTable 	= DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        
        int			count 		= package.levelTables.levels.Length;
        if (count == 0)
            return;

        Data.Level		table = null;
        // Draws again until the level differs from the last one; with a single level the first
        // draw is accepted, so the loop cannot spin forever.
        while (true)
        {
            int index 	= Random.Range(0, count);
            table		= package.levelTables.levels[index];
            if (lastTable == null || table != lastTable || count == 1)
                break;
        }
        
        DataContainer<Data.Root>.Data.currentTimeAttackLevel = table;
        // 0.1 gives a 0.2 flip in total: 0.1 to collapse and 0.1 to expand.
        LoadLevel(table, 0.1f);
    }

    void OnMsgLoadLevel()
    {
        Data.Level		table = DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        if (table == null)
            return;

        LoadLevel(table);
    }
    
    public void LoadLevel(Data.Level table, float time = 0.0f)
    {
        // Zero time loads at once at full scale.
        if (time == 0.0f)
        {
            puzzleCtrl.transform.localScale = Vector3.one;
            LoadLevel();
        }
        else
        {
            Vector3 scale = Vector3.one;

            Vector3 hideScale 	= scale;		hideScale.x 	= 0;

            Sequence sequence 	= new Sequence(new SequenceParms());

            // The board shrinks to zero width, the level is swapped in OnComplete while it is
            // flat, then the second tween restores full scale.
            sequence.Append(HOTween.To(puzzleCtrl.transform, time, 
                new TweenParms().Prop("localScale", hideScale).OnComplete(LoadLevel)) );

            sequence.Append(HOTween.To(puzzleCtrl.transform, time, 
                new TweenParms().Prop("localScale", scale)) );

            sequence.Play();
        }
    }

    void LoadLevel()
    {
        // Reads the stored level instead of taking a parameter, since it also serves as the
        // tween's completion callback.
        Data.Level		table = DataContainer<Data.Root>.Data.currentTimeAttackLevel;

        puzzleCtrl.LoadLevel(table);

        Refresh();
    }

	void Refresh()
	{
        Data.Level		table = DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        if (table == null)
            return;

        // Moves
		{
            // Moves left before exceeding one move per flow, e.g. 5 flows and 3 moves gives x2,
            // while 6 moves gives -1 and shows -.
            int remainLimitMove 	= table.flows.Length - puzzleCtrl.moveCount;
            string content 	= remainLimitMove < 0 ? "-" : string.Format("x{0}", remainLimitMove);
            if (textMove.text != content)
            {
                textMove.text = content;
                textMove.Commit();
            }
		}

        // Clear Count
        {
            string content 	= string.Format("{0}", clearCount);
            if (textClear.text != content)
            {
                textClear.text = content;
                textClear.Commit();
            }
        }

        // Flows / Connect Count
        {
            int     flowConnectCount  = puzzleCtrl.CalcFlowConnectedCount();
            string  content 	= string.Format("{0}/{1}", flowConnectCount, table.flows.Length);
            if (textFlows.text != content)
            {
                textFlows.text	= content;
                textFlows.Commit();
            }
        }

        // Pipe Rate
		{
            // The percentage is truncated to a whole number before formatting.
            int		pipeRate	= (int)puzzleCtrl.CalcPipeRatePercent();
            string  content     = string.Format("{0}%", pipeRate);
			if (textPipe.text			!= content)
			{
				textPipe.text	= content;
				textPipe.Commit();
			}
		}
	}

    void OnPuzzleChangedData()
    {
        Refresh();
    }

    void OnPuzzleClear(Cell lastCell)
    {
        // Counted before loading the next level; the new total appears when that level's load
        // calls Refresh.
        clearCount++;
        OnBtnNextLevel(this.gameObject);
    }

    void OnCloseClearPopup()
    {
        // Set by the popup: BackScene leaves, Again resets the timer and count and picks a new
        // level, and any other value leaves the finished round on screen.
        string message = TimeAttackPopupHandler.closeMessage;
        if (message == "BackScene")
        {
            Scene.Back(0.5f);
        }
        else if (message == "Again")
        {
            GameStart();
            OnBtnNextLevel(this.gameObject);
        }
        else
        {
        }
    }	
}
