/*
 * Holds the logged-in user's ID and a running count of blocks destroyed this session, which
 * setCSBD adds to. AddMapClearPoint adds one to the user's MapClears in the Account collection. On
 * quit, the session count is added to the stored Destruction value and the PlayerInfo object is
 * destroyed.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using UnityEngine;

public class PlayerInfoScript : MonoBehaviour
{
    private MongoClient dbClient;
    public int UserID;
    public int CurrentSessionBlocksDestroyed;

    private void Start()
    {
        try
        {
            dbClient = new MongoClient(System.Environment.GetEnvironmentVariable("MONGODB_URI") ?? "mongodb+srv://<username>:<password>@cluster.example/?retryWrites=true&w=majority");
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void setID(int UID)
    {
        UserID = UID;
    }

    public void setCSBD(int blocks)
    {
        // Adds rather than replaces, so each explosion's count accumulates until quit.
        CurrentSessionBlocksDestroyed += blocks;
    }

    public int getUID()
    {
        return UserID;
    }

    public void AddMapClearPoint()
    {
        var dbcollection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Account");
        int previousMapClears = dbcollection.Find(new BsonDocument { { "UserID", UserID } }).FirstOrDefault().GetValue("MapClears").ToInt32();
        var filter = Builders<BsonDocument>.Filter.Eq("UserID", UserID);
        var update = Builders<BsonDocument>.Update.Set("MapClears", previousMapClears + 1);
        dbcollection.FindOneAndUpdate(filter, update);
    }

    //if all scenes closed and game is closed make sure to update!
    private void OnApplicationQuit()
    {
        var dbcollection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Account");
        // Writes back the stored total plus this session's count, filtered by UserID.
        int previousBlockBreakCount = dbcollection.Find(new BsonDocument { { "UserID", UserID } }).FirstOrDefault().GetValue("Destruction").ToInt32();
        var filter = Builders<BsonDocument>.Filter.Eq("UserID", UserID);
        var update = Builders<BsonDocument>.Update.Set("Destruction", previousBlockBreakCount + CurrentSessionBlocksDestroyed);
        dbcollection.FindOneAndUpdate(filter, update);

        //in case edge-cases, always try to delete playerinfo instance
        Debug.Log("Deleted PlayerInfo Memory");
        // Looks the object up by the same name the game scripts use to find it.
        Destroy(GameObject.Find("PlayerInfo"));
    }
}
