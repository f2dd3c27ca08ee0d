/*
 * Checks a typed player name against the "Users" list in Firebase Realtime Database and, if no
 * entry has it, appends it with the next numeric id. Click starts CheckAndAddName, which runs
 * TransactCheck (the CheckUserTransaction scan), waits on the static transactdone flag, checks the
 * length and then runs TransactAdd (AddUserTransaction). Both transaction callbacks set
 * transactdone when they finish and set go to false on failure. The accepted name and id are
 * handed on through BirdMove's static fields.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Database;
using Firebase;
using Firebase.Unity.Editor;

public class Name : MonoBehaviour {
	public GameObject textobj;
	public GameObject namepanel;
    private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;
    public GameObject ErrorText;
    /// <summary>
    /// Set to 1 by the scan when a match is found and to 0 otherwise; Start sets it to -1.
    /// </summary>
    public static int exists;
    public static bool transactdone;
    public static bool available;
    public static string tempname;
    /// <summary>
    /// Cleared by a failed transaction task. Each pass of CheckUserTransaction sets it back to
    /// true.
    /// </summary>
    public static bool go = true;

    public GameObject adduser;

    public GameObject hiname;

    /// <summary>
    /// When dependencies are ready at once, Start initializes and runs a first check. Otherwise the
    /// fix runs asynchronously and only initializes on success, inside a ContinueWith that may run
    /// off the main thread.
    /// </summary>
    void Start() {
        this.dependencyStatus = Firebase.FirebaseApp.CheckDependencies();

        if (this.dependencyStatus != Firebase.DependencyStatus.Available)
        {
            Firebase.FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
            {
                this.dependencyStatus = Firebase.FirebaseApp.CheckDependencies();
                if (this.dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    this.InitializeFirebase();
                }
                else
                {
                    Debug.LogError(
                        "Could not resolve all Firebase dependencies: " + this.dependencyStatus);
                }
            });
        }
        else
        {
            this.InitializeFirebase();
            TransactCheck();
            Name.exists = -1;
        }
    }

    private void InitializeFirebase()
    {
        // Set up the Editor before calling into the realtime database.
        FirebaseApp app = FirebaseApp.DefaultInstance;
        // The fixed Editor URL is replaced by the configured one whenever the app options carry a
        // database URL.
        app.SetEditorDatabaseUrl("https://game-database.example/");
        if (app.Options.DatabaseUrl != null) app.SetEditorDatabaseUrl(app.Options.DatabaseUrl);

    }

	public void Click() {

        // With no network, only an error is shown and the database is never called.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine(CheckAndAddName());
        }
        else 
        {
            Error("No Internet Connection");
        }

    }

    /// <summary>
    /// The list holds "user" entries and one "userid" counter entry that holds the last id given
    /// out. For example, a counter of 4 gives the new user id 5 and is replaced by a counter of 5.
    /// A null list, or one with no counter, gives id 0.
    /// </summary>
    TransactionResult AddUserTransaction(MutableData mutableData)
    {
        List<object> users = mutableData.Value as List<object>;

        long maxUserid = 0;

        if (users == null)
        {
            users = new List<object>();

        }
        else
        {
            foreach (var child in users)
            {
                // Skips null gaps and entries without a type, as the check does.
                if (child is Dictionary<string, object> && ((Dictionary<string, object>)child).ContainsKey("type") && (string)(((Dictionary<string, object>)child)["type"]) == "userid")
                {
                    // The stored counter must be a long, or this cast throws.
                    maxUserid = (long)(((Dictionary<string, object>)child)["userid"]);
                    maxUserid++;
                    print("userid is: " + maxUserid);
                    // Removing during the foreach is only possible because the break follows at
                    // once; enumerating further would throw.
                    users.Remove(child);
                    break;
                } 
            }
        }

        print("new userid is: " + maxUserid);

        Dictionary<string, object> newUserData = new Dictionary<string, object>();

        Dictionary<string, object> newUserid = new Dictionary<string, object>();

        // BirdMove.name must already hold the new name, which CheckAndAddName sets before calling
        // TransactAdd.
        newUserData["playername"] = BirdMove.name;
        newUserData["userid"] = maxUserid;
        newUserData["type"] = "user";

        users.Add(newUserData);

        // This handler can run more than once if the stored data changes, so the last pass decides
        // playerid.
        BirdMove.playerid = (int) maxUserid;
        newUserid["userid"] = maxUserid;
        newUserid["type"] = "userid";

        users.Add(newUserid);

        mutableData.Value = users;
        return TransactionResult.Success(mutableData);

    }

    /// <summary>
    /// Read-only scan. It writes the same list back; TransactCheck sets transactdone when the
    /// transaction completes, so the waiting coroutine resumes on the last pass's result.
    /// </summary>
    TransactionResult CheckUserTransaction(MutableData mutableData)
    {
        List<object> users = mutableData.Value as List<object>;

        go = true;

        // A null value means the node is empty, or this pass has nothing cached and the check runs
        // again on the stored list: no name is taken in it.
        if (users == null)
        {
            users = new List<object>();

            print("walang laman gago o walang net");
        }

        transactdone = false;
        exists = 0;

        // The counter entry has no "playername" and is passed over. The first match sets exists to
        // 1 and stops, while an empty list leaves exists at 0.
        foreach (var child in users)
        {
            if (!(child is Dictionary<string, object>))
                continue;

            if ((((Dictionary<string, object>)child).ContainsKey("playername")) && (tempname == (((Dictionary<string, object>)child)["playername"]).ToString()))
            {
                exists = 1;
                available = false;
                print("Merong existing pre");
                break;
            }

            available = true;
            exists = 0;
            print("wala tol");

        }

        print("exists after loop: " + exists);

        print("name entered: " + tempname);
        print("Exists VALUE: " + exists);

        // Writing back the list unchanged keeps the stored data as it was.
        mutableData.Value = users;
        return TransactionResult.Success(mutableData);
    }

    /// <summary>
    /// go is not reset here, so it keeps the value from the check unless this add fails.
    /// </summary>
    public void TransactAdd()
    {
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.GetReference("Users");

        transactdone = false;

        //ADD USER
        reference.RunTransaction(AddUserTransaction)
        .ContinueWith(task =>
        {
            if (task.Exception != null)
            {
                Debug.Log(task.Exception.ToString());
                go = false;
            }
            else if (task.IsCompleted)
            {
            }
            transactdone = true;
        });


    }


    /// <summary>
    /// The return value reflects exists before the transaction has run. The callers in this file
    /// ignore it and wait on transactdone instead.
    /// </summary>
    public bool TransactCheck()
    {
        
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.GetReference("Users");
        Debug.Log("Running Transaction...");

        // Cleared before the transaction starts, as its completion may come at once off the main
        // thread.
        transactdone = false;

        //CHECK USER
        reference.RunTransaction(CheckUserTransaction)
        .ContinueWith(task => {
            if (task.Exception != null)
            {

                Debug.Log("Eto tol, error: " + task.Exception.ToString());
                go = false;
            }
            else if (task.IsCompleted)
            {
                Debug.Log("Transaction complete.");
                
            }
            transactdone = true;
        }); 
        
        print("transact exists: " + exists);

        // The check's result is read by the waiting coroutine, so exists is left as it is here.
        if (exists == 1)
        {
            print("returned false");
            return false;
        }

        print("returned true");
        return true;


    }

    IEnumerator CheckAndAddName()
	{
        // tempname must be set before TransactCheck, because the scan compares against it.
        string nametext = textobj.GetComponent<Text>().text;

        // Cleared so that a 1 left from an earlier attempt cannot decide this one.
        exists = 0;
        tempname = nametext;

        transactdone = false;

        print("waiting....");
        TransactCheck();
            
            
        yield return new WaitUntil(() => transactdone == true);

        

        // Accepts 4 to 10 characters, and only when the check completed and found no match.
        if (nametext.Length < 11 && nametext.Length > 3 && Name.exists == 0 && Name.go == true)
        {
            BirdMove.name = nametext;
            TransactAdd();
            // Waits for the add, so a name that was not stored is not taken.
            yield return new WaitUntil(() => transactdone == true);
            if (!go)
            {
                // Clearing the name keeps a failed add from leaving it set.
                BirdMove.name = string.Empty;
                Error("Name could not be added");
                yield break;
            }
            hiname.GetComponent<Text>().text = "Hi, " + nametext + "!";
            namepanel.SetActive(false);
            BirdMove.naming = false;
            adduser.SetActive(false);

        }
        else if(Name.exists == 1)
        {
            Error("Name already exists");
        }
        else if(nametext.Length <= 3)
        {
            Error("Name is too short");
        }
        else if(nametext.Length >= 11)
        {
            Error("Name is too long");
        }

        

        
	}

    /// <summary>
    /// Shared by Click and every failure path in the coroutine.
    /// </summary>
    public void Error(string err)
    {
        ErrorText.SetActive(true);
        BirdMove.errtime = 3f;
        ErrorText.GetComponent<Text>().text = "Error: " + err;
    }


}
