/*
 * Plans a character's next grid step in two coroutine phases. MakeBlockMap raycasts down onto a
 * 7-column grid around the character to mark passable cells, find the character's own cell and
 * choose a goal by PathMode. FindShortPath then runs an A* search over four neighbours with a
 * Manhattan estimate. Both phases share blocks, myX/myZ, goalX/goalZ and the open and closed
 * lists, so the map must be built before the search. MakePath starts a run and refuses others
 * until the receiver's OnPathfindComplete fires. NextDirection then turns the first path cell into
 * a drag direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Talmeria;
using Talmeria.Up;


namespace Talmeria.Pizza
{
    public class Pathfinder : UpBehaviour
    {
        public enum PathMode
        {
            AUTOPLAY = 0,
            HOMELESS_JUMP,
            HOMELESS_WALK,
            HOMELESS_COMEBACK,
            HOMELESS_ESCAPE,
            HOMELESS_RUNAWAY_FROM_GANG,
            HOMELESS_RUNAWAY_FROM_GANG_REVERSE,
        }

        /// <summary>
        /// Grid shape: width_ columns and front_ + back_ rows. startX_ = -3 places the seven
        /// columns at world columns -3..3, and startZ_ sets the row offset used for convZ.
        /// </summary>
        private const int width_ = 7;
        private const int front_ = 4;
        private const int back_ = 2;
        private const int startX_ = -3;
        private const int startZ_ = -2;

        /// <summary>
        /// Cost of one step. Both the travelled cost and the estimate are multiples of it.
        /// </summary>
        private const int COST_STRAIGHT = 10;

        public PathMode CurPathMode;
        /// <summary>
        /// Set for the whole of _MakePath and cleared just before the callback. MakePath refuses to
        /// start while it is set.
        /// </summary>
        public bool isMaking = false;
        /// <summary>
        /// Raised by RemakePath and consumed by whichever phase reaches its next yield check first.
        /// </summary>
        private bool isRemake = false;
        private bool nextIsRiver = false;

        private CharBase curChar;

        /// <summary>
        /// Indexed [x][z]: x is a column from 0 to width - 1, and z is a row from 0 (rearmost) to
        /// front + back - 1.
        /// </summary>
        private BlockPathInfo[][] blocks;

        /// <summary>
        /// Grid indices of the character's cell and of the target. A value of -1 means the cell was
        /// not found during the map build.
        /// </summary>
        private int myX;
        private int myZ;
        private int goalX;
        private int goalZ;

        /// <summary>
        /// openList holds candidate nodes and closeList holds expanded nodes. shortPath holds the
        /// found route from the first step to the goal, without the start cell.
        /// </summary>
        private List<AStarMapInfo> openList = new List<AStarMapInfo>();
        private List<AStarMapInfo> closeList = new List<AStarMapInfo>();
        private List<AStarMapInfo> shortPath = new List<AStarMapInfo>();


        // 맵을 Making중에 false를 반환하며, Making 완료 후 IPathfinderEvent의 OnPathfindComplete를 호출한다.
        public bool MakePath(IPathfinderEvent receiver, bool nextIsRiver)
        {
            // A run already in progress keeps its own receiver. The caller gets false and has to
            // try again later.
            if (isMaking)
                return false;

            // Drops a remake request left from a finished run, so it cannot restart the new one.
            isRemake = false;
            curChar = receiver.GetCharBase();
            this.nextIsRiver = nextIsRiver;
            StartCoroutine(_MakePath(receiver));

            return true;
        }
        /// <summary>
        /// Has an effect only while a run is going. The running phase restarts itself at its next
        /// yield check.
        /// </summary>
        public void RemakePath()
        {
            if (!IsDone())
                this.isRemake = true;
        }
        IEnumerator _MakePath(IPathfinderEvent receiver)
        {
            isMaking = true;
            yield return StartCoroutine(MakeBlockMap());
            yield return StartCoroutine(FindShortPath());
            // Cleared before the callback, so the receiver already sees IsDone as true.
            isMaking = false;
            receiver.OnPathfindComplete(this);
        }

        public bool IsDone()
        {
            if (isMaking)
                return false;
            return true;
        }


        /// <summary>
        /// Compares the start cell from the map build with the first path cell. myX and myZ are not
        /// updated as the character moves, so this is the first step from where the map was taken.
        /// For example, start (3,3) and first step (3,4) give UP; an empty path gives NONE.
        /// </summary>
        public InputState.DRAG_DIRECTION NextDirection()
        {
            if (shortPath.Count < 1)
                return InputState.DRAG_DIRECTION.NONE;

            if (myX < shortPath[0].x)
                return InputState.DRAG_DIRECTION.RIGHT;
            if (myX > shortPath[0].x)
                return InputState.DRAG_DIRECTION.LEFT;
            if (myZ < shortPath[0].z)
                return InputState.DRAG_DIRECTION.UP;
            if (myZ > shortPath[0].z)
                return InputState.DRAG_DIRECTION.DOWN;

            return InputState.DRAG_DIRECTION.NONE;
        }


        IEnumerator MakeBlockMap()
        {
            // Waits until GameMain has a current character before sampling the map.
            while (Singleton<GameMain>.Instance.CurrentCharacter == null)
                yield return new WaitForFixedUpdate();


            Vector3 charPos = GetGenericCharPos();

            int width = width_;
            int front = front_;
            int back = back_;
            int startX = startX_;
            int startZ = startZ_;

            // COMEBACK shifts the grid backward: startZ -4 makes convZ span -5..0, so the
            // character's row becomes the last row (5) instead of row 3.
            if (CurPathMode == Pathfinder.PathMode.HOMELESS_COMEBACK)
            {
                front = 2;
                back = 4;
                startZ = -back;
            }


            blocks = null;
            blocks = new BlockPathInfo[width][];
            for (int i = 0; i < blocks.Length; i++)
                blocks[i] = new BlockPathInfo[front + back];

            myX = -1;
            myZ = -1;
            goalX = -1;
            goalZ = -1;


            // Yields once every five cells, so the 42-cell map is spread over several frames.
            int yieldCount = 0;

            for (int x = 0; x < width; x++)
            {
                int convX = startX + x;

                for (int z = 0; z < front + back; z++)
                {
                    yieldCount++;
                    if (yieldCount > 4)
                    {
                        yieldCount = 0;
                        yield return 0;

                        // MakeBlock 도중에도 remake가 가능
                        if (isRemake)
                        {
                            isRemake = false;
                            // Waits for the restarted build, so _MakePath resumes only once the new
                            // map is finished.
                            yield return StartCoroutine(MakeBlockMap());

                            yield break;
                        }
                    }


                    // Row offset from the character. With startZ -2, z = 0 gives convZ = -3 and z
                    // = 5 gives convZ = 2, so the character's own row, convZ = 0, is z = 3.
                    int convZ = startZ + z - 1;
                    // Columns sit at absolute world x (convX × BlockSizeX), while rows are offset
                    // from the character's z. Each ray starts 1.5 block sizes up.
                    Vector3 rayPos = new Vector3(convX * MapEngine.Instance.BlockSizeX, MapEngine.Instance.BlockSizeZ * 1.5f, charPos.z + (convZ * MapEngine.Instance.BlockSizeZ));
                    // The target differs from the origin only in y, so the ray points straight
                    // down. With a length of 2 × BlockSizeZ it ends 0.5 block sizes below y = 0.
                    Vector3 rayDir = (new Vector3(rayPos.x, -(MapEngine.Instance.BlockSizeZ * 0.5f), rayPos.z) - rayPos).normalized;

                    RaycastHit[] hits = Physics.RaycastAll(rayPos, rayDir, MapEngine.Instance.BlockSizeZ * 2.0f);

                    // Every cell starts with all flags false, so a cell that gets no hits counts
                    // as passable.
                    blocks[x][z] = new BlockPathInfo();

                    // When a river lies ahead, cells with convZ above 1 get no flags and are
                    // treated as passable whatever is there.
                    if (nextIsRiver && convZ > 1)
                    {
                    }
                    else
                    {
                        for (int i = 0; i < hits.Length; i++)
                        {
                            // Any hit on the MapObject layer other than a manhole makes the cell a
                            // static obstacle. Vehicle and Homeless tags mark it as a moving
                            // obstacle.
                            if (hits[i].collider.gameObject.tag != TagManager.GetTagStr(TagManager.Tag.Manhole) &&
                                hits[i].collider.gameObject.layer == LayerMask.NameToLayer("MapObject"))
                            {
                                blocks[x][z].isStaticObstacle = true;
                            }

                            if (hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Vehicle) ||
                                hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Homeless))
                            {
                                blocks[x][z].isDynamicObstacle = true;
                            }

                            // A river hit alone blocks the cell, but a river-wood hit in the same
                            // cell makes it passable again through CanGo.
                            if (hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.River))
                            {
                                blocks[x][z].isRiver = true;
                            }

                            if (hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.RiverWood))
                            {
                                blocks[x][z].isRiverWood = true;
                            }


                            switch (CurPathMode)
                            {
                                case Pathfinder.PathMode.AUTOPLAY:
                                    // AUTOPLAY takes the first checkpoint hit in scan order (x
                                    // ascending, then z) as the goal. The goalZ < 0 test stops
                                    // later checkpoints from replacing it.
                                    if (hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.CheckPoint) && goalZ < 0)
                                    {
                                        goalX = x;
                                        goalZ = z;

                                        blocks[x][z].isStaticObstacle = false;
                                        blocks[x][z].isCheckPoint = true;
                                    }
                                    break;
                                case Pathfinder.PathMode.HOMELESS_WALK:
                                case Pathfinder.PathMode.HOMELESS_JUMP:
                                    // Walk and jump modes target the cell holding a
                                    // Character-tagged object. With several such hits, the last
                                    // one scanned wins.
                                    if (hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Character))
                                    {
                                        goalX = x;
                                        goalZ = z;
                                        blocks[x][z].isStaticObstacle = false;
                                        blocks[x][z].isCheckPoint = true;
                                    }
                                    break;
                                case Pathfinder.PathMode.HOMELESS_COMEBACK:
                                case Pathfinder.PathMode.HOMELESS_ESCAPE:
                                case Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG:
                                case Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG_REVERSE:
                                    // These modes treat the Character-tagged cell as blocked
                                    // instead of targeting it.
                                    if (hits[i].collider.gameObject.tag == TagManager.GetTagStr(TagManager.Tag.Character))
                                    {
                                        blocks[x][z].isDynamicObstacle = true;
                                    }
                                    break;
                            }
                        }
                    }




                    // The start cell is the one whose ray origin matches the snapped character
                    // position on x and z, as judged by Util.Same. If no cell matches, myX and myZ
                    // stay -1.
                    if (Util.Same(Util.GetYZero(rayPos), Util.GetYZero(charPos)))
                    {
                        myX = x;
                        myZ = z;
                    }

                }
            }

            // The scan found no goal, so one is picked by mode. Column 3 is the middle column, at
            // world x 0.
            if (goalX < 0)
            {
                goalX = 3;

                if (CurPathMode == Pathfinder.PathMode.HOMELESS_COMEBACK)
                {
                    // Scans forward from the rearmost row for the first passable cell. If none is
                    // passable, the loop stops on the last row.
                    goalZ = 0;

                    while (goalZ < blocks[goalX].Length - 1)
                    {
                        if (blocks[goalX][goalZ].CanGo == false)
                            goalZ++;
                        else
                            break;
                    }
                }
                else if (CurPathMode == Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG)
                {
                    // With myX still -1 there is no start cell, so the build ends here and the
                    // search finds no path.
                    if (myX < 0)
                    {
                        Debug.LogError("HOMELESS_RUNAWAY_FROM_GANG : myX none");
                        yield break;
                    }

                    // Tries forward first, then left, right and back, and keeps the first passable
                    // neighbour. If all four fail, the goal becomes the start cell, and
                    // FindShortPath then ends with no path. For example, start (3,3) with (3,4)
                    // blocked and (2,3) passable gives goal (2,3).
                    goalX = myX;
                    goalZ = myZ + 1;

                    if (blocks[goalX][goalZ].CanGo == false)
                    {
                        goalZ = myZ;
                        goalX = myX - 1;

                        if (goalX < 0 || goalX >= blocks.Length || blocks[goalX][goalZ].CanGo == false)
                        {
                            goalX = myX + 1;

                            if (goalX < 0 || goalX >= blocks.Length || blocks[goalX][goalZ].CanGo == false)
                            {
                                goalX = myX;
                                goalX = myX;
                                goalZ = myZ - 1;

                                if (goalZ < 0 || goalZ >= blocks[goalX].Length || blocks[goalX][goalZ].CanGo == false)
                                {
                                    goalZ = myZ;
                                }
                            }
                        }
                    }
                }
                else if (CurPathMode == Pathfinder.PathMode.HOMELESS_RUNAWAY_FROM_GANG_REVERSE)
                {
                    if (myX < 0)
                    {
                        Debug.LogError("HOMELESS_RUNAWAY_FROM_GANG_REV : myX none");
                        yield break;
                    }

                    // Mirrors the gang escape above: back first, then left, right and forward.
                    goalX = myX;
                    goalZ = myZ - 1;

                    if (blocks[goalX][goalZ].CanGo == false)
                    {
                        goalZ = myZ;
                        goalX = myX - 1;

                        if (goalX < 0 || goalX >= blocks.Length || blocks[goalX][goalZ].CanGo == false)
                        {
                            goalX = myX + 1;

                            if (goalX < 0 || goalX >= blocks.Length || blocks[goalX][goalZ].CanGo == false)
                            {
                                goalX = myX;
                                goalX = myX;
                                goalZ = myZ + 1;

                                if (goalZ < 0 || goalZ >= blocks[goalX].Length || blocks[goalX][goalZ].CanGo == false)
                                {
                                    goalZ = myZ;
                                }
                            }
                        }
                    }


                }
                else
                {
                    // Scans the middle column from the farthest row toward the rear and takes the
                    // first passable cell. If none is passable, goalZ ends at -1.
                    goalZ = front + back - 1;
                    while (goalZ >= 0)
                    {
                        if (blocks[goalX][goalZ].CanGo == false)
                            goalZ--;
                        else
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the character position after CharBase's generic X and Z helpers. The rows are
        /// offset from its z, and the start cell is matched against it.
        /// </summary>
        Vector3 GetGenericCharPos()
        {
            Vector3 pos = curChar.transform.position;

            pos = CharBase.GetGenericPositionX(pos);
            pos = CharBase.GetGenericPositionZ(pos);

            return pos;
        }


        IEnumerator FindShortPath()
        {
            openList.Clear();
            closeList.Clear();
            shortPath.Clear();

            // The start node is selected directly and never enters openList, so the Remove below
            // does nothing on the first pass.
            AStarMapInfo root = new AStarMapInfo();
            root.x = myX;
            root.z = myZ;
            root.parent = null;
            root.CostFromBegin = 0;
            root.CostFromEnd = GetCost(goalX, goalZ, myX, myZ);

            AStarMapInfo selected = root;

            int yieldCount = 0;
            while (true)
            {
                yieldCount++;
                // Yields once every six expansions and, like the map build, restarts if RemakePath
                // was called. The restart reuses the current map.
                if (yieldCount > 5)
                {
                    yieldCount = 0;
                    yield return 0;

                    // FindShort 도중에도 remake가 가능
                    if (isRemake)
                    {
                        isRemake = false;
                        yield return StartCoroutine(FindShortPath());

                        yield break;
                    }
                }

                // 선택한 노드를 오픈리스트에서 빼낸다
                openList.Remove(selected);
                if (!ContainCloseList(selected.x, selected.z))
                    closeList.Add(selected);

                // 목표를 발견하면 루프를 멈추고 종료
                if (AroundBlockIntoOpenList(selected))
                    break;

                // When start and goal are the same cell, the search ends with shortPath empty, so
                // NextDirection reports NONE.
                if (myX == goalX && myZ == goalZ)
                    yield break;


                // 가장 낮은 Score를 가지는 AStarMapInfo를 찾아서 선택한다
                int minSum = 9999999;
                // With no open node left, the goal is unreachable and the path stays empty.
                if (openList.Count < 1)
                    break;
                // Scanning from the end with a strict comparison sends ties to the most recently
                // added node. For example, sums 40, 30, 30 select the third node.
                for (int i = openList.Count - 1; i >= 0; i--)
                {
                    if (openList[i].Sum < minSum)
                    {
                        minSum = openList[i].Sum;
                        selected = openList[i];
                    }
                }
            }


            // 완성된 AStarMapInfo트리를 shortPath에 넣는다
            if (openList.Count < 1)
                yield break;

            // If the goal cell was blocked, the goal was redirected to an open node, so this
            // lookup can still succeed; a goal that is not open leaves shortPath empty.
            AStarMapInfo goal = GetOpenElement(goalX, goalZ);

            // Walks parent links from the goal back to the start node, leaving the start out, and
            // inserts each node at the front. For example, start (3,3) and goal (3,5) give [(3,4),
            // (3,5)].
            while (goal != null && goal.parent != null)
            {
                shortPath.Insert(0, goal);
                goal = goal.parent;
            }

            yield return true;
        }


        /// <summary>
        /// Expands one node into its four neighbours. Out-of-range and closed cells are skipped,
        /// and new passable cells join openList with center as parent. An already open cell is
        /// re-parented only if that shortens its path. Returns true when any neighbour has the
        /// goal's coordinates, passable or not, which ends the search.
        /// </summary>
        bool AroundBlockIntoOpenList(AStarMapInfo center)
        {
            bool isGoal = false;

            for (int direct = 0; direct < 4; direct++)
            {
                int x = 0;
                int z = 0;

                switch (direct)
                {
                    // Neighbours are visited in the order rear, left, right, front. goalX and
                    // goalZ may change partway through the loop when the goal is redirected.
                    case 0:
                        x = center.x;
                        z = center.z - 1;
                        break;
                    // 좌
                    case 1:
                        x = center.x - 1;
                        z = center.z;
                        break;
                    // 우
                    case 2:
                        x = center.x + 1;
                        z = center.z;
                        break;
                    case 3:
                        x = center.x;
                        z = center.z + 1;
                        break;
                }

                // 목표블럭인지 체크
                if (x == goalX && z == goalZ)
                    isGoal = true;

                // 범위 밖이면 패스
                if (x < 0 || x >= blocks.Length)
                    continue;
                if (z < 0 || z >= blocks[x].Length)
                    continue;

                // 닫힌 목록에 있으면 패스
                if (GetCloseElement(x, z) != null)
                    continue;

                // 열린 목록에 없으면
                AStarMapInfo openedElement = GetOpenElement(x, z);
                if (openedElement == null)
                {
                    if (blocks != null &&
                        blocks[x][z] != null &&
                        blocks[x][z].CanGo)
                    {
                        AStarMapInfo newInfo = new AStarMapInfo();
                        newInfo.x = x;
                        newInfo.z = z;
                        newInfo.parent = center;
                        newInfo.CostFromBegin = AStarMapInfo.CalcCostFromRoot(newInfo);
                        newInfo.CostFromEnd = GetCost(goalX, goalZ, x, z);

                        this.openList.Add(newInfo);
                    }
                    else if (x == goalX && z == goalZ && openList.Count > 0)
                    {
                        // A blocked goal cell next to center is replaced by the most recently
                        // opened node, so the search ends there instead. Estimates of nodes
                        // already open still use the old goal.
                        goalX = openList[openList.Count - 1].x;
                        goalZ = openList[openList.Count - 1].z;
                    }
                }
                // 열린 목록에 있으면
                else
                {
                    // 현재 단계에서 더 짧은 길이라면 부모교체
                    AStarMapInfo oldParent = openedElement.parent;
                    // Tries center as the parent, measures the new depth cost, and restores the
                    // old parent unless the new cost is strictly lower.
                    openedElement.parent = center;
                    int scoreFromBegin = AStarMapInfo.CalcCostFromRoot(openedElement);
                    if (scoreFromBegin < openedElement.CostFromBegin)
                        openedElement.CostFromBegin = scoreFromBegin;
                    else
                        openedElement.parent = oldParent;
                }
            }

            return isGoal;
        }
        bool ContainOpenList(int x, int z)
        {
            for (int i = 0; i < openList.Count; i++)
            {
                if (openList[i].Same(x, z))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Linear scans are used here; the lists stay small because the grid has 42 cells.
        /// </summary>
        bool ContainCloseList(int x, int z)
        {
            for (int i = 0; i < closeList.Count; i++)
            {
                if (closeList[i].Same(x, z))
                    return true;
            }
            return false;
        }

        AStarMapInfo GetOpenElement(int x, int z)
        {
            for (int i = 0; i < openList.Count; i++)
            {
                if (openList[i].Same(x, z))
                    return openList[i];
            }
            return null;
        }

        AStarMapInfo GetCloseElement(int x, int z)
        {
            for (int i = 0; i < closeList.Count; i++)
            {
                if (closeList[i].Same(x, z))
                    return closeList[i];
            }
            return null;
        }

        // 한 칸씩 이동가능, 대각선 이동불가능을 전제
        int GetCost(int beginX, int beginZ, int endX, int endZ)
        {
            // Manhattan distance times COST_STRAIGHT. For example, (3,5) to (3,3) costs 20, and
            // (1,4) to (3,3) costs 30.
            int score = 0;

            score += Mathf.Abs(beginX - endX) * COST_STRAIGHT;
            score += Mathf.Abs(beginZ - endZ) * COST_STRAIGHT;

            return score;
        }









        /// <summary>
        /// Per-cell flags filled from raycast hits. The search and the goal fallbacks read them
        /// through CanGo.
        /// </summary>
        class BlockPathInfo
        {
            public bool isStaticObstacle = false;
            public bool isDynamicObstacle = false;
            public bool isRiver = false;
            public bool isRiverWood = false;
            public bool isCheckPoint = false;

            public bool CanGo
            {
                get
                {
                    bool bResult = false;
                    // River wood overrides every other flag, so a cell with wood and a vehicle is
                    // still passable. Otherwise any river, static obstacle or moving obstacle
                    // blocks the cell.
                    if (this.isRiverWood == true)
                        bResult = true;
                    else if (this.isRiver == false && this.isStaticObstacle == false && this.isDynamicObstacle == false)
                        bResult = true;
                    return bResult;
                }
            }
        }


        /// <summary>
        /// A* node: CostFromBegin is the path cost from the start, CostFromEnd is the Manhattan
        /// estimate to the goal, and Sum, their total, picks the next node to expand.
        /// </summary>
        class AStarMapInfo
        {
            public int x;
            public int z;
            public int CostFromBegin;
            public int CostFromEnd;
            public AStarMapInfo parent;

            public int Sum
            {
                get { return CostFromBegin + CostFromEnd; }
            }

            public bool Same(int x, int z)
            {
                if (this.x == x && this.z == z)
                    return true;
                return false;
            }

            /// <summary>
            /// Counts parent links up to the root at ten per link, so a node three steps from the
            /// start costs 30. It ignores the stored cost and is recomputed on every call.
            /// </summary>
            public static int CalcCostFromRoot(AStarMapInfo me)
            {
                int sum = 0;
                while (me.parent != null)
                {
                    me = me.parent;
                    sum += COST_STRAIGHT;
                }

                return sum;
            }
        }
    }
}
