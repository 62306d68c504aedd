/*
 * Holds the game's tuning tables and the player's saved progress in a Singleton<DataManager>. Init
 * parses bundled CSV text assets into wave, space, character and item settings. LoadFromGoogleDocs
 * can later replace those tables with downloaded CSV, which is also cached in PlayerPrefs.
 * LoadAllNetworkData pulls unlocks, scores, mineral level, nickname and gems through Net_ST and
 * reconciles them with local values. The Save coroutines push each value back under the same keys.
 * Init must run before anything that reads startInfo or the selected character, since it creates
 * startInfo and selects characterInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataManager : Singleton<DataManager>
{
    public List<WaveInfo> BalancedWaveList { get { return balancedWaveList; } }
    public List<WaveInfo> WaveList { get { return waveList; } }
    public List<SpaceInfo> SpaceList { get { return spaceList; } }
    public List<DrillCharacterInfo> CharacterList { get { return characterList; } }
    /// <summary>
    /// The stored selection is read lazily: -1 means not yet read, so the first get loads it from
    /// PlayerPrefs with 0 as the default, and later gets return the cached value. The setter
    /// selects the character before persisting, so an index outside characterList throws and
    /// nothing is written.
    /// </summary>
    public int CharacterIndex
    {
        get
        {
            if(characterIndex == -1)
            {
                characterIndex = PlayerPrefs.GetInt(DrillDefine.CHARACTER_INDEX,0);
            }
            return characterIndex;
        }
        set
        {
            characterIndex = value;
            SetCharacter(characterIndex);
            PlayerPrefs.SetInt(DrillDefine.CHARACTER_INDEX, characterIndex);
        }
    }
    public BoosterInfo BoosterInfo { get { return boosterInfo; } }
    public MissileInfo MissileInfo { get { return missileInfo; } }
    public AttackInfo AttackInfo { get { return attackInfo; } }
    public ETCInfo EtcInfo { get { return etc_Info; } }
    public WaveDifficultyInfo WaveDifficulty { get { return difficulty_info; } }
    public CharacterUnlockData CharacterUnlockInfo { get { return characterOwnData; } }
    public StartInfo StartInfo { get { return startInfo; } }

    /// <summary>
    /// Holds the popup opened by ShowLoading and is closed by DestroyLoading.
    /// </summary>
    GameObject loading;
    List<WaveInfo> balancedWaveList;
    List<WaveInfo> waveList;
    List<SpaceInfo> spaceList;
    List<DrillCharacterInfo> characterList;

    BoosterInfo boosterInfo;
    MissileInfo missileInfo;
    AttackInfo attackInfo;
    ETCInfo etc_Info;
    WaveDifficultyInfo difficulty_info;
    int characterIndex = -1;

    public int bestScore = 0;                   // 최고 점수
    public int weeklyBestScore = 0;             // 이번주 최고 점수
    CharacterUnlockData characterOwnData;      // 구매한 캐릭터 정보
    StartInfo startInfo;
    /// <summary>
    /// Chosen by SetCharacter from characterList by list position, not by the character's id.
    /// </summary>
    public DrillCharacterInfo characterInfo;

    /// <summary>
    /// Lives on startInfo, so it is only usable after Init creates startInfo. Each set also writes
    /// the value to PlayerPrefs, where Init reads it back with 100 as the default.
    /// </summary>
    public float DragSensitivity 
    {
        get
        {
            return startInfo.dragSensitivity;
        }
        set
        {
            startInfo.dragSensitivity = value;
            PlayerPrefs.SetFloat(DrillDefine.DRAG_SENSITIVITY_KEY, startInfo.dragSensitivity);
        }
    }
    
    /// <summary>
    /// Indexes by list position. ParseCharacterList skips rows with an id of 0 or less, so
    /// positions and ids can differ. An index outside the list throws ArgumentOutOfRangeException.
    /// </summary>
    public void SetCharacter(int index)
    {
        characterInfo = characterList[index];
    }

    /// <summary>
    /// Deducts only when the balance covers the amount: with 50 gems, SpendGem(30) leaves 20 and
    /// returns true, and SpendGem(60) returns false and leaves 50. Spending the whole balance is
    /// allowed. This changes the balance without calling SaveGem.
    /// </summary>
    public bool SpendGem(int amount)
    {
        if(Net_ST.I.INVEN_GEM >= amount)
        {
            Net_ST.I.INVEN_GEM -= amount;
 
            return true;
        }
        return false;
    }

    /// <summary>
    /// Serializes the unlock data to JSON and saves it under the key character, the same key
    /// LoadAllNetworkData reads back. The optional popup is opened before the save and destroyed
    /// after it is awaited. SaveAllNetworkData passes false, so its own popup is the only one
    /// shown.
    /// </summary>
    public IEnumerator SaveCharacterUnlockData(bool showLoading = false)
    {
        GameObject load = null;
        if (showLoading)
            load = GameManager.Instance.ShowPopupLoading();
        Dictionary<string, string> _data = new Dictionary<string, string>();

        string json = JsonUtility.ToJson(characterOwnData);
        _data.Add("character", json);
        Debug.LogWarning(json);

        // Yields the coroutine returned by OFF_Save so the popup stays up until the save ends; the
        // callback only logs the saved pairs.
        yield return Net_ST.I.OFF_Save(_data, () =>
        {
            string debug = "[SET] - SaveCharacterUnlock";
            foreach (var _key in _data.Keys)
            {
                debug += "  [" + _key + ":" + _data[_key] + "]";
            }
            Debug.LogWarning(debug);
        });

        if (load != null)
        {
            Destroy(load);
        }
        yield return null;
    }

    /// <summary>
    /// Reports bestScore to the leaderboard, then saves both scores as decimal strings under
    /// score_best and score_week, the keys LoadAllNetworkData parses with int.Parse.
    /// </summary>
    public IEnumerator SaveBestScore(bool showLoading = false)
    {
        GameObject load = null;
        if (showLoading)
            load = GameManager.Instance.ShowPopupLoading();

        Dictionary<string, string> _data = new Dictionary<string, string>();

        Debug.Log("리더보드 스코어 등록");
        G.Platform.Game.ReportLeaderboardScore("leaderboard_player_score", bestScore);

        // 저장 데이터 입력
        _data.Add("score_best", bestScore.ToString());
        _data.Add("score_week", weeklyBestScore.ToString());

        yield return Net_ST.I.OFF_Save(_data, () =>
        {
            string debug = "[SET]";
            foreach (var _key in _data.Keys)
            {
                debug += "  [" + _key + ":" + _data[_key] + "]";
            }
            Debug.LogWarning(debug);
        });

        if (load != null)
        {
            Destroy(load);
        }

        yield return null;
    }

    /// <summary>
    /// Saves startInfo.mineralUpgrade under mineral_level, so startInfo must already exist from
    /// Init.
    /// </summary>
    public IEnumerator SaveMineralUpgradeInfo(bool showLoading = false)
    {
        GameObject load = null;
        if (showLoading)
            load = GameManager.Instance.ShowPopupLoading();

        Dictionary<string, string> _data = new Dictionary<string, string>();

        _data.Add("mineral_level", startInfo.mineralUpgrade.ToString());

        yield return Net_ST.I.OFF_Save(_data, () =>
        {
            string debug = "[SET]";
            foreach (var _key in _data.Keys)
            {
                debug += "  [" + _key + ":" + _data[_key] + "]";
            }
            Debug.LogWarning(debug);
        });

        if (load != null)
        {
            Destroy(load);
        }

        yield return null;
    }

    /// <summary>
    /// Saves the current Net_ST gem balance under the key gem, which LoadAllNetworkData parses back
    /// into INVEN_GEM.
    /// </summary>
    public IEnumerator SaveGem(bool showLoading = false)
    {
        GameObject load = null;
        if (showLoading)
            load = GameManager.Instance.ShowPopupLoading();

        Dictionary<string, string> _data = new Dictionary<string, string>();

        _data.Add("gem", Net_ST.I.INVEN_GEM.ToString());

        yield return Net_ST.I.OFF_Save(_data, () =>
        {
            string debug = "[SET]";
            foreach (var _key in _data.Keys)
            {
                debug += "  [" + _key + ":" + _data[_key] + "]";
            }
            Debug.LogWarning(debug);
        });

        if (load != null)
        {
            Destroy(load);
        }

        yield return null;
    }

    /// <summary>
    /// Runs the four saves one after another under a single popup. Each save is called without its
    /// own popup and waits for the previous one to finish.
    /// </summary>
    public IEnumerator SaveAllNetworkData()
    {
        GameObject load = GameManager.Instance.ShowPopupLoading();

        yield return SaveCharacterUnlockData();
        yield return SaveBestScore();
        yield return SaveMineralUpgradeInfo();
        yield return SaveGem();

        if (load != null)
            Destroy(load);
    }

    /// <summary>
    /// Sends a request dictionary to OFF_Load and reads the results back from the same dictionary
    /// after the yield, so the loader has to write values into it. An empty value means nothing was
    /// stored, and that field then falls back to a default or the local value. Nickname and gem
    /// start with the current local values, so they stay unchanged unless the load replaces them.
    /// </summary>
    public IEnumerator LoadAllNetworkData()
    {
        GameObject load = GameManager.Instance.ShowPopupLoading();

        // The start-travel achievement is set on every call, before any data is loaded.
        G.Platform.Game.SetAchievementComplete("achievement_start_travel");

        Dictionary<string, string> _data = new Dictionary<string, string>();

        _data.Add("nick", STD.I.m_myNick);
        _data.Add("character", string.Empty);
        _data.Add("score_best", string.Empty);
        _data.Add("mineral_level", string.Empty);
        _data.Add("score_week", string.Empty);
        _data.Add("gem", Net_ST.I.INVEN_GEM.ToString());


        yield return Net_ST.I.OFF_Load(_data, () =>
        {
            string debug = "[DataManager - LoadAllNetworkData]";
            foreach (var _key in _data.Keys)
            {
                debug += "  [" + _key + ":" + _data[_key] + "]";
            }

            Debug.LogWarning(debug);
            
        }) ;

        // 1) 캐릭터 데이터
        string character = _data["character"];
        // With no stored unlock data, a fresh record unlocking index 0 is created and saved at
        // once, so the next load finds it.
        if(string.IsNullOrEmpty(character))
        {
            characterOwnData = new CharacterUnlockData();
            // 기본으로 첫 캐릭터는 블랭크 모델로 만들고
            characterOwnData.AddCharacterIndex(0);
            // 저장
            yield return SaveCharacterUnlockData();
        }
        else
        {
            characterOwnData = JsonUtility.FromJson<CharacterUnlockData>(character);
        }
        
        // 2) 베스트 스코어
        string score_best = _data["score_best"];
        if (string.IsNullOrEmpty(score_best))       // 데이터가 없으면 저장된 값 참조
        {
            // Only clamps a negative local score to 0; a positive local score is kept as is.
            if (bestScore <= 0)
            {
                bestScore = 0;
            }
        }
        else                                        // 온라인의 데이터 참조
        {
            // int.Parse throws FormatException on text that is not a whole number, which ends the
            // coroutine before the later fields load.
            int sc = int.Parse(score_best);
            // The higher score wins: a local 1200 against a stored 900 re-saves 1200, while a
            // local 500 against a stored 900 adopts 900.
            if (bestScore > sc)                      // 저장된 값이 큰경우 데이터 보정
            {
                yield return SaveBestScore();
            }
            else
            {
                bestScore = sc;
            }
        }

        // 3) 미네랄 레벨
        string mineral_level = _data["mineral_level"];
        if (string.IsNullOrEmpty(mineral_level))       // 데이터가 없으면 초기화
        {
            // A player with no stored level starts at mineral level 1, not 0.
            startInfo.mineralUpgrade = 1;
        }
        else
        {
            startInfo.mineralUpgrade = int.Parse(mineral_level);
        }

        // 4) 주간 스코어
        string weekly = _data["score_week"];
        if (string.IsNullOrEmpty(weekly))
        {
            weeklyBestScore = 0;
        }
        else
        {
            weeklyBestScore = int.Parse(weekly);
        }

        // An empty nickname leaves STD.I.m_myNick as it was.
        string nickname = _data["nick"];
        if (string.IsNullOrEmpty(nickname))
        {

        }
        else
        {
            STD.I.m_myNick = nickname;
        }

        // Because gem was pre-filled with the local balance, it is empty only if the load cleared
        // it. Any non-numeric value makes int.Parse throw.
        string gem = _data["gem"];
        if(string.IsNullOrEmpty(gem))
        {

        }
        else
        {
            Net_ST.I.INVEN_GEM = int.Parse(gem);
        }
        
        if (load != null)
            Destroy(load);
    }

    /// <summary>
    /// One downloader per sheet. Each is added to this GameObject on first use and reused by later
    /// LoadFromGoogleDocs calls, so components do not pile up.
    /// </summary>
    DocsDownloader wave;
    DocsDownloader space;
    DocsDownloader character;
    DocsDownloader etc;
    DocsDownloader balancedWave;

    /// <summary>
    /// Starts all five sheet downloads at once: two by full export URI and three by sheet id plus
    /// tab id. It then hands off to DocsToData, which waits for and parses the results. The loading
    /// popup opened here is closed only when DocsToData finishes.
    /// </summary>
    public void LoadFromGoogleDocs()
    {
        string id = "SPREADSHEET_ID";
        string waveUri = "https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/export?format=csv&id=SPREADSHEET_ID&gid=0";
        string spaceUri = "https://docs.google.com/spreadsheets/d/SPREADSHEET_ID/export?format=csv&id=SPREADSHEET_ID&gid=1847845849";
        ShowLoading();

        if (character == null)
        {
            character = gameObject.AddComponent<DocsDownloader>();
        }
        character.LoadDocs(id, "1145649717");

        if (wave == null)
        {
            wave = gameObject.AddComponent<DocsDownloader>();
        }
        wave.LoadDocs(waveUri);

        if (this.space == null)
        {
            this.space = gameObject.AddComponent<DocsDownloader>();
        }
        this.space.LoadDocs(spaceUri);

        if (etc == null)
        {
            etc = gameObject.AddComponent<DocsDownloader>();
        }
        etc.LoadDocs(id, "1283601570");
         
        if (balancedWave == null)
        {
            balancedWave = gameObject.AddComponent<DocsDownloader>();
        }
        balancedWave.LoadDocs(id, "2006913599");

        StartCoroutine(DocsToData());

    }

    /// <summary>
    /// Waits for each download in a fixed order: wave, balanced wave, space, character, then etc.
    /// It checks once per frame until that download's Text is non-empty. Each sheet is parsed and
    /// its raw CSV cached in PlayerPrefs under its own key. With no time limit, a sheet whose Text
    /// stays empty holds every later step. Character selection runs last because it needs the
    /// freshly parsed characterList.
    /// </summary>
    IEnumerator DocsToData()
    {
        while (true)
        {
            if (!string.IsNullOrEmpty(wave.Text))
            {
                Debug.Log("in1");
                // parse
                ParseWaveList(wave.Text);
                // save - playerprefs
                PlayerPrefs.SetString(DrillDefine.WAVE_KEY_STRING, wave.Text);
                break;
            }
            yield return null;
        }

        while (true)
        {
            if (!string.IsNullOrEmpty(balancedWave.Text))
            {
                Debug.Log("in1");
                // parse
                ParseBalancedWaveList(balancedWave.Text);
                // save - playerprefs
                PlayerPrefs.SetString(DrillDefine.B_WAVE_KEY_STRING, balancedWave.Text);
                break;
            }
            yield return null;
        }

        while (true)
        {
            if (!string.IsNullOrEmpty(space.Text))
            {
                Debug.Log("in2");
                // parse
                ParseSpaceList(space.Text);
                // save - playerprefs
                PlayerPrefs.SetString(DrillDefine.SPACE_KEY_STRING, space.Text);
                break;
            }
            yield return null;
        }

        while (true)
        {
            if (!string.IsNullOrEmpty(character.Text))
            {
                Debug.Log("in3");
                // parse
                ParseCharacterList(character.Text);
                // save - playerprefs
                PlayerPrefs.SetString(DrillDefine.CHARACTER_KEY_STRING, character.Text);
                break;
            }
            yield return null;
        }

        while (true)
        {
            if (!string.IsNullOrEmpty(etc.Text))
            {
                Debug.Log("in4");
                // parse
                ParseETC(etc.Text);
                // save - playerprefs
                PlayerPrefs.SetString(DrillDefine.ETC_KEY_STRING, etc.Text);
                break;
            }
            yield return null;
        }

        // Set character
        SetCharacter(CharacterIndex);

        DestroyLoading();
        // Confirms completion with an OK popup placed under the PopupParent object.
        STM.I.PopupOk(this, GameObject.FindGameObjectWithTag("PopupParent").transform, "불러오기", "최신 데이터 불러오기 완료.");
    }

    void DestroyLoading()
    {
        if (loading != null)
            Destroy(loading);
    }
    void ShowLoading()
    {
        // Parents the popup under the object tagged PopupParent. That object must exist in the
        // scene, or the lookup returns null and the transform access throws.
        loading = STM.I.PopupLoading(GameObject.FindGameObjectWithTag("PopupParent").transform);
        // Layer 5 is Unity's built-in UI layer.
        loading.layer = 5;
    }

    

    /// <summary>
    /// Reads fixed cells from a CRLF-separated sheet: data sits on rows 1, 3, 5, 7 and 9, and
    /// column 0 of each row is skipped. The info objects are created only if missing and are then
    /// overwritten in place, so holders of BoosterInfo, MissileInfo, AttackInfo or EtcInfo see the
    /// new values. A cell that fails to parse sets its field to 0. Text with only LF line endings
    /// yields one row, and rows[1] throws.
    /// </summary>
    void ParseETC(string csv)
    {
        if(missileInfo == null)
        {
            missileInfo = new MissileInfo();
        }
        if(boosterInfo == null)
        {
            boosterInfo = new BoosterInfo();
        }
        if(attackInfo == null)
        {
            attackInfo = new AttackInfo();
        }
        if(etc_Info == null)
        {
            etc_Info = new ETCInfo();
        }

        string[] split = new string[] { "\r\n" };
        string[] rows = csv.Split(split, System.StringSplitOptions.None);
        // missile
        string[] missile = rows[1].Split(',');
        float.TryParse(missile[1], out missileInfo.speed);
        float.TryParse(missile[2], out missileInfo.duration);
        float.TryParse(missile[3], out missileInfo.x_scale);
        float.TryParse(missile[4], out missileInfo.y_scale);
        int.TryParse(missile[5], out missileInfo.gen_line_min);
        int.TryParse(missile[6], out missileInfo.gen_line_max);
        int.TryParse(missile[7], out missileInfo.regen_rate);

        // booster
        string[] booster = rows[3].Split(',');
        float.TryParse(booster[1], out boosterInfo.speed);
        float.TryParse(booster[2], out boosterInfo.duration);
        int.TryParse(booster[3], out boosterInfo.gen_line_min);
        int.TryParse(booster[4], out boosterInfo.gen_line_max);
        int.TryParse(booster[5], out boosterInfo.regen_rate);

        // attack
        string[] attack = rows[5].Split(',');
        float.TryParse(attack[1], out attackInfo.hit_timer);
        float.TryParse(attack[2], out attackInfo.damage_amp_timer);

        // remaining
        string[] remain = rows[7].Split(',');
        int.TryParse(remain[1], out etc_Info.spaceStarWall);
        int.TryParse(remain[2], out etc_Info.waveStarWall);

        // starchange
        string[] starchange = rows[9].Split(',');
        int.TryParse(starchange[1], out etc_Info.starChangerLineMin);
        int.TryParse(starchange[2], out etc_Info.starChangerLineMax);
        int.TryParse(starchange[3], out etc_Info.starChangerDropRate);
    }

    /// <summary>
    /// Row 1 holds the difficulty thresholds in columns 2, 5 and 8 for easy, normal and hard. Rows
    /// 2 and 3 are skipped, and waves start at row 4. The list is cleared, not replaced, so
    /// references to BalancedWaveList stay valid.
    /// </summary>
    void ParseBalancedWaveList(string csv)
    {
        if (balancedWaveList == null)
        {
            balancedWaveList = new List<WaveInfo>();
        }
        else
        {
            balancedWaveList.Clear();
        }

        if(difficulty_info == null)
        {
            difficulty_info = new WaveDifficultyInfo();
        }

        string[] split = new string[] { "\r\n" };
        string[] rows = csv.Split(split, System.StringSplitOptions.None);

        string[] counts = rows[1].Split(',');
        int.TryParse(counts[2], out difficulty_info.easy);
        int.TryParse(counts[5], out difficulty_info.normal);
        int.TryParse(counts[8], out difficulty_info.hard);
        // A trailing empty line still splits into a row; with too few columns cells[1] throws.
        for (int i = 4; i < rows.Length; ++i)
        {
            string[] cells = rows[i].Split(',');
            WaveInfo wave = new WaveInfo();

            // Columns 0 and 1 give the id and pattern. Columns 2 to 11 give a wall and offset pair
            // per lane, from LEFT to RIGHT. Columns 12 to 15 give the barrier and rock minimum and
            // maximum. For example, a row starting 3,7,1,0 gives id 3, pattern 7, and a LEFT wall
            // of 1 at offset 0.
            int.TryParse(cells[0], out wave.id);
            int.TryParse(cells[1], out wave.pattern_no);

            int.TryParse(cells[2], out wave.walls[(int)WaveInfo.LANE_TYPE.LEFT]);
            int.TryParse(cells[3], out wave.offsets[(int)WaveInfo.LANE_TYPE.LEFT]);

            int.TryParse(cells[4], out wave.walls[(int)WaveInfo.LANE_TYPE.LEFT_MID]);
            int.TryParse(cells[5], out wave.offsets[(int)WaveInfo.LANE_TYPE.LEFT_MID]);

            int.TryParse(cells[6], out wave.walls[(int)WaveInfo.LANE_TYPE.MID]);
            int.TryParse(cells[7], out wave.offsets[(int)WaveInfo.LANE_TYPE.MID]);

            int.TryParse(cells[8], out wave.walls[(int)WaveInfo.LANE_TYPE.RIGHT_MID]);
            int.TryParse(cells[9], out wave.offsets[(int)WaveInfo.LANE_TYPE.RIGHT_MID]);

            int.TryParse(cells[10], out wave.walls[(int)WaveInfo.LANE_TYPE.RIGHT]);
            int.TryParse(cells[11], out wave.offsets[(int)WaveInfo.LANE_TYPE.RIGHT]);

            int.TryParse(cells[12], out wave.barrier_min);
            int.TryParse(cells[13], out wave.barrier_max);

            int.TryParse(cells[14], out wave.rocks_min);
            int.TryParse(cells[15], out wave.rocks_max);

            balancedWaveList.Add(wave);
            Debug.Log("B-wave : " + wave);
        }
    }
    /// <summary>
    /// Uses the same column layout as the balanced list, but waves start at row 2 and there are no
    /// difficulty thresholds. Init does not call this, so WaveList stays empty until
    /// LoadFromGoogleDocs parses the downloaded sheet.
    /// </summary>
    void ParseWaveList(string csv)
    {
        if (waveList == null)
        {
            waveList = new List<WaveInfo>();
        }
        else
        {
            waveList.Clear();
        }

        string[] split = new string[] { "\r\n" };
        string[] rows = csv.Split(split, System.StringSplitOptions.None);

        for (int i = 2; i < rows.Length; ++i)
        {
            string[] cells = rows[i].Split(',');
            WaveInfo wave = new WaveInfo();

            int.TryParse(cells[0], out wave.id);
            int.TryParse(cells[1], out wave.pattern_no);

            int.TryParse(cells[2], out wave.walls[(int)WaveInfo.LANE_TYPE.LEFT]);
            int.TryParse(cells[3], out wave.offsets[(int)WaveInfo.LANE_TYPE.LEFT]);

            int.TryParse(cells[4], out wave.walls[(int)WaveInfo.LANE_TYPE.LEFT_MID]);
            int.TryParse(cells[5], out wave.offsets[(int)WaveInfo.LANE_TYPE.LEFT_MID]);

            int.TryParse(cells[6], out wave.walls[(int)WaveInfo.LANE_TYPE.MID]);
            int.TryParse(cells[7], out wave.offsets[(int)WaveInfo.LANE_TYPE.MID]);

            int.TryParse(cells[8], out wave.walls[(int)WaveInfo.LANE_TYPE.RIGHT_MID]);
            int.TryParse(cells[9], out wave.offsets[(int)WaveInfo.LANE_TYPE.RIGHT_MID]);

            int.TryParse(cells[10], out wave.walls[(int)WaveInfo.LANE_TYPE.RIGHT]);
            int.TryParse(cells[11], out wave.offsets[(int)WaveInfo.LANE_TYPE.RIGHT]);

            int.TryParse(cells[12], out wave.barrier_min);
            int.TryParse(cells[13], out wave.barrier_max);

            int.TryParse(cells[14], out wave.rocks_min);
            int.TryParse(cells[15], out wave.rocks_max);

            waveList.Add(wave);
            Debug.Log(wave);
        }
    }
    /// <summary>
    /// Rows start at 2, and only the even columns 0, 2, 4, 6, 8 and 10 are read; the odd columns in
    /// between are ignored.
    /// </summary>
    void ParseCharacterList(string csv)
    {
        if (characterList == null)
        {
            characterList = new List<DrillCharacterInfo>();
        }
        else
        {
            characterList.Clear();
        }

        string[] split = new string[] { "\r\n" };
        string[] rows = csv.Split(split, System.StringSplitOptions.None);

        for (int i = 2; i < rows.Length; ++i)
        {
            string[] cells = rows[i].Split(',');
            DrillCharacterInfo character = new DrillCharacterInfo();

            int.TryParse(cells[0], out character.id);
            // A blank or non-numeric id parses to 0, so such rows are dropped, including a
            // trailing empty line. Whenever a row is dropped, list positions stop matching ids.
            if (character.id <= 0)
                continue;
            int.TryParse(cells[2], out character.damage);
            int.TryParse(cells[4], out character.start_life);
            int ability;
            int.TryParse(cells[6], out ability);
            // Any integer is cast to the enum, even one with no named member.
            character.ability = (DrillCharacterInfo.CHARACTER_ABILITY)ability;
            int.TryParse(cells[8], out character.critical_rate);
            int.TryParse(cells[10], out character.price);

            characterList.Add(character);
            Debug.Log(character);
        }
    }
    /// <summary>
    /// Rows start at 2. Columns 0 to 12 hold the id, followed by min and max pairs for barriers,
    /// fuel count, fuel amount, distance, wall count and wall health.
    /// </summary>
    void ParseSpaceList(string csv)
    {
        if (spaceList == null)
        {
            spaceList = new List<SpaceInfo>();
        }
        else
        {
            spaceList.Clear();
        }

        string[] split = new string[] { "\r\n" };
        string[] rows = csv.Split(split, System.StringSplitOptions.None);

        for (int i = 2; i < rows.Length; ++i)
        {
            string[] cells = rows[i].Split(',');
            SpaceInfo space = new SpaceInfo();

            int.TryParse(cells[0], out space.id);

            int.TryParse(cells[1], out space.barrier_min);
            int.TryParse(cells[2], out space.barrier_max);

            int.TryParse(cells[3], out space.fuel_count_min);
            int.TryParse(cells[4], out space.fuel_count_max);

            int.TryParse(cells[5], out space.fuel_amount_min);
            int.TryParse(cells[6], out space.fuel_amount_max);

            int.TryParse(cells[7], out space.distance_min);
            int.TryParse(cells[8], out space.distance_max);

            int.TryParse(cells[9], out space.wall_count_min);
            int.TryParse(cells[10],out space.wall_count_max);

            int.TryParse(cells[11], out space.wall_health_min);
            int.TryParse(cells[12], out space.wall_health_max);

            spaceList.Add(space);
            Debug.Log(space);
        }
    }

    /// <summary>
    /// Set before any loading work, so a second Init call returns at once.
    /// </summary>
    bool inited;
    /// <summary>
    /// Init overwrites these fields from Resources, so inspector assignments are replaced, with
    /// null when an asset is missing.
    /// </summary>
    public TextAsset t_etc;
    public TextAsset t_character;
    public TextAsset t_space;
    public TextAsset t_wave;
    public void Init()
    {
        if (inited)
            return;

        inited = true;

        t_etc = Resources.Load<TextAsset>("Driller/Data/etc");
        t_character = Resources.Load<TextAsset>("Driller/Data/char");
        t_space = Resources.Load<TextAsset>("Driller/Data/space");
        t_wave = Resources.Load<TextAsset>("Driller/Data/wave");

        ShowLoading();
        InitLists();
        // The bundled wave asset fills the balanced wave list, not WaveList, which InitLists has
        // just emptied. A missing asset leaves its list untouched. Without the character asset,
        // characterList stays null and SetCharacter below throws.
        if (t_wave != null)
        {
            ParseBalancedWaveList(t_wave.text);
        }
        if (t_character != null)
        {
            ParseCharacterList(t_character.text);
        }
        if (t_space != null)
        {
            ParseSpaceList(t_space.text);
        }
        if (t_etc != null)
        {
            ParseETC(t_etc.text);
        }

        // Created only if missing, reading the stored drag sensitivity with 100 as the default.
        if(startInfo == null)
        {
            startInfo = new StartInfo();
            startInfo.dragSensitivity = PlayerPrefs.GetFloat(DrillDefine.DRAG_SENSITIVITY_KEY, 100f);
        }

        // Placeholder unlock data until LoadAllNetworkData replaces it with the loaded or freshly
        // created record.
        if(characterOwnData == null)
        {
            characterOwnData = new CharacterUnlockData();
        }

        SetCharacter(CharacterIndex);

        DestroyLoading();
    }

    /// <summary>
    /// Leaves WaveList and SpaceList non-null and empty; the character and balanced lists are reset
    /// by their own parse methods instead.
    /// </summary>
    void InitLists()
    {
        if (waveList == null)
        {
            waveList = new List<WaveInfo>();
        }
        else
        {
            waveList.Clear();
        }

        if (spaceList == null)
        {
            spaceList = new List<SpaceInfo>();
        }
        else
        {
            spaceList.Clear();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }





}
