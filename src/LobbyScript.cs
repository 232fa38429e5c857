using UnityEngine;
using TMPro;
using MongoDB.Driver;
using MongoDB.Bson;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

public class LobbyScript : MonoBehaviour
{
    private MongoClient dbClient; 
    public GameObject settingsPrefab;

    public TMP_InputField ifUsername;
    public TMP_InputField ifPassword;
    public TMP_Text txtValidLogin;
    public TMP_Text txtProfileIndicator;
    public TMP_Text txtUsername;
    public TMP_Text txtUserID;
    public TMP_Text txtBlocksDestroyed;
    public TMP_Text txtMapClears;
    public TMP_Text txtFloorIsLava;
    public TMP_Text txtStatsHeader;
    public TMP_Text txtGamemodeHeader;
    private HashSaltScript hss;

    public GameObject LeaderboardPrefab;
    public GameObject LobbyMemberListContent;
    public ScrollRect ContentSrollView;
    
    public TMP_Text txtUpdateCheck;
    public TMP_Text txtGameVersion;
    public Button cmdCheckUpdates;
    
    // Start is called before the first frame update
    void Start()
    {
    	// Connecting to "Main Database"
        try
        {
        	dbClient = new MongoClient(System.Environment.GetEnvironmentVariable("MONGODB_URI") ?? "mongodb+srv://<username>:<password>@cluster.example/?retryWrites=true&w=majority");
        }
        catch (System.Exception e)
        {
        	Debug.LogException(e);
        }
        
        hss = this.gameObject.GetComponent<HashSaltScript>();
        
        // Setting game stats to false selectively
        txtValidLogin.enabled = false;
        txtUserID.enabled = false;
        txtBlocksDestroyed.enabled = false;
        txtMapClears.enabled = false;
        txtFloorIsLava.enabled = false;
        txtStatsHeader.enabled = false;
        txtGamemodeHeader.enabled = false;
        
        // Defaults leaderboard to destruction
        setLeaderboard("Blocks Destroyed: ", "Destruction");
        
        // Checking for game updates
        CheckUpdates();
    }
    
    // Pulls up setting menu as a prefab (canvas)
    public void OpenSettings()
    {
    	Instantiate(settingsPrefab);
    }
    
    // Starts the (main) game scene
    public void PlayWorldScene()
    {
    	SceneManager.LoadScene("WorldScene");
    }
    
    // Brings up register scene
    public void RegisterAccount()
    {
    	SceneManager.LoadScene("RegisterScene");
    }
    
    // Sets the Leaderboard to holder from parameter
    public void setLeaderboard(string description, string scoreType)
    {
    	// Deletes leaderboard player objects already in list
    	foreach(Transform child in ContentSrollView.content)
        {
            Destroy(child.gameObject);
        }
        
        // Pulling all BsonDocuments from database
    	var collection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Account");
    	var documents = collection.Find(new BsonDocument()).ToList();
    	
    	// Sorting BsonDocuments in descending order by the desired score type
        var sortList = documents.OrderByDescending(doc => doc[scoreType]).ToList();
        
        // Making player a leaderboard prefab from list players
        int counter = 0;
        foreach(var player in sortList)
        {
        	// Rank of the current player
        	counter++;
        
        	// Instantiates a leaderboard prefab, sets ifno and parent of newly made prefabs
			GameObject newPlayer = Instantiate(LeaderboardPrefab);
			
			// Setting up info for player prefab using setLeaderboardPrefab
			LeaderboardPrefabScript lps = newPlayer.GetComponent<LeaderboardPrefabScript>();
			string player_name = player.GetValue("Username").ToString();
			string score = player.GetValue(scoreType).ToString();
			lps.setLeaderboardPrefab(player_name, description, score, counter);
			
			// Setting added prefab as a child of content
			newPlayer.transform.SetParent(LobbyMemberListContent.transform);
        	
        	// Sets scale since by default it is 0 after setting parent
        	newPlayer.transform.localScale = Vector3.one;
        }
    }
    
    // Gets Login Info and checks in databse if account exists
    public void Login()
    {
    	// Getting Info
    	string username = ifUsername.text;
    	string password = ifPassword.text;
    	
    	// Connecting to database
    	var collection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Account");
    	
    	// Filter to get account from username
    	var searchUsername = new BsonDocument();
    	searchUsername.Add("Username", username);
    	var document = collection.Find(searchUsername).FirstOrDefault();
    	
    	// Account with usernames exists, so uses users salt to hash password and check equality
    	if(document != null)
    	{
    		// Gets user salt
    		string storedPassword = document.GetValue("Password").ToString();
    		if(hss.VerifyPassword(password, storedPassword) == true)
    		{
				// Gets user ID to set to devID in PlayerInfo object
				int userID = document.GetValue("UserID").ToInt32();
			
				// Setting PlayerInfo devID and making it don't destory on load
				if(!GameObject.Find("PlayerInfo"))
				{
					var playerInfo = new GameObject("PlayerInfo");
					PlayerInfoScript pis = playerInfo.AddComponent<PlayerInfoScript>();
					pis.setID(userID);
					DontDestroyOnLoad(playerInfo);
					SetProfile(userID);
					
					// Clears the text inputField boxes
					ifUsername.text = "";
					ifPassword.text = "";
				}
				else
				{
					var playerInfo = GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>();
					playerInfo.setID(userID);
					SetProfile(userID);
					
					// Clears the text inputField boxes
					ifUsername.text = "";
					ifPassword.text = "";
				}
    		}
    		
    		// User Credentials do not match anything in database
    		else
    		{
    			txtValidLogin.enabled = true;
    		}
    	}
    	
    	// Account w/ username doesn't exist so prompt again
    	else
    	{
    		txtValidLogin.enabled = true;
    	}
    }
    
    // Resets txt indicators to show again
    public void resetIndicators()
    {
    	txtValidLogin.enabled = false;
    }
    
    // Sets Profile info in bottom left
    public void SetProfile(int UID)
    {
    	txtProfileIndicator.enabled = false;
		txtUserID.enabled = true;
		txtUsername.enabled = true;
		txtBlocksDestroyed.enabled = true;
		txtMapClears.enabled = true;
		txtFloorIsLava.enabled = true;
		txtStatsHeader.enabled = true;
		txtGamemodeHeader.enabled = true;
		
		// Retrieving info from database
		var collection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Account");
		var filter = new BsonDocument();
    	filter.Add("UserID", UID);
    	var document = collection.Find(filter).FirstOrDefault();
		
		// Setting Profile Info in text box
		txtUserID.text = "User ID: " + UID.ToString();
		txtUsername.text = document.GetValue("Username").ToString();
		txtBlocksDestroyed.text = "Blocks Destroyed: " + document.GetValue("Destruction").ToString();
		txtMapClears.text = "Map Clears: " + document.GetValue("MapClears").ToString();
		txtFloorIsLava.text = "Floor is Lava: " + document.GetValue("GMLavaWins").ToString();
    }
    
    // Sets leaderboard to Destruction
    public void SetLbDestruction()
    {
    	setLeaderboard("Blocks Destroyed: ", "Destruction");
    }
    
    // Sets leaderboard to Map Clears
    public void SetLbClears()
    {
    	setLeaderboard("Map Clears: ", "MapClears");
    }
    
    // Sets leaderboard to GMLavaWins
    public void SetLbFloorIsLava()
    {
    	setLeaderboard("Lava Game Wins: ", "GMLavaWins");
    }
    
    // Checks for game updates
    // Fetches game version form db
    public void CheckUpdates()
    {
    	// Retrieving info from database
		var collection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Game");
    	var document = collection.Find(new BsonDocument()).FirstOrDefault();
    	
    	// Getting data
    	string newVersion = document.GetValue("Version").ToString();
    	if(cmdCheckUpdates.GetComponentInChildren<TMP_Text>().text == "Go to download")
    	{
    		Application.OpenURL(document.GetValue("UpdateLink").ToString());
    	}
    	// Up to date game
    	if(txtGameVersion.text == newVersion)
    	{
    		txtUpdateCheck.text = "NO UPDATES\nAVAILABLE";
    	}
    	// Out of date game
    	else
    	{
    		txtUpdateCheck.text = "UPDATE AVAILABLE\n" + newVersion;
    		cmdCheckUpdates.GetComponentInChildren<TMP_Text>().text = "Go to download";
    	}
    }
}
