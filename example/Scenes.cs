// The game's scenes, built in code with only the objects, components and field values that the scripts
// look up or bind; the art is blank. The canvas is in screen pixels and one world unit is 100 pixels.
// Rooms are 1.5 units square on the 0.5 grid, with three wall pieces a side; an entrance sits on the
// middle piece of a side, straddles the edge, removes its own piece and meets a neighbour's entrance.
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// P2's excludeMask is ~(1 &lt;&lt; 6), every layer bit except 64, so only wall pieces fall
    /// outside it.
    /// </summary>
    public const int WallLayer = 6;
    /// <summary>
    /// Index i ties together the tag of effect prefab i, the name of icon i and that effect's
    /// energy numbers in Game.
    /// </summary>
    static readonly string[] effectKinds = { "bleed", "poison", "sleep", "mobs" };

    public static void Register()
    {
        // Each build action runs inside Engine.Load, after the previous scene's objects are gone.
        Engine.AddScene("Intro", () =>
        {
            var intro = Make("Intro").AddComponent<Intro>();
            intro.introSequence = new[] { Make("intro 1", intro.transform), Make("intro 2", intro.transform) };
            intro.introSequence.ToList().ForEach(i => i.AddComponent<Image>());
            // NetworkManager's Awake, run by Load's Wake, makes it the Singleton and keeps this
            // object through later loads, so it is built only in the Intro scene.
            var network = Make("NetworkManager");
            network.AddComponent<UnityTransport>();
            network.AddComponent<NetworkManager>();
        });
        Engine.AddScene("MainMenu", () =>
        {
            Make("Scene Manager").AddComponent<SceneManage>();
            var esc = Make("Esc");
            esc.tag = "Esc";
            var back = Make("back to main", esc.transform);
            // The button starts inactive; EscMenu gets it through backToMain.
            back.SetActive(false);
            esc.AddComponent<EscMenu>().backToMain = back;
        });
        Engine.AddScene("Multi", () => Make("IP").AddComponent<TMP_InputField>());
        Engine.AddScene("Tutorial", () => { });
        Engine.AddScene("Credits", () => { });
        Engine.AddScene("Lobby", () =>
        {
            var art = Make("lobby art");
            art.AddComponent<Rigidbody2D>();
            art.AddComponent<Lobby>();
            Make("lobby 2", art.transform).AddComponent<Rigidbody2D>();
        });
        Engine.AddScene("Game", Game);
    }

    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // SetParent with false keeps local values, and localPosition is set afterwards, so x and y
        // are offsets from the parent, or world values for a root.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Box(GameObject go, float width, float height)
    {
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go;
    }

    static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text = "")
    {
        var t = Make(name, parent, x, y).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static void Game()
    {
        var icons = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Effect i is a 0.3-unit box named "0" to "3", taken out of the scene by
            // Engine.Prefab.
            var effect = Engine.Prefab(Box(Make(i.ToString()), 0.3f, 0.3f));
            effect.tag = effectKinds[i];
            var effects = effect.AddComponent<Effects>();
            // Bleed (i 0) takes 10 energy and mobs (i 3) takes 25; poison and sleep take none.
            effects.energyReduction = (short)(i == 0 ? 10 : i == 3 ? 25 : 0);
            // Only poison (i 1) lowers maximum energy, by 20.
            effects.maxEnergyReduction = (short)(i == 1 ? 20 : 0);
            // Icons are named by index and kind, for example "2 sleep", with a 10 by 10 box.
            icons[i] = Engine.Prefab(Box(Make(i + " " + effectKinds[i]), 10, 10));
            icons[i].AddComponent<Image>();
            icons[i].AddComponent<EffectUI>().effectPrefab = effect;
            Text("effect stacks", icons[i].transform, 8, -8, "0");
        }
        // Slots 1, 4, 7 and 10 are the middle pieces of the top, right, bottom and left sides, so
        // the cross opens on every side and the tee lacks the left; the prefabs' entrances start
        // inactive.
        var rooms = new[] { Engine.Prefab(Room("0 cross", false, 1, 4, 7, 10)), Engine.Prefab(Room("1 tee", false, 1, 4, 7)) };

        var card = Engine.Prefab(Make("Card"));
        card.AddComponent<Image>();
        var layouts = Make("Rooms", card.transform, 0, 40).transform;
        // roomLayout keeps the same order as rooms: cross, then tee.
        card.AddComponent<Card>().roomLayout = new[] { Layout("cross", layouts, rooms[0]), Layout("tee", layouts, rooms[1]) };
        Text("entrance count", card.transform, -40, -80);
        Text("Decay", card.transform, 40, -80);
        Make("Effects", card.transform, 0, -20).AddComponent<CardEffects>().effects = icons;

        var camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // 1080 / 200 = 5.4 units, half the screen height at 100 pixels a unit, since 2 × 5.4 × 100
        // = 1080.
        camera.AddComponent<Camera>().orthographicSize = Camera.screenHeight / 200f;
        camera.AddComponent<DungeonMasterControls>();

        // The canvas sits at the screen centre (960, 540), so its children's positions are pixel
        // offsets from it; DM Energy at (-800, -450) lands at pixel (160, 90).
        var canvas = Make("Canvas", null, Camera.screenWidth / 2, Camera.screenHeight / 2).transform;
        Text("DM Energy", canvas, -800, -450);
        var deck = Make("Deck Controller", canvas, 0, -400);
        deck.AddComponent<NetworkObject>();
        var deckController = deck.AddComponent<CardDeckController>();
        deckController.cards = card;
        deckController.numberOfCards = 3;
        deckController.waitingScreen = Text("Waiting", canvas, 0, 300).gameObject;
        deckController.waitingScreen.AddComponent<WaitingTurn>();

        var builder = Make("RoomBuilder", canvas).AddComponent<RoomBuilderController>();
        builder.background = Make("background", builder.transform);
        var grid = Make("Grid", builder.background.transform, 0, 100).transform;
        // i % 3 - 1 picks the column and 1 - i / 3 the row: 0 is top left at (-100, 100), 4 the
        // centre and 8 bottom right at (100, -100); 90-pixel boxes leave 10-pixel gaps.
        for (int i = 0; i < 9; i++) Box(Make(i.ToString(), grid, (i % 3 - 1) * 100, (1 - i / 3) * 100), 90, 90);
        builder.button = Make("Create Room", builder.transform, 0, -200);
        // Both the builder's background and its button start hidden.
        builder.background.SetActive(false);
        builder.button.SetActive(false);

        var champion = Make("Champion UI", canvas, -700, 450);
        Make("bar", champion.transform, 0, -30);
        Text("energy", champion.transform, 0, 0);
        Make("status", champion.transform, 0, -80);
        champion.AddComponent<HeroUI>().effects = icons;

        // The first room is built in the scene rather than as a prefab, with open true, so its
        // four entrances start active.
        var first = Room("first room", true, 1, 4, 7, 10);
        first.GetComponent<Room>().isRpcCreated = true;

        var player = Box(Make("Player 2"), 0.3f, 0.3f);
        player.tag = "Player";
        player.AddComponent<NetworkObject>();
        player.AddComponent<Animator>();
        player.AddComponent<P2>().excludeMask = ~(1 << WallLayer);

        var master = Make("MasterGameManager").AddComponent<MasterGameManager>();
        master.DM = deck;
        master.P2 = player;
        master.roomPrefabs = rooms;
        master.effectsUIPrefabs = icons;
    }

    // a room's entrances are at the middle wall pieces named by slots (0 to 11: three a side, clockwise from the top)
    static GameObject Room(string name, bool open, params int[] slots)
    {
        // The box covers the whole 1.5-unit room, from -0.75 to 0.75 on each axis.
        var room = Box(Make(name), 1.5f, 1.5f);
        room.tag = "room";
        room.AddComponent<SpriteRenderer>();
        room.AddComponent<Rigidbody2D>();
        Make("Effects", room.transform);
        var walls = Make("Walls", room.transform).transform;
        var entrances = Make("Entrances", room.transform).transform;
        var script = room.AddComponent<Room>();
        // All 12 wall pieces always exist; entrances exist only for the slots given.
        script.Walls = Enumerable.Range(0, 12).Select(k => Piece("wall " + k, walls, k, 0.7f, 0.5f, 0.1f, "walls")).ToArray();
        script.Entrance = slots.Select(k => Piece("entrance " + k, entrances, k, 0.75f, 0.2f, 0.2f, "entrance")).ToArray();
        // The condition doesn't depend on the entrance, so either every entrance of the room is
        // hidden or none is.
        foreach (var entrance in script.Entrance.Where(e => !open)) entrance.SetActive(false);
        return room;
    }

    static GameObject Piece(string name, Transform parent, int slot, float fromCentre, float length, float thickness, string tag)
    {
        // along is -0.5, 0 or 0.5, the first, middle or last piece of a side.
        float along = (slot % 3 - 1) * 0.5f;
        // Side slot / 3 runs top, right, bottom, left; the sign of along flips so pieces keep
        // going clockwise. Slot 0 lands at (-0.5, 0.7), slot 4 at (0.7, 0) and slot 5 at (0.7,
        // -0.5).
        var (x, y) = (slot / 3) switch { 0 => (along, fromCentre), 1 => (fromCentre, -along), 2 => (-along, -fromCentre), _ => (-fromCentre, along) };
        // Pieces on the top and bottom (even sides) lie along x; those on the left and right lie
        // along y.
        var piece = slot / 3 % 2 == 0 ? Box(Make(name, parent, x, y), length, thickness) : Box(Make(name, parent, x, y), thickness, length);
        piece.tag = tag;
        piece.AddComponent<EntranceMaker>().isWall = tag == "walls";
        // A wall 0.1 thick at 0.7 from the centre has its outer face on the room edge at 0.75. An
        // entrance 0.2 thick at 0.75 straddles that edge by 0.1 on each side, so it touches the
        // neighbour's entrance when two rooms sit 1.5 apart.
        if (tag == "walls") piece.layer = WallLayer;
        return piece;
    }

    // a card's room layout: a toggle for each entrance of its room, in the same order
    static GameObject Layout(string name, Transform parent, GameObject room)
    {
        var layout = Make(name, parent);
        layout.AddComponent<Image>();
        layout.AddComponent<RoomUI>().roomPrefab = room;
        var row = Make("Entrance", layout.transform, 0, -30).transform;
        for (int i = 0; i < room.GetComponent<Room>().Entrance.Length; i++)
        {
            // Toggles are 20 pixels apart starting at -30: the cross's four sit at -30, -10, 10
            // and 30; the tee's three end at 10.
            var toggle = Make(i.ToString(), row, i * 20 - 30, 0);
            toggle.AddComponent<Image>();
            toggle.AddComponent<Entrance>();
        }
        return layout;
    }
}
