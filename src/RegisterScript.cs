/*
 * Drives the registration screen. updateIndicators refreshes the username length counter. Register
 * rejects empty fields and taken usernames, then stores a new Account document with a salted
 * password hash and zeroed stats. The new UserID is NextID from the first Game document, which is
 * raised by one before the lobby scene loads.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class RegisterScript : MonoBehaviour
{
    private MongoClient dbClient;
    
    //Modifiable
    public Canvas canvas;
    public TMP_Text txtUsernameLabel;
    public TMP_Text txtPasswordLabel;
    public TMP_Text txtUsernameIndicator;
    public TMP_Text txtUsernameTaken;
    public TMP_InputField ifUsername;
    public TMP_InputField ifPassword;
    public Button cmdRegister;

    //script
    private HashSaltScript hss;

    private void Start()
    {
        try
        {
            dbClient = new MongoClient(System.Environment.GetEnvironmentVariable("MONGODB_URI") ?? "mongodb+srv://<username>:<password>@cluster.example/?retryWrites=true&w=majority");
        }
        catch (System.Exception e)
        {
            // Without a client the button is disabled, and Start returns before hss is set.
            cmdRegister.enabled = false;
            cmdRegister.GetComponentInChildren<TMP_Text>().text = "No Internet";
            return;
        }

        hss = canvas.GetComponent<HashSaltScript>();
    }

    public void updateIndicators()
    {
        // Any edit resets the taken warning to Available; only Register checks the database.
        txtUsernameTaken.text = "Available";
        txtUsernameTaken.color = new Color(0, 255, 0);

        txtUsernameIndicator.text = ifUsername.text.Length+"/30";

        if (ifUsername.text == "")
        {
            txtUsernameIndicator.text = "/30";
        }

        // At 30 or more characters the counter turns red, and the return skips the colour set
        // below.
        if (ifUsername.text.Length >= 30)
        {
            txtUsernameIndicator.color = UnityEngine.Color.red;
            return;
        }
        txtUsernameIndicator.color = new Color(0, 255, 255);
    }

    public void Register()
    {
        if(ifUsername.text == "")
        {
            txtUsernameLabel.color = UnityEngine.Color.red;
            return;
        }

        if (ifPassword.text == "")
        {
            txtPasswordLabel.color = UnityEngine.Color.red;
            return;
        }

        var database = dbClient.GetDatabase("GraploretteCluster");

        //obtain collections
        var Game = database.GetCollection<BsonDocument>("Game");
        var account = database.GetCollection<BsonDocument>("Account");

        BsonDocument gameDocument = Game.Find(new BsonDocument()).FirstOrDefault();
        // Matches Username exactly; an existing document stops registration before any ID is used.
        if (account.Find(new BsonDocument { { "Username", ifUsername.text} }).FirstOrDefault() != null)
        {
            txtUsernameTaken.text = "Username Taken";
            txtUsernameTaken.color = UnityEngine.Color.red;
            return;
        }

        //obtain ID (need to increment)
        int userID = gameDocument.GetValue("NextID").ToInt32();
        string username = ifUsername.text;
        // HashSalt returns base64 of a 16-byte random salt followed by a 20-byte PBKDF2 hash, and
        // that string is what gets stored.
        string password = hss.HashSalt(ifPassword.text);
        var insertAccount = new BsonDocument { { "UserID",userID }, { "Username", username }, { "Password", password }, {"Destruction", 0},{"MapClears",0},{"GMLavaWins",0} };
        account.InsertOne(insertAccount);

        //Increment addressable userID
        var filter = Builders<BsonDocument>.Filter.Eq("NextID", userID);
        var update = Builders<BsonDocument>.Update.Set("NextID", userID + 1);
        Game.FindOneAndUpdate(filter, update);

        Debug.Log("Registered / G-Update");
        SceneManager.LoadScene("LobbyScene");
    }

    public void Back()
    {
        SceneManager.LoadScene("LobbyScene");
    }
}
