/*
 * Generates and recycles the horizontal rows of meteor walls, items and barriers that scroll past
 * the player. Rows are planned in batches as LineData: GenerateLineData plans a random space
 * section and then a wave section, and queues both in generated. GenerateLine turns the front of
 * that queue into a pooled GameObject row, adds timed booster, missile and star-changer drops,
 * then recycles the LineData. Update replaces each row that falls below destroyPos with a new one,
 * so the number of live rows stays the same. Init must run before any generation, and the four
 * prefab pools are built lazily on the first row built after Start has loaded their prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapGenerator : Singleton<MapGenerator>
{
    private DataManager dataManager;
    private GameObject barrierLine, meteorBlock, item, barrier;
    public Transform meteorParent, spawnPos, destroyPos;
    private List<GameObject> barrierList;
    /// <summary>
    /// yPos is the row index of the most recently built line; new rows go to yPos + 1, and
    /// AdjustPositionBackBy lowers it.
    /// </summary>
    private int yPos, waveGen;
    /// <summary>
    /// Countdowns, measured in built lines, until the next booster, missile or star-changer drop
    /// attempt.
    /// </summary>
    private int boosterLine, missileLine, starChangerLine;

    /// <summary>
    /// Init registers LineDataReturnAction as this pool's return action, and GenerateLine returns
    /// each LineData right after building its GameObject.
    /// </summary>
    private ResourcePool<LineData> lineDataPool = new ResourcePool<LineData>();
    /// <summary>
    /// Scratch list holding the rows of the space section being planned, in planning order.
    /// </summary>
    private List<LineData> lineDataList = new List<LineData>();
    private List<LineData> waveLineDatas = new List<LineData>();
    /// <summary>
    /// Queue of planned lines not yet built, consumed from index 0; Init creates it.
    /// </summary>
    private List<LineData> generated;
    /// <summary>
    /// Reused buffer for GetEmptySlot, so no new list is made per call.
    /// </summary>
    private List<int> emptySlotList = new List<int>();
    public int tmp_space_index;

    private int difficulty;
    private PrefabPool linePool, meteorPool, itemPool, barrierPool;
    /// <summary>
    /// Set on the first GenerateLine call so the pools are built only once.
    /// </summary>
    private bool poolInitialized;

    public void LineDataGetAction(LineData line)
    {
        
    }

    /// <summary>
    /// Runs whenever a LineData goes back to lineDataPool. Its difficultyUp is added to difficulty
    /// unless the booster is on, so passing a full wave wall (difficultyUp 1) during a boost does
    /// not raise difficulty.
    /// </summary>
    public void LineDataReturnAction(LineData line)
    {
        if (!Singleton<GameManager>.Instance.playerControl.BoosterOn)
        {
            difficulty += line.difficultyUp;
        }
        line.Reset();
    }

    /// <summary>
    /// Any nonzero hp counts, including the -1 placeholder for a wall whose hp is set later.
    /// </summary>
    private bool HasMeteor(MeteorData[] meteors)
    {
        foreach(MeteorData md in meteors)
        {
            if(md.hp != 0)
            {
                return true;
            }
        }

        return false;
    }

    private int CountMeteor(MeteorData[] meteors)
    {
        int count = 0;
        foreach (MeteorData md in meteors)
        {
            if (md.hp != 0)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Counts the true entries, which are the barriers placed in the row.
    /// </summary>
    private int CountBarrier(bool[] barriers)
    {
        int count = 0;
        foreach (bool b in barriers)
        {
            if (b)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Zeroes the health of every MeteorBlock under each live row.
    /// </summary>
    public void DestroyAllMeteors()
    {
        foreach (GameObject go in barrierList)
        {
            MeteorBlock[] childrenMB = go.GetComponentsInChildren<MeteorBlock>();
            foreach(MeteorBlock mb in childrenMB)
            {
                mb.health = 0;
            }
        }
    }

    /// <summary>
    /// Calls ChangeToBigStar on every MeteorBlock under each live row.
    /// </summary>
    public void ChangeMeteorsToStar()
    {
        foreach (GameObject go in barrierList)
        {
            MeteorBlock[] childrenMB = go.GetComponentsInChildren<MeteorBlock>();
            foreach (MeteorBlock mb in childrenMB)
            {
                mb.ChangeToBigStar();
            }
        }
    }

    /// <summary>
    /// Plans one space section from SpaceList[index] into lineDataList, then queues it in
    /// generated. The steps run in order: walls as -1 placeholders, fuel, gold, wall hp sizing,
    /// then barriers. Fuel must come before sizing because wall hp depends on earlier fuel. Returns
    /// the summed fuel amount.
    /// </summary>
    private int GenerateSpaceData(int index)
    {
        int totalFuel = 0;

        SpaceInfo info = dataManager.SpaceList[index];

        // Random.Range on ints excludes its max, so the +1 makes distance_max reachable; the same
        // pattern recurs below.
        int distance = UnityEngine.Random.Range(info.distance_min, info.distance_max + 1);
        
        lineDataList.Clear();
        
        for (int i = 0; i < distance; ++i)
        {
            lineDataList.Add(lineDataPool.Get());
        }
        
        int fuelCount = UnityEngine.Random.Range(info.fuel_count_min, info.fuel_count_max + 1);
        
        int wallCount = UnityEngine.Random.Range(info.wall_count_min, info.wall_count_max + 1);

        int barrierCount = UnityEngine.Random.Range(info.barrier_min, info.barrier_max + 1);

        //gen Wall
        for (int i = 0; i < wallCount; ++i)
        {
            // -1 marks a wall; its real hp is computed in the sizing pass below.
            int hp = -1;
            
            int loopCount = 0;
            while (true)
            {
                loopCount++;
                // Gives up after 400 tries, in which case this wall is simply not placed.
                if (loopCount > 400)
                {
                    Debug.Log("무한루프 탈출");
                    break;
                }

                // Rows are drawn only from 0 to distance-2, so row+1 always exists; this needs a
                // distance of at least two.
                int row = UnityEngine.Random.Range(0, distance - 1);
                
                int randomIndex = UnityEngine.Random.Range(0, 5);
                
                MeteorData md = lineDataList[row].meteors[randomIndex];
                
                if (md.hp != 0)
                {
                    continue;
                }
                
                //앞, 뒤 줄에 장애물이 있는지 확인
                if (row > 0)
                {
                    // A wall needs its neighbouring rows free of walls, so walls never occupy
                    // adjacent rows.
                    if (HasMeteor(lineDataList[row - 1].meteors) || HasMeteor(lineDataList[row + 1].meteors))
                    {
                        continue;
                    }
                }
                else if (row == 0)
                {
                    if (HasMeteor(lineDataList[row + 1].meteors))
                    {
                        continue;
                    }
                }
                
                //해당 줄에 장애물 2개 미만 확인
                if (CountMeteor(lineDataList[row].meteors) >= 2)
                {
                    continue;
                }
                
                lineDataList[row].meteors[randomIndex].hp = hp;

                // spaceStarWall is a percent: Range(0, 100) yields 0..99, so a value of 30 turns
                // the wall into a star block 30% of the time.
                if(dataManager.EtcInfo.spaceStarWall > UnityEngine.Random.Range(0, 100))
                {
                    lineDataList[row].meteors[randomIndex].type = BLOCK_COLOR.STAR_BLOCK;
                }

                break;
            }
        }

        //gen Fuel 
        for (int i = 0; i < fuelCount; ++i)
        {
            
            // The amount is rolled before placement; if placement gives up after 400 tries, the
            // fuel is dropped and totalFuel is not increased.
            int amount = UnityEngine.Random.Range(info.fuel_amount_min, info.fuel_amount_max + 1);
            
            int loopCount = 0;
            while (true)
            {
                loopCount++;
                if (loopCount > 400)
                {
                    Debug.Log("무한루프 탈출");
                    break;
                }
            
                int row = UnityEngine.Random.Range(0, distance);
            
                int randomIndex = UnityEngine.Random.Range(0, 5);
            
                MeteorData md = lineDataList[row].meteors[randomIndex];
                // A fuel item may only go in a slot without a wall.
                if (md.hp != 0)
                {
                    continue;
                }

                totalFuel += amount;
                lineDataList[row].items[randomIndex].amount = amount;
                lineDataList[row].items[randomIndex].type = ITEM_TYPE.OIL;
                break;
            }
        }

        // Picks one of two gold layouts with equal chance.
        int goldType = UnityEngine.Random.Range(0, 2);

        // Layout 0 fills one random lane with single gold pieces in every row where that lane
        // holds neither wall nor item.
        if (goldType == 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, 5);
            
            for (int i = 0; i < distance; ++i)
            {
                MeteorData md = lineDataList[i].meteors[randomIndex];
                ItemData id = lineDataList[i].items[randomIndex];
                if (md.hp != 0 || id.amount > 0)
                {
                    continue;
                }

                lineDataList[i].items[randomIndex].amount = 1;
                lineDataList[i].items[randomIndex].type = ITEM_TYPE.GOLD;
            }
            
        }
        else
        {
            // Layout 1 scatters as many single gold pieces as there are fuel items, with at most
            // 100 tries each.
            for (int i = 0; i < fuelCount; ++i)
            {
                int amount = UnityEngine.Random.Range(info.fuel_amount_min, info.fuel_amount_max + 1);
                
                int loopCount = 0;
                while (true)
                {
                    loopCount++;
                    if (loopCount > 100)
                    {
                        Debug.Log("무한루프 탈출");
                        break;
                    }
                
                    int row = UnityEngine.Random.Range(0, distance);
                    int randomIndex = UnityEngine.Random.Range(0, 5);
                
                    MeteorData md = lineDataList[row].meteors[randomIndex];
                    ItemData id = lineDataList[row].items[randomIndex];
                    if (md.hp != 0 || id.amount > 0)
                    {
                        continue;
                    }

                    lineDataList[row].items[randomIndex].amount = 1;
                    lineDataList[row].items[randomIndex].type = ITEM_TYPE.GOLD;
                    break;
                }
            }
        }

        // Each wall's hp is a percentage of half the fuel placed so far plus the player's current
        // HP.
        int fuelSoFar = 0;
        //wall hp gen
        for(int i = 0; i < lineDataList.Count; ++i)
        {
            for(int j = 0; j < 5; ++j)
            {
                if(lineDataList[i].meteors[j].hp == -1)
                {
                    // Example: roll 50, fuelSoFar 20 and player HP 30 give 50/100 * (10 + 30) = 20
                    // hp. fuelSoFar/2 is integer division.
                    lineDataList[i].meteors[j].hp = (int)(UnityEngine.Random.Range(info.wall_health_min, info.wall_health_max + 1) / 100f * (fuelSoFar/2 + Singleton<GameManager>.Instance.GetPlayerHP()));
                }
            }

            // Fuel is summed after this row's walls are sized, so a row's walls see only fuel from
            // rows with a lower index.
            for(int j = 0; j < 5; ++j)
            {
                if(lineDataList[i].items[j].type == ITEM_TYPE.OIL)
                {
                    fuelSoFar += lineDataList[i].items[j].amount;
                }
            }
        }

        // Places barrierCount barriers, skipping any that fail 400 tries.
        for(int i = 0; i < barrierCount; ++i)
        {
            int loopCount = 0;
            while (true)
            {
                loopCount++;
                if (loopCount > 400)
                {
                    Debug.Log("무한루프 탈출");
                    break;
                }

                int row = UnityEngine.Random.Range(0, distance);
                // Barriers have four positions, which GenerateLine sets between the five lanes.
                int randomIndex = UnityEngine.Random.Range(0, 4);

                bool b = lineDataList[row].barriers[randomIndex];
                if (b)
                {
                    continue;
                }

                //해당 줄에 장애물 3개 미만 확인
                if (CountBarrier(lineDataList[row].barriers) >= 3)
                {
                    // Capping a row at three barriers leaves at least one of the four positions
                    // open.
                    continue;
                }

                lineDataList[row].barriers[randomIndex] = true;

                break;
            }
        }

        // generated is empty when this runs, so each Insert(0) reverses order: the last planned
        // row ends up at generated[0] and is built first, and row 0 is built last.
        for(int i = 0; i < lineDataList.Count; i++)
        {
            generated.Insert(0, lineDataList[i]);
        }

        return totalFuel;
    }

    /// <summary>
    /// Plans one wave from BalancedWaveList[index] and appends it to generated after the space
    /// section. All lines of the wave share one WaveGeneratingProcessData, whose per-lane wallTotal
    /// budgets GenerateLine spends when it sizes their walls.
    /// </summary>
    private void GenerateWaveData(int index)
    {
        waveLineDatas.Clear();
        List<LineData> waveData = waveLineDatas;

        WaveInfo info = dataManager.BalancedWaveList[index];

        // The first planned line is a full wall of five placeholders and is the only one given
        // difficultyUp here.
        LineData lineData = lineDataPool.Get();
        lineData.isWave = true;
        lineData.difficultyUp = 1;

        for (int i = 0; i < 5; ++i)
        {
            lineData.meteors[i].hp = -1;
        }

        lineData.meteors.Shuffle();
        waveData.Add(lineData);

        int barrierCount = UnityEngine.Random.Range(info.barrier_min, info.barrier_max + 1);
        int normalWallCount = UnityEngine.Random.Range(info.rocks_min, info.rocks_max + 1);

        // Pattern 2 adds one line of barriers and walls in random positions. Filling from index 0
        // needs barrierCount at most 4 and normalWallCount at most 5, the array sizes.
        if (info.pattern_no == 2)
        {
            lineData = lineDataPool.Get();

            for (int i = 0; i < barrierCount; ++i)
            {
                lineData.barriers[i] = true;
            }

            lineData.barriers.Shuffle();

            for (int i = 0; i < normalWallCount; ++i)
            {
                lineData.meteors[i].hp = -1;
            }
            
            lineData.meteors.Shuffle();
            waveData.Add(lineData);
        }
        else if (info.pattern_no == 3)
        {
            // Pattern 3 splits the barriers and walls across two lines.
            int barrierCount1 = 0;
            int barrierCount2 = 0;
            // Above four barriers, the first share is drawn from barrierCount-4 up to 4, so both
            // shares fit in four slots; for example, 6 gives 2..4 and 4..2. Otherwise the first
            // share is 0..barrierCount-1, and Range(0, 0) gives 0.
            if (barrierCount > 4)
            {
                barrierCount1 = UnityEngine.Random.Range(barrierCount - 4, 5);
                barrierCount2 = barrierCount - barrierCount1;
            }
            else
            {
                barrierCount1 = UnityEngine.Random.Range(0, barrierCount);
                barrierCount2 = barrierCount - barrierCount1;
            }

            // The first line takes 0..normalWallCount-1 walls, so the second line gets at least
            // one whenever normalWallCount is above zero.
            int normalWallCount1 = UnityEngine.Random.Range(0, normalWallCount);
            int normalWallCount2 = normalWallCount - normalWallCount1;        

            
            lineData = lineDataPool.Get();
            for (int i = 0; i < barrierCount1; ++i)
            {
                lineData.barriers[i] = true;
            }

            lineData.barriers.Shuffle();

            for (int i = 0; i < normalWallCount1; ++i)
            {
                lineData.meteors[i].hp = -1;
            }

            lineData.meteors.Shuffle();
            waveData.Add(lineData);

            
            lineData = lineDataPool.Get();
            lineData.isWave = true;
            for (int i = 0; i < barrierCount2; ++i)
            {
                lineData.barriers[i] = true;
            }

            lineData.barriers.Shuffle();

            for (int i = 0; i < normalWallCount2; ++i)
            {
                lineData.meteors[i].hp = -1;
            }

            waveData.Add(lineData);
        }

        // An empty line closes the wave.
        lineData = lineDataPool.Get();
        waveData.Add(lineData);

        //Star Changer
        foreach(LineData line in waveData)
        {
            // Each slot of each wave line becomes a star block with waveStarWall percent chance.
            // The type only matters for slots that later get hp.
            foreach(MeteorData meteor in line.meteors)
            {
                if (dataManager.EtcInfo.waveStarWall > UnityEngine.Random.Range(0, 100))
                {
                    meteor.type = BLOCK_COLOR.STAR_BLOCK;
                }
            }
        }

        // Wave lines go after everything already queued, which here is the space section.
        int genStartIndex = generated.Count;
        WaveGeneratingProcessData wgp = new WaveGeneratingProcessData();
        for (int i = 0; i < 5; ++i)
        {
            // Each lane's budget is walls[i] plus a random offset in -offsets[i]..offsets[i],
            // inclusive.
            wgp.wallTotal[i] = info.walls[i] + UnityEngine.Random.Range(-info.offsets[i], info.offsets[i] + 1);
        }

        // Inserting each line at the same index reverses the wave. It is built as the empty line,
        // then the pattern lines, and last the full wall, which spends whatever budget the earlier
        // lines left.
        foreach (LineData line in waveData)
        {
            line.isWave = true;
            line.waveData = wgp;
            generated.Insert(genStartIndex, line);
        }
    }

    public int Difficulty
    {
        get
        {
            return difficulty;
        }
    }

    System.Collections.IEnumerator GenerateLineRoutine()
    {
        yield return null;
    }

    /// <summary>
    /// Buckets difficulty into wave ranges: 10 and up draws from normal..hard-1, 5 to 9 from
    /// easy..normal-1, and below 5 from 0..easy-1. It then queues a random space section followed
    /// by that wave.
    /// </summary>
    private void GenerateLineData()
    {
        int waveIndex = 0;

        if(difficulty >= 10)
        {
            waveIndex = UnityEngine.Random.Range(dataManager.WaveDifficulty.normal, dataManager.WaveDifficulty.hard);
        }
        else if(difficulty >= 5)
        {
            waveIndex = UnityEngine.Random.Range(dataManager.WaveDifficulty.easy, dataManager.WaveDifficulty.normal);
        }
        else
        {
            waveIndex = UnityEngine.Random.Range(0, dataManager.WaveDifficulty.easy);
        }

        int spaceNo = UnityEngine.Random.Range(0, dataManager.SpaceList.Count);
        GenerateSpaceData(spaceNo);
        GenerateWaveData(waveIndex);
    }

    /// <summary>
    /// Builds the next queued line one row above the last, planning a new batch first if the queue
    /// is empty.
    /// </summary>
    public void GenerateLine()
    {
        if (generated.Count == 0)
        {
            GenerateLineData();
        }

        GenerateLine(generated[0], yPos + 1);
    }

    /// <summary>
    /// Returns a random lane with no item and no meteor, or -1 if every lane is taken.
    /// </summary>
    private int GetEmptySlot(LineData line)
    {
        emptySlotList.Clear();

        for(int i = 0; i < line.items.Length; i++)
        {
            if(line.items[i].amount <= 0 && line.meteors[i].hp == 0)
            {
                emptySlotList.Add(i);
            }
        }

        if(emptySlotList.Count == 0)
        {
            return -1;
        }

        return emptySlotList[UnityEngine.Random.Range(0, emptySlotList.Count)];
    }

    /// <summary>
    /// Each built line counts down starChangerLine. At zero or below it rolls the drop rate; on
    /// success it places the item in an empty lane and restarts the countdown at min..max. On a
    /// failed roll it restarts the countdown without placing anything.
    /// </summary>
    private void GenerateStarChanger(LineData line)
    {
        starChangerLine--;

        if (starChangerLine <= 0)
        {
            // Range(1, 101) yields 1..100, so a rate of 30 succeeds 30% of the time.
            if (dataManager.EtcInfo.starChangerDropRate >= UnityEngine.Random.Range(1, 101))
            {
                int emptySlot = GetEmptySlot(line);
                if (emptySlot >= 0)
                {
                    line.items[emptySlot].amount = 1;
                    line.items[emptySlot].type = ITEM_TYPE.STAR_CHANGER;
                    starChangerLine = UnityEngine.Random.Range(dataManager.EtcInfo.starChangerLineMin, dataManager.EtcInfo.starChangerLineMax + 1);
                }
                else
                {
                    // With no free lane, undoing the decrement keeps the counter where it was, so
                    // the next line tries again.
                    starChangerLine++;
                    return;
                }
            }
            else
            {
                starChangerLine = UnityEngine.Random.Range(dataManager.EtcInfo.starChangerLineMin, dataManager.EtcInfo.starChangerLineMax + 1);
            }
        }
    }

    /// <summary>
    /// Uses the same countdown and roll scheme as GenerateStarChanger, driven by MissileInfo.
    /// </summary>
    private void GenerateMissile(LineData line)
    {
        missileLine--;

        if (missileLine <= 0)
        {
            if (dataManager.MissileInfo.regen_rate >= UnityEngine.Random.Range(1, 101))
            {
                int emptySlot = GetEmptySlot(line);
                if (emptySlot >= 0)
                {
                    line.items[emptySlot].amount = 1;
                    line.items[emptySlot].type = ITEM_TYPE.MISSILE;
                    missileLine = UnityEngine.Random.Range(dataManager.MissileInfo.gen_line_min, dataManager.MissileInfo.gen_line_max + 1);
                }
                else
                {
                    missileLine++;
                    return;
                }
            }
            else
            {
                missileLine = UnityEngine.Random.Range(dataManager.MissileInfo.gen_line_min, dataManager.MissileInfo.gen_line_max + 1);
            }
        }
    }

    /// <summary>
    /// Uses the same scheme, driven by BoosterInfo. It runs first in GenerateLine, so the booster
    /// gets first pick of empty lanes.
    /// </summary>
    private void GenerateBooster(LineData line)
    {
        boosterLine--;

        if (boosterLine <= 0)
        {
            if (dataManager.BoosterInfo.regen_rate >= UnityEngine.Random.Range(1, 101))
            {
                int emptySlot = GetEmptySlot(line);
                if (emptySlot >= 0)
                {
                    line.items[emptySlot].amount = 1;
                    line.items[emptySlot].type = ITEM_TYPE.BOOSTER;
                    boosterLine = UnityEngine.Random.Range(dataManager.BoosterInfo.gen_line_min, dataManager.BoosterInfo.gen_line_max + 1);
                }
                else
                {
                    boosterLine++;
                    return;
                }
            }
            else
            {
                boosterLine = UnityEngine.Random.Range(dataManager.BoosterInfo.gen_line_min, dataManager.BoosterInfo.gen_line_max + 1);
            }
        }
    }

    /// <summary>
    /// Deactivates the object and moves it under this generator, detaching it from its row.
    /// </summary>
    public void HideObject(GameObject obj)
    {
        obj.SetActive(false);
        obj.transform.SetParent(transform, false);
    }

    /// <summary>
    /// Turns back on every Collider2D under the object, whatever state it was left in.
    /// </summary>
    public void ActiveObject(GameObject obj)
    {
        obj.SetActive(true);
        Collider2D[] cs = obj.GetComponentsInChildren<Collider2D>();
        for(int i =0; i < cs.Length; ++i)
        {
            cs[i].enabled = true;
        }
        
    }

    /// <summary>
    /// Hands each child of a recycled row back to the pool matching its component. Children without
    /// one of these components stay on the row.
    /// </summary>
    public void ReturnLineEvent(GameObject line)
    {
        int childCount = line.transform.childCount;
        // HideObject reparents returned children, which shifts child indices, so the loop counts
        // down.
        for(int i = childCount - 1; i >= 0; --i)
        {
            Transform go = line.transform.GetChild(i);
            MeteorBlock mb = go.GetComponent<MeteorBlock>();
            if(mb != null)
            {
                // Restores sprite scales before the block goes back to the pool.
                mb.sprite.transform.localScale = Vector3.one;
                mb.crackSprite.transform.localScale = Vector3.one;
                meteorPool.ReturnItem(mb.gameObject);
                continue;
            }

            MovingBarrier movingBarrier = go.GetComponent<MovingBarrier>();
            if (movingBarrier != null)
            {
                barrierPool.ReturnItem(movingBarrier.gameObject);
                continue;
            }

            DrillerItem di = go.GetComponent<DrillerItem>();
            if (di != null)
            {
                itemPool.ReturnItem(di.gameObject);
                continue;
            }
        }
    }

    /// <summary>
    /// Builds the GameObject for one planned line at row yPos. It finalizes wave wall hp, adds
    /// timed drops, picks colour tiers, and spawns meteors, items and barriers. It then removes the
    /// line from the queue and returns it to lineDataPool.
    /// </summary>
    public void GenerateLine(LineData line, int yPos)
    {
        // The pools are built here, not in Start, because their prefabs are only loaded in Start.
        if (!poolInitialized)
        {
            poolInitialized = true;

            EventDelegate activeEvent = new EventDelegate(this, "ActiveObject");
            EventDelegate hideEvent = new EventDelegate(this, "HideObject");
            EventDelegate returnLineEvent = new EventDelegate(this, "ReturnLineEvent");
            if (linePool == null)
            {
                linePool = new PrefabPool(barrierLine);
                linePool.SetGetAction(activeEvent);
                linePool.SetReturnAction(returnLineEvent);
                // Prewarms 20 rows and 30 meteors or items; the barrier pool is not prewarmed.
                linePool.ExpandPool(20);
            }
            if (meteorPool == null)
            {
                meteorPool = new PrefabPool(meteorBlock);
                meteorPool.SetGetAction(activeEvent);
                meteorPool.SetReturnAction(hideEvent);
                meteorPool.ExpandPool(30);
            }
            if (itemPool == null)
            {
                itemPool = new PrefabPool(item);
                itemPool.SetGetAction(activeEvent);
                itemPool.SetReturnAction(hideEvent);
                itemPool.ExpandPool(30);
            }
            if (barrierPool == null)
            {
                barrierPool = new PrefabPool(barrier);
                barrierPool.SetGetAction(activeEvent);
                barrierPool.SetReturnAction(hideEvent);
            }
        }

        //Game Start와 EnqueueLine
        this.yPos = yPos;
        GameObject go = linePool.Get(meteorParent, false);
        // Rows are 140 units apart, counted up from spawnPos.
        go.transform.localPosition = new Vector3(0, spawnPos.localPosition.y + 140 * yPos, 0);

        if (line.isWave)
        {
            int playerHp = Singleton<GameManager>.Instance.GetPlayerHP();
            // A line with fewer than five walls is a partial line: each -1 wall takes a random
            // part of its lane's remaining budget and subtracts it.
            if (CountMeteor(line.meteors) < 5)
            {
                for (int i = 0; i < 5; ++i)
                {
                    if (line.meteors[i].hp == -1)
                    {
                        // A partial wave line takes a random part of the lane's remaining budget,
                        // scaled by player HP as a percentage, and subtracts the part it took so
                        // later lines in the wave get less; e.g. budget 60, roll 30, HP 10 gives
                        // 3 hp and leaves 30.
                        int roll = UnityEngine.Random.Range(1, line.waveData.wallTotal[i]);
                        int count = (int)(roll / 100f * playerHp);
                        if (count == 0)
                        {
                            count = 1;
                        }

                        // Subtracting the roll leaves less budget for later lines of the wave.
                        // Example: budget 60, roll 30 and HP 10 give 3 hp and leave 30.
                        line.waveData.wallTotal[i] -= roll;
                        line.meteors[i].hp = count;
                    }
                }
            }
            else
            {
                // A full wall line takes each lane's whole remaining budget as a percentage of
                // player HP, with a minimum of 1. Example: a remaining 30 with HP 10 gives 3.
                for (int i = 0; i < 5; ++i)
                {
                    if (line.meteors[i].hp == -1)
                    {
                        line.meteors[i].hp = (int)(line.waveData.wallTotal[i] / 100f * playerHp);
                        if (line.meteors[i].hp == 0)
                        {
                            line.meteors[i].hp = 1;
                        }
                    }
                }
            }
        }

        // Shuffling runs after hp is set and before drops, so walls can land on lanes that hold
        // items. The build loop then spawns only the meteor for that lane.
        line.meteors.Shuffle();

        // Drop order decides who gets empty lanes first.
        GenerateBooster(line);
        GenerateMissile(line);
        GenerateStarChanger(line);

        for (int i = 0; i < 5; ++i)
        {
            if (line.meteors[i].hp > 0)
            {
                int hp = line.meteors[i].hp;
                if (line.meteors[i].type != BLOCK_COLOR.STAR_BLOCK)
                {
                    // Seven hp per tier: hp 1–7 gives RANGE_1, 8–14 gives RANGE_2, up to 57–63 for
                    // RANGE_9, and 64 or more gives RANGE_10. Star blocks keep their type.
                    switch ((hp - 1) / 7)
                    {
                        case 0:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_1;
                            break;
                        case 1:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_2;
                            break;
                        case 2:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_3;
                            break;
                        case 3:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_4;
                            break;
                        case 4:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_5;
                            break;
                        case 5:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_6;
                            break;
                        case 6:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_7;
                            break;
                        case 7:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_8;
                            break;
                        case 8:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_9;
                            break;
                        default:
                            line.meteors[i].type = BLOCK_COLOR.RANGE_10;
                            break;
                    }
                }

                GameObject meteor = meteorPool.Get(go.transform, false);
                meteor.GetComponent<MeteorBlock>().InitializeBlock(hp, line.meteors[i].type);
                meteor.transform.localPosition = new Vector3(IndexToPos(i), 0, 0);
            }
            else if (line.items[i].amount > 0)
            {
                // An item is spawned only where no meteor has hp.
                GameObject item = itemPool.Get(go.transform, false);

                item.GetComponent<DrillerItem>().InitializeDrillerItem(line.items[i].type, line.items[i].amount);
                item.transform.localPosition = new Vector3(IndexToPos(i), 0, 0);
            }
        }

        //barrier
        for(int i = 0; i < 4; ++i)
        {
            if (line.barriers[i])
            {
                GameObject barrier = barrierPool.Get(go.transform, false);
                // Barriers sit at x -210, -70, 70 and 210, midway between the lane centres from
                // IndexToPos.
                barrier.transform.localPosition = new Vector3(-210 + (i) * 140, 0, -1);
            }
        }

        // The row joins the live list watched by Update; the LineData is then recycled, which runs
        // LineDataReturnAction.
        barrierList.Add(go);
        generated.Remove(line);
        lineDataPool.ReturnItem(line);
    }
    /// <summary>
    /// Loads the four prefabs used by the pools and caches DataManager.
    /// </summary>
    void Start()
    {
        meteorBlock = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/MeteorBlock");
        barrierLine = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/BarrierLine");
        item = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/Item");
        barrier = Resources.Load<GameObject>("Prefabs/DrillerPrefabs/Barrier");

        dataManager = Singleton<DataManager>.Instance;
    }

    /// <summary>
    /// Moves every live row down by y rows and lowers yPos by the same amount, so new rows still
    /// spawn directly above the last one.
    /// </summary>
    public void AdjustPositionBackBy(int y)
    {
        yPos -= y;
        foreach(GameObject go in barrierList)
        {
            Vector3 v = go.transform.localPosition;
            v.Set(v.x, v.y - (y * 140), v.z);
            go.transform.localPosition = v;
        }
    }

    /// <summary>
    /// Empties the queue and sends every live row back to linePool.
    /// </summary>
    public void DestroyAllLines()
    {
        generated.Clear();
        foreach(GameObject line in barrierList)
        {
            linePool.ReturnItem(line);
        }
    }

    /// <summary>
    /// Resets the per-run state: queue, live-row list, difficulty, row index and the booster and
    /// missile countdowns. It also wires LineDataReturnAction to lineDataPool, so it must run
    /// before any line is generated.
    /// </summary>
    public void Init()
    {
        if (dataManager == null)
        {
            dataManager = Singleton<DataManager>.Instance;
        }

        EventDelegate returnEvent = new EventDelegate(this, "LineDataReturnAction");
        lineDataPool.SetReturnAction(returnEvent);

        tmp_space_index = 0;
        difficulty = 0;
        barrierList = new List<GameObject>();
        generated = new List<LineData>();
        boosterLine = UnityEngine.Random.Range(dataManager.BoosterInfo.gen_line_min, dataManager.BoosterInfo.gen_line_max + 1);
        missileLine = UnityEngine.Random.Range(dataManager.MissileInfo.gen_line_min, dataManager.MissileInfo.gen_line_max + 1);
        yPos = 0;
    }

    /// <summary>
    /// Maps lanes 0..4 to x positions -280, -140, 0, 140 and 280.
    /// </summary>
    private float IndexToPos(int index)
    {
        return -280f + index * 140f;
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing moves or regenerates until the game has started.
        if (!Singleton<GameManager>.Instance.GameStarted)
        {
            return;
        }

        // Counting down keeps RemoveAt safe. GenerateLine appends the new row past index i, so it
        // is not checked in this pass.
        for(int i = barrierList.Count - 1; i >= 0; --i)
        {
            GameObject go = barrierList[i];
            if (go.transform.position.y < destroyPos.position.y)
            {
                barrierList.RemoveAt(i);
                GenerateLine();

                linePool.ReturnItem(go);
            }
        }
    }
}
