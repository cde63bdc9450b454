using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace TDMSLibrary2DSoC
{
    /// <summary>
    /// Every insert, heuristic and fallback reads and rewrites usedRectangles and freeRectangles in
    /// place, and several sort usedRectangles by yMax as a side step. Only Init clears
    /// usedRectangles.
    /// </summary>
    public class TaskPacking
    {
        /// <summary>
        /// ScoreRect and ScoreRectUsingIntervals choose the heuristic by this value. A lower score1
        /// wins, and score2 only breaks exact ties.
        /// </summary>
        public enum FreeRectChoiceHeuristic
        {
            RectBestShortSideFit, ///< -BSSF: Positions the rectangle against the short side of a free rectangle into which it fits the best.
            RectBestLongSideFit, ///< -BLSF: Positions the rectangle against the long side of a free rectangle into which it fits the best.
            RectBestAreaFit, ///< -BAF: Positions the rectangle into the smallest free rect into which it fits.
            RectBottomLeftRule, ///< -BL: Does the Tetris placement.
            RectContactPointRule, ///< -CP: Choosest the placement where the rectangle touches other rects as much as possible.
            /// <summary>
            /// -Greedy: takes the free rects of the task's bus in order of width and tries each
            /// level index whose F value is within the task's Fmax. It keeps the size whose
            /// occupancy score is lowest.
            /// </summary>
            Greedy,
            /// <summary>
            /// -GreedyMinF: like Greedy, but it tries only the last level index of fk, so the
            /// task's size in each free rect is fixed.
            /// </summary>
            GreedyMinF,
        };
        /// <summary>
        /// Only ContactPointScoreNode and OccupancypertopSide read binWidth. Init lays out the free
        /// rects from ATEF and BusNum, not from this field.
        /// </summary>
        public int binWidth;
        /// <summary>
        /// Upper edge of the bin. The fallbacks size a new free rect as binHeight minus its y, and
        /// pass binHeight minus a candidate's y to FRcheckForSR as the room above that candidate.
        /// </summary>
        public int binHeight;

        /// <summary>
        /// Holds every node committed by PlaceRect or DirectInsert. The concurrency, SR and power
        /// tests compare each candidate against this list. Several methods sort it by yMax in place
        /// so that its last entry has the highest top.
        /// </summary>
        public List<ExtRect> usedRectangles = new List<ExtRect>();
        /// <summary>
        /// Holds maximal free rects, which may overlap one another. SplitFreeNode appends pieces
        /// here and PruneFreeList removes any piece contained in another. The fallbacks clear the
        /// list and rebuild it with one slot per bus or per rect.
        /// </summary>
        public List<ExtRect> freeRectangles = new List<ExtRect>();
        public List<ExtRect> Rectangles = new List<ExtRect>();
        
        /// <summary>
        /// Read at the level index fFQ or sFQ. A level is tried only while F at that index is not
        /// above the task's Fmax. F.Length caps how far the fallbacks raise sFQ.
        /// </summary>
        public float[] F;

        /// <summary>
        /// With one entry, the limit applies to all active rects together, and a value of 0 or
        /// int.MaxValue makes both power tests report no excess. With more entries, entry island -
        /// 1 applies only to rects of that island.
        /// </summary>
        public float[] power_limit;
        /// <summary>
        /// Read as [island - 1, sV - 1]. The power tests add it at most once per island in each
        /// slice or period, and its first dimension sizes their per-island bookkeeping array.
        /// </summary>
        public float[,] staticPower;
        /// <summary>
        /// Gates the power tests in the classic heuristics, in both interval Greedy versions and in
        /// the fallbacks that test power. In FindPositionForNewNodeGreedy and
        /// FindPositionForNewNodeGreedyMinF it only decides whether a power rejection moves the
        /// search on to the next free rect.
        /// </summary>
        public bool power_enable = false;
        /// <summary>
        /// Adds per-island static power for the active rects in both power tests. In the interval
        /// test it also selects the scaled, length-guarded sample path. It is passed on to
        /// testCorePowerLimitFunction as well.
        /// </summary>
        public bool spower_enable = true;
        /// <summary>
        /// When set, every heuristic runs checkForSR on its chosen candidate, and the Greedy
        /// fallbacks let an SR conflict reject a slot.
        /// </summary>
        public bool includeSR = true;
        /// <summary>
        /// Chooses testfunctionPowerUsingIntervals, which reads per-period pik samples, over
        /// testfunctionPower, which reads one pk value per rect. It also controls whether Task
        /// samples are copied into rects.
        /// </summary>
        public bool use_power_intervals = false;

        /// <summary>
        /// Width of each bus column. Bus i, counted from 1, spans x from (i - 1) * ATEF to i *
        /// ATEF, and the fallback slots take this full width.
        /// </summary>
        public int ATEF;
        /// <summary>
        /// Number of bus columns. Loops over buses run from 1 to BusNum and index the column arrays
        /// with bus - 1.
        /// </summary>
        public int BusNum;
        public float ymax;
        /// <summary>
        /// MinXPerBus and MaxXPerBus hold each column's x bounds at index bus - 1. A rect with bus
        /// 0 would read index -1 in the per-bus filters and throw.
        /// </summary>
        private float[] MaxXPerBus;
        private float[] MinXPerBus;

        /// <summary>
        /// Read as [task id, task id]. An entry of 0 forbids the pair from sharing any part of a y
        /// range in testfunction, and only pairs with 0 count as neighbours in the SR checks.
        /// </summary>
        public int[,] concurrency;
        public float currentCO;
        public float currentSplit;
        public bool allowRotations = false;

        /// <summary>
        /// Init runs first with the geometry, and the power and SR settings are stored after it.
        /// spower_enable is not a parameter and keeps its default of true.
        /// </summary>
        public TaskPacking(int width, int height, int ATEF, int BusNum,int[,] conc,float[] F,float[] power_limit, float[,] staticPower, bool power_enable, bool includeSR, bool use_power_intervals, bool rotations = true)
        {
            Init(width, height, ATEF, BusNum, rotations);
            this.F = F;
            this.concurrency = conc;
            this.power_enable = power_enable;
            this.power_limit = power_limit;
            this.staticPower = staticPower;
            this.includeSR = includeSR;
            this.use_power_intervals = use_power_intervals;
        }
        /// <summary>
        /// Empties both lists and lays out one full-height free rect per bus column at y 0. With
        /// BusNum 3 and ATEF 10, the columns are x 0-10, 10-20 and 20-30. F, concurrency and the
        /// power settings are left as they are, so a restart with new tasks keeps them.
        /// </summary>
        public void Init(int width, int height, int ATEF, int BusNum, bool rotations = true)
        {
            binWidth = width;
            binHeight = height;
            this.ATEF = ATEF;
            this.BusNum = BusNum;
            this.allowRotations = rotations;
            usedRectangles.Clear();
            freeRectangles.Clear();

            // The arrays are rebuilt on every Init so that a changed BusNum or ATEF takes effect
            // before any heuristic filters by column.
            MaxXPerBus = new float[BusNum];
            MinXPerBus = new float[BusNum];
            for (var i = 0; i < BusNum; i++)
            {
                MinXPerBus[i] = i * ATEF;
                MaxXPerBus[i] = (i + 1) * ATEF;
            }
            for (var i = 0; i < BusNum; i++)
            {
                // Each column starts as one free rect, so the per-bus filter in every heuristic
                // (xMin not below MinXPerBus and xMax not above MaxXPerBus) finds exactly that
                // rect at first.
                ExtRect tempNode = new ExtRect();
                tempNode.r.x = MinXPerBus[i];
                tempNode.r.y = 0;
                tempNode.r.width = ATEF;
                tempNode.r.height = height;
                tempNode.taskid = 0;
                freeRectangles.Add(tempNode);
            }
        }

        /// <summary>
        /// Global best-fit loop. Each round scores every pending rect against the current free
        /// list, places only the best one and removes it from rects, so the caller's list shrinks.
        /// The loop returns early with the unplaced rects still in rects once no rect fits. Each
        /// round makes one heuristic call per pending rect, so the work grows with the square of
        /// the count.
        /// </summary>
        public void Insert(List<ExtRect> rects, List<ExtRect> dst, FreeRectChoiceHeuristic method)
        {
            dst.Clear();

            while (rects.Count > 0)
            {
                // Both start at int.MaxValue, which is the score ScoreRect gives a rect it could
                // not fit. Because that score is never strictly lower, bestRectIndex stays -1 when
                // nothing fits.
                float bestScore1 = int.MaxValue;
                float bestScore2 = int.MaxValue;
                int bestRectIndex = -1;
                // Placeholder only. When bestRectIndex stays -1, the loop returns before this node
                // is used.
                ExtRect bestNode = new ExtRect();
                for (int i = 0; i < rects.Count; ++i)
                {
                    float score1 = 0;
                    float score2 = 0;
                    ExtRect newNode = ScoreRect(rects[i], 0, method, out score1, out score2);
                    // A lower score1 wins, and score2 decides only exact ties. A fully equal pair
                    // keeps the rect that came earlier in the list.
                    if (score1 < bestScore1 || (score1 == bestScore1 && score2 < bestScore2))
                    {
                        bestScore1 = score1;
                        bestScore2 = score2;
                        bestNode = newNode;
                        bestRectIndex = i;
                    }
                }

                if (bestRectIndex == -1)
                    return;

                // PlaceRect must update the free list before the next round, or every remaining
                // rect would be scored against space that is already taken.
                PlaceRect(bestNode);
                // The winner is removed by index, so rects must not change between scoring and
                // this call.
                rects.RemoveAt(bestRectIndex);
            }
        }

        /// <summary>
        /// Insert loop for the Greedy heuristics, with two extras. A start index, positionScore,
        /// advances through the free rects when nothing fits and triggers a rebuild of the free
        /// list once exhausted. With enhance nonzero, short rects wait until every tall rect is
        /// placed.
        /// </summary>
        public void GreedyInsert(List<ExtRect> rects, List<ExtRect> dst, FreeRectChoiceHeuristic method, int enhance)
        {
            dst.Clear();

            float limit = 0;
            int positionScore = 0;
            

            // The threshold is 0.75 of the mean height of the pending rects, taken once before the
            // loop. With heights 10, 20 and 30 the mean is 20 and limit is 15, so the 10 waits
            // while the 20 or the 30 is still pending.
            if (enhance != 0)
                limit = 0.75f * FindMeanTime(rects);
            // The loop ends only when rects is empty. When nothing fits, the index and the
            // fallback below change the free list until something does.
            while (rects.Count > 0)
            {
                // The names describe the Greedy scores: score1 is the occupancy score and score2
                // the tie value. Both start at int.MaxValue so that rects that fail to fit never
                // win.
                float bestoccupancy = int.MaxValue;
                float bestY = int.MaxValue;
                int bestRectIndex = -1;
                ExtRect bestNode = new ExtRect();
                List<ExtRect> RectsPerBus;
                // Despite its name, this holds the pending rects of every bus that are taller than
                // limit. It is rebuilt each round, so it shrinks as tall rects are placed. With
                // limit 0 it holds all rects of nonzero height.
                RectsPerBus = rects.FindAll(p => p.r.height > limit);
                for (int i = 0; i < rects.Count; ++i)
                {
                    // A rect at or under limit is skipped only while some taller rect is still
                    // pending. Once RectsPerBus is empty, every rect is scored again.
                    if(!(rects[i].r.height <= limit && RectsPerBus.Count > 0))
                    {
                    float score1 = 0;
                    float score2 = 0;
                    // positionScore picks which free rect of the bus, in width order, the Greedy
                    // heuristics start from. The other heuristics ignore it.
                    ExtRect newNode = ScoreRect(rects[i], positionScore, method, out score1, out score2);
                    if (score1 < bestoccupancy || (score1 == bestoccupancy && score2 < bestY))
                    {
                        bestoccupancy = score1;
                        bestY = score2;
                        bestNode = newNode;
                        // The Greedy heuristics set island only when the source's is nonzero, so
                        // it is copied here from the rect being scored.
                        bestNode.island = rects[i].island;
                        bestRectIndex = i;
                        // Any improvement resets positionScore, so rects scored later in this pass
                        // start from the first free rect again.
                        positionScore = 0;
                    }
                    }
                }
                // Nothing fitted from the current start index. Merge free rects if there are many,
                // then try the next index on the next round.
                if (bestRectIndex == -1 && rects.Count > 0)
                {
                    // ReArrangefreeRects changes the list only when it holds more than 2000 rects.
                    // Otherwise this call leaves freeRectangles as it is.
                    ReArrangefreeRects(freeRectangles);
                    positionScore++;
                    // The index is compared with the count of free rects over all buses, although
                    // the heuristics index only their own bus's list. A start index past the bus's
                    // list makes a heuristic return an empty node.
                    if (positionScore >= freeRectangles.Count)
                    {
                        positionScore = 0;
                        // Rebuilds freeRectangles from scratch, one slot per bus, for the pending
                        // rects, and the search restarts at index 0.
                        GreedyPlaceRemainedRectangles(rects, RectsPerBus, limit);
                    }
                }
                else if (bestRectIndex == -1 && rects.Count == 0)
                    return;
                else
                {
                    // The node is committed before the rect is removed, so the next round's
                    // RectsPerBus and scores see both changes.
                    PlaceRect(bestNode);
                    rects.RemoveAt(bestRectIndex);
                }
            }
        }

        /// <summary>
        /// Same loop as GreedyInsert, but each rect is scored together with its Task from input,
        /// matched by taskID, so the interval heuristics can read that task's samples and power
        /// level. Any exception, including one caused by a missing Task, ends the method through
        /// the catch at the bottom. The unplaced rects then stay in rects.
        /// </summary>
        public void GreedyInsertUsingIntervals(List<Task> input, List<ExtRect> rects, List<ExtRect> dst, FreeRectChoiceHeuristic method, int enhance)
        {
            dst.Clear();
            float limit = 0;
            int positionScore = 0;

            // Same 0.75-of-mean threshold as GreedyInsert. An empty rects list gives NaN here, but
            // the loop below then does not run.
            if (enhance != 0)
                limit = 0.75f * FindMeanTime(rects);
            // The try spans the whole loop, so one failing rect stops all further placement.
            try
            {
                while (rects.Count > 0)
                {
                    float bestoccupancy = int.MaxValue;
                    float bestY = int.MaxValue;
                    int bestRectIndex = -1;
                    ExtRect bestNode = new ExtRect();
                    List<ExtRect> RectsPerBus = rects.FindAll(p => p.r.height > limit);
                    for (int i = 0; i < rects.Count; ++i)
                    {
                        if (!(rects[i].r.height <= limit && RectsPerBus.Count > 0))
                        {
                            float score1 = 0;
                            float score2 = 0;
                            // Find returns null when no Task has this id. A heuristic that later
                            // reads task.Pik then throws into the catch below.
                            Task task = input.Find(p => p.taskID == rects[i].taskid);
                            // positionScore is shared with the fallback logic below, exactly as in
                            // GreedyInsert.
                            ExtRect newNode = ScoreRectUsingIntervals(task, rects[i], positionScore, method, out score1, out score2);
                            if (score1 < bestoccupancy || (score1 == bestoccupancy && score2 < bestY))
                            {
                                bestoccupancy = score1;
                                bestY = score2;
                                bestNode = newNode;
                                // As in GreedyInsert, island comes from the pending rect because
                                // the interval heuristics copy it only when it is nonzero.
                                bestNode.island = rects[i].island;
                                bestRectIndex = i;
                                positionScore = 0;
                            }
                        }
                    }
                    // When nothing fits, the same merge, index advance and rebuild sequence as in
                    // GreedyInsert runs, with the rebuilder chosen by the heuristic.
                    if (bestRectIndex == -1 && rects.Count > 0)
                    {
                        ReArrangefreeRects(freeRectangles);
                        positionScore++;
                        if (positionScore >= freeRectangles.Count)
                        {
                            positionScore = 0;
                            // GreedyMinF has its own fallback. Every other method rebuilds the free
                            // list as Greedy does.
                            if (method == FreeRectChoiceHeuristic.GreedyMinF)
                                GreedyMinFPlaceRemainedRectanglesUI(input, rects, RectsPerBus, limit);
                            else
                                GreedyPlaceRemainedRectanglesUI(input, rects, RectsPerBus, limit);
                                
                        }
                    }
                    else if (bestRectIndex == -1 && rects.Count == 0)
                        return;
                    else
                    {
                        PlaceRect(bestNode);
                        rects.RemoveAt(bestRectIndex);
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is kept. usedRectangles holds what was placed before the
                // failure, and rects holds the rest.
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Like Insert, but when nothing fits it rebuilds the free list with
        /// NormalPlaceRemainedRectanglesUI instead of giving up. Scoring always uses positionScore
        /// 0, so the index only tells the fallback which used top to try next.
        /// </summary>
        public void NormalInsert(List<ExtRect> rects, List<ExtRect> dst, FreeRectChoiceHeuristic method)
        {
            dst.Clear();
            // positionScore survives across rounds and is reset by an improvement or by the
            // fallback itself.
            int positionScore = 0;
            while (rects.Count > 0)
            {
                float bestScore1 = int.MaxValue;
                float bestScore2 = int.MaxValue;
                int bestRectIndex = -1;
                ExtRect bestNode = new ExtRect();
                for (int i = 0; i < rects.Count; ++i)
                {
                    float score1 = 0;
                    float score2 = 0;
                    // The 0 here means the Greedy heuristics, if chosen, always start from the
                    // narrowest free rect.
                    ExtRect newNode = ScoreRect(rects[i], 0, method, out score1, out score2);
                    if (score1 < bestScore1 || (score1 == bestScore1 && score2 < bestScore2))
                    {
                        bestScore1 = score1;
                        bestScore2 = score2;
                        bestNode = newNode;
                        bestRectIndex = i;
                        positionScore = 0;
                    }
                }
                // Nothing fits with the current free list and rects are still pending.
                if (bestRectIndex == -1 && rects.Count > 0)
                {
                    // The count is compared before and after the merge to tell whether
                    // ReArrangefreeRects changed anything. It only merges above 2000 free rects.
                    int prevcount = freeRectangles.Count;
                    ReArrangefreeRects(freeRectangles);
                    int newcount = freeRectangles.Count;
                    // An unchanged count means merging could not help, so the fallback replaces
                    // the free list with one slot built at the index's used top.
                    if (prevcount == newcount)
                        positionScore = NormalPlaceRemainedRectanglesUI(rects, positionScore);
                    // The index advances after every failed round, merged or not. When the
                    // fallback has just reset it to 0, the next fallback starts at 1.
                    positionScore++;
                }
                else if (bestRectIndex == -1 && rects.Count == 0)
                    return;
                else
                {
                    PlaceRect(bestNode);
                    rects.RemoveAt(bestRectIndex);
                }
            }
        }
       
        /// <summary>
        /// Places one rect at once with one of the five classic heuristics. It returns the
        /// committed node, or the rejected node unchanged when no spot is allowed. Greedy and
        /// GreedyMinF have no case in the switch, so for them Node keeps its constructed state. The
        /// scores are computed but not returned.
        /// </summary>
        public ExtRect DirectInsert(ExtRect taskrect, FreeRectChoiceHeuristic method)
        {
            ExtRect Node = new ExtRect();
            float score1 = 0;
            float score2 = 0;


            // Each heuristic searches only the free rects of taskrect's bus column.
            switch (method)
            {
                case FreeRectChoiceHeuristic.RectBestShortSideFit:
                    Node = FindPositionForNewNodeBestShortSideFit(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.RectBottomLeftRule:
                    Node = FindPositionForNewNodeBottomLeft(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.RectContactPointRule:
                    Node = FindPositionForNewNodeContactPoint(taskrect, ref score1);
                    break;
                case FreeRectChoiceHeuristic.RectBestLongSideFit:
                    // The arguments are swapped, so score1 receives the long-side leftover and
                    // score2 the short-side one, as in ScoreRect.
                    Node = FindPositionForNewNodeBestLongSideFit(taskrect, ref score2, ref score1);
                    break;
                case FreeRectChoiceHeuristic.RectBestAreaFit:
                    Node = FindPositionForNewNodeBestAreaFit(taskrect, ref score1, ref score2);
                    break;
            }
            // A height of 0 is how the heuristics report that no spot fits or passes the checks.
            // Such a node is returned without touching either list.
            if (Node.r.height==0)
                return Node;
           
            
            
            // These four fields are set again from the input, so the committed node carries
            // taskrect's id, bus, SR and sFQ whatever the heuristic left in them.
            Node.taskid = taskrect.taskid;
            Node.bus = taskrect.bus;
            Node.SR = taskrect.SR;
            Node.setsFQ(taskrect.sFQ);
            // count is read once so the pieces SplitFreeNode appends to the end of freeRectangles
            // are not split again against the same node. After a removal, i and count step back so
            // the entry shifted into slot i is still checked.
            int count = freeRectangles.Count;
            for (int i = 0; i < count; ++i)
            {
                if (SplitFreeNode(freeRectangles[i], ref Node))
                {
                    freeRectangles.RemoveAt(i);
                    --i;
                    --count;
                }
            }
            //// Remove any freerects contained inside another freerect
            PruneFreeList();
            // The node joins usedRectangles only after the free list is cut, so later concurrency,
            // SR and power tests see it.
            usedRectangles.Add(Node);
            return Node;
        }
        /// <summary>
        /// Runs one heuristic for one rect and returns its node with two scores, where lower is
        /// better. Any node with height 0, because nothing fitted or because a check refused it,
        /// gets both scores set to int.MaxValue so the insert loops never pick it.
        /// </summary>
        ExtRect ScoreRect(ExtRect taskrect, int positionScore, FreeRectChoiceHeuristic method, out float score1, out float score2)
        {
            ExtRect newNode = new ExtRect();
            // Set before the switch so that a method with no case, or a heuristic that leaves a
            // score alone, still returns the worst score.
            score1 = int.MaxValue;
            score2 = int.MaxValue;

            switch (method)
            {
                case FreeRectChoiceHeuristic.RectBestShortSideFit:
                    newNode = FindPositionForNewNodeBestShortSideFit(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.RectBottomLeftRule:
                    newNode = FindPositionForNewNodeBottomLeft(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.RectContactPointRule:
                    newNode = FindPositionForNewNodeContactPoint(taskrect, ref score1);
                    score1 = -score1; // Reverse since we are minimizing, but for contact point score bigger is better.
                    break;
                case FreeRectChoiceHeuristic.RectBestLongSideFit:
                    // The swapped order puts the long-side leftover into score1. The caller's main
                    // key is then the long side, and the short side only breaks ties.
                    newNode = FindPositionForNewNodeBestLongSideFit(taskrect, ref score2, ref score1);
                    break;
                case FreeRectChoiceHeuristic.RectBestAreaFit:
                    newNode = FindPositionForNewNodeBestAreaFit(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.Greedy:
                    // positionScore is passed only to the Greedy heuristics, which use it as the
                    // starting free rect index in width order.
                    newNode = FindPositionForNewNodeGreedy(taskrect, positionScore, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.GreedyMinF:
                    // GreedyMinF scores a single fixed size per free rect, with the same occupancy
                    // formula as Greedy.
                    newNode = FindPositionForNewNodeGreedyMinF(taskrect, positionScore, ref score1, ref score2);
                    break;
            }
            // Cannot fit the current rectangle.
            if (newNode.r.height ==0)
            {
                score1 = int.MaxValue;
                score2 = int.MaxValue;
            }
            
            return newNode;
        }
        /// <summary>
        /// Same as ScoreRect, except that Greedy and GreedyMinF go to their interval versions.
        /// These also receive task for its per-level pik samples and its power floor. The classic
        /// heuristics ignore task.
        /// </summary>
        ExtRect ScoreRectUsingIntervals(Task task, ExtRect taskrect, int positionScore, FreeRectChoiceHeuristic method, out float score1, out float score2)
        {
            ExtRect newNode = new ExtRect();
            score1 = int.MaxValue;
            score2 = int.MaxValue;

            switch (method)
            {
                case FreeRectChoiceHeuristic.RectBestShortSideFit:
                    newNode = FindPositionForNewNodeBestShortSideFit(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.RectBottomLeftRule:
                    newNode = FindPositionForNewNodeBottomLeft(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.RectContactPointRule:
                    newNode = FindPositionForNewNodeContactPoint(taskrect, ref score1);
                    score1 = -score1; // Reverse since we are minimizing, but for contact point score bigger is better.
                    break;
                case FreeRectChoiceHeuristic.RectBestLongSideFit:
                    newNode = FindPositionForNewNodeBestLongSideFit(taskrect, ref score2, ref score1);
                    break;
                case FreeRectChoiceHeuristic.RectBestAreaFit:
                    newNode = FindPositionForNewNodeBestAreaFit(taskrect, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.Greedy:
                    // GreedyUsingIntervals may overwrite taskrect.pik with Task samples while it
                    // tries levels.
                    newNode = GreedyUsingIntervals(task, taskrect, positionScore, ref score1, ref score2);
                    break;
                case FreeRectChoiceHeuristic.GreedyMinF:
                    // GreedyMinFUsingIntervals always reads task.Pik, so a null task throws from
                    // there.
                    newNode = GreedyMinFUsingIntervals(task, taskrect, positionScore, ref score1, ref score2);
                    break;
            }
            // Cannot fit the current rectangle.
            if (newNode.r.height == 0)
            {
                score1 = int.MaxValue;
                score2 = int.MaxValue;
            }

            return newNode;
        }

        

        /// <summary>
        /// Commits node. Every free rect it overlaps is cut into the pieces around it, pieces
        /// contained in others are pruned, and node joins usedRectangles. For example, a free rect
        /// at x 0, y 0, width 10, height 100 and a node at y 20, height 30 across the full width
        /// leave two pieces: y 0 to 20 and y 50 to 100.
        /// </summary>
        void PlaceRect(ExtRect node)
        {
            // Reading count once keeps the new pieces appended by SplitFreeNode out of this pass.
            // Stepping i and count back after a removal keeps the loop on the entry that moved
            // into slot i.
            int count = freeRectangles.Count;
            for (int i = 0; i < count; ++i)
            {
                if (SplitFreeNode(freeRectangles[i], ref node))
                {
                    freeRectangles.RemoveAt(i);
                    --i;
                    --count;
                }
            }
            //// Remove any freerects contained inside another freerect
            PruneFreeList();
            // The node is added after the cut, so it is not compared with itself, and later tests
            // see it as occupied.
            usedRectangles.Add(node);
        }
        void SplitFreeRect(ExtRect node, List<ExtRect> freeRectMatch)
        {
            int count = freeRectMatch.Count;
            for (int i = 0; i < count; ++i)
            {
                if (SplitFreeNode(freeRectMatch[i], ref node))
                {
                    freeRectMatch.RemoveAt(i);
                    --i;
                    --count;
                }
            }
            //// Remove any freerects contained inside another freerect
            PruneFreeList();
        }
        /// <summary>
        /// Dry run of PlaceRect on the caller's list. It makes the same cut and prune, but only
        /// emulatedFR changes, and it returns how many free rects remain. The Greedy heuristics
        /// pass a new list of the bus's free rects, so freeRectangles is untouched.
        /// </summary>
        public int emulatePlaceRect(ExtRect node, List<ExtRect> emulatedFR)
        {
            // Same fixed-count loop as PlaceRect, so the pieces appended during the pass are not
            // split again.
            int count = emulatedFR.Count;
            for (int i = 0; i < count; ++i)
            {
                if (emulateSplitFreeNode(emulatedFR[i], node, emulatedFR))
                {
                    emulatedFR.RemoveAt(i);
                    --i;
                    --count;
                }
            }
            //// Remove any freerects contained inside another freerect
            emulatePruneFreeList(emulatedFR);

            // This count becomes newY in the Greedy heuristics. It is a number of free rects, not
            // a coordinate.
            return emulatedFR.Count;
        }
        /// <summary>
        /// Bottom-left rule. Among the free rects of the bus that are large enough and pass
        /// testfunction, it keeps the one where the task's top would be lowest, with ties going to
        /// the smaller x. The returned node has the task's size at that free rect's corner, and its
        /// height is 0 if SR or power refuses it.
        /// </summary>
        ExtRect FindPositionForNewNodeBottomLeft(ExtRect taskrect, ref float bestY, ref float bestX)
        {
            float prevheight = 0;

            ExtRect bestNode = new ExtRect();
            // Only bestY is reset here. bestX keeps the caller's value, which is int.MaxValue when
            // called from ScoreRect.
            bestY = int.MaxValue;

            // Keeps only free rects lying wholly inside the column of taskrect.bus.
            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);
            for (int i = 0; i < freeRectPerBus.Count; ++i)
            {
                // testfunction receives the free rect, so the concurrency test covers that rect's
                // whole y range, not only the part the task would use.
                if (testfunction(usedRectangles, freeRectPerBus[i], taskrect.taskid, concurrency) && freeRectPerBus[i].r.width >= taskrect.r.width && freeRectPerBus[i].r.height >= taskrect.r.height)
                {
                    // The task's top if placed at the free rect's bottom. A free rect at y 40 and
                    // a task of height 15 give 55.
                    float topSideY = freeRectPerBus[i].r.y + taskrect.r.height;
                    // On equal tops the smaller x wins. Equal x keeps the earlier free rect.
                    if (topSideY < bestY || (topSideY == bestY && freeRectPerBus[i].r.x < bestX))
                    {
                        bestNode.r.x = freeRectPerBus[i].r.x;
                        bestNode.r.y = freeRectPerBus[i].r.y;
                        // bestNode is reused for every improvement, so each field is set again,
                        // including those a previous candidate set.
                        bestNode.setsFQ(taskrect.sFQ);
                        bestNode.setsV(taskrect.sV);
                        bestNode.setfk(taskrect.fk);
                        bestNode.setspk(taskrect.spk);
                        bestNode.setpk(taskrect.pk);
                        bestNode.setpik(taskrect.pik);
                        bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                        bestNode.settk(taskrect.tk);
                        bestNode.SR = taskrect.SR;
                        bestNode.taskid = taskrect.taskid;
                        bestNode.bus = taskrect.bus;
                        bestNode.island = taskrect.island;

                        bestNode.r.width = taskrect.r.width;
                        bestNode.r.height = taskrect.r.height;

                        bestY = topSideY;
                        // The x is truncated to an int before it is stored as the tie-break value.
                        bestX = (int)freeRectPerBus[i].r.x;
                        // The free rect's full height is passed to checkForSR as the room
                        // available for an SR shift.
                        prevheight = freeRectPerBus[i].r.height;
                        // The checks run in order: SR, then power. Each sets the height to 0 on
                        // failure, and checkForSR can move bestNode up by SR before the power test
                        // sees it.
                        if (includeSR)
                        {
                            if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                bestNode.r.height = 0;
                        }
                        // power_enable together with use_power_intervals selects exactly one of
                        // the two power tests. With power_enable off, neither runs.
                        if (power_enable && use_power_intervals)
                        {
                            if (testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && !use_power_intervals)
                        {
                            if (testfunctionPower(usedRectangles, bestNode, power_limit))
                                bestNode.r.height = 0;
                        }
                    }
                }
            }
            // The node returned belongs to the last improving candidate, whatever its checks
            // decided.
            return bestNode;
        }
        /// <summary>
        /// Best short side fit. For each free rect of the bus that is large enough and allowed, the
        /// smaller of the horizontal and vertical leftovers is the main score, and the larger
        /// breaks ties. A 10 by 50 free rect with an 8 by 20 task leaves 2 and 30, so the short
        /// score is 2 and the long score is 30.
        /// </summary>
        ExtRect FindPositionForNewNodeBestShortSideFit(ExtRect taskrect, ref float bestShortSideFit, ref float bestLongSideFit)
        {
            float prevheight = 0;

            ExtRect bestNode = new ExtRect();
            // Only the main score is reset. The tie value comes from the caller, which is
            // int.MaxValue from ScoreRect and 0 from DirectInsert.
            bestShortSideFit = int.MaxValue;

            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);
            for (int i = 0; i < freeRectPerBus.Count; ++i)
            {
                // Try to place the rectangle in upright (non-flipped) orientation.
                if (testfunction(usedRectangles, freeRectPerBus[i], taskrect.taskid, concurrency) && freeRectPerBus[i].r.width >= taskrect.r.width && freeRectPerBus[i].r.height >= taskrect.r.height)
                {
                    // The size test above already makes both leftovers zero or positive.
                    float leftoverHoriz = Mathf.Abs(freeRectPerBus[i].r.width - taskrect.r.width);
                    float leftoverVert = Mathf.Abs(freeRectPerBus[i].r.height - taskrect.r.height);
                    float shortSideFit = Mathf.Min(leftoverHoriz, leftoverVert);
                    float longSideFit = Mathf.Max(leftoverHoriz, leftoverVert);

                    // A smaller short-side leftover wins. On a tie, the smaller long-side leftover
                    // wins.
                    if (shortSideFit < bestShortSideFit || (shortSideFit == bestShortSideFit && longSideFit < bestLongSideFit))
                    {
                        bestNode.r.x = freeRectPerBus[i].r.x;
                        bestNode.r.y = freeRectPerBus[i].r.y;
                        bestNode.setsFQ(taskrect.sFQ);
                        bestNode.setsV(taskrect.sV);
                        bestNode.setfk(taskrect.fk);
                        bestNode.setspk(taskrect.spk);
                        bestNode.setpk(taskrect.pk);
                        bestNode.setpik(taskrect.pik);
                        bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                        bestNode.settk(taskrect.tk);
                        bestNode.SR = taskrect.SR;
                        bestNode.taskid = taskrect.taskid;
                        bestNode.bus = taskrect.bus;
                        bestNode.island = taskrect.island;
                        bestNode.r.width = taskrect.r.width;
                        bestNode.r.height = taskrect.r.height;
                        bestShortSideFit = shortSideFit;
                        bestLongSideFit = longSideFit;
                        prevheight = freeRectPerBus[i].r.height;
                        if (includeSR)
                        {
                            if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && use_power_intervals)
                        {
                            if (testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && !use_power_intervals)
                        {
                            if (testfunctionPower(usedRectangles, bestNode, power_limit))
                                bestNode.r.height = 0;
                        }
                    }
                }
            }
            return bestNode;
        }
        /// <summary>
        /// Best long side fit, ranked on the larger leftover first. With an 8 by 20 task, a 10 by
        /// 50 free rect scores long 30 and short 2, so a 10 by 45 free rect, which scores long 25,
        /// would beat it.
        /// </summary>
        ExtRect FindPositionForNewNodeBestLongSideFit(ExtRect taskrect, ref float bestShortSideFit, ref float bestLongSideFit)
        {
            float prevheight = 0;
            ExtRect bestNode = new ExtRect();
            // Only the long-side score is reset here. The short-side tie value keeps whatever the
            // caller passed in.
            bestLongSideFit = int.MaxValue;
            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);
            for (int i = 0; i < freeRectPerBus.Count; ++i)
            {
                // Try to place the rectangle in upright (non-flipped) orientation.
                if (testfunction(usedRectangles, freeRectPerBus[i], taskrect.taskid, concurrency) && freeRectPerBus[i].r.width >= taskrect.r.width && freeRectPerBus[i].r.height >= taskrect.r.height)
                {
                    float leftoverHoriz = Mathf.Abs(freeRectPerBus[i].r.width - taskrect.r.width);
                    float leftoverVert = Mathf.Abs(freeRectPerBus[i].r.height - taskrect.r.height);
                    float shortSideFit = Mathf.Min(leftoverHoriz, leftoverVert);
                    float longSideFit = Mathf.Max(leftoverHoriz, leftoverVert);

                    // A smaller long-side leftover wins. The short side decides only exact ties.
                    if (longSideFit < bestLongSideFit || (longSideFit == bestLongSideFit && shortSideFit < bestShortSideFit))
                    {
                        bestNode.r.x = freeRectPerBus[i].r.x;
                        bestNode.r.y = freeRectPerBus[i].r.y;
                        bestNode.setsFQ(taskrect.sFQ);
                        bestNode.setsV(taskrect.sV);
                        bestNode.setfk(taskrect.fk);
                        bestNode.setspk(taskrect.spk);
                        bestNode.setpk(taskrect.pk);
                        bestNode.setpik(taskrect.pik);
                        bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                        bestNode.settk(taskrect.tk);
                        bestNode.SR = taskrect.SR;
                        bestNode.taskid = taskrect.taskid;
                        bestNode.bus = taskrect.bus;
                        bestNode.island = taskrect.island;
                        bestNode.r.width = taskrect.r.width;
                        bestNode.r.height = taskrect.r.height;
                        bestShortSideFit = shortSideFit;
                        bestLongSideFit = longSideFit;
                        prevheight = freeRectPerBus[i].r.height;
                        if (includeSR)
                        {
                            if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && use_power_intervals)
                        {
                            if (testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && !use_power_intervals)
                        {
                            if (testfunctionPower(usedRectangles, bestNode, power_limit))
                                bestNode.r.height = 0;
                        }
                    }
                }
            }
            return bestNode;
        }
        /// <summary>
        /// Best area fit. It ranks by leftover area (free area minus task area) and breaks ties
        /// with the short-side leftover. A 10 by 50 free rect and an 8 by 20 task leave 500 - 160 =
        /// 340.
        /// </summary>
        ExtRect FindPositionForNewNodeBestAreaFit(ExtRect taskrect, ref float bestAreaFit, ref float bestShortSideFit)
        {
            float prevheight = 0;
            ExtRect bestNode = new ExtRect();
            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);
            // Set after the filter. Only the area score is reset, and the short-side tie value
            // comes from the caller.
            bestAreaFit = int.MaxValue;
            for (int i = 0; i < freeRectPerBus.Count; ++i)
            {
                if (testfunction(usedRectangles, freeRectPerBus[i], taskrect.taskid, concurrency))
                {
                    // The area is computed for every allowed free rect, but only rects that pass
                    // the size test below are compared.
                    float areaFit = freeRectPerBus[i].r.width * freeRectPerBus[i].r.height - taskrect.r.width * taskrect.r.height;
                    if (freeRectPerBus[i].r.width >= taskrect.r.width && freeRectPerBus[i].r.height >= taskrect.r.height)
                    {
                        float leftoverHoriz = Mathf.Abs(freeRectPerBus[i].r.width - taskrect.r.width);
                        float leftoverVert = Mathf.Abs(freeRectPerBus[i].r.height - taskrect.r.height);
                        float shortSideFit = Mathf.Min(leftoverHoriz, leftoverVert);
                        // A smaller wasted area wins. Equal areas go to the tighter short side.
                        if (areaFit < bestAreaFit || (areaFit == bestAreaFit && shortSideFit < bestShortSideFit))
                        {
                            bestNode.r.x = freeRectPerBus[i].r.x;
                            bestNode.r.y = freeRectPerBus[i].r.y;
                            bestNode.setsFQ(taskrect.sFQ);
                            bestNode.setsV(taskrect.sV);
                            bestNode.setspk(taskrect.spk);
                            bestNode.setfk(taskrect.fk);
                            bestNode.setpk(taskrect.pk);
                            bestNode.setpik(taskrect.pik);
                            bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                            bestNode.settk(taskrect.tk);
                            bestNode.SR = taskrect.SR;
                            bestNode.taskid = taskrect.taskid;
                            bestNode.bus = taskrect.bus;
                            bestNode.island = taskrect.island;
                            bestNode.r.width = taskrect.r.width;
                            bestNode.r.height = taskrect.r.height;
                            bestShortSideFit = shortSideFit;
                            bestAreaFit = areaFit;
                            prevheight = freeRectPerBus[i].r.height;
                            if (includeSR)
                            {
                                if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                    bestNode.r.height = 0;
                            }
                            if (power_enable && use_power_intervals)
                            {
                                if (testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL))
                                    bestNode.r.height = 0;
                            }
                            if (power_enable && !use_power_intervals)
                            {
                                if (testfunctionPower(usedRectangles, bestNode, power_limit))
                                    bestNode.r.height = 0;
                            }
                        }
                    }
                }
            }
            return bestNode;
        }
        /// <summary>
        /// For the task's bus, it sorts the free rects by width, takes the one at positionScore and
        /// tries every level fFQ, from the last index down, whose F is within Fmax, at width
        /// fk[fFQ] and height tk[fFQ, sV - 1]. A size that fits is scored by how densely all used
        /// area would fill the bin up to the resulting top, and the lowest score is kept. The
        /// do-while moves to the next free rect only while power_enable is set and the last kept
        /// candidate failed the power test.
        /// </summary>
        ExtRect FindPositionForNewNodeGreedy(ExtRect taskrect, int positionScore, ref float bestOccupancy, ref float bestY)
        {
            float prevheight = 0;
            // h and w start as the task's own size but are replaced by the size of each level
            // tried.
            float h = taskrect.r.height;
            float w = taskrect.r.width;
            // powfunc records whether the last kept candidate failed the power test, which decides
            // whether the do-while tries another free rect.
            bool powfunc = false;

            ExtRect bestNode = new ExtRect();

            bestOccupancy = int.MaxValue;

            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);

            // Sorting by width, narrowest first, makes positionScore walk from the narrowest free
            // rect of the bus to the widest.
            freeRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.width.CompareTo(p2.r.width); });
            List<ExtRect> usedRectPerBus = usedRectangles.FindAll(p => p.bus == taskrect.bus);
            // After this sort, the last entry has the highest top on this bus, which sets the
            // floor for ymax below.
            usedRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
            // A positionScore at or past the bus's free rect count leaves nothing to try, and the
            // empty node is returned.
            if (freeRectPerBus.Count > 0 && positionScore < freeRectPerBus.Count)
            {
                // Each pass tests one free rect. powfunc is cleared first so that a rejection from
                // an earlier free rect does not carry over.
                do
                {
                    powfunc = false;
                    // Levels are tried from the last index down. A later, lower index replaces the
                    // kept node only if its occupancy score is strictly lower or it wins the tie
                    // test.
                    for (int fFQ = taskrect.fk.Length - 1; fFQ >= 0; fFQ--)
                    {
                        // A level whose F value is above the task's Fmax is skipped entirely.
                        if (F[fFQ] <= taskrect.Fmax)
                        {
                            
                            // Each level has its own size. The height comes from tk at that level
                            // with column sV - 1, and the width from fk.
                            h = taskrect.tk[fFQ, taskrect.sV - 1];
                            w = taskrect.fk[fFQ];
                            // The level must fit inside the single free rect at positionScore.
                            // Other free rects are reached only through the do-while.
                            if (freeRectPerBus[positionScore].r.width >= w && freeRectPerBus[positionScore].r.height >= h)
                            {
                                prevheight = freeRectPerBus[positionScore].r.height;
                                // ymax is the bus's top after placement: the task's top in this
                                // free rect or the bus's current highest top, whichever is higher.
                                // A free rect at y 40 with h 15 under a bus top of 70 gives 70,
                                // not 55.
                                int ymax = (int)freeRectPerBus[positionScore].r.y + (int)h;
                                if (usedRectPerBus.Count > 0) 
                                    ymax = Math.Max((int)freeRectPerBus[positionScore].r.y + (int)h, (int)usedRectPerBus[usedRectPerBus.Count - 1].r.yMax);

                                // OccupancypertopSide divides the used area plus this task by
                                // binWidth times ymax. Its reciprocal times 1000 makes denser
                                // packings score lower. An area of 400 in a bin 30 wide up to ymax
                                // 40 gives 400 / 1200, so the score is about 3000.
                                float currentOccupancy = 1 / OccupancypertopSide(ymax, w, h) * 1000; 
                                ExtRect tempFreeRectPerBus = new ExtRect();
                                List<ExtRect> testFR = new List<ExtRect>();
                                // testFR is a new list holding the same free rect objects.
                                // emulatePlaceRect only removes entries from it and adds new
                                // pieces, so freeRectangles stays as it is.
                                freeRectPerBus.ForEach(t => { testFR.Add(t); });
                                tempFreeRectPerBus.r.x = freeRectPerBus[positionScore].r.x;
                                tempFreeRectPerBus.r.y = freeRectPerBus[positionScore].r.y;
                                tempFreeRectPerBus.r.width = w;
                                tempFreeRectPerBus.r.height = h;
                                // newY is the free rect count after the dry run, not a y value.
                                int newY = emulatePlaceRect(tempFreeRectPerBus, testFR);

                                // The score is compared with bestOccupancy, which holds a
                                // truncated int. A candidate scoring 3000.4 therefore does not
                                // beat a kept 3000.
                                if (currentOccupancy < bestOccupancy || (currentOccupancy == bestOccupancy && ymax < bestY))
                                {
                                    bestNode.r.x = freeRectPerBus[positionScore].r.x;
                                    bestNode.r.y = freeRectPerBus[positionScore].r.y;
                                    bestNode.setfk(taskrect.fk);
                                    bestNode.setpk(taskrect.pk);
                                    bestNode.setspk(taskrect.spk);
                                    bestNode.settk(taskrect.tk);
                                    bestNode.setsFQ(fFQ);
                                    bestNode.setsV(taskrect.sV);
                                    bestNode.setpik(taskrect.pik);
                                    bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                                    bestNode.r.width = w;
                                    bestNode.r.height = h;
                                    // The kept score is truncated, so 3000.9 is stored as 3000 and
                                    // every later comparison uses the whole number.
                                    bestOccupancy =(int) currentOccupancy;
                                    bestY = newY;
                                    // SR, taskid, bus and island are copied only when set. A null
                                    // or zero value leaves whatever bestNode received from an
                                    // earlier candidate.
                                    if (taskrect.SR != null)
                                        bestNode.SR = taskrect.SR;
                                    if (taskrect.taskid != 0)
                                        bestNode.taskid = taskrect.taskid;
                                    if (taskrect.bus != 0)
                                        bestNode.bus = taskrect.bus;
                                    if (taskrect.island != 0)
                                        bestNode.island = taskrect.island;
                                    // wrapper_impact is carried over unconditionally, unlike the
                                    // fields above.
                                    bestNode.wrapper_impact = taskrect.wrapper_impact;


                                    // With includeSR, testfunction runs only after the SR check
                                    // passes. Without it, testfunction alone decides. Either
                                    // failure sets the height to 0.
                                    if (includeSR)
                                    {
                                        if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                            bestNode.r.height = 0;
                                        else
                                        {
                                            if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                                bestNode.r.height = 0;
                                        }
                                    }
                                    else if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                        bestNode.r.height = 0;
                                    // This power test runs whether or not power_enable is set.
                                    // power_enable only decides, in the loop condition, whether a
                                    // power rejection moves on to the next free rect.
                                    if (use_power_intervals)
                                    {
                                        powfunc = testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL);
                                        if (powfunc)
                                            bestNode.r.height = 0;
                                    }
                                    else
                                    {
                                        powfunc = testfunctionPower(usedRectangles, bestNode, power_limit);
                                        if (powfunc)
                                            bestNode.r.height = 0;
                                    }
                                }
                            }
                        }
                    }
                    // The next pass, if any, uses the next wider free rect of the bus.
                    positionScore++;

                } while (powfunc == true && positionScore < freeRectPerBus.Count && power_enable == true);
            }
            return bestNode;
        }

        /// <summary>
        /// Interval version of Greedy. With power_enable, the lowest level index tried comes from
        /// taskrect.testCorePowerLimitFunction. With use_power_intervals, each level first copies
        /// its samples from task.Pik into taskrect.pik, so the input rect ends up with the samples
        /// of the last level copied. The power tests are gated by power_enable, unlike in
        /// FindPositionForNewNodeGreedy.
        /// </summary>
        ExtRect GreedyUsingIntervals(Task task, ExtRect taskrect, int positionScore, ref float bestOccupancy, ref float bestY)
        {
            float prevheight = 0;
            float h = taskrect.r.height;
            float w = taskrect.r.width;
            bool powfunc = false;

            ExtRect bestNode = new ExtRect();

            bestOccupancy = int.MaxValue;

            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);

            freeRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.width.CompareTo(p2.r.width); });
            List<ExtRect> usedRectPerBus = usedRectangles.FindAll(p => p.bus == taskrect.bus);
            usedRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });

            if (freeRectPerBus.Count > 0 && positionScore < freeRectPerBus.Count)
            {
                do
                {
                    powfunc = false;
                    int start = 0;
                    // Without power_enable, start stays 0 and every level down to index 0 is
                    // tried.
                    if (power_enable)
                    {
                        // Levels below start are never tried, so the returned index acts as a
                        // floor for fFQ.
                        start = taskrect.testCorePowerLimitFunction(0, task, staticPower, power_limit, use_power_intervals, spower_enable);
                    }
                    // The loop runs from the last index down to start. If start is past the last
                    // index, no level is tried and the node stays empty.
                    for (int fFQ = taskrect.fk.Length - 1; fFQ >= start; fFQ--)
                    {
                        if (F[fFQ] <= taskrect.Fmax)
                        {
                            h = taskrect.tk[fFQ, taskrect.sV - 1];
                            w = taskrect.fk[fFQ];
                            // The samples are copied before the size test, so taskrect.pik changes
                            // even for levels that do not fit.
                            if (use_power_intervals)
                            {
                                // Pik is read as [level, sV - 1, sample], and the number of
                                // samples comes from its third dimension.
                                for (int j = 0; j < task.Pik.GetLength(2); j++)
                                {
                                    taskrect.pik[j] = task.Pik[fFQ, taskrect.sV - 1, j];
                                }
                            }
                            // Sizes and scoring then follow FindPositionForNewNodeGreedy exactly:
                            // ymax, the occupancy score, the dry run and the field copies.
                            if (freeRectPerBus[positionScore].r.width >= w && freeRectPerBus[positionScore].r.height >= h)
                            {
                                int ymax = (int)freeRectPerBus[positionScore].r.y + (int)h;
                                if (usedRectPerBus.Count > 0)
                                {
                                    ymax = Math.Max((int)freeRectPerBus[positionScore].r.y + (int)h, (int)usedRectPerBus[usedRectPerBus.Count - 1].r.yMax);
                                }

                                float currentOccupancy = 1 / OccupancypertopSide(ymax, w, h) * 1000;
                                ExtRect tempFreeRectPerBus = new ExtRect();
                                List<ExtRect> testFR = new List<ExtRect>();
                                freeRectPerBus.ForEach(t => { testFR.Add(t); });
                                tempFreeRectPerBus.r.x = freeRectPerBus[positionScore].r.x;
                                tempFreeRectPerBus.r.y = freeRectPerBus[positionScore].r.y;
                                tempFreeRectPerBus.r.width = w;
                                tempFreeRectPerBus.r.height = h;
                                int newY = emulatePlaceRect(tempFreeRectPerBus, testFR);

                                if (currentOccupancy < bestOccupancy || (currentOccupancy == bestOccupancy && ymax < bestY))
                                {
                                    bestNode.r.x = freeRectPerBus[positionScore].r.x;
                                    bestNode.r.y = freeRectPerBus[positionScore].r.y;
                                    bestNode.setfk(taskrect.fk);
                                    bestNode.setpk(taskrect.pk);
                                    bestNode.setspk(taskrect.spk);
                                    bestNode.settk(taskrect.tk);
                                    bestNode.setsFQ(fFQ);
                                    bestNode.setsV(taskrect.sV);
                                    bestNode.setpik(taskrect.pik);
                                    bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                                    bestNode.r.width = w;
                                    bestNode.r.height = h;
                                    bestOccupancy = (int)currentOccupancy;
                                    bestY = newY;
                                    if (taskrect.SR != null)
                                        bestNode.SR = taskrect.SR;
                                    if (taskrect.taskid != 0)
                                        bestNode.taskid = taskrect.taskid;
                                    if (taskrect.bus != 0)
                                        bestNode.bus = taskrect.bus;
                                    if (taskrect.island != 0)
                                        bestNode.island = taskrect.island;
                                    bestNode.wrapper_impact = taskrect.wrapper_impact;
                                    prevheight = freeRectPerBus[positionScore].r.height;

                                    if (includeSR)
                                    {
                                        if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                            bestNode.r.height = 0;
                                        else
                                        {
                                            if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                                bestNode.r.height = 0;
                                        }
                                    }
                                    else if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                        bestNode.r.height = 0;
                                    // Unlike FindPositionForNewNodeGreedy, the power tests here
                                    // run only when power_enable is set, so powfunc stays false
                                    // without it.
                                    if (power_enable)
                                    {
                                        if (use_power_intervals)
                                        {
                                            powfunc = testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL);
                                            if (powfunc)
                                                bestNode.r.height = 0;
                                        }
                                        else
                                        {
                                            powfunc = testfunctionPower(usedRectangles, bestNode, power_limit);
                                            if (powfunc)
                                                bestNode.r.height = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // With power disabled, the condition walks every free rect from positionScore
                    // on and keeps the best over all of them. With power enabled, it stops at the
                    // first free rect whose last kept candidate passed the power test.
                    positionScore++;
                } while (positionScore < freeRectPerBus.Count && (powfunc == true || power_enable == false));
            }
            return bestNode;
        }
        /// <summary>
        /// Greedy restricted to one size. The level loop covers only the last index of fk, so in
        /// each free rect visited the task is tried at width fk[last] and height tk[last, sV - 1].
        /// If F at that index is above Fmax, nothing is tried and the node stays empty.
        /// </summary>
        ExtRect FindPositionForNewNodeGreedyMinF(ExtRect taskrect, int positionScore, ref float bestOccupancy, ref float bestY)
        {
            float prevheight = 0;
            float h = taskrect.r.height;
            float w = taskrect.r.width;
            bool powfunc = false;

            ExtRect bestNode = new ExtRect();

            bestOccupancy = int.MaxValue;

            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);

            freeRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.width.CompareTo(p2.r.width); });
            List<ExtRect> usedRectPerBus = usedRectangles.FindAll(p => p.bus == taskrect.bus);
            usedRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });

            if (freeRectPerBus.Count > 0 && positionScore < freeRectPerBus.Count)
            {
                do
                {
                    powfunc = false;
                    // The loop's bound equals its start, so it runs at most once.
                    for (int fFQ = taskrect.fk.Length - 1; fFQ >= taskrect.fk.Length - 1; fFQ--)
                    {
                        if (F[fFQ] <= taskrect.Fmax)
                        {
                            
                            h = taskrect.tk[fFQ, taskrect.sV - 1];
                            w = taskrect.fk[fFQ];
                            // Only the one fixed size is tested against the free rect at
                            // positionScore.
                            if (freeRectPerBus[positionScore].r.width >= w && freeRectPerBus[positionScore].r.height >= h)
                            {
                                int ymax = (int)freeRectPerBus[positionScore].r.y + (int)h;
                                if (usedRectPerBus.Count > 0)
                                {
                                    ymax = Math.Max((int)freeRectPerBus[positionScore].r.y + (int)h, (int)usedRectPerBus[usedRectPerBus.Count - 1].r.yMax);
                                }

                                float currentOccupancy = 1 / OccupancypertopSide(ymax, w, h) * 1000;
                                ExtRect tempFreeRectPerBus = new ExtRect();
                                List<ExtRect> testFR = new List<ExtRect>();
                                freeRectPerBus.ForEach(t => { testFR.Add(t); });
                                tempFreeRectPerBus.r.x = freeRectPerBus[positionScore].r.x;
                                tempFreeRectPerBus.r.y = freeRectPerBus[positionScore].r.y;
                                tempFreeRectPerBus.r.width = w;
                                tempFreeRectPerBus.r.height = h;
                                int newY = emulatePlaceRect(tempFreeRectPerBus, testFR);

                                if (currentOccupancy < bestOccupancy || (currentOccupancy == bestOccupancy && ymax < bestY))
                                {
                                    bestNode.r.x = freeRectPerBus[positionScore].r.x;
                                    bestNode.r.y = freeRectPerBus[positionScore].r.y;
                                    bestNode.setfk(taskrect.fk);
                                    bestNode.setpk(taskrect.pk);
                                    bestNode.setspk(taskrect.spk);
                                    bestNode.settk(taskrect.tk);
                                    bestNode.setsFQ(fFQ);
                                    bestNode.setsV(taskrect.sV);
                                    bestNode.setpik(taskrect.pik);
                                    bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                                    bestNode.r.width = w;
                                    bestNode.r.height = h;
                                    bestOccupancy = (int)currentOccupancy;
                                    bestY = newY;
                                    if (taskrect.SR != null)
                                        bestNode.SR = taskrect.SR;
                                    if (taskrect.taskid != 0)
                                        bestNode.taskid = taskrect.taskid;
                                    if (taskrect.bus != 0)
                                        bestNode.bus = taskrect.bus;
                                    if (taskrect.island != 0)
                                        bestNode.island = taskrect.island;
                                    bestNode.wrapper_impact = taskrect.wrapper_impact;
                                    prevheight = freeRectPerBus[positionScore].r.height;

                                    if (includeSR)
                                    {
                                        if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                            bestNode.r.height = 0;
                                        else
                                        {
                                            if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                                bestNode.r.height = 0;
                                        }
                                    }
                                    else if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                        bestNode.r.height = 0;

                                    // As in Greedy, the power test runs regardless of
                                    // power_enable, which only governs moving on after a
                                    // rejection.
                                    if (use_power_intervals)
                                    {
                                        powfunc = testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL);
                                        if (powfunc)
                                            bestNode.r.height = 0;
                                    }
                                    else
                                    {
                                        powfunc = testfunctionPower(usedRectangles, bestNode, power_limit);
                                        if (powfunc)
                                            bestNode.r.height = 0;
                                    }
                                }
                            }
                        }
                    }
                    // The do-while advances to the next wider free rect only while power is
                    // enabled and this one was refused for power.
                    positionScore++;

                } while (powfunc == true && positionScore < freeRectPerBus.Count && power_enable == true);
            }
            return bestNode;
        }
        /// <summary>
        /// Interval version of GreedyMinF. It tries one level, the last index, and always copies
        /// that level's samples from task.Pik, whatever use_power_intervals says. The power tests
        /// are gated by power_enable, and the loop condition matches GreedyUsingIntervals.
        /// </summary>
        ExtRect GreedyMinFUsingIntervals(Task task, ExtRect taskrect, int positionScore, ref float bestOccupancy, ref float bestY)
        {
            float prevheight = 0;
            float h = taskrect.r.height;
            float w = taskrect.r.width;
            bool powfunc = false;

            ExtRect bestNode = new ExtRect();

            bestOccupancy = int.MaxValue;

            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);

            freeRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.width.CompareTo(p2.r.width); });
            List<ExtRect> usedRectPerBus = usedRectangles.FindAll(p => p.bus == taskrect.bus);
            usedRectPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });

            if (freeRectPerBus.Count > 0 && positionScore < freeRectPerBus.Count)
            {
                do
                {
                    powfunc = false;
                    // Like GreedyMinF, this runs at most once, for the last index.
                    for (int fFQ = taskrect.fk.Length - 1; fFQ >= taskrect.fk.Length - 1; fFQ--)
                    {
                        if (F[fFQ] <= taskrect.Fmax)
                        {
                            
                            h = taskrect.tk[fFQ, taskrect.sV - 1];
                            w = taskrect.fk[fFQ];
                            // This copy has no use_power_intervals guard, so task must be non-null
                            // whenever the level passes the F test.
                            for (int j = 0; j < task.Pik.GetLength(2); j++)
                            {
                                taskrect.pik[j] = task.Pik[fFQ, taskrect.sV - 1, j];
                            }
                            if (freeRectPerBus[positionScore].r.width >= w && freeRectPerBus[positionScore].r.height >= h)
                            {
                                int ymax = (int)freeRectPerBus[positionScore].r.y + (int)h;
                                if (usedRectPerBus.Count > 0)
                                {
                                    ymax = Math.Max((int)freeRectPerBus[positionScore].r.y + (int)h, (int)usedRectPerBus[usedRectPerBus.Count - 1].r.yMax);
                                }

                                float currentOccupancy = 1 / OccupancypertopSide(ymax, w, h) * 1000;
                                ExtRect tempFreeRectPerBus = new ExtRect();
                                List<ExtRect> testFR = new List<ExtRect>();
                                freeRectPerBus.ForEach(t => { testFR.Add(t); });
                                tempFreeRectPerBus.r.x = freeRectPerBus[positionScore].r.x;
                                tempFreeRectPerBus.r.y = freeRectPerBus[positionScore].r.y;
                                tempFreeRectPerBus.r.width = w;
                                tempFreeRectPerBus.r.height = h;
                                int newY = emulatePlaceRect(tempFreeRectPerBus, testFR);

                                if (currentOccupancy < bestOccupancy || (currentOccupancy == bestOccupancy && ymax < bestY))
                                {
                                    bestNode.r.x = freeRectPerBus[positionScore].r.x;
                                    bestNode.r.y = freeRectPerBus[positionScore].r.y;
                                    bestNode.setfk(taskrect.fk);
                                    bestNode.setpk(taskrect.pk);
                                    bestNode.setspk(taskrect.spk);
                                    bestNode.settk(taskrect.tk);
                                    bestNode.setsFQ(fFQ);
                                    bestNode.setsV(taskrect.sV);
                                    bestNode.setpik(taskrect.pik);
                                    bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                                    bestNode.r.width = w;
                                    bestNode.r.height = h;
                                    bestOccupancy = (int)currentOccupancy;
                                    bestY = newY;
                                    if (taskrect.SR != null)
                                        bestNode.SR = taskrect.SR;
                                    if (taskrect.taskid != 0)
                                        bestNode.taskid = taskrect.taskid;
                                    if (taskrect.bus != 0)
                                        bestNode.bus = taskrect.bus;
                                    if (taskrect.island != 0)
                                        bestNode.island = taskrect.island;
                                    bestNode.wrapper_impact = taskrect.wrapper_impact;
                                    prevheight = freeRectPerBus[positionScore].r.height;

                                    if (includeSR)
                                    {
                                        if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                            bestNode.r.height = 0;
                                        else
                                        {
                                            if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                                bestNode.r.height = 0;
                                        }
                                    }
                                    else if (!testfunction(usedRectangles, bestNode, taskrect.taskid, concurrency))
                                        bestNode.r.height = 0;
                                    // Power is tested only with power_enable on. Without it,
                                    // powfunc stays false and the do-while scans every free rect
                                    // from positionScore.
                                    if (power_enable)
                                    {
                                        if (use_power_intervals)
                                        {
                                            powfunc = testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL);
                                            if (powfunc)
                                                bestNode.r.height = 0;
                                        }
                                        else
                                        {
                                            powfunc = testfunctionPower(usedRectangles, bestNode, power_limit);
                                            if (powfunc)
                                                bestNode.r.height = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Same loop rule as GreedyUsingIntervals: scan everything when power is off,
                    // and stop at the first power pass when it is on.
                    positionScore++;
                } while (positionScore < freeRectPerBus.Count && (powfunc == true || power_enable == false));
            }
            return bestNode;
        }
        /// <summary>
        /// Returns the length of the overlap of two closed intervals, or 0 when they are apart.
        /// Intervals that only touch also give 0, because the lower end minus the higher start is
        /// then 0. [0, 10] with [5, 20] gives 5.
        /// </summary>
        float CommonIntervalLength(float i1start, float i1end, float i2start, float i2end)
        {
            if (i1end < i2start || i2end < i1start)
                return 0;
            return Mathf.Min(i1end, i2end) - Mathf.Max(i1start, i2start);
        }
        /// <summary>
        /// Contact score for a task placed at x, y. Its height counts for touching the left or
        /// right bin edge, its width for touching the bottom or top edge, and each used rect adds
        /// the length of the edge it shares. At x 0, y 0, with width 10 and height 20, the bin
        /// edges alone give 20 + 10 = 30.
        /// </summary>
        float ContactPointScoreNode(float x, float y, float width, float height)
        {
            float score = 0f;

            // x is 0 only in the first bus column, and x + width equals binWidth only at the right
            // edge of the last column.
            if (x == 0 || x + width == binWidth)
                score += height;
            if (y == 0 || y + height == binHeight)
                score += width;

            for (int i = 0; i < usedRectangles.Count; i++)
            {
                // A used rect directly to the left or right adds their shared y length. A used
                // rect directly above or below adds their shared x length. A rect touching at a
                // corner adds 0.
                if (usedRectangles[i].r.x == x + width || usedRectangles[i].r.x + usedRectangles[i].r.width == x)
                    score += CommonIntervalLength(usedRectangles[i].r.y, usedRectangles[i].r.y + usedRectangles[i].r.height, y, y + height);
                if (usedRectangles[i].r.y == y + height || usedRectangles[i].r.y + usedRectangles[i].r.height == y)
                    score += CommonIntervalLength(usedRectangles[i].r.x, usedRectangles[i].r.x + usedRectangles[i].r.width, x, x + width);
            }
            return score;
        }
        /// <summary>
        /// Contact point rule. Among the free rects of the bus that are large enough and allowed,
        /// it keeps the one with the highest contact score. Ties keep the earlier free rect, and
        /// the SR and power checks then run as in the other classic heuristics.
        /// </summary>
        ExtRect FindPositionForNewNodeContactPoint(ExtRect taskrect, ref float bestContactScore)
        {
            float prevheight = 0;
            ExtRect bestNode = new ExtRect();
            // Starting at -1 lets a placement with score 0 still be chosen.
            bestContactScore = -1;

            List<ExtRect> freeRectPerBus = freeRectangles.FindAll(p => p.r.xMin >= MinXPerBus[taskrect.bus - 1] && p.r.xMax <= MaxXPerBus[taskrect.bus - 1]);
            for (int i = 0; i < freeRectPerBus.Count; ++i)
            {
                // Try to place the rectangle in upright (non-flipped) orientation.
                if (testfunction(usedRectangles, freeRectPerBus[i], taskrect.taskid, concurrency) && freeRectPerBus[i].r.width >= taskrect.r.width && freeRectPerBus[i].r.height >= taskrect.r.height)
                {
                    float score = ContactPointScoreNode(freeRectPerBus[i].r.x, freeRectPerBus[i].r.y, taskrect.r.width, taskrect.r.height);
                    // Only a strictly higher contact score replaces the kept node. The caller
                    // negates the final score so that lower is better.
                    if (score > bestContactScore)
                    {
                        bestNode.r.x = freeRectPerBus[i].r.x;
                        bestNode.r.y = freeRectPerBus[i].r.y;
                        bestNode.setsFQ(taskrect.sFQ);
                        bestNode.setsV(taskrect.sV);
                        bestNode.setfk(taskrect.fk);
                        bestNode.setpk(taskrect.pk);
                        bestNode.setspk(taskrect.spk);
                        bestNode.setpik(taskrect.pik);
                        bestNode.setsP_INTERVAL(taskrect.P_INTERVAL);
                        bestNode.settk(taskrect.tk);
                        bestNode.SR = taskrect.SR;
                        bestNode.taskid = taskrect.taskid;
                        bestNode.bus = taskrect.bus;
                        bestNode.island = taskrect.island;
                        bestNode.r.width = taskrect.r.width;
                        bestNode.r.height = taskrect.r.height;
                        bestContactScore = score;
                        prevheight = freeRectPerBus[i].r.height;
                        if (includeSR)
                        {
                            if (checkForSR(usedRectangles, bestNode, prevheight, concurrency))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && use_power_intervals)
                        {
                            if (testfunctionPowerUsingIntervals(usedRectangles, bestNode, power_limit, bestNode.P_INTERVAL))
                                bestNode.r.height = 0;
                        }
                        if (power_enable && !use_power_intervals)
                        {
                            if (testfunctionPower(usedRectangles, bestNode, power_limit))
                                bestNode.r.height = 0;
                        }
                    }
                }
            }
            return bestNode;
        }

        /// <summary>
        /// If usedNode overlaps freeNode, appends to freeRectangles up to four maximal pieces of
        /// freeNode, lying below, above, left and right of usedNode, and returns true so that the
        /// caller removes freeNode. Each piece spans freeNode fully along the other axis, so the
        /// pieces may overlap, and each keeps freeNode's taskid. Without overlap it returns false
        /// and adds nothing.
        /// </summary>
        bool SplitFreeNode(ExtRect freeNode, ref ExtRect usedNode)
        {
            // Test with SAT if the rectangles even intersect.
            if (usedNode.r.x >= freeNode.r.x + freeNode.r.width || usedNode.r.x + usedNode.r.width <= freeNode.r.x ||
                usedNode.r.y >= freeNode.r.y + freeNode.r.height || usedNode.r.y + usedNode.r.height <= freeNode.r.y)
                return false;

            // After the early return, this test and the matching one on y below are always true,
            // so both pairs of cuts are tried for every overlap.
            if (usedNode.r.x < freeNode.r.x + freeNode.r.width && usedNode.r.x + usedNode.r.width > freeNode.r.x)
            {
                // New node at the top side of the used node.
                if ((usedNode.r.y > freeNode.r.y) && (usedNode.r.y < freeNode.r.y + freeNode.r.height))
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    // This piece runs from freeNode's y up to usedNode's y. A free rect from y 0
                    // with a used node at y 20 gives a piece of height 20.
                    newNode.r.height = usedNode.r.y - newNode.r.y;
                    freeRectangles.Add(newNode);
                }
                // New node at the bottom side of the used node.
                if (usedNode.r.y + usedNode.r.height < freeNode.r.y + freeNode.r.height)
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    // This piece starts at usedNode's top and reaches freeNode's top. A free rect
                    // at y 0 with height 100 and a used node at y 20 with height 30 give y 50 and
                    // height 50.
                    newNode.r.y = usedNode.r.y + usedNode.r.height;
                    newNode.r.height = freeNode.r.y + freeNode.r.height - (usedNode.r.y + usedNode.r.height);
                    freeRectangles.Add(newNode);
                }
            }
            if (usedNode.r.y < freeNode.r.y + freeNode.r.height && usedNode.r.y + usedNode.r.height > freeNode.r.y)
            {
                // New node at the left side of the used node.
                if (usedNode.r.x > freeNode.r.x && usedNode.r.x < freeNode.r.x + freeNode.r.width)
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    // The left piece keeps freeNode's x and ends at usedNode's x. A free rect at x
                    // 0 with width 30 and a used node at x 10 give width 10.
                    newNode.r.width = usedNode.r.x - newNode.r.x;
                    freeRectangles.Add(newNode);
                }
                // New node at the right side of the used node.
                if (usedNode.r.x + usedNode.r.width < freeNode.r.x + freeNode.r.width)
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    // The right piece starts at usedNode's right edge. With the same free rect and
                    // a used node at x 10 with width 10, it starts at x 20 with width 10.
                    newNode.r.x = usedNode.r.x + usedNode.r.width;
                    newNode.r.width = freeNode.r.x + freeNode.r.width - (usedNode.r.x + usedNode.r.width);
                    freeRectangles.Add(newNode);
                }
            }
            // true tells the caller to remove freeNode, even when usedNode covers it completely
            // and no piece was added.
            return true;
        }
        /// <summary>
        /// Same cut as SplitFreeNode, but the pieces go to emulatedFR instead of freeRectangles, so
        /// a dry run leaves the real free list alone.
        /// </summary>
        bool emulateSplitFreeNode(ExtRect freeNode, ExtRect usedNode, List<ExtRect> emulatedFR)
        {
            // Test with SAT if the rectangles even intersect.
            if (usedNode.r.x >= freeNode.r.x + freeNode.r.width || usedNode.r.x + usedNode.r.width <= freeNode.r.x ||
                usedNode.r.y >= freeNode.r.y + freeNode.r.height || usedNode.r.y + usedNode.r.height <= freeNode.r.y)
                return false;

            if (usedNode.r.x < freeNode.r.x + freeNode.r.width && usedNode.r.x + usedNode.r.width > freeNode.r.x)
            {
                // New node at the top side of the used node.
                if ((usedNode.r.y > freeNode.r.y) && (usedNode.r.y < freeNode.r.y + freeNode.r.height))
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    newNode.r.height = usedNode.r.y - newNode.r.y;
                    emulatedFR.Add(newNode);
                }
                // New node at the bottom side of the used node.
                if (usedNode.r.y + usedNode.r.height < freeNode.r.y + freeNode.r.height)
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    newNode.r.y = usedNode.r.y + usedNode.r.height;
                    newNode.r.height = freeNode.r.y + freeNode.r.height - (usedNode.r.y + usedNode.r.height);
                    emulatedFR.Add(newNode);
                }
            }
            if (usedNode.r.y < freeNode.r.y + freeNode.r.height && usedNode.r.y + usedNode.r.height > freeNode.r.y)
            {
                // New node at the left side of the used node.
                if (usedNode.r.x > freeNode.r.x && usedNode.r.x < freeNode.r.x + freeNode.r.width)
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    newNode.r.width = usedNode.r.x - newNode.r.x;
                    emulatedFR.Add(newNode);
                }
                // New node at the right side of the used node.
                if (usedNode.r.x + usedNode.r.width < freeNode.r.x + freeNode.r.width)
                {
                    ExtRect newNode = new ExtRect();
                    newNode.r = freeNode.r;
                    newNode.taskid = freeNode.taskid;
                    newNode.r.x = usedNode.r.x + usedNode.r.width;
                    newNode.r.width = freeNode.r.x + freeNode.r.width - (usedNode.r.x + usedNode.r.width);
                    emulatedFR.Add(newNode);
                }
            }
            return true;
        }
        /// <summary>
        /// Removes every free rect contained in another. When entry i lies inside a later entry, i
        /// is removed and the inner loop restarts for the entry that moved into slot i. A later
        /// entry inside i is removed in place. Of two identical rects, the earlier one is dropped.
        /// The cost grows with the square of the list length.
        /// </summary>
        void PruneFreeList()
        {
            for (int i = 0; i < freeRectangles.Count; ++i)
                for (int j = i + 1; j < freeRectangles.Count; ++j)
                {
                    // After this removal, --i and break make the outer loop revisit slot i, which
                    // now holds the next entry.
                    if (IsContainedIn(freeRectangles[i], freeRectangles[j]))
                    {
                        freeRectangles.RemoveAt(i);
                        --i;
                        break;
                    }
                    // --j keeps the inner loop on the entry that shifted into slot j.
                    if (IsContainedIn(freeRectangles[j], freeRectangles[i]))
                    {
                        freeRectangles.RemoveAt(j);
                        --j;
                    }
                }
        }
        /// <summary>
        /// Same pruning applied to a caller's list, used by the dry runs.
        /// </summary>
        void emulatePruneFreeList(List<ExtRect> emulatedFR)
        {
            for (int i = 0; i < emulatedFR.Count; ++i)
                for (int j = i + 1; j < emulatedFR.Count; ++j)
                {
                    if (IsContainedIn(emulatedFR[i], emulatedFR[j]))
                    {
                        emulatedFR.RemoveAt(i);
                        --i;
                        break;
                    }
                    if (IsContainedIn(emulatedFR[j], emulatedFR[i]))
                    {
                        emulatedFR.RemoveAt(j);
                        --j;
                    }
                }
        }
        /// <summary>
        /// True when a lies within b, edges included, so identical rects count as contained both
        /// ways.
        /// </summary>
        bool IsContainedIn(ExtRect a, ExtRect b)
        {
            return a.r.x >= b.r.x && a.r.y >= b.r.y
                && a.r.x + a.r.width <= b.r.x + b.r.width
                && a.r.y + a.r.height <= b.r.y + b.r.height;
        }
        /// <summary>
        /// Returns false when any rect in u whose concurrency entry with taskid is 0 shares part of
        /// f's y range, and true otherwise, including for an empty u. x is not compared, so rects
        /// on every bus count. u at y 10 to 30 and f at y 25 to 35 overlap. Spans that only touch,
        /// such as 10 to 30 and 30 to 40, pass.
        /// </summary>
        bool testfunction(List<ExtRect> u, ExtRect f, int taskid, int[,] conc)
        {
            for (var i = 0; i < u.Count; i++)
            {
                // The row is the placed rect's task id and the column is the candidate's id, so
                // the matrix is read one way round only.
                if (conc[u[i].taskid, taskid] == 0)
                {
                    // The first clause catches a placed rect that starts inside f. The second
                    // catches one that starts at or before f and reaches past f's bottom.
                    if ((u[i].r.y >= f.r.y && (u[i].r.y) < f.r.y + f.r.height) || (u[i].r.y <= f.r.y && u[i].r.y + u[i].r.height > f.r.y))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true when placing f would push some y slice over the power limit. The rects
        /// overlapping f in y (all of them for a single limit, or those of f's island for
        /// per-island limits) plus f itself are cut into slices at each top up to f's top. Each
        /// slice sums pk at each active rect's sFQ and sV - 1, plus static power.
        /// </summary>
        bool testfunctionPower(List<ExtRect> u, ExtRect f, float[] limit)
        {
            bool exceeds = false;
            float ymin = 0;
            float ymax = 0;
            float plimit = 0;
            List<ExtRect> affectedRects = new List<ExtRect>();
            try
            {
                // A single limit applies to rects of all islands together.
                if (limit.Length == 1)
                {
                    affectedRects = u.FindAll(p => p.r.y >= f.r.y && p.r.y < f.r.y + f.r.height || p.r.y <= f.r.y && p.r.y + p.r.height > f.r.y);
                    affectedRects.Add(f);
                    plimit = limit[0];

                    // A single limit of 0 or int.MaxValue skips the test and reports no excess.
                    if (plimit == 0 || plimit == int.MaxValue)
                        return false;
                }
                else if (limit.Length > 1)
                {
                    // With per-island limits, only rects of f's island count toward its limit.
                    affectedRects = u.FindAll(p => (p.r.y >= f.r.y && p.r.y < f.r.y + f.r.height || p.r.y <= f.r.y && p.r.y + p.r.height > f.r.y) && p.island==f.island);
                    affectedRects.Add(f);
                    // With per-island limits, an island 0 node cannot be matched to a limit and is
                    // reported as exceeding.
                    if (f.island != 0)
                        plimit = limit[f.island - 1];
                    else return true;
                }
                // Slices end at each top that is not above f's top, in ascending order. f itself
                // is included, so the last slice ends at f's top. For f from 10 to 40, with A from
                // 0 to 20 and B from 15 to 30, the slices are 10 to 20, 20 to 30 and 30 to 40.
                List<ExtRect> dupeslevelsAR = affectedRects.FindAll(p => p.r.yMax <= f.r.yMax);
                dupeslevelsAR.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                dupeslevelsAR.ForEach(t =>
                {
                    float localpower = 0;
                    float stPower = 0;
                    // The per-island marks are created fresh for each slice, so static power is
                    // counted once per island per slice.
                    int[] isstated = new int[staticPower.GetLength(0)];
                    // ymin of 0 marks the first slice, which starts at the later of t's bottom and
                    // f's bottom. Each later slice starts where the previous one ended.
                    if (ymin == 0)
                    {
                        if (t.r.yMin > f.r.yMin) ymin = t.r.yMin;
                        else ymin = f.r.yMin;
                    }
                    else ymin = ymax;
                    // The slice ends at t's top, clipped to f's top.
                    if (t.r.yMax > f.r.yMax) ymax = f.r.yMax;

                    else ymax = t.r.yMax;
                    // A rect counts in the slice if it starts inside it, or starts at or before
                    // its bottom and ends above that bottom.
                    for (int i = 0; i < affectedRects.Count; i++)
                    {
                        if ((affectedRects[i].r.yMin >= ymin && affectedRects[i].r.yMin < ymax || affectedRects[i].r.yMin <= ymin && affectedRects[i].r.yMax > ymin))
                        {
                            localpower += affectedRects[i].pk[affectedRects[i].sFQ, affectedRects[i].sV - 1];
                            if (spower_enable)
                            {
                                // Static power is added once per island per slice, however many
                                // rects of that island are active. Island numbers are 1-based, so
                                // island 0 here throws, and the catch reports the limit exceeded.
                                if (isstated[affectedRects[i].island - 1] == 0)
                                {
                                    stPower += staticPower[affectedRects[i].island - 1, affectedRects[i].sV - 1];
                                    isstated[affectedRects[i].island - 1] = affectedRects[i].island;
                                }
                            }
                        }
                    }
                    // With a single global limit, each island with no active rect in the slice
                    // still adds the first nonzero entry of its staticPower row.
                    if (limit.Length == 1)
                    {
                        for (int j = 0; j < isstated.Length; j++)
                        {
                            if (isstated[j] == 0)
                                for (int k = 0; k < staticPower.GetLength(1); k++)
                                    if (staticPower[j, k] != 0)
                                    {
                                        stPower += staticPower[j, k];
                                        break;
                                    }
                        }
                    }
                    // exceeds stays true once set. The remaining slices still run but cannot clear
                    // it.
                    if (localpower + stPower > plimit)
                    {

                        exceeds = true;
                    }
                });
            }
            catch (Exception e)
            {
                // Any exception ends the check early, and the candidate counts as over the limit.
                System.Console.WriteLine(e.Message);
                exceeds = true;
            }
            return exceeds;
        }
        /// <summary>
        /// Interval version of the power test. It selects rects the same way, but cuts the y range
        /// at every distinct bottom and top of the rects ending at or below f's top. Within each
        /// cut, every whole period of length period sums one pik sample per active rect. It returns
        /// true at the first period over the limit, or when anything throws.
        /// </summary>
        bool testfunctionPowerUsingIntervals(List<ExtRect> u, ExtRect f, float[] limit, float period)
        {
            bool exceeds = false;
            float ytop = 0;
            float plimit = 0;
            List<float> dupeslevels = new List<float>();
            List<float> levels = new List<float>();
            List<ExtRect> affectedRects = new List<ExtRect>();
            try
            {
                // The limit selection and early exits match testfunctionPower: 0 or int.MaxValue
                // for a single limit means no test, and island 0 with per-island limits means
                // excess.
                if (limit.Length == 1)
                {
                    affectedRects = u.FindAll(p => p.r.y >= f.r.y && p.r.y < f.r.y + f.r.height || p.r.y <= f.r.y && p.r.y + p.r.height > f.r.y);
                    affectedRects.Add(f);
                    plimit = limit[0];
                    if (plimit == 0 || plimit == int.MaxValue)
                        return false;
                }
                else if (limit.Length > 1)
                {
                    affectedRects = u.FindAll(p => (p.r.y >= f.r.y && p.r.y < f.r.y + f.r.height || p.r.y <= f.r.y && p.r.y + p.r.height > f.r.y) && p.island == f.island);
                    affectedRects.Add(f);
                    if (f.island != 0)
                        plimit = limit[f.island - 1];
                    else return true;
                }
                // Rects that start below f still contribute their bottoms, so periods before f's
                // start are checked too.
                List<ExtRect> dupeslevelsAR = affectedRects.FindAll(p => p.r.yMax <= f.r.yMax);
                dupeslevelsAR.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                dupeslevelsAR.ForEach(t =>
                {
                    dupeslevels.Add(t.r.yMin);
                    dupeslevels.Add(t.r.yMax);
                });
                // Distinct levels are sorted ascending, so each pair of neighbours bounds one cut
                // with no gaps.
                levels = dupeslevels.Distinct().ToList();
                levels.Sort(delegate (float p1, float p2) { return p1.CompareTo(p2); });
                // Starting at 1 pairs each level with the one below it. Fewer than two levels
                // means no cut, so no excess.
                for (int i = 1; i < levels.Count; i++)
                {
                    float localpower = 0;
                    float stPower = 0;
                    int[] isstated = new int[staticPower.GetLength(0)];
                    float bottom = levels[i - 1];
                    ytop = levels[i];
                    // Periods are numbered by y / period, truncated. With period 5, the cut from
                    // 10 to 20 covers periods 2 and 3, and a cut that stays inside one period
                    // covers none.
                    int intervalStart = (int)Math.Truncate(bottom / period);
                    int intervalEnd = (int)Math.Truncate(ytop / period);
                    // Each period is judged on its own, and its totals are reset before the next.
                    for (int j = intervalStart; j < intervalEnd; j++)
                    {
                        for (int k = 0; k < affectedRects.Count; k++)
                        {
                            // A rect is active in period j when its first period is at or before j
                            // and its top's period is after j. Its sample index is j minus its
                            // first period, so a rect starting at y 10 with period 5 reads pik[0]
                            // in period 2.
                            if (Math.Truncate(affectedRects[k].r.yMin / period) <= j && Math.Truncate(affectedRects[k].r.yMax / period) > j)
                            {
                                if (spower_enable)
                                {
                                    // In this branch, samples past the end of pik are skipped
                                    // rather than read.
                                    if ((j - (int)Math.Truncate(affectedRects[k].r.yMin / period)) < affectedRects[k].pik.Length)
                                    {
                                        // The sample is rounded to 7 and then to 6 decimals and
                                        // multiplied by 1000000. 0.0000123456 becomes 0.0000123,
                                        // then 0.000012, then 12.
                                        float temppk_v1 = (float)(1000000 * Math.Round(Math.Round(affectedRects[k].pik[j - (int)Math.Truncate(affectedRects[k].r.yMin / period)], 7), 6));
                                        float temppk_v2 = affectedRects[k].spk[affectedRects[k].sFQ, affectedRects[k].sV - 1];
                                        localpower += temppk_v1;
                                        // Static power for the island is added once in each
                                        // period. Island 0 indexes -1, which throws, and the catch
                                        // then reports the limit as exceeded.
                                        if (isstated[affectedRects[k].island - 1] == 0)
                                        {
                                            stPower += staticPower[affectedRects[k].island - 1, affectedRects[k].sV - 1];
                                            isstated[affectedRects[k].island - 1] = affectedRects[k].island;
                                        }
                                    }
                                    else continue;
                                }
                                else
                                {
                                    // Without static power the raw sample is added unscaled and
                                    // with no length guard. An index past the end of pik throws,
                                    // the catch below handles it, and the function reports the
                                    // limit exceeded.
                                    localpower += affectedRects[k].pik[j - (int)Math.Truncate(affectedRects[k].r.yMin / period)];
                                }
                            }
                        }
                        // As in testfunctionPower, with a single limit every island with no active
                        // rect in the period adds the first nonzero static value of its row.
                        if (limit.Length == 1)
                        {
                            for (int islandIndex = 0; islandIndex < isstated.Length; islandIndex++)
                            {
                                if (isstated[islandIndex] == 0)
                                    for (int k = 0; k < staticPower.GetLength(1); k++)
                                        if (staticPower[islandIndex, k] != 0)
                                        {
                                            stPower += staticPower[islandIndex, k];
                                            break;
                                        }
                            }
                        }
                        // The method stops at the first period over the limit. Otherwise the
                        // totals are reset and the next period starts from zero.
                        if (localpower + stPower > plimit)
                        {
                            exceeds = true;
                            break;
                        }
                        else
                        {
                            localpower = 0;
                            stPower = 0;
                            isstated = new int[staticPower.GetLength(0)];
                            continue;
                        }
                    }
                    if (exceeds)
                        break;
                    else
                        continue;
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                exceeds = true;
            }
            // true means the limit was exceeded or an exception occurred. Callers treat both as a
            // rejection.
            return exceeds;
        }

        /// <summary>
        /// Sorts usedRectangles by top in place and returns the highest top, which is how high the
        /// packing reaches. An empty list throws when it reads index -1.
        /// </summary>
        public float bestTime()
        {
            usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
            // Callers relying on usedRectangles' order see the sorted order after this call.
            return usedRectangles[usedRectangles.Count - 1].r.yMax;
        }
        /// <summary>
        /// Builds, without placing, a rect at the left edge of the given bus column with the given
        /// size, y, id and SR. bus counts from 1.
        /// </summary>
        public ExtRect handleUnplaced(int width, int height, int y, int taskID, int bus, int SR)
        {

            ExtRect freenode = new ExtRect();
            freenode.r.x = MinXPerBus[bus - 1];
            freenode.r.y = y;
            freenode.r.width = width;
            freenode.r.height = height;
            freenode.taskid = taskID;
            freenode.bus = bus;
            freenode.SR = SR;

            return freenode;
        }
        /// <summary>
        /// Checks SR spacing for n against u. Closest holds rects below n whose gap to n's bottom
        /// is within n.SR. ClosestUpper holds rects above n whose gap from n's top is within their
        /// own SR. Both count only pairs with a concurrency entry of 0. Any rect above gives a
        /// conflict. A rect only below gives a conflict when fHeightForSR is less than n's height
        /// plus SR, and otherwise n grows by SR.
        /// </summary>
        public bool FRcheckForSR(List<ExtRect> u, ExtRect n, float fHeightForSR, int[,] conc)
        {
            bool constraintSR = false;
            List<ExtRect> Closest = new List<ExtRect>();
            // u is not filtered by bus, so a close rect on any column counts.
            Closest = u.FindAll(t => n.r.yMin >= t.r.yMax && (n.r.yMin) - (t.r.yMax) <= n.SR && conc[n.taskid, t.taskid] == 0);
            Closest.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
            // For rects above, the gap is measured against each rect's own SR, not n's.
            List<ExtRect> ClosestUpper = u.FindAll(t => t.r.yMin >= n.r.yMax && (t.r.yMin) - (n.r.yMax) <= t.SR && conc[n.taskid, t.taskid] == 0);
            ClosestUpper.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMin.CompareTo(p2.r.yMin); });
            // Example: n at y 50 with height 20 and SR 5, and a rect ending at 48. The gap of 2
            // counts as close. With 30 of room, 30 is not below 25, so n's height becomes 25 and
            // the method returns false.
            if (Closest.Count > 0 && ClosestUpper.Count == 0)
            {
                if (fHeightForSR < (n.r.height + n.SR)) constraintSR = true;
                else
                {
                    // The height grows on the caller's object, so a fallback slot keeps the extra
                    // SR height even when the return value is ignored.
                    n.r.height = n.r.height + n.SR;

                }
            }
            else if (ClosestUpper.Count > 0)
            {
                // A close rect above always gives a conflict, because growing or moving n would
                // only shrink that gap.
                constraintSR = true;
            }
            Closest.Clear();
            ClosestUpper.Clear();
            return constraintSR;
        }
        /// <summary>
        /// Same neighbour rules as FRcheckForSR, used by the free-rectangle heuristics.
        /// fHeightForSR is the height of the free rect the node was taken from. On success with
        /// only a lower neighbour, n is moved up by its SR.
        /// </summary>
        public bool checkForSR(List<ExtRect> u, ExtRect n, float fHeightForSR, int[,] conc)
        {
            bool constraintSR = false;
            List<ExtRect> Closest = new List<ExtRect>();
            Closest = u.FindAll(t => n.r.yMin >= t.r.yMax && (n.r.yMin) - (t.r.yMax) <= n.SR && conc[n.taskid, t.taskid] == 0);
            Closest.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
            List<ExtRect> ClosestUpper = u.FindAll(t => t.r.yMin >= n.r.yMax && (t.r.yMin) - (n.r.yMax) <= t.SR && conc[n.taskid, t.taskid] == 0);
            ClosestUpper.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMin.CompareTo(p2.r.yMin); });
            if (Closest.Count > 0 && ClosestUpper.Count == 0)
            {
                // Same case as FRcheckForSR: n at y 50 with SR 5 and 30 of room moves to y 55 and
                // keeps its height of 20.
                if (fHeightForSR < (n.r.height + n.SR)) constraintSR = true;
                else
                {
                    // The shift is on the heuristic's bestNode itself, so the committed node sits
                    // SR above its free rect's bottom.
                    n.r.y = n.r.y + n.SR;
                    
                }
            }
            else if (ClosestUpper.Count > 0)
            {
                constraintSR = true;
            }
            Closest.Clear();
            ClosestUpper.Clear();
            return constraintSR;
        }
        /// <summary>
        /// Mean height of the rects. An empty list divides 0 by 0 and gives NaN.
        /// </summary>
        float FindMeanTime(List<ExtRect> input)
        {
            float meanTime = 0;
            for (int i = 0; i < input.Count; i++)
            {
                meanTime = meanTime + input[i].r.height;
            }
            // Float division, so an empty list gives NaN rather than throwing.
            meanTime = meanTime / input.Count;
            return meanTime;
        }
        /// <summary>
        /// Rebuilds freeRectangles with exactly one free rect per bus, counting from 1. Each
        /// candidate rect of the bus is tried at full column width at the bus's current top, then
        /// at the top of each used rect on any bus that reaches at least that high, with its level
        /// raised while it is over the power limit. Slots that pass the checks are collected. The
        /// one that ends lowest becomes the bus's free rect. If none pass, a rect from just above
        /// the last used top to binHeight is added instead.
        /// </summary>
        public void GreedyPlaceRemainedRectangles(List<ExtRect> rects, List<ExtRect> ExtendedRects, float limit)
        {
            List<ExtRect> newUsedRectangles = new List<ExtRect>();
            List<ExtRect> newUsedRectanglesAR = new List<ExtRect>();
            // The old free list is discarded before any slot is built, so the checks below look
            // only at usedRectangles.
            freeRectangles.Clear();
            int positionScore = 0;
            for (int i = 1; i <= BusNum; i++)
            {
                float ymax = 0;
                int l = 0;
                // Cleared per bus, so each bus contributes exactly one free rect at the end of its
                // pass.
                newUsedRectangles.Clear();
                if (ExtendedRects.Count > 0)
                {
                    // While any tall rect is pending, only this bus's tall rects are tried. A bus
                    // with none gets no candidate and falls through to the fallback free rect
                    // below.
                    newUsedRectanglesAR = rects.FindAll(p => p.bus == i && p.r.height > limit);
                }

                else newUsedRectanglesAR = rects.FindAll(p => p.bus == i);


                // Only this bus's used rects set its current top. The candidate bottoms below come
                // from all buses.
                List<ExtRect> newUsedRectanglesAD = usedRectangles.FindAll(p => p.bus == i);
                while (l < newUsedRectanglesAR.Count)
                {

                    positionScore = 0;
                    // A bus with nothing placed yet starts at y 0.
                    if (newUsedRectanglesAD.Count == 0)
                    {
                        ymax = 0;
                    }
                    else
                    {
                        newUsedRectanglesAD.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                        ymax = newUsedRectanglesAD[newUsedRectanglesAD.Count - 1].r.yMax;
                    }
                    // Candidate bottoms come from every used rect ending at or above the bus's
                    // top, so a slot can start at a top that belongs to another bus.
                    List<ExtRect> newUsedSFRec = usedRectangles.FindAll(p => p.r.yMax >= ymax);
                    // Sorting the shared list puts the highest top last. The fallback free rect at
                    // the end of the bus pass reads that entry.
                    usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    // When no used rect reaches that high, the slot at the bus top is added
                    // without any check.
                    if (newUsedSFRec.Count == 0)
                    {
                        ExtRect unplacedRect = new ExtRect();
                        unplacedRect.bus = i;
                        unplacedRect.r.x = MinXPerBus[i - 1];
                        unplacedRect.r.width = ATEF;
                        // The slot takes the full column width and the task's current height.
                        unplacedRect.r.height = newUsedRectanglesAR[l].r.height;
                        unplacedRect.taskid = newUsedRectanglesAR[l].taskid;
                        unplacedRect.SR = newUsedRectanglesAR[l].SR;

                        unplacedRect.setsFQ(newUsedRectanglesAR[l].sFQ);
                        unplacedRect.setsV(newUsedRectanglesAR[l].sV);
                        unplacedRect.setfk(newUsedRectanglesAR[l].fk);
                        unplacedRect.setpk(newUsedRectanglesAR[l].pk);
                        unplacedRect.setpik(newUsedRectanglesAR[l].pik);
                        unplacedRect.setspk(newUsedRectanglesAR[l].spk);
                        unplacedRect.setsP_INTERVAL(newUsedRectanglesAR[l].P_INTERVAL);
                        unplacedRect.settk(newUsedRectanglesAR[l].tk);


                        unplacedRect.r.y = ymax;
                        newUsedRectangles.Add(unplacedRect);
                    }
                    else
                    {
                        // One slot is built and checked for every used rect in newUsedSFRec, so
                        // the number of candidates per task equals that list's length.
                        while (positionScore < newUsedSFRec.Count && newUsedSFRec.Count > 0)
                        {
                            newUsedSFRec.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                            ExtRect unplacedRect = new ExtRect();
                            unplacedRect.bus = i;
                            unplacedRect.Fmax = newUsedRectanglesAR[l].Fmax;
                            unplacedRect.taskid = newUsedRectanglesAR[l].taskid;
                            unplacedRect.SR = newUsedRectanglesAR[l].SR;
                            unplacedRect.island = newUsedRectanglesAR[l].island;

                            unplacedRect.setsFQ(newUsedRectanglesAR[l].sFQ);
                            unplacedRect.setsV(newUsedRectanglesAR[l].sV);
                            unplacedRect.setfk(newUsedRectanglesAR[l].fk);
                            unplacedRect.setpk(newUsedRectanglesAR[l].pk);
                            unplacedRect.setpik(newUsedRectanglesAR[l].pik);
                            unplacedRect.setspk(newUsedRectanglesAR[l].spk);
                            unplacedRect.setsP_INTERVAL(newUsedRectanglesAR[l].P_INTERVAL);
                            unplacedRect.settk(newUsedRectanglesAR[l].tk);
                            unplacedRect.r.x = MinXPerBus[i - 1];
                            // The slot starts at the bus top only when both the index and the bus
                            // top are 0. Otherwise it starts at the top of the used rect at this
                            // index.
                            if (positionScore == 0 && ymax == 0)
                            {
                                unplacedRect.r.y = ymax;
                            }
                            else unplacedRect.r.y = newUsedSFRec[positionScore].r.yMax;
                            unplacedRect.r.width = ATEF;
                            // Width and height may be replaced below by the size of a raised
                            // level.
                            unplacedRect.r.height = newUsedRectanglesAR[l].r.height;

                            // With power on and per-island limits, the level index is raised while
                            // the rect is over its island's limit. sFQ moves only to levels whose
                            // F is within Fmax. The slot is then resized to the level it ends on.
                            if (power_enable && power_limit.Length>1)
                            {
                                if (use_power_intervals)
                                {
                                    int start = unplacedRect.sFQ;
                                    // The loop ends when the largest pik sample is within the
                                    // limit or when start reaches the last index of F.
                                    while (unplacedRect.pik.Max() > power_limit[unplacedRect.island - 1] && start + 1 < F.Length)
                                    {
                                        start++;
                                        if (F[start] <= unplacedRect.Fmax)
                                        {
                                            unplacedRect.setsFQ(start);
                                        }
                                    }
                                    unplacedRect.r.height = unplacedRect.tk[unplacedRect.sFQ, unplacedRect.sV - 1];
                                    unplacedRect.r.width = unplacedRect.fk[unplacedRect.sFQ];
                                }
                                else
                                {
                                    int start = unplacedRect.sFQ;
                                    // Example: sFQ 1 with pk 12 over a limit of 10. start becomes
                                    // 2, and if F[2] is within Fmax, sFQ becomes 2. The loop ends
                                    // once pk at the current level is within 10, or when start
                                    // reaches the last index.
                                    while (unplacedRect.pk[unplacedRect.sFQ, unplacedRect.sV - 1] > power_limit[unplacedRect.island - 1] && start + 1 < F.Length)
                                    {
                                        start++;
                                        if (F[start] <= unplacedRect.Fmax)
                                        {
                                            unplacedRect.setsFQ(start);
                                        }
                                    }

                                    // The slot is resized to the chosen level, replacing the
                                    // column width set above.
                                    unplacedRect.r.height = unplacedRect.tk[unplacedRect.sFQ, unplacedRect.sV - 1];
                                    unplacedRect.r.width = unplacedRect.fk[unplacedRect.sFQ];
                                }
                            }
                            // The single-limit case repeats the same raising against
                            // power_limit[0], for rects of every island.
                            if (power_enable && power_limit.Length == 1)
                            {
                                if (use_power_intervals)
                                {
                                    int start = unplacedRect.sFQ;
                                    while (unplacedRect.pik.Max() > power_limit[0] && start + 1 < F.Length)
                                    {
                                        start++;
                                        if (F[start] <= unplacedRect.Fmax)
                                        {
                                            unplacedRect.setsFQ(start);
                                        }
                                    }
                                    unplacedRect.r.height = unplacedRect.tk[unplacedRect.sFQ, unplacedRect.sV - 1];
                                    unplacedRect.r.width = unplacedRect.fk[unplacedRect.sFQ];
                                }
                                else
                                {
                                    int start = unplacedRect.sFQ;
                                    while (unplacedRect.pk[unplacedRect.sFQ, unplacedRect.sV - 1] > power_limit[0] && start + 1 < F.Length)
                                    {
                                        start++;
                                        if (F[start] <= unplacedRect.Fmax)
                                        {
                                            unplacedRect.setsFQ(start);
                                        }
                                    }

                                    unplacedRect.r.height = unplacedRect.tk[unplacedRect.sFQ, unplacedRect.sV - 1];
                                    unplacedRect.r.width = unplacedRect.fk[unplacedRect.sFQ];
                                }
                            }



                            // The call extends the height by SR. With settling times on, an SR
                            // conflict rejects the candidate, as in GreedyPlaceRemainedRectanglesUI.
                            bool includeFR = FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency) && includeSR;
                            // Acceptance: with power on, the slot must pass the power test and
                            // testfunction. Without power, testfunction alone decides. A slot with
                            // an SR conflict is never added.
                            if (!includeFR && power_enable)
                            {
                                if (use_power_intervals)
                                {
                                    if (!testfunctionPowerUsingIntervals(usedRectangles, unplacedRect, power_limit, unplacedRect.P_INTERVAL) && testfunction(usedRectangles, unplacedRect, newUsedRectanglesAR[l].taskid, concurrency))
                                        newUsedRectangles.Add(unplacedRect);
                                }
                                else
                                {
                                    if (!testfunctionPower(usedRectangles, unplacedRect, power_limit) && testfunction(usedRectangles, unplacedRect, newUsedRectanglesAR[l].taskid, concurrency))
                                        newUsedRectangles.Add(unplacedRect);
                                }
                            }
                            else if (!includeFR && testfunction(usedRectangles, unplacedRect, newUsedRectanglesAR[l].taskid, concurrency))
                                newUsedRectangles.Add(unplacedRect);
                            positionScore++;
                        }
                    }
                    l++;
                }
                // After sorting by top, entry 0 is the slot that ends lowest. Clearing SR, taskid
                // and island makes it the bus's single free rect, with exactly the slot's size.
                if (newUsedRectangles.Count > 0)
                {
                    newUsedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    // The object added is the candidate itself, so the next scoring round can fit
                    // only rects no larger than this slot.
                    newUsedRectangles[0].SR = 0;
                    newUsedRectangles[0].taskid = 0;
                    newUsedRectangles[0].island = 0;
                    freeRectangles.Add(newUsedRectangles[0]);
                }
                else
                {
                    // Used when no slot passed. The free rect covers the column from just above
                    // the last used top up to binHeight.
                    ExtRect freenode = new ExtRect();
                    freenode.r.x = MinXPerBus[i - 1];
                    // The free rect starts one unit above the top of usedRectangles' last entry.
                    // Its bus stays 0 here, unlike in the UI versions.
                    freenode.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax + 1;
                    freenode.r.width = ATEF;
                    freenode.r.height = binHeight - (freenode.r.y);
                    freenode.bus = 0;
                    freeRectangles.Add(freenode);
                }
            }
        }
        /// <summary>
        /// Interval-aware rebuild with the same per-bus scheme as GreedyPlaceRemainedRectangles,
        /// with these differences. Candidates are the tall rects of this bus in ExtendedRects, or
        /// all of the bus's pending rects when it has none. Each candidate's Task is looked up by
        /// id. With power on, the level comes from testCorePowerLimitFunction. An SR conflict
        /// rejects a slot only when includeSR is set, and the fallback free rect keeps bus i.
        /// </summary>
        public void GreedyPlaceRemainedRectanglesUI(List<Task>input,List<ExtRect> rects, List<ExtRect> ExtendedRects, float limit)
        {
            List<ExtRect> newUsedRectangles = new List<ExtRect>();
            List<ExtRect> RectsPerBus = new List<ExtRect>();
            freeRectangles.Clear();
            int positionScore = 0;
            for (int i = 1; i <= BusNum; i++)
            {
                float ymax = 0;
                int l = 0;
                newUsedRectangles.Clear();
                // ExtendedRects is the caller's list of tall rects from every bus. Filtering by
                // bus and height picks this bus's share.
                if (ExtendedRects.Count > 0)
                {
                    RectsPerBus = ExtendedRects.FindAll(p => p.bus == i && p.r.height > limit);

                    // If this bus has no tall rect, all of its pending rects become candidates, so
                    // every bus still gets a try.
                    if (RectsPerBus.Count == 0)
                        RectsPerBus = rects.FindAll(p => p.bus == i);
                }
                else RectsPerBus = rects.FindAll(p => p.bus == i);


                // Only this bus's used rects set its starting top, as in the non-interval version.
                List<ExtRect> usedRectanglesPerBus = usedRectangles.FindAll(p => p.bus == i);
                while (l < RectsPerBus.Count)
                {
                    positionScore = 0;
                    if (usedRectanglesPerBus.Count == 0)
                    {
                        ymax = 0;
                    }
                    else
                    {
                        usedRectanglesPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                        ymax = usedRectanglesPerBus[usedRectanglesPerBus.Count - 1].r.yMax;
                    }
                    // All used rects ending at or above the bus top provide candidate bottoms,
                    // whatever their bus.
                    List<ExtRect> newUsedSFRec = usedRectangles.FindAll(p => p.r.yMax >= ymax);
                    usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    // Find returns null for an unknown id. Reading task.Pik below then throws, and
                    // the exception reaches the caller's catch.
                    Task task = input.Find(p => p.taskID == RectsPerBus[l].taskid);
                    // The pending rect's own pik is overwritten with the Task samples for its
                    // current level before any slot is built.
                    if (use_power_intervals)
                    {
                        for (int j = 0; j < task.Pik.GetLength(2); j++)
                        {
                            RectsPerBus[l].pik[j] = task.Pik[RectsPerBus[l].sFQ, RectsPerBus[l].sV - 1, j];
                        }
                    }
                    if (newUsedSFRec.Count == 0)
                    {
                        ExtRect unplacedRect = new ExtRect();
                        unplacedRect.bus = i;
                        unplacedRect.island = RectsPerBus[l].island;
                        unplacedRect.r.x = MinXPerBus[i - 1];
                        unplacedRect.r.width = ATEF;
                        unplacedRect.r.height = RectsPerBus[l].r.height;
                        unplacedRect.taskid = RectsPerBus[l].taskid;
                        unplacedRect.SR = RectsPerBus[l].SR;

                        unplacedRect.setsFQ(RectsPerBus[l].sFQ);
                        unplacedRect.setsV(RectsPerBus[l].sV);
                        unplacedRect.setfk(RectsPerBus[l].fk);
                        unplacedRect.setpk(RectsPerBus[l].pk);
                        unplacedRect.setpik(RectsPerBus[l].pik);
                        unplacedRect.setspk(RectsPerBus[l].spk);
                        unplacedRect.setsP_INTERVAL(RectsPerBus[l].P_INTERVAL);
                        unplacedRect.settk(RectsPerBus[l].tk);


                        unplacedRect.r.y = ymax;
                        newUsedRectangles.Add(unplacedRect);
                    }
                    else
                    {
                        while (positionScore < newUsedSFRec.Count && newUsedSFRec.Count > 0)
                        {
                            newUsedSFRec.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                            ExtRect unplacedRect = new ExtRect();
                            unplacedRect.bus = i;
                            unplacedRect.island = RectsPerBus[l].island;
                            unplacedRect.Fmax = RectsPerBus[l].Fmax;
                            unplacedRect.taskid = RectsPerBus[l].taskid;
                            unplacedRect.SR = RectsPerBus[l].SR;
                            unplacedRect.island = RectsPerBus[l].island;

                            unplacedRect.setsFQ(RectsPerBus[l].sFQ);
                            unplacedRect.setsV(RectsPerBus[l].sV);
                            unplacedRect.setfk(RectsPerBus[l].fk);
                            unplacedRect.setpk(RectsPerBus[l].pk);
                            unplacedRect.setpik(RectsPerBus[l].pik);
                            unplacedRect.setspk(RectsPerBus[l].spk);
                            unplacedRect.setsP_INTERVAL(RectsPerBus[l].P_INTERVAL);
                            unplacedRect.settk(RectsPerBus[l].tk);
                            unplacedRect.r.x = MinXPerBus[i - 1];
                            // Here a zero index or a zero bus top is enough to start the slot at
                            // the bus top. GreedyPlaceRemainedRectangles needs both to be 0.
                            if (positionScore == 0 || ymax == 0)
                            {
                                unplacedRect.r.y = ymax;
                            }
                            else unplacedRect.r.y = newUsedSFRec[positionScore].r.yMax;
                            unplacedRect.r.width = ATEF;
                            unplacedRect.r.height = RectsPerBus[l].r.height;
                            // includeFR stays false when includeSR is off, so no SR check takes
                            // place and the slot keeps its height.
                            bool includeFR = false;
                            if (power_enable)
                            {
                                // With power enabled, the level comes from
                                // testCorePowerLimitFunction and the slot is resized to that
                                // level's width and height, with that level's samples.
                                unplacedRect.setsFQ(unplacedRect.testCorePowerLimitFunction(0, task, staticPower, power_limit, use_power_intervals, spower_enable));
                                if (use_power_intervals)
                                {
                                    unplacedRect.setpikfromTask(task.Pik);
                                }

                                // The slot takes the width and height of the chosen level,
                                // replacing the column width set above.
                                unplacedRect.r.height = unplacedRect.tk[unplacedRect.sFQ, unplacedRect.sV - 1];
                                unplacedRect.r.width = unplacedRect.fk[unplacedRect.sFQ];
                                // FRcheckForSR runs after the resize, so the SR height is added to
                                // the level's height.
                                if (includeSR)
                                    includeFR = FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency);
                                if (!includeFR)
                                {
                                    if (use_power_intervals)
                                    {
                                        if (!testfunctionPowerUsingIntervals(usedRectangles, unplacedRect, power_limit, unplacedRect.P_INTERVAL) && testfunction(usedRectangles, unplacedRect, RectsPerBus[l].taskid, concurrency))
                                            newUsedRectangles.Add(unplacedRect);
                                    }
                                    else
                                    {
                                        if (!testfunctionPower(usedRectangles, unplacedRect, power_limit) && testfunction(usedRectangles, unplacedRect, RectsPerBus[l].taskid, concurrency))
                                            newUsedRectangles.Add(unplacedRect);
                                    }
                                }
                            }
                            else
                            {
                                if (includeSR)
                                    includeFR = FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency);
                                if (!includeFR && testfunction(usedRectangles, unplacedRect, RectsPerBus[l].taskid, concurrency))
                                    newUsedRectangles.Add(unplacedRect);
                            }
                            positionScore++;
                        }
                    }
                    l++;
                }
                // Sorting by top and taking entry 0 keeps only the slot that ends lowest as this
                // bus's free rect.
                if (newUsedRectangles.Count > 0)
                {
                    newUsedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    newUsedRectangles[0].SR = 0;
                    newUsedRectangles[0].taskid = 0;
                    newUsedRectangles[0].island = 0;
                    freeRectangles.Add(newUsedRectangles[0]);
                }
                else
                {
                    // With no slot accepted, the bus gets the column from just above the last used
                    // top to binHeight.
                    ExtRect freenode = new ExtRect();
                    freenode.r.x = MinXPerBus[i - 1];
                    freenode.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax + 1;
                    freenode.r.width = ATEF;
                    freenode.r.height = binHeight - (freenode.r.y);
                    // Unlike GreedyPlaceRemainedRectangles, this free rect keeps bus i.
                    freenode.bus = i;
                    freeRectangles.Add(freenode);
                }
            }
        }

        /// <summary>
        /// GreedyMinF rebuild. Every candidate is first set to level F.Length - 1 and resized to
        /// that level's fk width and tk height, which changes the pending rect itself. Candidates
        /// come from rects, not from ExtendedRects. The SR check only lengthens slots and never
        /// rejects one, so power and concurrency decide.
        /// </summary>
        public void GreedyMinFPlaceRemainedRectanglesUI(List<Task> input, List<ExtRect> rects, List<ExtRect> ExtendedRects, float limit)
        {
            List<ExtRect> newUsedRectangles = new List<ExtRect>();
            List<ExtRect> RectsPerBus = new List<ExtRect>();
            freeRectangles.Clear();
            int positionScore = 0;
            for (int i = 1; i <= BusNum; i++)
            {
                float ymax = 0;
                int l = 0;
                newUsedRectangles.Clear();
                if (ExtendedRects.Count > 0)
                {
                    // ExtendedRects only signals that tall rects exist. The tall rects are taken
                    // from rects.
                    RectsPerBus = rects.FindAll(p => p.bus == i && p.r.height > limit);

                    if (RectsPerBus.Count == 0)
                        RectsPerBus = rects.FindAll(p => p.bus == i);
                }
                else RectsPerBus = rects.FindAll(p => p.bus == i);


                List<ExtRect> usedRectanglesPerBus = usedRectangles.FindAll(p => p.bus == i);
                while (l < RectsPerBus.Count)
                {
                    // This writes to the entry in rects, so the pending rect keeps the last level
                    // and its size after the rebuild.
                    RectsPerBus[l].setsFQ(F.Length - 1);
                    RectsPerBus[l].r.width = RectsPerBus[l].fk[RectsPerBus[l].sFQ];
                    // The height comes from tk at the last level with column sV - 1.
                    RectsPerBus[l].r.height = RectsPerBus[l].tk[RectsPerBus[l].sFQ, RectsPerBus[l].sV - 1];


                    positionScore = 0;
                    if (usedRectanglesPerBus.Count == 0)
                    {
                        ymax = 0;
                    }
                    else
                    {
                        usedRectanglesPerBus.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                        ymax = usedRectanglesPerBus[usedRectanglesPerBus.Count - 1].r.yMax;
                    }
                    List<ExtRect> newUsedSFRec = usedRectangles.FindAll(p => p.r.yMax >= ymax);
                    usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    Task task = input.Find(p => p.taskID == RectsPerBus[l].taskid);

                    // The samples are copied with no use_power_intervals guard, so an unknown task
                    // id throws here.
                    for (int j = 0; j < task.Pik.GetLength(2); j++)
                    {
                        RectsPerBus[l].pik[j] = task.Pik[RectsPerBus[l].sFQ, RectsPerBus[l].sV - 1, j];
                    }
                    if (newUsedSFRec.Count == 0)
                    {
                        ExtRect unplacedRect = new ExtRect();
                        unplacedRect.bus = i;
                        unplacedRect.island = RectsPerBus[l].island;
                        unplacedRect.r.x = MinXPerBus[i - 1];
                        unplacedRect.r.width = ATEF;
                        unplacedRect.r.height = RectsPerBus[l].r.height;
                        unplacedRect.taskid = RectsPerBus[l].taskid;
                        unplacedRect.SR = RectsPerBus[l].SR;

                        unplacedRect.setsFQ(RectsPerBus[l].sFQ);
                        unplacedRect.setsV(RectsPerBus[l].sV);
                        unplacedRect.setfk(RectsPerBus[l].fk);
                        unplacedRect.setpk(RectsPerBus[l].pk);
                        unplacedRect.setpik(RectsPerBus[l].pik);
                        unplacedRect.setspk(RectsPerBus[l].spk);
                        unplacedRect.setsP_INTERVAL(RectsPerBus[l].P_INTERVAL);
                        unplacedRect.settk(RectsPerBus[l].tk);


                        unplacedRect.r.y = ymax;
                        newUsedRectangles.Add(unplacedRect);
                    }
                    else
                    {
                        while (positionScore < newUsedSFRec.Count && newUsedSFRec.Count > 0)
                        {
                            newUsedSFRec.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                            ExtRect unplacedRect = new ExtRect();
                            unplacedRect.bus = i;
                            unplacedRect.island = RectsPerBus[l].island;
                            unplacedRect.Fmax = RectsPerBus[l].Fmax;
                            unplacedRect.taskid = RectsPerBus[l].taskid;
                            unplacedRect.SR = RectsPerBus[l].SR;
                            unplacedRect.island = RectsPerBus[l].island;

                            unplacedRect.setsFQ(RectsPerBus[l].sFQ);
                            unplacedRect.setsV(RectsPerBus[l].sV);
                            unplacedRect.setfk(RectsPerBus[l].fk);
                            unplacedRect.setpk(RectsPerBus[l].pk);
                            unplacedRect.setpik(RectsPerBus[l].pik);
                            unplacedRect.setspk(RectsPerBus[l].spk);
                            unplacedRect.setsP_INTERVAL(RectsPerBus[l].P_INTERVAL);
                            unplacedRect.settk(RectsPerBus[l].tk);
                            unplacedRect.r.x = MinXPerBus[i - 1];
                            // As in the UI version, a zero index or a zero bus top starts the slot
                            // at the bus top.
                            if (positionScore == 0 || ymax == 0)
                            {
                                unplacedRect.r.y = ymax;
                            }
                            else unplacedRect.r.y = newUsedSFRec[positionScore].r.yMax;
                            unplacedRect.r.width = ATEF;
                            unplacedRect.r.height = RectsPerBus[l].r.height;
                            // The result is not read. The call matters only for the SR height it
                            // may add to the slot.
                            FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency);
                            // With power on, a slot must pass both the selected power test and
                            // testfunction. Without power, testfunction alone decides.
                            if (power_enable)
                            {
                                if (use_power_intervals)
                                {
                                    if (!testfunctionPowerUsingIntervals(usedRectangles, unplacedRect, power_limit, unplacedRect.P_INTERVAL) && testfunction(usedRectangles, unplacedRect, RectsPerBus[l].taskid, concurrency))
                                        newUsedRectangles.Add(unplacedRect);
                                }
                                else
                                {
                                    if (!testfunctionPower(usedRectangles, unplacedRect, power_limit) && testfunction(usedRectangles, unplacedRect, RectsPerBus[l].taskid, concurrency))
                                        newUsedRectangles.Add(unplacedRect);
                                }
                            }
                            else if (testfunction(usedRectangles, unplacedRect, RectsPerBus[l].taskid, concurrency))
                                newUsedRectangles.Add(unplacedRect);
                            positionScore++;
                        }
                    }
                    l++;
                }
                // Same finish as the other Greedy rebuilds: the lowest-ending accepted slot, or
                // the column above the last used top.
                if (newUsedRectangles.Count > 0)
                {
                    newUsedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    newUsedRectangles[0].SR = 0;
                    newUsedRectangles[0].taskid = 0;
                    newUsedRectangles[0].island = 0;
                    freeRectangles.Add(newUsedRectangles[0]);
                }
                else
                {
                    ExtRect freenode = new ExtRect();
                    freenode.r.x = MinXPerBus[i - 1];
                    freenode.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax + 1;
                    freenode.r.width = ATEF;
                    freenode.r.height = binHeight - (freenode.r.y);
                    freenode.bus = i;
                    freeRectangles.Add(freenode);
                }
            }
        }

        /// <summary>
        /// Per-rect rebuild. Each pending rect is tried at full column width from the top of the
        /// used rect at index positionScore, among the used rects ending at or above its bus's top.
        /// When positionScore runs past that list, it resets to 0 and a free rect from just above
        /// the last used top to binHeight is added for the rect's bus. The accepted slot that ends
        /// lowest is added last, with taskid and SR cleared.
        /// </summary>
        public int NormalPlaceRemainedRectangles(List<ExtRect> rects, int positionScore)
        {
            List<ExtRect> newUsedRectangles = new List<ExtRect>();
            freeRectangles.Clear();

            // ymax is recomputed for each rect from the used rects of that rect's bus.
            float ymax = 0;
            for (int i = 0; i < rects.Count; i++)
            {

                // A bus with nothing placed yet gives ymax 0.
                List<ExtRect> newUsedRectangles1 = usedRectangles.FindAll(p => p.bus == rects[i].bus);
                if (newUsedRectangles1.Count == 0)
                {
                    ymax = 0;
                }
                else
                {
                    newUsedRectangles1.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    ymax = newUsedRectangles1[newUsedRectangles1.Count - 1].r.yMax;
                }
                // Candidate bottoms come from all buses, as in the Greedy rebuilds.
                List<ExtRect> newUsedRectangles2 = usedRectangles.FindAll(p => p.r.yMax >= ymax);
                usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                if (newUsedRectangles2.Count == 0)
                {
                    ExtRect cf = new ExtRect() { bus = rects[i].bus, SR = rects[i].SR };

                    cf.setsFQ(rects[i].sFQ);
                    cf.setsV(rects[i].sV);
                    cf.setfk(rects[i].fk);
                    cf.setpk(rects[i].pk);
                    cf.setpik(rects[i].pik);
                    cf.setspk(rects[i].spk);
                    cf.setsP_INTERVAL(rects[i].P_INTERVAL);
                    cf.settk(rects[i].tk);


                    cf.r.x = MinXPerBus[(rects[i].bus) - 1];
                    cf.r.width = ATEF;
                    cf.r.height = rects[i].r.height;

                    cf.taskid = rects[i].taskid;
                    cf.r.y = ymax;
                }
                else if (positionScore < newUsedRectangles2.Count)
                {
                    newUsedRectangles2.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    ExtRect unplacedRect = new ExtRect();
                    unplacedRect.bus = rects[i].bus;
                    unplacedRect.taskid = rects[i].taskid;
                    unplacedRect.SR = rects[i].SR;

                    unplacedRect.setsFQ(rects[i].sFQ);
                    unplacedRect.setsV(rects[i].sV);
                    unplacedRect.setfk(rects[i].fk);
                    unplacedRect.setpk(rects[i].pk);
                    unplacedRect.setpik(rects[i].pik);
                    unplacedRect.setspk(rects[i].spk);
                    unplacedRect.setsP_INTERVAL(rects[i].P_INTERVAL);
                    unplacedRect.settk(rects[i].tk);
                    unplacedRect.r.x = MinXPerBus[rects[i].bus - 1];

                    // With both the index and the bus top nonzero, the slot sits on the top of the
                    // used rect at that index. A 0 in either keeps the bus top.
                    if (positionScore == 0 || ymax == 0)
                    {
                        unplacedRect.r.y = ymax;
                    }
                    else unplacedRect.r.y = newUsedRectangles2[positionScore].r.yMax;
                    unplacedRect.r.width = ATEF;
                    unplacedRect.r.height = rects[i].r.height;
                    // The result is ignored. The call can only lengthen the slot by SR.
                    FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency);
                    if (power_enable)
                    {
                        if (use_power_intervals)
                        {
                            if (!testfunctionPowerUsingIntervals(usedRectangles, unplacedRect, power_limit, unplacedRect.P_INTERVAL) && testfunction(usedRectangles, unplacedRect, rects[i].taskid, concurrency))
                                newUsedRectangles.Add(unplacedRect);
                        }
                        else
                        {
                            if (!testfunctionPower(usedRectangles, unplacedRect, power_limit) && testfunction(usedRectangles, unplacedRect, rects[i].taskid, concurrency))
                                newUsedRectangles.Add(unplacedRect);
                        }
                    }
                    else if (testfunction(usedRectangles, unplacedRect, rects[i].taskid, concurrency))
                        newUsedRectangles.Add(unplacedRect);
                }
                else
                {
                    // The reset applies to the rects that follow in this pass and is returned to
                    // the caller.
                    positionScore = 0;
                    ExtRect freenode = new ExtRect();
                    freenode.r.x = MinXPerBus[rects[i].bus - 1 ];
                    // The rect starts one unit above the top of usedRectangles' last entry, which
                    // the sort above made the highest.
                    freenode.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax + 1;
                    freenode.r.width = ATEF;
                    freenode.r.height = binHeight - (freenode.r.y);
                    freenode.bus = rects[i].bus;
                    freeRectangles.Add(freenode);
                }
            }
            // One rect per pass: the slot that ends lowest among all pending rects becomes free
            // space.
            if (newUsedRectangles.Count > 0)
            {
                newUsedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                newUsedRectangles[0].taskid = 0;
                newUsedRectangles[0].SR = 0;
                freeRectangles.Add(newUsedRectangles[0]);
            }
            // The caller's start index. It is 0 if any rect ran past its list in this pass.
            return positionScore;
        }

        /// <summary>
        /// Variant used by NormalInsert. The candidate is built in every branch and checked the
        /// same way: the slot at the bus top when no used rect is that high, the slot on the used
        /// top at positionScore, and otherwise the whole column above the highest top. island is
        /// carried as well. Only the lowest-ending accepted slot becomes the free list, so when
        /// none is accepted freeRectangles stays empty.
        /// </summary>
        public int NormalPlaceRemainedRectanglesUI(List<ExtRect> rects, int positionScore)
        {
            List<ExtRect> newUsedRectangles = new List<ExtRect>();
            freeRectangles.Clear();

            float ymax = 0;
            for (int i = 0; i < rects.Count; i++)
            {
                // One candidate per pending rect. Every branch below fills it, and the checks
                // after the branches decide whether it is kept.
                ExtRect unplacedRect = new ExtRect();
                List<ExtRect> newUsedRectangles1 = usedRectangles.FindAll(p => p.bus == rects[i].bus);
                if (newUsedRectangles1.Count == 0)
                {
                    ymax = 0;
                }
                else
                {
                    newUsedRectangles1.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    ymax = newUsedRectangles1[newUsedRectangles1.Count - 1].r.yMax;
                }
                List<ExtRect> newUsedRectangles2 = usedRectangles.FindAll(p => p.r.yMax >= ymax);
                usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                // No used rect reaches the bus top, so the slot starts at that top, without an SR
                // adjustment.
                if (newUsedRectangles2.Count == 0)
                {
                    unplacedRect.bus = rects[i].bus;
                    unplacedRect.island = rects[i].island;
                    unplacedRect.SR = rects[i].SR;

                    unplacedRect.setsFQ(rects[i].sFQ);
                    unplacedRect.setsV(rects[i].sV);
                    unplacedRect.setfk(rects[i].fk);
                    unplacedRect.setpk(rects[i].pk);
                    unplacedRect.setpik(rects[i].pik);
                    unplacedRect.setspk(rects[i].spk);
                    unplacedRect.setsP_INTERVAL(rects[i].P_INTERVAL);
                    unplacedRect.settk(rects[i].tk);


                    unplacedRect.r.x = MinXPerBus[rects[i].bus - 1 ];
                    unplacedRect.r.width = ATEF;
                    unplacedRect.r.height = rects[i].r.height;

                    unplacedRect.taskid = rects[i].taskid;
                    unplacedRect.r.y = ymax;
                }
                else if (positionScore < newUsedRectangles2.Count)
                {
                    newUsedRectangles2.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                    unplacedRect.bus = rects[i].bus;
                    unplacedRect.island = rects[i].island;
                    unplacedRect.taskid = rects[i].taskid;
                    unplacedRect.SR = rects[i].SR;

                    unplacedRect.setsFQ(rects[i].sFQ);
                    unplacedRect.setsV(rects[i].sV);
                    unplacedRect.setfk(rects[i].fk);
                    unplacedRect.setpk(rects[i].pk);
                    unplacedRect.setpik(rects[i].pik);
                    unplacedRect.setspk(rects[i].spk);
                    unplacedRect.setsP_INTERVAL(rects[i].P_INTERVAL);
                    unplacedRect.settk(rects[i].tk);
                    unplacedRect.r.x = MinXPerBus[rects[i].bus - 1];

                    if (positionScore == 0 || ymax == 0)
                    {
                        unplacedRect.r.y = ymax;
                    }
                    else unplacedRect.r.y = newUsedRectangles2[positionScore].r.yMax;
                    unplacedRect.r.width = ATEF;
                    unplacedRect.r.height = rects[i].r.height;
                    FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency);
                }
                else
                {
                    // Past the end of the list, positionScore resets, and the slot becomes the
                    // whole column from one unit above the highest used top up to binHeight,
                    // instead of the rect's own height.
                    positionScore = 0;
                    unplacedRect.r.x = MinXPerBus[rects[i].bus - 1];
                    unplacedRect.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax + 1;
                    unplacedRect.r.width = ATEF;
                    // The height reaches binHeight, so this slot can hold any rect short enough to
                    // fit above the last top.
                    unplacedRect.r.height = binHeight - (unplacedRect.r.y);
                    unplacedRect.bus = rects[i].bus;
                    unplacedRect.island = rects[i].island;
                    unplacedRect.taskid = rects[i].taskid;
                    unplacedRect.SR = rects[i].SR;

                    unplacedRect.setsFQ(rects[i].sFQ);
                    unplacedRect.setsV(rects[i].sV);
                    unplacedRect.setfk(rects[i].fk);
                    unplacedRect.setpk(rects[i].pk);
                    unplacedRect.setpik(rects[i].pik);
                    unplacedRect.setspk(rects[i].spk);
                    unplacedRect.setsP_INTERVAL(rects[i].P_INTERVAL);
                    unplacedRect.settk(rects[i].tk);
                }
                // Power and concurrency checks apply to all three kinds of slot.
                if (power_enable)
                {
                    if (use_power_intervals)
                    {
                        if (!testfunctionPowerUsingIntervals(usedRectangles, unplacedRect, power_limit, unplacedRect.P_INTERVAL) && testfunction(usedRectangles, unplacedRect, rects[i].taskid, concurrency))
                            newUsedRectangles.Add(unplacedRect);
                    }
                    else
                    {
                        if (!testfunctionPower(usedRectangles, unplacedRect, power_limit) && testfunction(usedRectangles, unplacedRect, rects[i].taskid, concurrency))
                            newUsedRectangles.Add(unplacedRect);
                    }
                }
                else if (testfunction(usedRectangles, unplacedRect, rects[i].taskid, concurrency))
                    newUsedRectangles.Add(unplacedRect);
            }
            // Sorting by top leaves the lowest-ending slot at index 0.
            if (newUsedRectangles.Count > 0)
            {
                newUsedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                // island is not cleared here, unlike in the Greedy rebuilds.
                newUsedRectangles[0].taskid = 0;
                newUsedRectangles[0].SR = 0;
                freeRectangles.Add(newUsedRectangles[0]);
            }
            // The caller adds 1 to this before its next fallback.
            return positionScore;
        }

        /// <summary>
        /// Tries one pending rect, chosen at random with a fresh System.Random, using the same slot
        /// choice as NormalPlaceRemainedRectangles. Only testfunction decides acceptance, and power
        /// is never tested. rects must be non-empty, or reading index 0 of an empty list throws.
        /// </summary>
        public void DirectPlaceRemainedRectangles(List<ExtRect> rects, int positionScore)
        {
            List<ExtRect> newUsedRectangles = new List<ExtRect>();
            System.Random random = new System.Random();
            // Next(rects.Count) returns an index from 0 to Count - 1, and returns 0 when the count
            // is 0.
            int positionRandom = random.Next(rects.Count);
            float ymax = 0;
            freeRectangles.Clear();

            List<ExtRect> newUsedRectangles1 = usedRectangles.FindAll(p => p.bus == rects[positionRandom].bus);
            if (newUsedRectangles1.Count == 0)
            {
                ymax = 0;
            }
            else
            {
                newUsedRectangles1.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                ymax = newUsedRectangles1[newUsedRectangles1.Count - 1].r.yMax;
            }
            List<ExtRect> newUsedRectangles2 = usedRectangles.FindAll(p => p.r.yMax >= ymax);
            usedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
            // Same three cases as the other Normal rebuilds, applied only to the chosen rect.
            if (newUsedRectangles2.Count == 0)
            {
                ExtRect cf = new ExtRect() { bus = rects[positionRandom].bus, SR = rects[positionRandom].SR };

                cf.setsFQ(rects[positionRandom].sFQ);
                cf.setsV(rects[positionRandom].sV);
                cf.setfk(rects[positionRandom].fk);
                cf.setpk(rects[positionRandom].pk);
                cf.settk(rects[positionRandom].tk);
                cf.setspk(rects[positionRandom].spk);

                cf.r.x = MinXPerBus[rects[positionRandom].bus - 1];
                cf.r.width = ATEF;
                cf.r.height = rects[positionRandom].r.height;
                cf.taskid = rects[positionRandom].taskid;
                cf.r.y = ymax;
            }
            else if (positionScore < newUsedRectangles2.Count)
            {
                newUsedRectangles2.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                ExtRect unplacedRect = new ExtRect();
                unplacedRect.bus = rects[positionRandom].bus;
                unplacedRect.taskid = rects[positionRandom].taskid;
                unplacedRect.SR = rects[positionRandom].SR;

                unplacedRect.setsFQ(rects[positionRandom].sFQ);
                unplacedRect.setsV(rects[positionRandom].sV);
                unplacedRect.setfk(rects[positionRandom].fk);
                unplacedRect.setpk(rects[positionRandom].pk);
                unplacedRect.setspk(rects[positionRandom].spk);
                unplacedRect.settk(rects[positionRandom].tk);
                unplacedRect.r.x = MinXPerBus[rects[positionRandom].bus - 1];

                // Here the slot sits at the bus top only when both the index and the bus top are
                // 0.
                if (positionScore == 0 && ymax == 0)
                {
                    unplacedRect.r.y = ymax;
                }
                else unplacedRect.r.y = newUsedRectangles2[positionScore].r.yMax;
                unplacedRect.r.width = ATEF;
                unplacedRect.r.height = rects[positionRandom].r.height;
                // FRcheckForSR may lengthen the slot by SR. Its result does not reject the slot.
                FRcheckForSR(usedRectangles, unplacedRect, (binHeight - unplacedRect.r.y), concurrency);
                // Acceptance rests only on concurrency.
                if (testfunction(usedRectangles, unplacedRect, rects[positionRandom].taskid, concurrency))
                    newUsedRectangles.Add(unplacedRect);
            }
            else
            {
                positionScore = 0;
                ExtRect freenode = new ExtRect();
                freenode.r.x = MinXPerBus[rects[positionRandom].bus - 1];
                // Unlike the other fallbacks, this free rect starts at the highest top itself.
                freenode.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax;
                freenode.r.width = ATEF;
                // The free rect ends one unit below binHeight.
                freenode.r.height = binHeight - (usedRectangles[usedRectangles.Count - 1].r.yMax) - 1;
                freenode.bus = rects[positionRandom].bus;
                freeRectangles.Add(freenode);
            }
            // The lowest accepted slot, with taskid and SR cleared, joins any column rect added
            // above.
            if (newUsedRectangles.Count > 0)
            {
                newUsedRectangles.Sort(delegate (ExtRect p1, ExtRect p2) { return p1.r.yMax.CompareTo(p2.r.yMax); });
                newUsedRectangles[0].taskid = 0;
                newUsedRectangles[0].SR = 0;
                freeRectangles.Add(newUsedRectangles[0]);
            }
        }

        /// <summary>
        /// Acts only when frectan holds more than 2000 rects. Then, for each bus column, every pair
        /// t, p where t's right edge meets p's left edge and their y ranges overlap is replaced by
        /// a merged rect over the shared y range across both widths. Pieces are also kept for the
        /// part of the lower-starting rect below that range and the part of the higher-ending rect
        /// above it. All new rects are appended after every column is done.
        /// </summary>
        public void ReArrangefreeRects(List<ExtRect> frectan)
        {
            List<ExtRect> newfreerects = new List<ExtRect>();
            // At or below 2000 free rects, nothing changes, and NormalInsert sees an unchanged
            // count.
            if (frectan.Count > 2000)
            {
                for (int i = 1; i <= BusNum; i++)
                {
                    // Only rects lying wholly inside one column are paired, so merges never cross
                    // a bus boundary.
                    List<ExtRect> f = frectan.FindAll(p => p.r.xMin >= MinXPerBus[i - 1] && p.r.xMax <= MaxXPerBus[i - 1]);
                    f.ForEach(t =>
                    {
                        f.ForEach(p =>
                        {

                            // t must end exactly where p starts on x. Only a left neighbour paired
                            // with its right neighbour merges.
                            if (t.r.xMax == p.r.xMin)
                            {
                                // Example: t at x 0, width 5, over y 0 to 20, and p at x 5, width
                                // 5, over y 10 to 30. They give d at x 0, width 10, over y 10 to
                                // 20; temp2, t's part over 0 to 10; and temp1, p's part over 20 to
                                // 30.
                                if ((t.r.y >= p.r.y && (t.r.y) < p.r.y + p.r.height) || (t.r.y <= p.r.y && t.r.y + t.r.height > p.r.y))
                                {
                                    ExtRect d = new ExtRect();
                                    ExtRect temp1 = new ExtRect();
                                    ExtRect temp2 = new ExtRect();
                                    d.r.x = t.r.x;
                                    d.r.width = t.r.width + p.r.width;
                                    // The later bottom starts d. The rect that starts lower keeps
                                    // its lower part as temp2.
                                    if (t.r.yMin > p.r.yMin)
                                    {
                                        d.r.y = t.r.yMin;
                                        temp2.r.x = p.r.x;
                                        temp2.r.y = p.r.y;
                                        temp2.r.width = p.r.width;
                                        temp2.r.height = t.r.yMin - p.r.yMin;
                                    }
                                    else
                                    {
                                        d.r.y = p.r.yMin;
                                        temp2.r.x = t.r.x;
                                        temp2.r.y = t.r.y;
                                        temp2.r.width = t.r.width;
                                        temp2.r.height = p.r.yMin - t.r.yMin;
                                    }
                                    // The earlier top ends d. The rect that ends higher keeps its
                                    // upper part as temp1.
                                    if (t.r.yMax > p.r.yMax)
                                    {
                                        d.r.height = p.r.yMax - d.r.yMin;
                                        temp1.r.x = t.r.x;
                                        temp1.r.y = p.r.yMax;
                                        temp1.r.width = t.r.width;
                                        temp1.r.height = t.r.yMax - p.r.yMax;
                                    }
                                    else
                                    {
                                        d.r.height = t.r.yMax - d.r.yMin;
                                        temp1.r.x = p.r.x;
                                        temp1.r.y = t.r.yMax;
                                        temp1.r.width = p.r.width;
                                        temp1.r.height = p.r.yMax - t.r.yMax;
                                    }
                                    // Removal is from frectan while both loops walk f, a separate
                                    // list, so the loops are not disturbed and a rect can still
                                    // pair with another neighbour.
                                    frectan.Remove(p);
                                    frectan.Remove(t);
                                    newfreerects.Add(d);
                                    // Leftover pieces are added only when they are non-empty, that
                                    // is, when the bottoms or tops differ.
                                    if (t.r.yMin != p.r.yMin) newfreerects.Add(temp2);
                                    if (t.r.yMax != p.r.yMax) newfreerects.Add(temp1);
                                }
                            }
                        });
                    });
                }
                // New rects are appended only after all columns are done, so they are not merged
                // again in this call.
                newfreerects.ForEach(t => { frectan.Add(t); });
            }
        }
        /// <summary>
        /// Replaces the free list with one full-column rect per bus. Each starts at the top of
        /// usedRectangles' last entry and ends one unit below binHeight.
        /// </summary>
        public void AddUpperFreeRect()
        {
            freeRectangles.Clear();
            for (int i = 1; i <= BusNum; i++)
            {
                ExtRect freenode = new ExtRect();
                freenode.r.x = MinXPerBus[i - 1];
                // The last entry is the highest top only after a sort by yMax, such as the one
                // bestTime does. An empty usedRectangles throws here.
                freenode.r.y = usedRectangles[usedRectangles.Count - 1].r.yMax;
                freenode.r.width = ATEF;
                // Subtracting 1 keeps the rect one unit short of binHeight.
                freenode.r.height = binHeight - (usedRectangles[usedRectangles.Count - 1].r.yMax) - 1;
                freenode.bus = i;
                freeRectangles.Add(freenode);
            }
        }
        /// <summary>
        /// Ratio of the used area (all used rects plus a width by height candidate) to the bin area
        /// up to ymax. With binWidth 30, a used area of 200 and a 10 by 20 candidate up to ymax 40,
        /// it is 400 / 1200, about 0.33.
        /// </summary>
        public float OccupancypertopSide(float ymax, float width, float height)
        {
            // The uint casts truncate sizes to whole numbers before multiplying, so a 2.9 by 10
            // rect counts as 20.
            ulong area = (uint)width * (uint)height;
            for (int i = 0; i < usedRectangles.Count; i++)
            {
                area = area + (uint)usedRectangles[i].r.width * (uint)usedRectangles[i].r.height;
            }
            // The area is cast back to float and divided by binWidth times ymax. A ymax of 0
            // divides by zero.
            return (float)area / (binWidth * ymax);
        }
    }
}
