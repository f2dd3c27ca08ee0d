/*
 * Connects to Firebase Realtime Database and keeps a shared list of game results under the "Games"
 * node. FixedUpdate acts on flags set elsewhere. Once BirdMove.dead is true and done has been
 * cleared, it uploads the finished run once through a transaction. When refreshleaderboard is set,
 * it fetches the top 50 scores into the static leaderboard list that other scripts read.
 * Completion callbacks only log, and leaderboard is replaced whole on a successful fetch.
 */
using UnityEngine;
using System.Collections.Generic;
using Firebase;
using Firebase.Database;
using Firebase.Unity.Editor;

public class Database : MonoBehaviour {

    int score;
    string playername = string.Empty;
    DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

    public static bool done = true;
    public static bool refreshleaderboard;
    public static List<Dictionary<string, object>> leaderboard;

    // Use this for initialization
    void Start () {
		// If dependencies are not ready, a fix is attempted asynchronously and initialization
		// happens only in its continuation once the check passes; otherwise the status is logged
		// as an error.
		dependencyStatus = FirebaseApp.CheckDependencies();
        if (dependencyStatus != DependencyStatus.Available)
        {
            FirebaseApp.FixDependenciesAsync().ContinueWith(task=> { 
                dependencyStatus = FirebaseApp.CheckDependencies();
                if (dependencyStatus == DependencyStatus.Available)
                {
                    InitializeFirebase();
                }
                else
                {
                    Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }
        else
        {
            InitializeFirebase();
        }
	}
    void InitializeFirebase()
    {
        FirebaseApp app = FirebaseApp.DefaultInstance;
        // The fixed editor URL is replaced by the app options' database URL whenever that is
        // present.
        app.SetEditorDatabaseUrl("https://YOUR-PROJECT-ID.firebaseio.com/");
        if (app.Options.DatabaseUrl != null)
            app.SetEditorDatabaseUrl(app.Options.DatabaseUrl);
    }

    void FixedUpdate () {
        if (BirdMove.dead && !done)
        {
            // done is set before AddScore so the upload fires once per death; DeathCode.Exit
            // clears it again.
            done = true;
            AddScore();
        }
        if (refreshleaderboard)
        {
            refreshleaderboard = false;
            TestScore();
        }
	}
    /// <summary>
    /// Aborts when the node is not a list; otherwise commits the data unchanged.
    /// </summary>
    TransactionResult CheckGamesTransaction(MutableData mutableData)
    {
        var results = mutableData.Value as List<object>;
        if (results == null)
        {
            results = new List<object>();
            return TransactionResult.Abort();
        }
        foreach(object r in results)
        {
            var entry = r as Dictionary<string, object>;
            if (entry == null)
            {
                continue;
            }
        }
        return TransactionResult.Success(mutableData);
    }
    
    /// <summary>
    /// The node holds score entries plus one counter entry of type "gameid". The counter is removed
    /// and re-added at the end with its value raised by one, and the new score carries that same
    /// id. Example: counter 7 yields a score with gameid 8 and a new counter of 8; a node with no
    /// counter starts at 0.
    /// </summary>
    TransactionResult AddScoreTransaction(MutableData mutableData)
    {
        var results = mutableData.Value as List<object>;
        long gameid = 0;
        if (results == null)
        {
            results = new List<object>();
        }
        else
        {
            foreach (object j in results)
            {
                var entry = j as Dictionary<string, object>;
                // Entries are matched by their "type" field, and the loop stops at the first
                // counter found.
                if ((string)entry["type"] == "gameid")
                {
                    gameid = (long)entry["gameid"];
                    gameid++;
                    results.Remove(entry);
                    break;
                }
            }
        }
        
        Dictionary<string, object> newPost = new Dictionary<string, object>();
        Dictionary<string, object> newGameid = new Dictionary<string, object>();
        // Score fields are read from BirdMove's statics inside the transaction body, which
        // Firebase may run more than once against fresh data.
        score = BirdMove.score;
        playername = BirdMove.name;
        newPost["enemies"] = BirdMove.foekill;
        newPost["pipes"] = BirdMove.numofpipes;
        newPost["coins"] = BirdMove.coinsearn;
        newPost["score"] = score;
        newPost["playername"] = playername;
        newPost["userid"] = BirdMove.playerid;
        newPost["type"] = "score";
        newPost["gameid"] = gameid;
        results.Add(newPost);
        newGameid["gameid"] = gameid;
        newGameid["type"] = "gameid";
        results.Add(newGameid);
        mutableData.Value = results;
        
        return TransactionResult.Success(mutableData);
    }
    public void AddScore()
    {
        DatabaseReference dbReference = FirebaseDatabase.DefaultInstance.GetReference("Games");
        dbReference.RunTransaction(AddScoreTransaction)
            .ContinueWith(task => {
                if (task.Exception != null)
                {
                    Debug.Log(task.Exception.ToString());
                }
                else if (task.IsCompleted)
                {
                    Debug.Log("Transaction complete.");
                }
            });
    }
    
    /// <summary>
    /// Orders children by "score" and keeps the last 50, which come in ascending order; the list is
    /// then reversed so the top score is first. A check transaction on the same node follows.
    /// </summary>
    public void TestScore()
    {
        DatabaseReference dbReference = FirebaseDatabase.DefaultInstance.GetReference("Games");
        dbReference.OrderByChild("score").LimitToLast(50).GetValueAsync().ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                Debug.Log(task.Exception.ToString());
            }
            else if (task.IsCompleted)
            {
                DataSnapshot snapshot = task.Result;
                var list = new List<Dictionary<string, object>>();
                // A child whose value is not a map adds a null entry to the list.
                foreach (DataSnapshot data in snapshot.Children)
                {
                    var dictUser = data.Value as Dictionary<string, object>;
                    list.Add(dictUser);
                    
                }
                list.Reverse();
                leaderboard = list;
            }
        });
        dbReference.RunTransaction(CheckGamesTransaction);
    }
    /// <summary>
    /// In-place bubble sort by descending "score"; passes repeat until one makes no swap. Each
    /// element must be a dictionary whose "score" prints as an int. Example: 3, 9, 5 becomes 9, 5,
    /// 3 in the first pass, and a swap-free second pass ends the loop.
    /// </summary>
    public void SortList(List<object> list)
    {
        int n = list.Count;
        int i = 0;
        bool swapped;
        do
        {
            swapped = false;
            i = 1;
            for (; i < n; ++i)
            {
                int d1 = int.Parse(((Dictionary<string, object>)list[i - 1])["score"].ToString());
                int d2 = int.Parse(((Dictionary<string, object>)list[i])["score"].ToString());
                if (d1 < d2)
                {
                    object swtemp = list[i - 1];
                    list[i - 1] = list[i];
                    list[i] = swtemp;
                    swapped = true;
                }
            }
        }
        while (swapped);
        return;
    }
}
