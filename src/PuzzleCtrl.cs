/*
 * Runs one grid puzzle in which the player drags coloured lines between pairs of holes. LoadLevel
 * builds the grid from pooled objects in a fixed order: edge lines, then cells, then holes, then
 * windmills, then dummy holes. Each step reads what the earlier steps filled into map, listCell
 * and listHole. Pointer events grow or shrink currentPath one cell at a time, hiding any other
 * flow the line crosses, and mouse-up commits the line to its start hole's path and cuts those
 * crossed flows. After each move the controller checks for a connection, a coin award and a full
 * clear. The hint runs the same down, drag and up steps from a coroutine while _lock blocks player
 * input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Data;

public class PuzzleCtrl : MonoBehaviour
{
    /// <summary>
    /// Receives the cell holding the coin and its 0-based order within a single award, so three
    /// coins on one path arrive as 0, 1, 2.
    /// </summary>
    public System.Action<Cell, int> onGetCoin = null;
    /// <summary>
    /// Receives the last cell of the finishing move, or null when the board is solved but under
    /// 100% filled.
    /// </summary>
    public System.Action<Cell> onPuzzleClear = null;
    public System.Action onChangedData = null;
    public System.Action onBrokenLine = null;
    public GameObject mBtnHint = null;
    /// <summary>
    /// Set while the hint coroutine draws a path; it blocks mouse handling and new hints until the
    /// coroutine finishes.
    /// </summary>
    private bool _lock = false;
    [System.NonSerialized]
    public int width;
    [System.NonSerialized]
    public int height;
    [System.NonSerialized]
    Data.Level table;
    /// <summary>
    /// Indexed [x, y] over width by height; every entry is filled by GenerateCell, and a later cell
    /// placed at the same point overwrites an earlier one.
    /// </summary>
    [System.NonSerialized]
    public Cell[,] map;

    public UnityEngine.Camera viewCamera;
    public GameObject parentItems;
    public tk2dSprite currentPoint;

    /// <summary>
    /// Pools for every piece the board uses; the Generate methods return old pieces by deactivating
    /// them and take new ones with nextFree instead of instantiating.
    /// </summary>
    [Serializable]
    public class Prefabs
    {
        public ObjectRecycler recycleCellNormal;
        public ObjectRecycler recycleCellBridge;
        public ObjectRecycler recycleCellBlock;
        public ObjectRecycler recycleCellBend;
        public ObjectRecycler recycleCellCross;
        public ObjectRecycler recycleHole;
        public ObjectRecycler recycleHoleDummy;
        public ObjectRecycler recycleWindMill;
        public ObjectRecycler recycleEdgeLine;

        /// <summary>
        /// Awake calls this once, so only these five pools get their Init call from here.
        /// </summary>
        public void Init()
        {
            recycleCellNormal.Init();
            recycleHole.Init();
            recycleHoleDummy.Init();
            recycleWindMill.Init();
            recycleEdgeLine.Init();
        }
    }

    public Prefabs prefabs = new Prefabs();

    // 코인나올 확률.
    public float coinRate = 0.02f;

    /// <summary>
    /// Pieces handed out for the current level, kept so the next LoadLevel can deactivate them
    /// before taking new ones.
    /// </summary>
    private List<GameObject> listEdgeLine = new List<GameObject>();
    private List<Cell> listCell = new List<Cell>();
    private List<FlowHole> listHole = new List<FlowHole>();
    private List<WindMill> listWindMill = new List<WindMill>();

    /// <summary>
    /// Scratch map reused by ProcessMouseDrag: first as a set of paths to reshow, then as the
    /// smallest cut index per crossed path.
    /// </summary>
    private Dictionary<PuzzleData.Path, int> pathIndexMap = new Dictionary<PuzzleData.Path, int>();
    /// <summary>
    /// The line being dragged; it is empty between gestures, so currentCell is null whenever no
    /// drag is active.
    /// </summary>
    private PuzzleData.Path currentPath = new PuzzleData.Path();

    private Cell currentCell { get { return currentPath.endCell; } }
    /// <summary>
    /// Cell of the hole the current drag belongs to, which is not always the cell first pressed;
    /// null outside a gesture.
    /// </summary>
    private Cell startCell = null;
    /// <summary>
    /// Start cell of the previous committed move, used so that redrawing the same flow, from either
    /// end, does not raise moveCount.
    /// </summary>
    private Cell prevStartCell = null;

    /// <summary>
    /// Incremented in ProcessMouseUp only when the move works on a different flow from the move
    /// before it.
    /// </summary>
    [System.NonSerialized]
    public int moveCount;

    public AudioClip clipClear;
    public AudioClip clipBroken;
    public AudioClip clipConfirm;
    /// <summary>
    /// Indexed by flow index modulo its length, so this array must not be empty when a flow
    /// connects.
    /// </summary>
    public AudioClip[] clipConfirms;

 
    /// <summary>
    /// The Generate calls must run in this order: holes look up cells in map, and windmills and
    /// dummy holes read the holes already attached to cells.
    /// </summary>
    public void LoadLevel(Data.Level table)
    {
        this.table = table;
        // Stored on the table for CalcPipeRatePercent, which divides the total path length by it.
        this.table.fillRate = Data.LevelExtentions.GetFillCount(table);

        // 커서 오브젝트 끄기
        currentPoint.gameObject.active = false;
        
        width = table.width;
        height = table.height;

        // set coordinate width & height
        Coordinate.width = width;
        Coordinate.height = height;

        // Fits any grid into the space of a 5-wide grid: width 5 gives scale 1, width 10 gives
        // 0.5; GetLocalPosition applies the inverse.
        parentItems.transform.localScale = Vector3.one * 5f / width;

        // reset ctrl variables
        prevStartCell = startCell = null;

        // generate game objects
        GenerateEdge();
        GenerateCell();
        GenerateHole();
        GenerateWindMill();
        GenerateDummyPoint();

        // reset score variables
        moveCount = 0;
    }

    private void OnEnable()
    {
        InputManager.onMouseDown += OnMouseDown;
        InputManager.onMouseDrag += OnMouseDrag;
        InputManager.onMouseUp += OnMouseUp;
    }

    private void OnDisable()
    {
        InputManager.onMouseDown -= OnMouseDown;
        InputManager.onMouseDrag -= OnMouseDrag;
        InputManager.onMouseUp -= OnMouseUp;
    }

    /// <summary>
    /// Pools are initialised here, before LoadLevel can take objects from them.
    /// </summary>
    void Awake()
    {
        prefabs.Init();
    }

    ////////////////////////////////////////////////////////

    // edge lines ////////////////////////////////////////////

    private void GenerateEdge()
    {
        // Old lines are only deactivated and left in the pool, so nextFree can hand them out
        // again.
        for (int i = 0; i < listEdgeLine.Count; i++)
        {
            listEdgeLine[i].SetActiveRecursively(false);
        }
        listEdgeLine.Clear();

        // vertical
        for (int x = 0; x <= width; x++)
        {
            // Builds width + 1 vertical lines at x - 0.5 so they sit on cell borders; a 5-wide
            // grid gets lines at -0.5, 0.5 … 4.5.
            var obj = prefabs.recycleEdgeLine.nextFree;

            Vector3 position = Coordinate.PuzzleToWorld(x - 0.5f, height / 2f - 0.5f);

            // Same 5/width factor that LoadLevel applies to parentItems, so the lines line up with
            // the scaled cells.
            position *= 5f / width;

            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = position + Vector3.forward;
            obj.transform.localEulerAngles = new Vector3(0, 0, 90);

            listEdgeLine.Add(obj);
        }

        // horizontal
        for (int y = 0; y <= height; y++)
        {
            var obj = prefabs.recycleEdgeLine.nextFree;

            Vector3 position = Coordinate.PuzzleToWorld(width / 2f - 0.5f, y - 0.5f);

            position *= 5f / width;

            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = position + Vector3.forward;
            obj.transform.localEulerAngles = new Vector3(0, 0, 0);

            listEdgeLine.Add(obj);
        }

        // Width must be at least 5 and width - 5 must be inside FlowColors; width 5 takes the
        // first colour.
        Color color = Data.Const.FlowColors[width - 5];
        // Dividing a Color halves alpha as well, so alpha is set back to fully opaque on the next
        // line.
        color /= 2f;
        color.a = 1f;
        for (int i = 0; i < listEdgeLine.Count; i++)
        {
            PlaneMeshObject planeMesh = listEdgeLine[i].GetComponent<PlaneMeshObject>();
            if (null == planeMesh) continue;
            planeMesh.color = color;
        }
    }
/// <summary>
/// Shared by every cell kind: initialises the component, rolls its coin, parents and places it, and
/// records it in listCell and map.
/// </summary>
private void _GenerateCell(GameObject obj, Point point)
        {
            Cell cell = obj.GetComponent<Cell>();
            cell.Init(this);

            // Random.Range(0, 100) is compared with coinRate as a percentage; with coinRate 0.02 a
            // roll below 2 gives a coin, about one cell in fifty.
            cell.coin = UnityEngine.Random.Range(0f, 100f) < coinRate * 100f ? true : false;

            listCell.Add(cell);

            cell.transform.parent = parentItems.transform;
            cell.SetData(width, height, point);

            cell.transform.localPosition = Coordinate.PuzzleToWorld(point);
            cell.transform.localScale = Vector3.one;

            map[point.x, point.y] = cell;
        }
    /// <summary>
    /// Special cells are placed first so the final loop can use a non-null map entry as "already
    /// occupied" and fill only the gaps with normal cells.
    /// </summary>
    private void GenerateCell()
    {
        // recycle
        for (int i = 0; i < listCell.Count; i++)
        {
            listCell[i].gameObject.SetActiveRecursively(false);
        }
        listCell.Clear();

        // A new array each load, so no cell from the previous level stays reachable through map.
        map = new Cell[width, height];


        // generate cell (special block first)
        var listPointBridge = Data.LevelExtentions.ToListPoint(table, table.bridge);
        for (int i = 0; i < listPointBridge.Count; i++)
        {
            var obj = prefabs.recycleCellBridge.nextFree;
            _GenerateCell(obj, listPointBridge[i]);
        }

        var listPointBlock = Data.LevelExtentions.ToListPoint(table, table.block);
        for (int i = 0; i < listPointBlock.Count; i++)
        {
            var obj = prefabs.recycleCellBlock.nextFree;
            _GenerateCell(obj, listPointBlock[i]);
        }

        var listPointBend = Data.LevelExtentions.ToListPoint(table, table.bend);
        for (int i = 0; i < listPointBend.Count; i++)
        {
            var obj = prefabs.recycleCellBend.nextFree;
            _GenerateCell(obj, listPointBend[i]);
        }

        var listPointCross = Data.LevelExtentions.ToListPoint(table, table.cross);
        for (int i = 0; i < listPointCross.Count; i++)
        {
            var obj = prefabs.recycleCellCross.nextFree;
            _GenerateCell(obj, listPointCross[i]);
        }

        // generate cell (normal last)
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Skips points already taken by a bridge, block, bend or cross cell.
                if (null != map[x, y]) continue;

                var obj = prefabs.recycleCellNormal.nextFree;
                _GenerateCell(obj, new Point(x, y));
            }
        }
    }

    /// <summary>
    /// Creates two holes per flow, start and end, in flow order, and attaches each to the
    /// listFlowHole of its cell.
    /// </summary>
    private void GenerateHole()
    {
        // recycle
        for (int i = 0; i < listHole.Count; i++)
        {
            listHole[i].gameObject.SetActiveRecursively(false);
        }
        listHole.Clear();

        // Two entries per flow, start then end, so entries 2i and 2i + 1 belong to flow i.
        List<Point> listPointPair = new List<Point>();
        foreach (byte[] flow in table.flows)
        {
            Point start, end;
            Data.LevelExtentions.GetPairPoints(table, flow,
                out start, out end);

            listPointPair.Add(start);
            listPointPair.Add(end);
        }

        // Alternates between null and the first hole of the pair still waiting for its partner.
        FlowHole prevHole = null;
        for (int i = 0; i < listPointPair.Count; i++)
        {
            var p = listPointPair[i];
            var cell = this.map[p.x, p.y];

            var obj = prefabs.recycleHole.nextFree;
            FlowHole hole = obj.GetComponent<FlowHole>();
            hole.Init();
            listHole.Add(hole);

            hole.transform.parent = parentItems.transform;

            cell.listFlowHole.Add(hole);

            // Integer division maps entries to flows: i = 0 and 1 give flow 0, i = 2 and 3 give
            // flow 1.
            int flowIndex = i / 2;
            hole.SetData(cell, flowIndex, prevHole, 0);
            hole.SetLabel(flowIndex, DataContainer<Data.Root>.Data.options.record.label);
            prevHole = null == prevHole ? hole : null;			// set null when the pair is complete.
        }
    }

    /// <summary>
    /// One windmill for each multi-hole cell, reusing the recycle pattern of the other Generate
    /// methods.
    /// </summary>
    private void GenerateWindMill()
    {
        // recycle
        for (int i = 0; i < listWindMill.Count; i++)
        {
            listWindMill[i].gameObject.SetActiveRecursively(false);
        }
        listWindMill.Clear();

        for (int i = 0; i < listCell.Count; i++)
        {
            var cell = listCell[i];
            if (false == cell.isMultiHole) continue;

            var obj = prefabs.recycleWindMill.nextFree;
            WindMill mill = obj.GetComponent<WindMill>();
            mill.Init();
            listWindMill.Add(mill);

            mill.transform.parent = parentItems.transform;

            // Three units along -z, which places the windmill in front of the cell, on the side
            // toward the camera.
            mill.transform.position = cell.transform.position + Vector3.back * 3;

            if (cell.isMultiHole)
            {
                mill.transform.localScale = Vector3.one * 1.2f;
                mill.SetData(cell);
            }
            else if (cell.flowHole.pairHole.cell.isMultiHole)
            {
                mill.transform.localScale = Vector3.one * 0.3f;
                mill.SetData(cell.flowHole.pairHole.cell);
            }
        }
    }

    private void GenerateDummyPoint()
    {
        // Dummy holes are appended to listHole after all pair holes, so index-based pair lookups
        // stay within the first 2 × flow-count entries.

        int dummyIndex = 0;
        for (int i = 0; i < listCell.Count; i++)
        {
            var cell = listCell[i];
            if (false == cell.isMultiHole) continue;

            var obj = prefabs.recycleHoleDummy.nextFree;
            FlowHole hole = obj.GetComponent<FlowHole>();
            hole.Init();
            listHole.Add(hole);

            hole.transform.parent = parentItems.transform;

            // Dummies take the last palette colour. dummyIndex numbers them 1, 2, … in cell order.
            int flowIndex = Data.Const.FlowColors.Length - 1;
            dummyIndex++;
            hole.SetData(cell, flowIndex, null, dummyIndex);

            // Collected before the dummy is inserted, so the labels list only the flows whose ends
            // share this cell.
            List<int> labels = new List<int>();
            foreach (var flowHole in cell.listFlowHole)
            {
                labels.Add(flowHole.pairHole.flowIndex);
            }
            // Index 0 puts the dummy ahead of the cell's pair holes in its own listFlowHole.
            cell.listFlowHole.Insert(0, hole);
            hole.SetLabel(labels, DataContainer<Data.Root>.Data.options.record.label);

            hole.name = "hole_dummy_" + cell.name;
        }
    }

    // refresh ////////////////////////////////////////////

    public void RefreshAll()
    {
        // First clears every cell's path sprites, background and centre circle, so the paths drawn
        // below are the only visible state.
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                var cell = map[x, y];
                if (null == cell) continue;

                // reset background
                if (null != cell.pathSprites)
                {
                    foreach (var pathSprite in cell.pathSprites)
                    {
                        pathSprite.renderer.enabled = false;
                    }
                }
                if (null != cell.bg)
                {
                    cell.bg.renderer.enabled = false;
                }

                // reset center circle
                if (null != cell.centerCircle)
                {
                    cell.centerCircle.renderer.enabled = false;
                }
            }
        }

        // The dragged line is drawn before the stored paths, so Refresh can hide stored paths
        // where they overlap it.
        if (null != startCell)
        {
            Refresh(currentPath, startCell.flowHole);
        }

        // Includes dummy holes as well as pair holes.
        foreach (var flowHole in listHole)
        {
            Refresh(flowHole.path, flowHole);
        }
    }

    /// <summary>
    /// Draws a path by giving each cell its link to the previous cell and the previous cell its
    /// link forward; for A, B, C the calls are A(null), B(A), A(B), C(B), B(C).
    /// </summary>
    private void Refresh(PuzzleData.Path path, FlowHole flowHole)
    {
        bool showPath = true;
        // A stored path shows its background, unlike the line currently being dragged.
        bool showBg = path != currentPath;
        // Once showPath turns false it stays false, so a stored path stops showing from the first
        // normal cell it shares with the dragged line to its end.
        Cell prevCell = null;
        foreach (var iter in path)
        {
            // still not connected case
            if (showPath) if (path != currentPath)
                {
                    // Only normal, non-multi-hole cells hide the path; bridges, crosses and other
                    // special cells let two lines share a cell.
                    if (currentPath.IndexOf(iter) >= 0)
                    {
                        if (!iter.isMultiHole && iter.type == Cell.eType.NORMAL)
                            showPath = false;
                    }
                }

            iter.SetRenderInfo(prevCell, flowHole, showPath, showBg);
            if (null != prevCell)
            {
                prevCell.SetRenderInfo(iter, flowHole, showPath, showBg);
            }

            prevCell = iter;
        }
    }

    /// <summary>
    /// Ignores presses while the camera is off, a hint is running, or Scene.IsCurtain reports true.
    /// </summary>
    private void OnMouseDown(Vector3 mousePosition)
    {
        if (false == viewCamera.enabled)
            return;
        if (_lock) return;
        if (Scene.IsCurtain()) return;
        Vector3 localPosition = GetLocalPosition(mousePosition);

        var cell = GetCell(localPosition);

        if (null != cell)
        {
            // A press on a cell with no hole and no existing path starts nothing, and the cursor
            // stays hidden.
            if (false == ProcessMouseDown(cell)) return;

            // using cursor
            currentPoint.gameObject.active = true;
            // The cursor takes the flow's colour at 30% opacity and is set at z = -10.
            Color c = startCell.flowHole.color; c.a = 0.3f;
            currentPoint.color = c;
            Vector3 p = viewCamera.ScreenToWorldPoint(mousePosition);
            p.z = -10;
            currentPoint.transform.position = p;
        }
    }

    /// <summary>
    /// Moves the cursor with the pointer and then advances the line toward the cell under it.
    /// </summary>
    private void OnMouseDrag(Vector3 mousePosition)
    {
        if (_lock) return;
        if (false == viewCamera.enabled) return;
        if (null == currentCell)
            return;

        if (Scene.IsCurtain()) return;
        // translate current point into world point
        Vector3 p = viewCamera.ScreenToWorldPoint(mousePosition);
        p.z = -10;
        currentPoint.transform.position = p;

        Vector3 localPosition = GetLocalPosition(mousePosition);

        var cell = GetCell(localPosition);
        if (null == cell || null == currentCell) return;


        // At most 10 single-cell steps per drag event, so a fast drag still crosses the gap cell
        // by cell and the loop stays bounded when a step is refused.
        int countLoopMax = 10;
        while (--countLoopMax >= 0)
        {
            Cell newCell = cell;
            if (cell == currentCell) break;

            // Chooses the next neighbour along the axis where the pointer is farthest from the
            // line's end; an offset of (0.3, 2) steps to y + 1.
            var diff = p - currentCell.transform.position;
            if ((diff.x == 0 && Mathf.Abs(diff.y) == 1) || (diff.y == 0 && Mathf.Abs(diff.x) == 1))
            {
                newCell = cell;
            }
            else if (diff.y > 0 && Mathf.Abs(diff.x) < diff.y)
            {
                newCell = map[currentCell.x, currentCell.y + 1];
            }
            else if (diff.y < 0 && Mathf.Abs(diff.x) < -diff.y)
            {
                newCell = map[currentCell.x, currentCell.y - 1];
            }
            else if (diff.x > 0 && Mathf.Abs(diff.y) < diff.x)
            {
                newCell = map[currentCell.x + 1, currentCell.y];
            }
            else
            {
                newCell = map[currentCell.x - 1, currentCell.y];
            }

            // Each accepted step changes currentCell, so the next iteration measures from the new
            // end; a refused step ends the loop.
            if (false == ProcessMouseDrag(newCell)) break;
        }
    }

    /// <summary>
    /// All work happens in ProcessMouseUp, which does nothing when no drag is in progress.
    /// </summary>
    private void OnMouseUp(Vector3 mousePosition)
    {
        if (_lock) return;
        if (false == viewCamera.enabled) return;
        if (Scene.IsCurtain()) return;
        // disable current point
        ProcessMouseUp();
    }

    // process event	////////////////////////////////////////////

    private bool ProcessMouseDown(Cell cell)
    {
        // Cleared first so a failed press leaves no gesture behind.
        startCell = null;
        currentPath.Clear();

        // flowHole
        var flowHole = null != cell.flowHole ? cell.flowHole : cell.startHole;
        // A hole cell starts from its own hole; a cell that is only on a path continues that
        // path's hole through startHole.
        if (null == flowHole) return false;

        // Pressing either end of a flow discards whatever was drawn from the other end.
        FlowHole pairFlowHole = flowHole.pairHole;
        if (null != pairFlowHole)
        {
            pairFlowHole.path.InvalidateBackground(false, 0);
            pairFlowHole.path.InvalidatePath(false, 0);
            pairFlowHole.path.Trim(0, pairFlowHole);
        }

        if (flowHole.path.Count > 0)
        {
            flowHole.path.InvalidateBackground(false, 0);
            flowHole.path.InvalidatePath(false, 0);


            // The pressed cell must lie on the hole's current path, otherwise the press is
            // rejected after the path has been hidden.
            int index = flowHole.path.IndexOf(cell);
            if (index < 0) return false;

            // cut off
            flowHole.path.Trim(index, flowHole);

            // The part of the old path before the pressed cell becomes the start of the new drag;
            // the stored path is then emptied and refilled only on mouse-up.
            currentPath.AddRange(flowHole.path);

            flowHole.path.Trim(0, flowHole);
        }

        // The hole's own cell, so a press in the middle of a line still belongs to the hole where
        // it starts.
        startCell = flowHole.cell;
        currentPath.Add(cell);

        // refresh
        currentPath.InvalidatePath(true, 0);
        return true;
    }

    /// <summary>
    /// Returns false to stop the drag loop; true after the cell has been added and overlapped paths
    /// updated.
    /// </summary>
    private bool ProcessMouseDrag(Cell cell)
    {
        // The line may not enter the endpoint of another flow, only its own start or its pair.
        if (null != cell.flowHole && startCell != cell
            && false == cell.IsPair(startCell))
            return false;

        if (null == currentCell)
            return false;


        // A cell already in the line means stepping back; a new cell must pass the special-cell
        // movement rules.
        int index = currentPath.IndexOf(cell);
        if (index < 0 && false == IsMoveableNextCell(cell))
            return false;


        // On stepping back, the paths that ran under the removed part are shown again in full, and
        // the line is cut back to the revisited cell.
        if (index >= 0)
        {
            currentPath.InvalidatePath(show: false, index: index);
            pathIndexMap.Clear();
            for (int i = index; i < currentPath.Count; i++)
            {
                var iterCell = currentPath[i];
                foreach (var flowHole in iterCell.listStartHole)
                {
                    if (pathIndexMap.ContainsKey(flowHole.path))
                    {
                        continue;
                    }
                    pathIndexMap.Add(flowHole.path, 0);
                }
            }

            foreach (var iter in pathIndexMap)
            {
                iter.Key.InvalidatePath(show: true, index: 0);
            }
            // The revisited cell is added again just below, so it becomes the new end of the line.
            currentPath.Trim(index, null);
        }
        else if (null != currentCell && null != startCell
            && null != currentCell.flowHole && startCell.IsPair(currentCell))
        {
            // Once the line has reached its pair hole it cannot be extended past it.
            return false;
        }

        currentPath.Add(cell);

        // Walks the line from end to start and records, for each other path it crosses, the
        // smallest cut index, so each path is hidden from its earliest crossing on.
        pathIndexMap.Clear();
        for (int i = currentPath.Count - 1; i >= 0; i--)
        {
            var iterCell = currentPath[i];
            var iterPrevCell = i <= 0 ? null : currentPath[i - 1];

            // Multi-hole cells never cut other paths, matching DoCutOff.
            if (iterCell.isMultiHole) continue;

            foreach (var flowHole in iterCell.listStartHole)
            {
                int iterIndex = flowHole.path.GetCutIndex(iterCell, iterPrevCell);
                if (iterIndex < 0) continue;

                if (pathIndexMap.ContainsKey(flowHole.path))
                {
                    // stop
                    if (pathIndexMap[flowHole.path] > iterIndex)
                    {
                        pathIndexMap[flowHole.path] = iterIndex;
                    }
                    continue;
                }
                pathIndexMap.Add(flowHole.path, iterIndex);
            }
        }

        // Hiding is visual only here; the crossed paths are actually trimmed in DoCutOff on
        // mouse-up.
        foreach (var iter in pathIndexMap)
        {
            iter.Key.InvalidatePath(show: false, index: iter.Value);
        }

        currentPath.InvalidatePath(true, 0);
        return true;
    }

    /// <summary>
    /// Commits the drag: cuts crossed flows, stores the line in the start hole's path, then raises
    /// sound, coin, move, change and clear events in that order.
    /// </summary>
    private void ProcessMouseUp()
    {
        if (null == currentCell)
            return;

        if (null == startCell)
            return;

        // Reversal can swap startCell, so it runs before the path is stored under
        // startCell.flowHole.
        if (ProcessReverseCurrentPath())
        {
            currentPath.InvalidatePath(true, 0);
        }

        bool isBroken = false;
        // Walks the line backwards, passing each cell's predecessor so GetCutIndex can tell how
        // the line enters that cell.
        for (int i = currentPath.Count - 1; i >= 0; i--)
        {
            var cell = currentPath[i];
            var prevCell = i <= 0 ? null : currentPath[i - 1];
            DoCutOff(cell, prevCell, ref isBroken);
        }


        // set final path and data
        startCell.flowHole.path.AddRange(currentPath);
        // Marks every cell of the stored path with its owner, which ProcessMouseDown reads when a
        // path cell is pressed.
        foreach (var cell in startCell.flowHole.path)
        {
            cell.startHole = startCell.flowHole;
        }

        startCell.flowHole.path.InvalidateBackground(true, 0);

        // A connection takes priority, so connecting a flow while breaking another plays only the
        // confirm clip.
        if (startCell.IsConnected(currentCell))
        {
            ProcessCoin(startCell, currentCell);

            // Example: with three confirm clips, flow 4 plays clip 1.
            audio.PlayOneShot(clipConfirms[startCell.flowHole.flowIndex % clipConfirms.Length]);
        }
        else if (isBroken)
        {
            audio.PlayOneShot(clipBroken);
            if (null != onBrokenLine)
            {
                onBrokenLine();
            }
        }

        // && binds tighter than ||: a move counts when there was no previous move, or when it
        // starts at neither the previous start nor that start's pair.
        if (null == prevStartCell
            || prevStartCell != startCell
            && false == prevStartCell.IsPair(startCell))
        {
            ++moveCount;
        }

        prevStartCell = startCell;

        if (null != onChangedData)
        {
            onChangedData();
        }

        // Runs after the stored path is complete, so the connection count includes this move.
        ProcessClear(currentCell);

        currentPath.Clear();
        startCell = null;

        // disable cursor
        currentPoint.gameObject.active = false;
    }

    /// <summary>
    /// Cuts at most one other path per cell, the first in listStartHole that the cell actually
    /// splits, and sets isBroken when that flow was connected before the cut.
    /// </summary>
    private void DoCutOff(Cell cell, Cell prevCell, ref bool isBroken)
    {
        if (cell.isMultiHole) return;

        foreach (var flowHole in cell.listStartHole)
        {
            int index = flowHole.path.GetCutIndex(cell, prevCell);
            if (index < 0) continue;


            // Read before trimming, since the trim removes the connection being tested.
            bool connected = flowHole.IsConnected(flowHole.pairHole);
            flowHole.path.InvalidateBackground(false, index);

            flowHole.path.Trim(index, flowHole);

            isBroken |= connected;
            break;
        }
    }


    // interior methods ////////////////////////////////////////////

    private bool IsMoveableNextCell(Cell cell)
    {
        // Block cells can never be entered; other rules apply only when the line's end is a
        // special cell with a cell before it.
        if (cell.type == Cell.eType.BLOCK) return false;

        if (currentPath.Count >= 2
            && currentCell.type != Cell.eType.NORMAL)
        {
            var prevCell = currentPath[currentPath.Count - 2];

            // A cross cell may be left in any direction.
            if (currentCell.type == Cell.eType.CROSS)
            {
                return true;
            }

            // Prev, current and next on one row or column means going straight, which only a
            // bridge allows; any turn needs a bend. Example: (2,3) to bridge (3,3) to (4,3)
            // passes, while turning to (3,4) is refused.
            if ((prevCell.x == currentCell.x && currentCell.x == cell.x)
                || (prevCell.y == currentCell.y && currentCell.y == cell.y))
            {
                if (currentCell.type != Cell.eType.BRIDGE) return false;
            }
            else
            {
                if (currentCell.type != Cell.eType.BEND) return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Undoes the 5/width scale from LoadLevel: with width 10, a world offset of 2.5 becomes local
    /// 5.
    /// </summary>
    public Vector3 GetLocalPosition(Vector3 inputPosition)
    {
        return (viewCamera.ScreenToWorldPoint(inputPosition) - parentItems.transform.position) * width / 5;
    }

    public Cell GetCell(Vector3 localPosition)
    {
        Cell cell = null;
        Point point = Coordinate.WorldToPuzzle(localPosition);

        // Points outside the board give null, using the size stored in Coordinate by LoadLevel.
        if (Coordinate.Contains(point))
        {
            cell = map[point.x, point.y];
        }

        return cell;
    }

    /// <summary>
    /// A line started on a multi-hole cell and ending on its pair is turned around so it is stored
    /// from the other end, and startCell moves to that end.
    /// </summary>
    private bool ProcessReverseCurrentPath()
    {
        var cell = currentCell;
        if (null == cell)
            return false;

        if (startCell.isMultiHole
            && null != cell.flowHole && cell.IsPair(startCell))
        {
            currentPath.Reverse();
            startCell = cell;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Order matters: the same points in a different order compare unequal.
    /// </summary>
    private bool IsEqual(List<Point> list1, List<Point> list2)
    {
        if (list1.Count != list2.Count) return false;

        for (int i = 0; i < list1.Count; i++)
        {
            if (list1[i] != list2[i]) return false;
        }

        return true;
    }

    /// <summary>
    /// Awards coins only when the path just connected matches the level's stored solution for that
    /// flow.
    /// </summary>
    private void ProcessCoin(Cell startCell, Cell lastCell)
    {
        if (onGetCoin == null || coinRate <= 0) return;
        if (null == startCell.flowHole || null == lastCell.listFlowHole) return;
        if (false == lastCell.IsPair(startCell)) return;

        // Looks up the solution flow with these two endpoints; no such flow means no coins.
        byte[] flow = table.GetFlow(startCell.point, lastCell.point);
        if (flow == null) return;

        List<Point> listPair = table.ToListPoint(flow);
        if (listPair.Count <= 0) return;

        var pathPoint = startCell.flowHole.path.ToListPoint();
        // Puts the drawn path in the same direction as the solution before comparing.
        if (startCell.point != listPair[0])
            pathPoint.Reverse();

        // The drawn path is reduced to the same point form as the stored flow so the two lists can
        // be compared directly.
        var listCompress = table.Compress(pathPoint);
        if (IsEqual(listPair, listCompress))
        {
            int count = 0;
            foreach (var point in pathPoint)
            {
                var cell = map[point.x, point.y];
                // Hole cells never give coins, and a collected coin is cleared so it cannot be
                // awarded twice.
                if (cell.coin && null == cell.flowHole)
                {
                    onGetCoin(cell, count);
                    cell.coin = false;
                    count++;
                }
            }
        }
    }

    /// <summary>
    /// Reports a clear once every flow is connected; a board that is not fully filled still clears
    /// but passes null instead of the last cell.
    /// </summary>
    private void ProcessClear(Cell lastCell)
    {
        int connectedCount = CalcFlowConnectedCount();

        if (connectedCount == table.flows.Length)
        {
            float pipeRate = CalcPipeRatePercent();

            Debug.Log("pipeRate : " + pipeRate);

            // Example: 20 path cells on a fill count of 25 gives 80, so the listener gets null.
            if (pipeRate < 100)
            {
                lastCell = null;
            }

            if (onPuzzleClear != null) onPuzzleClear(lastCell);

            audio.PlayOneShot(clipClear,0.2f);
        }
    }
    /// <summary>
    /// Write-only: true tints every solution cell with its flow colour at 25% opacity, false hides
    /// those backgrounds; the colours are recomputed either way.
    /// </summary>
    public bool solution
    {
        set
        {
            if (table == null) return;
            // Black marks a cell that no flow has painted yet.
            foreach (var cell in listCell) cell.color = Color.black;
            for (int i = 0; i < table.flows.Length; i++)
            {
                byte[] flow = table.flows[i];
                Color flowColor = Data.Const.FlowColors[i];
                List<Point> listPair = table.DeCompress(flow);
                foreach (var pair in listPair)
                {
                    Cell cell = map[pair.x, pair.y];
                    // A cell used by two flows gets the average of both colours; this only
                    // compiles because Cell.color is a field that can be changed in place.
                    if (cell.color == Color.black)
                        cell.color = flowColor;
                    else
                    {
                        cell.color.r = (cell.color.r + flowColor.r) / 2;
                        cell.color.g = (cell.color.g + flowColor.g) / 2;
                        cell.color.b = (cell.color.b + flowColor.b) / 2;
                    }
                    cell.color.a = .25f;
                    cell.bg.renderer.enabled = value;
                    if (value) cell.bg.color = cell.color;
                }
            }
        }
    }

    /// <summary>
    /// Chooses the unconnected flow with the longest solution and animates it; returns false while
    /// locked or when every flow is connected.
    /// </summary>
    public bool ProcessHint()
    {
        if (_lock) return false;

        List<Point> listPoint = null;
        int max = 0;

        foreach (var flow in table.flows)
        {
            var listPair = table.ToListPoint(flow);
            Point start = listPair[0];
            Point end = listPair[listPair.Count - 1];
            Cell cell1 = map[start.x, start.y];
            Cell cell2 = map[end.x, end.y];

            if (cell1.IsConnected(cell2)) continue;

            // Uses the strict <, so among flows of equal length the first in table order is kept.
            int length = this.PathLength(listPair);
            if (listPoint == null || max < length)
            {
                listPoint = listPair;
                max = length;
            }
        }

        if (listPoint != null)
        {
            StartCoroutine(CoLinkFlowPath(listPoint));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sum of Manhattan distances between consecutive points; (0,0), (0,3), (2,3) gives 3 + 2 = 5,
    /// and fewer than two points give 0.
    /// </summary>
    private int PathLength(List<Point> listPoint)
    {
        int sum = 0;

        if (listPoint.Count > 0)
        {
            Point start = listPoint[0];
            for (int i = 1; i < listPoint.Count; ++i)
            {
                Point end = listPoint[i];
                // Each leg counts x and y steps separately, matching the one-axis-at-a-time moves
                // in CoLinkFlowPath.
                sum += Mathf.Abs(end.x - start.x) + Mathf.Abs(end.y - start.y);

                start = end;
            }
        }
        return sum;
    }

    /// <summary>
    /// Replays a solution as if the player drew it: down on the first point, single-cell drags to
    /// each later point, then mouse-up.
    /// </summary>
    IEnumerator CoLinkFlowPath(List<Point> listPoint)
    {
        // Held for the whole animation so player input and further hints are ignored.
        _lock = true;

        if (listPoint.Count > 0)
        {
            Point startPoint = listPoint[0];
            Point endPoint = startPoint;

            // count is the number of cells (steps plus the start), so the whole animation takes
            // about 0.5 seconds; 5 steps give 6 and waits of about 0.083 s.
            int count = 1;
            for (int i = 1; i < listPoint.Count; ++i)
            {
                endPoint = listPoint[i];
                count += Mathf.Abs(listPoint[i - 1].x - endPoint.x) + Mathf.Abs(listPoint[i - 1].y - endPoint.y);
            }

            float waitTime = 0.5f;
            WaitForSeconds wait = new WaitForSeconds(waitTime / count);

            // Called directly rather than through OnMouseDown, so the cursor is not shown during a
            // hint.
            ProcessMouseDown(map[startPoint.x, startPoint.y]);
            for (int i = 1; i < listPoint.Count; ++i)
            {
                endPoint = listPoint[i];
                while (startPoint != endPoint)
                {
                    // Moves along x before y, one cell per step, from the current point toward the
                    // next point in the list.
                    if (startPoint.X < endPoint.X)
                        ++startPoint.X;
                    else if (startPoint.X > endPoint.X)
                        --startPoint.X;
                    else if (startPoint.Y < endPoint.Y)
                        ++startPoint.Y;
                    else if (startPoint.Y > endPoint.Y)
                        --startPoint.Y;

                    // A refused step ends only this leg; the next leg continues from wherever
                    // startPoint stopped.
                    if (!ProcessMouseDrag(map[startPoint.x, startPoint.y]))
                        break;
					
                    yield return wait;
                }
            }
            // Commits the animated line, with the same cut-off, coin, move count and clear
            // handling as a real release.
            ProcessMouseUp();
        }

        _lock = false;
    }

    /// <summary>
    /// Total path length over all holes, dummies included, as a percentage of the level's fill
    /// count.
    /// </summary>
    public float CalcPipeRatePercent()
    {
        int pipe = 0;
        // Example: path lengths summing to 20 with a fill of 25 give 80.
        foreach (var hole in listHole) pipe += hole.path.Count;
        int fill = (int)table.fillRate;
		Debug.Log ("CalcPipeRatePercent " + pipe + "   " + fill);
        // A fill count of 0 divides a float by zero, giving infinity or NaN instead of an
        // exception.
        return (pipe * 100f) / fill;
    }

    /// <summary>
    /// Counts flows whose two end holes are connected, with the holes of flow i at listHole[2i] and
    /// [2i + 1].
    /// </summary>
    public int CalcFlowConnectedCount()
    {
        int connectedCount = 0;

        for (int i = 0; i < table.flows.Length; ++i)
        {
            var cell1 = listHole[i*2].cell;
            var cell2 = listHole[i*2+1].cell;

            if (cell1.IsConnected(cell2))
                ++connectedCount;
        }

        return connectedCount;
    }

    /// <summary>
    /// Same test ProcessClear uses, without the fill percentage.
    /// </summary>
    public bool IsComplete()
    {
        if (table.flows.Length == CalcFlowConnectedCount())
            return true;
        else
            return false;
    }
	
	/// <summary>
	/// Calls OnEnable directly on the hint button's AnimationController, and only while that
	/// component is enabled.
	/// </summary>
	public void onDanceHint() {
		if(this.mBtnHint.GetComponent<AnimationController>().enabled) {
			this.mBtnHint.GetComponent<AnimationController>().OnEnable();
		}
	}

} 
