// The levels' and prefabs' contents. No scene files exist: each builder creates only the objects
// the scripts look up, by the names they use, with the components and public field values they
// need. Art is blank placeholder textures named after what they show.
using UnityEngine;

public static class Levels
{
    static Texture2D[] Textures(params string[] names) => System.Array.ConvertAll(names, n => new Texture2D(n));

    static readonly string[] MinionNames = { "Scout", "Grunt", "Panzer", "Mage" };
    static readonly string[] TowerNames = { "Balanced Tower", "Fast Tower", "Long Range Tower", "Strong Tower" };

    // Field geometry: ground top at y 10 over x 0..200, z 0..200; the lanes run along x at these z
    // (top lane far from player 1's camera, as MinionSpawn's lane button groups sit on screen).
    const float Ground = 10, MinionY = 12, TopZ = 160, MiddleZ = 100, BottomZ = 40;
    const int TowerLayer = 8, TerrainLayer = 9, MinionLayer = 10;

    /// <summary>Registers every level's builder by build index and name.</summary>
    public static void Register()
    {
        Engine.RegisterLevel(0, "start", Start);
        Engine.RegisterLevel(1, "empty_menu", EmptyMenu);
        Engine.RegisterLevel(2, "lobby", Lobby);
        Engine.RegisterLevel(3, "training", Training);
        Engine.RegisterLevel(4, "tutorial", Tutorial);
        Engine.RegisterLevel(5, "game", Game);
    }

    /// <summary>Level 0: the objects that live through every load.</summary>
    static void Start()
    {
        var handler = new GameObject("ConnectionHandler");
        handler.AddComponent<ConnectionHandler>();
        handler.AddComponent<NetworkLevelLoad>();
        var player = new GameObject("Player");
        player.AddComponent<PlayerInfo>();
        player.AddComponent<NetworkView>();
    }

    /// <summary>Level 1: the menu.</summary>
    static void EmptyMenu()
    {
        var menu = new GameObject("Menu").AddComponent<Menu>();
        menu.logo = new Texture2D("logo");
        menu.minionsImg = Textures(MinionNames);
        menu.towersImg = Textures(TowerNames);
    }

    /// <summary>Level 2: the lobby, also where a finished game's results window shows.</summary>
    static void Lobby()
    {
        var lobby = new GameObject("Lobby");
        lobby.AddComponent<Lobby>().mySkin = Skin();
        lobby.AddComponent<NetworkView>();
    }

    /// <summary>Level 3: the game against the computer (training and single player).</summary>
    static void Training()
    {
        Game();
        new GameObject("AI").AddComponent<AI>();
    }

    /// <summary>Level 4: the game with the tutor.</summary>
    static void Tutorial()
    {
        Game();
        new GameObject("Tutorial").AddComponent<Tutorial>().mySkin = Skin();
    }

    /// <summary>Level 5: the multiplayer game; the other game levels build on it.</summary>
    static void Game()
    {
        var skin = Skin();

        // The scene's pose is player 1's (the server's) view, which shows the whole field.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(-15, 140, -32);
        camera.transform.rotation = new Quaternion(0.4f, 0.3f, -0.1f, 0.9f);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraMinionMode>().mySkin = skin;

        var terrains = new GameObject("Terrain Spawn").AddComponent<TerrainSpawn>();
        terrains.terrain1Line = Terrain("Terrain 1 Lane", 1);
        terrains.terrain2Lines = Terrain("Terrain 2 Lanes", 2);
        terrains.terrain3Lines = Terrain("Terrain 3 Lanes", 3);

        var info = new GameObject("Game Info");
        var gameInfo = info.AddComponent<GameInfo>();
        gameInfo.mySkin = skin;
        gameInfo.bigSkin = new GUIStyle { fontSize = 32 };
        info.AddComponent<Buttons>();

        var shot = Shot("Shot", Effect("Explosion", 1f));
        var fireball = Shot("Fireball", null);
        var sparks = Effect("Sparks", 0.5f);

        var minionSpawn = new GameObject("Minion Spawn");
        var spawn = minionSpawn.AddComponent<MinionSpawn>();
        spawn.mySkin = skin;
        spawn.myStyle = new GUIStyle();
        spawn.myStyle2 = new GUIStyle();
        spawn.myStyle3 = new GUIStyle();
        spawn.bar = new Texture2D("Queue Bar");
        var minionTypes = minionSpawn.AddComponent<MinionTypes>();
        minionTypes.prefabs = System.Array.ConvertAll(MinionNames, n => Minion(n, skin, sparks, fireball));
        minionTypes.textures = Textures(MinionNames);
        minionSpawn.AddComponent<NetworkView>();

        var towerSpawn = new GameObject("Tower Spawn");
        towerSpawn.AddComponent<TowerSpawn>().mySkin = skin;
        var towerTypes = towerSpawn.AddComponent<TowerTypes>();
        towerTypes.prefabs = System.Array.ConvertAll(TowerNames, n => Tower(n, skin, shot));
        towerTypes.textures = Textures(TowerNames);

        // The range ring and the placement marker wait off the field until a tower is chosen.
        var range = new GameObject("Tower Range");
        range.transform.position = new Vector3(-100, 10.1f, -100);
        range.AddComponent<Renderer>();
        new GameObject("Tower Indicator").transform.position = new Vector3(-100, 10.2f, -100);
    }

    static GUISkin Skin() => new GUISkin { name = "Game Skin" };

    /// <summary>A minion prefab: a body on the minion layer whose trigger sphere meets others on its lane.</summary>
    static Transform Minion(string name, GUISkin skin, Transform sparks, Transform fireball)
    {
        var go = new GameObject(name) { tag = "Minion", layer = MinionLayer };
        go.AddComponent<Rigidbody>();
        var body = go.AddComponent<SphereCollider>();
        body.isTrigger = true;
        body.radius = 2;
        var minion = go.AddComponent<Minion>();
        minion.mySkin = skin;
        minion.sparks = sparks;
        minion.fireball = fireball;
        minion.lifeBarFull = new Texture2D("Life Bar Full");
        minion.lifeBarEmpty = new Texture2D("Life Bar Empty");
        go.AddComponent<MinionMovement>().posY = MinionY;
        var clips = go.AddComponent<Animation>();
        clips.AddClip("walk", 1f);
        clips.AddClip("idle", 1f);
        clips.AddClip("attack", 0.5f);
        go.AddComponent<MinionAnimations>();
        go.AddComponent<NetworkView>();
        return Engine.Prefab(go.transform);
    }

    /// <summary>A tower prefab: standing on the ground, a box on the tower layer that clicks and placement find.</summary>
    static Transform Tower(string name, GUISkin skin, Transform shot)
    {
        var go = new GameObject(name) { tag = "Tower", layer = TowerLayer };
        var tower = go.AddComponent<Tower>();
        tower.mySkin = skin;
        tower.shot = shot;
        tower.posY = Ground;
        tower.shotStartPosY = Ground + 8;
        var box = go.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 5, 0);
        box.size = new Vector3(3, 10, 3);
        go.AddComponent<Renderer>();
        var clips = go.AddComponent<Animation>();
        clips.AddClip("idle", 1f);
        clips.AddClip("shot", 0.5f);
        go.AddComponent<TowerAnimations>();
        go.AddComponent<NetworkView>();
        return Engine.Prefab(go.transform);
    }

    static Transform Shot(string name, Transform explosion)
    {
        var go = new GameObject(name);
        go.AddComponent<Shot>().explosion = explosion;
        return Engine.Prefab(go.transform);
    }

    /// <summary>A one-shot effect (sparks of a hit, a splash's explosion) that goes once played.</summary>
    static Transform Effect(string name, float lifetime)
    {
        var go = new GameObject(name);
        go.AddComponent<OneShotEffect>().lifetime = lifetime;
        return Engine.Prefab(go.transform);
    }

    /// <summary>
    /// A terrain prefab: the ground box, and per lane waypoints from x -5 to x 205 whose names sort
    /// in walking order for player 1, plus the computer's tower markers on its side (x 130..190)
    /// beside each lane, weighted for that lane. One lane uses the middle lane, two lanes the top
    /// and bottom ones (MinionSpawn's and AI's lane numbers 0 and 2).
    /// </summary>
    static Transform Terrain(string name, int lanes)
    {
        var go = new GameObject(name) { layer = TerrainLayer };
        go.AddComponent<TerrainInfo>().lines = lanes;
        var ground = go.AddComponent<BoxCollider>();
        ground.center = new Vector3(100, Ground / 2, 100);
        ground.size = new Vector3(200, Ground, 200);
        var laneZ = lanes == 1 ? new[] { MiddleZ } : lanes == 2 ? new[] { TopZ, BottomZ } : new[] { TopZ, MiddleZ, BottomZ };
        int marker = 0;
        foreach (var z in laneZ)
        {
            string tag = z == TopZ ? "WaypointTop" : z == MiddleZ ? "WaypointMiddle" : "WaypointBottom";
            for (int i = 0; i <= 8; i++)
                Child(go, "Waypoint " + i.ToString("00"), tag, new Vector3(i == 0 ? -5 : i == 8 ? 205 : i * 25, MinionY, z));
            if (lanes == 1) continue;
            foreach (var side in new[] { 8f, -8f })
                for (float x = 130; x <= 190; x += 20)
                {
                    var m = Child(go, "Marker " + (marker++).ToString("00"), "Marker" + lanes, new Vector3(x, Ground, z + side)).AddComponent<Marker>();
                    if (z == TopZ) m.topl = 1; else if (z == MiddleZ) m.midl = 1; else m.botl = 1;
                }
        }
        return Engine.Prefab(go.transform);
    }

    static GameObject Child(GameObject parent, string name, string tag, Vector3 position)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        go.transform.parent = parent.transform;
        return go;
    }
}

/// <summary>
/// Stands in for a one-shot particle effect's self-destruction (the art is not here): the clone of
/// an effect prefab goes after lifetime seconds, so hits do not leave objects behind.
/// </summary>
public class OneShotEffect : MonoBehaviour
{
    public float lifetime = 1;
    float born = -1;

    void Update()
    {
        if (born < 0) born = Time.time;
        else if (Time.time - born >= lifetime) Destroy(gameObject);
    }
}
