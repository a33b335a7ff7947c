/*
 * Scene-wide controller reached through the static m_instance. Awake builds the stat tables,
 * initializes the world and gives each player a starting building on a distinct random center
 * cell. Update checks ownership counts each frame and shows a lose message when the human player
 * has nothing left, or a win message when only one player still owns anything. Reset clears the
 * players and runs the same setup again, and SetPause freezes the players and time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameLogic : MonoBehaviour {
    public WorldController m_world;
    public CameraScript m_camera;
    public InputController m_inputController;
    public TouchController m_touchController;
    public SoundController m_soundController;
    public OwnershipsStats m_stats;

    [SerializeField]
    private Camera m_guiCamera;

    public List<GameObject> m_players = new List<GameObject>();

    public List<GameObject> m_possibleOwnerships = new List<GameObject>();

    [SerializeField]
    private GameObject m_playerStateTextPrefab;

    List<GameObject> m_playerStateTexts = new List<GameObject>();

    GameObject m_endGameText;
    GameObject m_endGameHelpText;

    public static GameLogic m_instance;

    void Awake() {
        // The ownership classes' SetUpStats read stats through m_instance, so the stats, the
        // instance and the world are all set before players are placed.
        m_stats.CreateStats();
        m_instance = this;
        m_world.Initialize();

        InitializePlayers();
    }

	// Use this for initialization
	void Start () {
  
	}

    void InitializePlayers() {
        // On Reset this removes the previous end-game texts before new ones are made.
        foreach(GameObject t in m_playerStateTexts) {
            Destroy(t);
        }

        m_playerStateTexts.Clear();

        // The height of cell (0,0) is used to lift every base.
        float hexHeight = m_world.GetHexCell(new IntVector2(0, 0)).transform.localScale.y;
        List<IntVector2> used = new List<IntVector2>();

        for (int i = 0; i < m_players.Count; i++) { 
            GameObject player = m_players[i];

            GameObject baseBuilding = Instantiate(m_possibleOwnerships[0]) as GameObject;
            baseBuilding.transform.parent = player.transform;

            IntVector2 position = m_world.m_centerList[UnityEngine.Random.Range(0, m_world.m_centerList.Count)];

            // Retries until an unused center is drawn; m_centerList must hold at least as many
            // distinct positions as there are players, or this never ends.
            while (used.Contains(position)) {
                position = m_world.m_centerList[UnityEngine.Random.Range(0, m_world.m_centerList.Count)];
            }

            used.Add(position);

            baseBuilding.transform.position = m_world.IntVectorToVector3(position) + new Vector3(0, hexHeight, 0);
            // The first prefab in m_possibleOwnerships must carry a Builder, which is given its
            // own cell as the action target.
            baseBuilding.GetComponent<Builder>().OnAction(m_world.GetHexCell(position));

            player.GetComponent<PlayerBase>().GainOwnership(baseBuilding.GetComponent<Ownership>());

            // Only the human player's base recenters the camera on x and z, keeping its height.
            if (m_players[i].GetComponent<PlayerController>()) {
                Vector3 localPosition = m_camera.transform.localPosition;
                localPosition.x = baseBuilding.transform.position.x;
                localPosition.z = baseBuilding.transform.position.z;
                m_camera.transform.localPosition = localPosition;
            }
        }

        /*Initialize End Game text*/
        m_endGameText = Instantiate(m_playerStateTextPrefab) as GameObject;
        m_endGameText.transform.parent = m_guiCamera.transform;
        m_playerStateTexts.Add(m_endGameText);

        Vector3 textPosition = m_endGameText.transform.position;
        textPosition.x = -0.25f;
        textPosition.y = 0;

        m_endGameText.transform.position = textPosition;

        TextMesh textMesh = m_endGameText.GetComponent<TextMesh>();
        textMesh.text = string.Empty;
        textMesh.color = new Color(1, 1, 1, 1);


        /*Initialize End Game help text*/
        m_endGameHelpText = Instantiate(m_playerStateTextPrefab) as GameObject;
        m_endGameHelpText.transform.parent = m_guiCamera.transform;
        m_playerStateTexts.Add(m_endGameHelpText);

        textPosition = m_endGameHelpText.transform.position;
        textPosition.x = -0.5f;
        textPosition.y = -0.25f;

        m_endGameHelpText.transform.position = textPosition;

        textMesh = m_endGameHelpText.GetComponent<TextMesh>();
        textMesh.text = string.Empty;
        textMesh.color = new Color(1, 1, 1, 1);
    }

    public PlayerController GetPlayerController() {
        foreach(GameObject playerGO in m_players) {
            PlayerController p = playerGO.GetComponent<PlayerController>();

            if(p)
                return p;
        }

        return null;
    }

    public float GetArmyRatio(PlayerBase p1, PlayerBase p2) {
        // Counts are cast to float, so when p2 has no units the result is Infinity, or NaN when
        // both have none, rather than an exception.
        return (float)p1.GetUnits().Count / p2.GetUnits().Count;
    }

    public void SetPause(bool pause) {
        foreach (GameObject go in m_players) {
            // Deactivating the player objects stops their updates, and timeScale 0 stops
            // time-scaled motion.
            go.SetActive(!pause);
        }

        Time.timeScale = pause ? 0.0f : 1.0f;
        Debug.Log(Time.timeScale);
    }

    public void Reset() {
        foreach (GameObject player in m_players) {
            player.GetComponent<PlayerBase>().Reset();
        }

        // Players are reset before new bases are placed, and the world is reset after that.
        InitializePlayers();
        m_world.Reset();
    }

    public void Update() {
        int nRemaining = 0;
        bool player_lost = false;

        for (int i = 0; i < m_players.Count; i++) {
            PlayerBase player = m_players[i].GetComponent<PlayerBase>();

            List<Ownership> properties = player.Ownerships;

            if (properties.Count == 0) {
                // Only the human player running out of ownerships counts as a loss; other players
                // with none just drop out of nRemaining.
                if (player as PlayerController) {
                    player_lost = true;
                }
            }
            else {
                nRemaining++;
            }
        }

        // A loss takes priority over a win, and the texts are rewritten on every frame while a
        // condition holds. A win needs exactly one player left, which is the human player when one
        // exists and has not lost.
        if (player_lost) {
            Debug.Log("asdasd");
            TextMesh text = m_endGameText.GetComponent<TextMesh>();
            text.text = "YOU             LOSE!";
            text.color = new Color(1, 0, 0, 1);

            TextMesh helpText = m_endGameHelpText.GetComponent<TextMesh>();
            helpText.text = "PRESS    'R'    TO        RESTART";
            helpText.color = new Color(1, 1, 1, 1);
        }
        else if (nRemaining == 1) {
            TextMesh text = m_endGameText.GetComponent<TextMesh>();
            text.text = "YOU             WIN!";
            text.color = new Color(0, 1, 0, 1);

            TextMesh helpText = m_endGameHelpText.GetComponent<TextMesh>();
            helpText.text = "PRESS    'R'    TO        RESTART";
            helpText.color = new Color(1, 1, 1, 1);
        }
	}
}
