/*
 * Keeps the player's score record and the Game Center leaderboard in step, and flags the player as
 * a cheater when any anti-cheat detector fires. Save persists every field through ObscuredPrefs,
 * and Load reads them back in Awake. Once the cheat flag is set, it blocks Game Center start-up
 * and score reporting and wipes the pending best. A best that Game Center has not yet confirmed is
 * held in pendingBest and resent after each successful sign-in until a submission succeeds.
 */
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using UnionAssets.FLE;

public class Leaderboards : Singleton<Leaderboards> {
    const long TICKS_PER_SECOND = TimeSpan.TicksPerSecond;

    public const string KEY_IS_CHEATER = "LEADERBOARD_IS_CHEATER";
    public const string KEY_SCORE_TIME = "LEADERBOARD_SCORE_TIME";
    public const string KEY_GAMES_PLAYED = "LEADERBOARD_GAMES_PLAYED";
    public const string KEY_SCORE = "LEADERBOARD_SCORE";
    public const string KEY_BEST = "LEADERBOARD_BEST";
    public const string KEY_PENDING_BEST = "LEADERBOARD_PENDING_BEST";
    public const string KEY_ACTIVATED = "LEADERBOARD_ACTIVATED";

    string leaderboardId;
    /// <summary>
    /// Seconds the scoreboard stays visible after a score is submitted; see DisplayScoreboard.
    /// </summary>
    float scoreboardDuration;
    /// <summary>
    /// Set when the leaderboard is requested before Game Center is ready, so it opens once sign-in
    /// succeeds.
    /// </summary>
    bool showLeaderboard;
    bool activated;

    ObscuredBool isCheater;
    int gamesPlayed;
    ObscuredInt score;
    ObscuredInt best;
    ObscuredInt pendingBest;
    long scoreTime;

    public bool IsCheater { 
        get { return isCheater; }
    }
    public int GamesPlayed { 
        get { return gamesPlayed; }
    }
    public int Score {
        get { return score; }
    }
    public int Best {
        get { return best; }
    }
    public bool DisplayScoreboard {
        get {
            // True within scoreboardDuration seconds of the last SubmitScore, or whenever the
            // latest score equals a nonzero best. Example: a duration of 3 gives a window of 3 *
            // 10,000,000 ticks.
            bool isTimeOk = DateTime.UtcNow.Ticks - scoreTime < TICKS_PER_SECOND * scoreboardDuration;
            bool isBest = (score == best && score != 0);

            return isTimeOk || isBest;
        }
    }

    void Awake() {
        leaderboardId = Configuration.Instance.LeaderboardId;
        scoreboardDuration = Configuration.Instance.ScoreboardDuration;

        showLeaderboard = false;
        activated = false;

        Load();

        // Game Center starts automatically on first launch, when no flag is saved, or when the
        // last sign-in succeeded; after a failed sign-in it waits for ShowLeaderboard.
        if (activated || !ObscuredPrefs.HasKey(KEY_ACTIVATED)) {
            GameCenterManagerInit();
        }
    }

    void Start() {
        // Each detector handler records one analytics event and saves only on the first detection,
        // because later calls find isCheater already set.
        ObscuredPrefs.onAlterationDetected = OnObscuredPrefsAlterationDetected;
        ObscuredCheatingDetector.StartDetection(OnObscuredTypesAlterationDetected);
        SpeedHackDetector.StartDetection(OnSpeedHackDetected);
    }

    public void OnObscuredPrefsAlterationDetected() {
        if (!isCheater) {
            Analytics.Instance.TrackCheat("FileAlteration");
            isCheater = true;
            Save();
        }
    }

    public void OnObscuredTypesAlterationDetected() {
        if (!isCheater) {
            Analytics.Instance.TrackCheat("MemoryAlteration");
            isCheater = true;
            Save();
        }
    }

    public void OnSpeedHackDetected() {
        if (!isCheater) {
            Analytics.Instance.TrackCheat("SpeedHack");
            isCheater = true;
            Save();
        }
    }

    void GameCenterManagerInit() {
        if (!GameCenterManager.IsInited && !isCheater) {
            // Handlers are attached before init, so events raised from init reach them.
            GameCenterManager.dispatcher.addEventListener("game_center_leader_board_score_loaded", OnGameCenterLeaderboardScoreLoaded);
            GameCenterManager.OnPlayerScoreLoaded += OnGameCenterPlayerScoreLoaded;
            GameCenterManager.OnAuthFinished += OnGameCenterAuthFinished;
            GameCenterManager.OnScoreSubmitted += OnGameCenterScoreSubmited;
            GameCenterManager.init();
        }
    }

    void Save() {
        ObscuredPrefs.SetBool(KEY_ACTIVATED, activated);
        ObscuredPrefs.SetBool(KEY_IS_CHEATER, isCheater);
        ObscuredPrefs.SetInt(KEY_GAMES_PLAYED, gamesPlayed);
        ObscuredPrefs.SetLong(KEY_SCORE_TIME, scoreTime);
        ObscuredPrefs.SetInt(KEY_SCORE, score);
        ObscuredPrefs.SetInt(KEY_BEST, best);

        // A cheater's pending best is cleared on every save, so it is never reported.
        if (isCheater) {
            pendingBest = 0;
        }

        ObscuredPrefs.SetInt(KEY_PENDING_BEST, pendingBest);
        ObscuredPrefs.Save();
    }

    void Load() {
        // Missing keys leave each field at its default, so a first run starts at zero and not
        // activated.
        if (ObscuredPrefs.HasKey(KEY_ACTIVATED)) {
            activated = ObscuredPrefs.GetBool(KEY_ACTIVATED);
        }
        if (ObscuredPrefs.HasKey(KEY_IS_CHEATER)) {
            isCheater = ObscuredPrefs.GetBool(KEY_IS_CHEATER);
        }
        if (ObscuredPrefs.HasKey(KEY_GAMES_PLAYED)) {
            gamesPlayed = ObscuredPrefs.GetInt(KEY_GAMES_PLAYED);
        }
        if (ObscuredPrefs.HasKey(KEY_SCORE_TIME)) {
            scoreTime = ObscuredPrefs.GetLong(KEY_SCORE_TIME);
        }
        if (ObscuredPrefs.HasKey(KEY_SCORE)) {
            score = ObscuredPrefs.GetInt(KEY_SCORE);
        }
        if (ObscuredPrefs.HasKey(KEY_BEST)) {
            best = ObscuredPrefs.GetInt(KEY_BEST);
        }
        if (ObscuredPrefs.HasKey(KEY_PENDING_BEST)) {
            pendingBest = ObscuredPrefs.GetInt(KEY_PENDING_BEST);
        }
        if (isCheater) {
            pendingBest = 0;
        }
    }

    public void SubmitScore(int s) {
        scoreTime = DateTime.UtcNow.Ticks;
        score = s;

        // Example: best 10, pendingBest 20, score 15. Best becomes 15; since 15 is not above
        // pendingBest, best is raised to 20, and 20 is reported. With pendingBest 12 instead,
        // pendingBest and best both become 15.
        if (score > best) {
            best = score;

            if (!isCheater) {
                if (score > pendingBest) {
                    pendingBest = score;
                } else {
                    best = pendingBest;
                }

                if (GameCenterManager.IsPlayerAuthed) {
                    Debug.Log("Reporting Score...1");
                    GameCenterManager.reportScore(best, leaderboardId);
                }
            }
        }

        // Every submission counts as a game played and is saved, cheater or not.
        gamesPlayed++;
        Save();
        Analytics.Instance.TrackGamesPlayed();
    }

    public void SubmitPendingBest() {
        // pendingBest stays set until OnGameCenterScoreSubmited reports success, so this resends
        // it after later sign-ins.
        if (pendingBest > 0 && !isCheater && GameCenterManager.IsPlayerAuthed) {
            Debug.Log("Reporting Score...2");
            GameCenterManager.reportScore(pendingBest, leaderboardId);
        }
    }

    public void ShowLeaderboard() {
        if (GameCenterManager.IsInited) {
            if (GameCenterManager.IsPlayerAuthed) {
                GameCenterManager.showLeaderBoard(leaderboardId);
            } else {
                IOSNativePopUpManager.showMessage("Game Center Unavailable", "Please sign in");
            }
        } else {
            // GameCenterManagerInit refuses to start for a cheater, so a message is shown instead
            // of waiting for sign-in.
            if (isCheater) {
                IOSNativePopUpManager.showMessage("Game Center Unavailable", "Try again later");
            } else {
                showLeaderboard = true;
                GameCenterManagerInit();
            }
        }
    }

    //--------------------------------------
    // Event Handlers
    //--------------------------------------
    void OnGameCenterLeaderboardScoreLoaded(CEvent e) {
        var result = e.data as ISN_PlayerScoreLoadedResult;
        if (result.IsSucceeded) {
            int loadedScore = 0;
            // A loaded score only ever raises the local best, and a score that fails to parse is
            // ignored; the handler below does the same for the other event.
            if (int.TryParse(result.loadedScore.score, out loadedScore)) {
                if (loadedScore > best) {
                    best = loadedScore;
                    Save();
                }
            }
        }
    }

    void OnGameCenterPlayerScoreLoaded(ISN_PlayerScoreLoadedResult result) {
        if (result.IsSucceeded) {
            int loadedScore = 0;
            if (int.TryParse(result.loadedScore.score, out loadedScore)) {
                if (loadedScore > best) {
                    best = loadedScore;
                    Save();
                }
            }
        }
    }

    void OnGameCenterScoreSubmited(ISN_Result result) {
        if (result.IsSucceeded) {
            Debug.Log("Reporting Score... success");
            // The pending best is cleared only once a submission succeeds.
            pendingBest = 0;
            Save();
        }
    }

    void OnGameCenterAuthFinished(ISN_Result res) {
        if (res.IsSucceeded) {
            if (!activated) {
                // The server's all-time global score is fetched only on the first successful
                // sign-in; the loaded handlers merge it into best.
                GameCenterManager.loadCurrentPlayerScore(leaderboardId, GCBoardTimeSpan.ALL_TIME, GCCollectionType.GLOBAL);
                Debug.Log("Getting game center best score");
            }
            activated = true;

            SubmitPendingBest();

            if (showLeaderboard) {
                showLeaderboard = false;
                ShowLeaderboard();
            }
        } else {
            // Saved as not activated, so the next Awake does not start Game Center on its own.
            activated = false;
            showLeaderboard = false;
        }

        Save();
    }
}
