/*
 * Runs a lava-rising game mode. StartGamemode shows the platform and monster and starts a
 * coroutine that fires a lava ball toward the player every four seconds, while Update raises the
 * lava, turns the monster toward the player and pushes the player when a ball comes close. The
 * round is lost when the player's ground check falls to within half a unit of the lava height. It
 * is won when the height reaches maxHeight, which also adds one to GMLavaWins in the Account
 * collection. Both endings call resetGame after 8 seconds, which restores the starting state and
 * unlocks StartGamemode.
 */
using MongoDB.Bson;
using MongoDB.Driver;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GmLavaScript : MonoBehaviour
{
    private MongoClient dbClient;
    private float speed = .5f;
    private float maxHeight = 50;
    private float currentHeight = -6;
    private float maxLavaBallDistance = 200;
    private float lavaBallSpeed = 45f;

    /// <summary>
    /// Multiplies the lava ball launch velocity: 1 normally and -1 while the pause menu is open, so
    /// a ball fired then flies away from its aim point.
    /// </summary>
    private float reverseMode = 1f;

    /// <summary>
    /// Entries become null once Destroy removes a ball after 10 s; ProjectileLavaBall prunes them.
    /// </summary>
    private List<GameObject> lavaBalls = new List<GameObject>();

    public GameObject LavaPlatform;
    public GameObject LavaMonster;
    public GameObject LavaMonsterMouth;
    public GameObject Player;
    public GameObject PlayerGroundCheck;
    public TMP_Text txtLavaGM;

    private PlayerMovement pm;
    private Vector3 velocityMomentum;

    private bool isPlayingGamemode = false;
    private bool GmButtonLock = false;

    private Vector3 originalHeight;

    public LayerMask ImpactLayers;

    public GameObject LavaBall;

    private void Awake()
    {
        pm = Player.GetComponent<PlayerMovement>();
    }

    private void Start()
    {
        try
        {
            // The connection string comes from the MONGODB_URI environment variable, with the
            // literal as fallback; if construction throws, dbClient stays null and the win update
            // is skipped.
            dbClient = new MongoClient(System.Environment.GetEnvironmentVariable("MONGODB_URI") ?? "mongodb+srv://<username>:<password>@cluster.example/?retryWrites=true&w=majority");
        }catch (System.Exception e)
        {
            Debug.LogException(e);
        }

        originalHeight = LavaPlatform.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // While the menu is open the rest of the frame is skipped, so lava rise, ball pushes and
        // the loss check all pause.
        if (pm.getMenuBool())
        {
            reverseMode = -1f;
            return;
        }else
        {
            reverseMode = 1f;
        }

        if (isPlayingGamemode)
        {
            LavaMonster.transform.LookAt(Player.transform.position, Vector3.up);
            raiseLavaPlatform();
        }

        ProjectileLavaBall();

        // Clearing isPlayingGamemode inside this branch keeps the loss from firing again on later
        // frames.
        if (PlayerGroundCheck.transform.position.y - 0.5f <= currentHeight && isPlayingGamemode)
        {
            isPlayingGamemode = false;
            StopCoroutine(shootLavaBall());
            txtLavaGM.text = "YOU LOST: " + (currentHeight / maxHeight * 100.0f).ToString("F" + 2) + "/100%" + "\nResetting (8s)";
            Invoke("resetGame", 8f);
        }
    }

    public void StartGamemode()
    {
        // GmButtonLock stays set until resetGame, so presses during a round or during the 8 s
        // reset wait do nothing.
        if (GmButtonLock) return;
        GmButtonLock = true;

        txtLavaGM.gameObject.SetActive(true);
        isPlayingGamemode = true;
        LavaPlatform.SetActive(true);
        LavaMonster.SetActive(true);
        StartCoroutine(shootLavaBall());
        pm.closePauseMenu();
    }

    private IEnumerator shootLavaBall()
    {
        // The flag is re-checked after each 4 s wait, so no shot is fired once the round has
        // ended.
        while (isPlayingGamemode)
        {
            // Aims at the first point on ImpactLayers that the ray toward the player hits within
            // 200 units; on a miss the else branch aims 200 units along the same direction. Both
            // branches launch a gravity-free ball that lives 10 s.
            if (Physics.Raycast(LavaMonsterMouth.transform.position, (Player.transform.position-LavaMonsterMouth.transform.position).normalized, out RaycastHit hit, maxLavaBallDistance, ImpactLayers)) 
            {
                GameObject lavaBall = Instantiate(LavaBall);
                lavaBall.transform.SetPositionAndRotation(LavaMonsterMouth.transform.position, LavaMonsterMouth.transform.rotation);
                lavaBalls.Add(lavaBall);

                Rigidbody lavaBallInfo = lavaBall.GetComponent<Rigidbody>();
                lavaBallInfo.useGravity = false;
                lavaBallInfo.velocity = Vector3.zero;
                lavaBallInfo.angularVelocity = Vector3.zero;

                // VelocityChange ignores mass, so the ball leaves at 45 units/s toward the target,
                // times reverseMode.
                lavaBallInfo.AddForce((hit.point - LavaMonsterMouth.transform.position).normalized * lavaBallSpeed * reverseMode, ForceMode.VelocityChange);
                Destroy(lavaBall, 10f);
            }
            else
            {
                //shoot maximally past player
                hit.point = LavaMonsterMouth.transform.position + (Player.transform.position - LavaMonsterMouth.transform.position).normalized * maxLavaBallDistance;
                GameObject lavaBall = Instantiate(LavaBall);
                lavaBall.transform.SetPositionAndRotation(LavaMonsterMouth.transform.position, LavaMonsterMouth.transform.rotation);
                lavaBalls.Add(lavaBall);

                Rigidbody lavaBallInfo = lavaBall.GetComponent<Rigidbody>();
                lavaBallInfo.useGravity = false;
                lavaBallInfo.velocity = Vector3.zero;
                lavaBallInfo.angularVelocity = Vector3.zero;

                lavaBallInfo.AddForce((hit.point - LavaMonsterMouth.transform.position).normalized * lavaBallSpeed * reverseMode, ForceMode.VelocityChange);
                Destroy(lavaBall, 10f);
            }
            yield return new WaitForSeconds(4f);
        }
    }

    private void ProjectileLavaBall()
    {
        //Force move player if lavaball hits player
        for (int i = 0; i < lavaBalls.Count; i++)
        {
            GameObject checkBall = lavaBalls[i];
            // The null check comes first because a ball destroyed by Unity compares equal to null.
            // Every ball within 4 units pushes the player on each frame, using the ball's velocity
            // with y set to 15, so the player is thrown along the ball's path and upward.
            if (checkBall && Vector3.Distance(checkBall.transform.position, Player.transform.position) <= 4f)
            {
                pm.ResetGravity();
                float maxForwardBoost = 15f;
                velocityMomentum = checkBall.GetComponent<Rigidbody>().velocity;
                velocityMomentum.y = maxForwardBoost;
                pm.addVelocity(velocityMomentum);
            }

            if(checkBall == null)
            {
                lavaBalls.RemoveAt(i);
                // Stepping back keeps the element shifted into slot i from being skipped.
                i--;
            }else if (Vector3.Distance(checkBall.transform.position, LavaMonsterMouth.transform.position) >= maxLavaBallDistance)
            {
                Destroy(checkBall);
                lavaBalls.RemoveAt(i);
                i--;
            }
        }
    }

    private void raiseLavaPlatform()
    {
        if (currentHeight < maxHeight)
        {
            txtLavaGM.text = "Lava: " + (currentHeight / maxHeight * 100.0f).ToString("F" + 2) + "/100%";
            // The platform rises 0.5 units per second; currentHeight is then read from this
            // object's transform, and it drives both the win and loss checks.
            Vector3 newPos = LavaPlatform.transform.position + speed * Time.deltaTime * Vector3.up;
            LavaPlatform.transform.position = newPos;
            currentHeight = transform.position.y;
        }else
        {
            // This branch runs once, because clearing isPlayingGamemode stops Update from calling
            // raiseLavaPlatform.
            isPlayingGamemode = false;
            StopCoroutine(shootLavaBall());
            txtLavaGM.text = "YOU WON: 100%" + "\nResetting (8s)";

            //Player Wins Update
            if (GameObject.Find("PlayerInfo") && dbClient != null)
            {
                int UID = GameObject.Find("PlayerInfo").GetComponent<PlayerInfoScript>().getUID();
                IMongoCollection<BsonDocument> collection = dbClient.GetDatabase("GraploretteCluster").GetCollection<BsonDocument>("Account");
                // Reads the stored win count for this UserID and writes back that count plus one.
                int previousWins = collection.Find(new BsonDocument { { "UserID", UID } }).FirstOrDefault().GetValue("GMLavaWins").ToInt32();
                var filter = Builders<BsonDocument>.Filter.Eq("UserID", UID);
                var update = Builders<BsonDocument>.Update.Set("GMLavaWins", previousWins + 1);
                collection.FindOneAndUpdate(filter, update);
            }

            Invoke("resetGame", 8f);
        }
    }

    private void resetGame()
    {
        currentHeight = -6;
        LavaPlatform.transform.position = originalHeight;
        txtLavaGM.text = "Lava: ";
        txtLavaGM.gameObject.SetActive(false);
        LavaPlatform.SetActive(false);
        LavaMonster.SetActive(false);
        GmButtonLock = false;
    }

    //Destroy destructible objects touching the lava
    private void OnCollisionEnter(Collision col)
    {
        // Only the touched object is destroyed, not the tagged root.
        if (col.gameObject.transform.root.CompareTag("Destructible"))
        {
            Destroy(col.gameObject);
        }
    }
}
