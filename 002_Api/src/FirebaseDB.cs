/*
 * Keeps a PvP leaderboard in a Firebase Realtime Database and adds the local player's entry to it.
 * On start, and whenever UpdateRanking runs again, the player's level picks one of five band
 * nodes. If a saved id exists and the player has points, the code signs in, reads the band board,
 * then reads the global board two seconds later. Each board read goes to OnRankingLoaded, which
 * merges, re-sorts and writes back the local entry. All reads and writes share one reference
 * rooted at PVP_RANKING_DB. The connection stays offline except while a counted request is in
 * flight.
 */
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class FirebaseDB : MonoBehaviour
{
    public static FirebaseDB Instance { get; private set; }
    public string databaseURL;
    public string databaseTestURL;
    public bool isTest = true;
    public string PVP_RANKING_DB;
    public string PVP_GLOBAL_RANKING_DB;
    public string PVP_RANKING_1;
    public string PVP_RANKING_2;
    public string PVP_RANKING_3;
    public string PVP_RANKING_4;
    public string PVP_RANKING_5;
    public string CURRENT_PVP_RANKING;
    /// <summary>
    /// Reused buffers: each read clears its list and passes the same instance to its callback, so a
    /// later read empties a list an earlier caller still holds.
    /// </summary>
    public List<PvPRankUserJson> rankList = new List<PvPRankUserJson>();
    public List<PvPRankUserJson> rankGlobalList = new List<PvPRankUserJson>();
    private System.Random random = new System.Random();

    public string PVP_PLAYER_ID = "pvp_player_id";
    public FirebaseUser user { get; private set; }
    [Header("Editor Authen")]
    private DatabaseReference reference;
    private bool isAuthenticating;
    private bool isAuthenticated;
    // Reads and writes in flight (GoOnline/GoOffline).
    private int onlineCount;
    /// <summary>
    /// The local player's leaderboard key, filled from PlayerPrefs by GetOrRandomUserId and used as
    /// the entry's Id in every write.
    /// </summary>
    private string uid = string.Empty;
    private int level;
    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
        {
            // Only this component is destroyed, so the first instance stays the single Instance.
            Destroy(this);
            return;
        }

        if (isTest == true)
        {
            // The test URL must be swapped in before SetEditorDatabaseUrl, because that call fixes
            // the URL the default database uses.
            databaseURL = databaseTestURL;
        }
        FirebaseEditorExtensions.SetEditorDatabaseUrl(FirebaseApp.DefaultInstance, databaseURL);
        // Every Child path below, including PVP_GLOBAL_RANKING_DB, is resolved under this root
        // node.
        reference = FirebaseDatabase.DefaultInstance.GetReference(PVP_RANKING_DB);
        // Starts offline so that onlineCount at zero matches the connection state that GoOnline
        // and GoOffline assume.
        reference.Database.GoOffline();
        GameObject.DontDestroyOnLoad(this);
        if (!isTest)
        {
            FirebaseApp.LogLevel = LogLevel.Debug;
        }
    }
    private void Start()
    {
        UpdateRanking(true);
    }
    /// <summary>
    /// With isLogin the stored m_pvp_level is used as it is; otherwise the level comes from
    /// UpPvPLevelByPvPPoint applied to the current points.
    /// </summary>
    public void UpdateRanking(bool isLogin = false)
    {
        if (isLogin == true)
        {
            level = ProfileManager.Instance.myProfile.m_pvp_level;
        }
        else
        {
            level = ProfileManager.Instance.myProfile.UpPvPLevelByPvPPoint(ProfileManager.Instance.myProfile.m_pvp_point);
        }
        // Levels map to boards in bands of three: 1–3 to board 1, 4–6 to 2, 7–9 to 3, 10–12 to 4,
        // and anything higher to 5. For example, level 8 goes to PVP_RANKING_3, and a level of 0
        // or below falls into board 1.
        if (level <= 3)
        {
            CURRENT_PVP_RANKING = PVP_RANKING_1;
        }
        else if (level <= 6)
        {
            CURRENT_PVP_RANKING = PVP_RANKING_2;
        }
        else if (level <= 9)
        {
            CURRENT_PVP_RANKING = PVP_RANKING_3;
        }
        else if (level <= 12)
        {
            CURRENT_PVP_RANKING = PVP_RANKING_4;
        }
        else
        {
            CURRENT_PVP_RANKING = PVP_RANKING_5;
        }
        Debug.Log("Pvp point = " + ProfileManager.Instance.myProfile.m_pvp_point);
        Debug.Log("Current rank = " + CURRENT_PVP_RANKING);
        Debug.Log("ID  = " + PlayerPrefs.GetString(PVP_PLAYER_ID, string.Empty));

        // Uploads only when an id was already saved and the player has points. On a first run the
        // else branch just creates and saves the id, so the first upload happens on a later call.
        if (!string.IsNullOrEmpty(PlayerPrefs.GetString(PVP_PLAYER_ID, string.Empty)) && ProfileManager.Instance.myProfile.m_pvp_point > 0)
        {
            // Read here, on the main thread: the ranking is written from the database's continuation.
            GetOrRandomUserId(ref uid);
            Authenticate((bool success) =>
            {
                if (success)
                {
                    // Runs from the sign-in continuation outside the test and Windows-editor
                    // paths, so the ranking reads can start off the calling thread.
                    UpdatePvpGlobaleRanking();
                }
            });
        }
        else
        {
            GetOrRandomUserId(ref uid);
        }
    }
    /// <summary>
    /// The callback gets true once the client counts as authenticated. Test builds and the Windows
    /// editor set the flag without signing in, and otherwise an anonymous Firebase sign-in is made.
    /// </summary>
    public void Authenticate(UnityAction<bool> callback = null)
    {
        if (isTest == true)
        {
            isAuthenticated = true;
            callback?.Invoke(true);
            return;
        }
        // A call made while sign-in is pending returns without ever invoking its callback.
        if (isAuthenticating)
        {
            Debug.Log("Authenticating...");
            return;
        }

        if (isAuthenticated)
        {
            Debug.Log("Firebase is already authenticated");
            callback?.Invoke(true);
            return;
        }

        Debug.Log("Authenticating with " + databaseURL);
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            isAuthenticated = true;
            callback?.Invoke(true);
        }
        else
        {
            isAuthenticating = true;
            FirebaseAuth auth = FirebaseAuth.DefaultInstance;
            auth.SignInAnonymouslyAsync().ContinueWith(task =>
            {
                isAuthenticating = false;
                // The flag is set before the callback runs, so a callback that reads the ranking
                // right away passes the isAuthenticated check.
                isAuthenticated = !task.IsFaulted && !task.IsCanceled;
                if (task.IsCanceled)
                {
                    callback?.Invoke(false);
                    Debug.LogError("SignInAnonymouslyAsync was canceled.");
                    return;
                }

                if (task.IsFaulted)
                {
                    callback?.Invoke(false);
                    Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                    return;
                }

                callback?.Invoke(true);
                FirebaseUser signedInUser = task.Result;
                Debug.LogFormat("User signed in successfully: {0} ({1})", signedInUser.DisplayName, signedInUser.UserId);
            });
        }

    }
    /// <summary>
    /// Reads at most 30 children of the given node and turns each one into a PvPRankUserJson. The
    /// callback gets null when the client is not authenticated, the read fails or the node is
    /// missing.
    /// </summary>
    public void GetRankingData(string PvPBadge, UnityAction<List<PvPRankUserJson>> callback = null)
    {
        if (isAuthenticated == false)
        {
            Debug.Log("Firebase is not authenticate");
            callback?.Invoke(null);
            return;
        }
        rankList.Clear();
        GoOnline();
        // With no order-by clause, LimitToLast(30) orders children by key and returns the last 30
        // keys, not the 30 highest scores.
        reference.Child(PvPBadge).LimitToLast(30).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("Error: " + task.Exception);
                callback?.Invoke(null);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                if (snapshot.Exists == true)
                {
                    Dictionary<string, object> dictionary = snapshot.Value as Dictionary<string, object>;

                    foreach (KeyValuePair<string, object> item in dictionary)
                    {
                        Dictionary<string, object> player = item.Value as Dictionary<string, object>;
                        PvPRankUserJson data = new PvPRankUserJson();
                        // Only the six known fields are copied, each as text. Unknown fields are
                        // ignored, and missing ones keep the PvPRankUserJson defaults.
                        foreach (KeyValuePair<string, object> field in player)
                        {
                            if (field.Key == "Id")
                            {
                                data.Id = field.Value.ToString();
                            }
                            if (field.Key == "RankIcon")
                            {
                                data.RankIcon = field.Value.ToString();
                            }
                            if (field.Key == "RankNo")
                            {
                                data.RankNo = field.Value.ToString();
                            }
                            if (field.Key == "PlayerName")
                            {
                                data.PlayerName = field.Value.ToString();
                            }
                            if (field.Key == "WinRate")
                            {
                                data.WinRate = field.Value.ToString();
                            }
                            if (field.Key == "PvPPoint")
                            {
                                data.PvPPoint = field.Value.ToString();
                            }
                        }
                        rankList.Add(data);
                    }
                    callback?.Invoke(rankList);
                }
                else
                {
                    callback?.Invoke(null);
                }
            }
            // Balances the GoOnline above for both the faulted and the completed branch, so the
            // connection can drop once no other request is pending.
            GoOffline();
        });
    }
    /// <summary>
    /// Does the same as GetRankingData, but fills rankGlobalList, so the band and global reads do
    /// not clear each other's results.
    /// </summary>
    public void GetRankingGlobalData(string PvPBadge, UnityAction<List<PvPRankUserJson>> callback = null)
    {
        if (isAuthenticated == false)
        {
            Debug.Log("Firebase is not authenticate");
            callback?.Invoke(null);
            return;
        }
        rankGlobalList.Clear();
        GoOnline();
        reference.Child(PvPBadge).LimitToLast(30).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log("Error: " + task.Exception);
                callback?.Invoke(null);
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                if (snapshot.Exists == true)
                {
                    Dictionary<string, object> dictionary = snapshot.Value as Dictionary<string, object>;

                    foreach (KeyValuePair<string, object> item in dictionary)
                    {
                        Dictionary<string, object> player = item.Value as Dictionary<string, object>;
                        PvPRankUserJson data = new PvPRankUserJson();
                        foreach (KeyValuePair<string, object> field in player)
                        {
                            if (field.Key == "Id")
                            {
                                data.Id = field.Value.ToString();
                            }
                            if (field.Key == "RankIcon")
                            {
                                data.RankIcon = field.Value.ToString();
                            }
                            if (field.Key == "RankNo")
                            {
                                data.RankNo = field.Value.ToString();
                            }
                            if (field.Key == "PlayerName")
                            {
                                data.PlayerName = field.Value.ToString();
                            }
                            if (field.Key == "WinRate")
                            {
                                data.WinRate = field.Value.ToString();
                            }
                            if (field.Key == "PvPPoint")
                            {
                                data.PvPPoint = field.Value.ToString();
                            }
                        }
                        rankGlobalList.Add(data);
                    }
                    callback?.Invoke(rankGlobalList);
                }
                else
                {
                    callback?.Invoke(null);
                }
            }
            GoOffline();
        });
    }
    /// <summary>
    /// Reads the band board first, then starts the global read after a delay. Both use
    /// CURRENT_PVP_RANKING and uid as they stand when each callback runs.
    /// </summary>
    private void UpdatePvpGlobaleRanking()
    {
        GetRankingData(CURRENT_PVP_RANKING, (List<PvPRankUserJson> ranking) =>
        {
            OnRankingLoaded(CURRENT_PVP_RANKING, ranking);
        });
     
        // The 2-second wait staggers the second read. Because of onlineCount, overlapping reads
        // still keep the connection online until both finish.
        StartCoroutine(Wait());
    }
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(2f);
        GetRankingGlobalData(PVP_GLOBAL_RANKING_DB, (List<PvPRankUserJson> ranking) =>
        {
            OnRankingLoaded(PVP_GLOBAL_RANKING_DB, ranking);
        });
    }
    /// <summary>
    /// Merges the local player into a loaded board and writes the whole board back. If the load
    /// returned null, only the player's own child is written.
    /// </summary>
    void OnRankingLoaded(string PvPBadge, List<PvPRankUserJson> data)
    {
        if (data != null)
        {
            // Sorts before merging so that the last element holds the lowest points, which the
            // replacement check below depends on.
            Sort(data);
            int currentMyPoint = ProfileManager.Instance.myProfile.m_pvp_point;
            // RankNo "0" is only a placeholder here; the final loop renumbers every entry.
            PvPRankUserJson myData = new PvPRankUserJson(string.Empty,
                    ProfileManager.Instance.myProfile.m_rank_icon_id.ToString(),
                    "0",
                    ProfileManager.Instance.myProfile.m_pvp_name,
                    ProfileManager.Instance.myProfile.m_win_rate_string,
                    ProfileManager.Instance.myProfile.m_pvp_point.ToString());
            string myId = myData.Id = uid;
            Debug.Log(myId);
            bool exist = false;
            for (int i = 0; i < data.Count; i++)
            {
                if (data[i].Id == myId)
                {
                    // An entry already stored under this id is overwritten with the current
                    // profile values, whatever its old points were.
                    data[i] = myData;
                    Debug.Log("Existed");
                    exist = true;
                    break;
                }
            }
            if (exist == false)
            {
                Debug.Log("Not Existed");
                // id not exist
                if (data.Count >= 30)
                {
                    Debug.Log("Greater than 30");
                    // exceed 30 tops, should replace the smallest value
                    if (currentMyPoint > int.Parse(data[data.Count - 1].PvPPoint))
                    {
                        Debug.Log("replace min value");
                        // For example, with 30 entries whose lowest has 120 points, a player with
                        // 150 points replaces that entry; with exactly 120 points the board is
                        // left unchanged.
                        data[data.Count - 1] = myData;
                    }
                }
                else
                {
                    Debug.Log("Less than 30, just add");
                    // still not exceed 30 tops, just add a new id
                    data.Add(myData);
                }
            }
            // The second sort puts the inserted or updated entry in place before ranks are given
            // out in descending order.
            Sort(data);
            Debug.Log("Final sort");
            Dictionary<string, object> paths = new Dictionary<string, object>();
            for (int i = 0; i < data.Count; i++)
            {
                // Ranks are 1-based positions after sorting, so entries with equal points get
                // consecutive, distinct ranks.
                data[i].RankNo = (i + 1).ToString();
                // Dictionary.Add throws on a repeated key, so each Id on the board must be unique.
                paths.Add(data[i].Id, data[i]);
            }
            Debug.Log("dic count = " + paths.Count);
            string json = JsonMapper.ToJson(paths);
            GoOnline();
            Debug.Log("GoOnline = ");
            // SetRawJsonValueAsync replaces the whole node, so any children that were not in the
            // loaded set of at most 30 are removed.
            reference.Child(PvPBadge).SetRawJsonValueAsync(json).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    Debug.Log("Update IsFaulted");
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("Update IsCompleted");
                }
                else if (task.IsCanceled)
                {
                    Debug.Log("Update IsCanceled");
                }
                Debug.Log("Update done");
                GoOffline();

            });
        }
        else
        {
            // With no board to merge into, the entry gets RankNo "1" and is written under its own
            // id, leaving any other children in place.
            PvPRankUserJson myData = new PvPRankUserJson(string.Empty,
                    ProfileManager.Instance.myProfile.m_rank_icon_id.ToString(),
                    "1",
                    ProfileManager.Instance.myProfile.m_pvp_name,
                    ProfileManager.Instance.myProfile.m_win_rate_string,
                    ProfileManager.Instance.myProfile.m_pvp_point.ToString());
            string myId = myData.Id = uid;
            string json = JsonMapper.ToJson(myData);
            GoOnline();
            reference.Child(PvPBadge).Child(myId).SetRawJsonValueAsync(json).ContinueWith(task =>
            {
                GoOffline();
            });
        }
        
    }
    /// <summary>
    /// Exchange sort in descending PvPPoint order; entries with equal points may swap places. Every
    /// PvPPoint must parse as an int, or int.Parse throws.
    /// </summary>
    void Sort(List<PvPRankUserJson> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            for (int j = i; j < data.Count; j++)
            {
                if (int.Parse(data[j].PvPPoint) > int.Parse(data[i].PvPPoint))
                {
                    PvPRankUserJson temp = data[i];
                    data[i] = data[j];
                    data[j] = temp;
                }
            }
        }
    }
    public void SignOut()
    {
        FirebaseAuth.DefaultInstance.SignOut();
    }
    public string RandomString(int length)
    {
        // Each character is drawn on its own from the 50-character alphabet, using the shared
        // System.Random.
        return new string(Enumerable.Repeat("0123456789ABCDEFGHIJKLMNOPQRSTabcdefghijklmnopqrst", length)
            .Select(s => s[random.Next(s.Length)]).ToArray());
            
    }

    // The shared database is online while any read or write is in flight.
    private void GoOnline()
    {
        // Reference count under a lock: only the first of overlapping requests switches the
        // database online. Every GoOnline needs exactly one matching GoOffline.
        lock (this) { if (onlineCount++ == 0) reference.Database.GoOnline(); }
    }
    private void GoOffline()
    {
        // Only the last pending request to finish switches the connection back off.
        lock (this) { if (--onlineCount == 0) reference.Database.GoOffline(); }
    }
    /// <summary>
    /// Returns the saved id, or creates a 10-character one and saves it, so later runs reuse the
    /// same leaderboard key.
    /// </summary>
    public string GetOrRandomUserId(ref string id)
    {
        id = PlayerPrefs.GetString(PVP_PLAYER_ID, string.Empty);
        if (string.IsNullOrEmpty(id))
        {
            id = RandomString(10);
            PlayerPrefs.SetString(PVP_PLAYER_ID, id);
        }
        return id;
    }

}
