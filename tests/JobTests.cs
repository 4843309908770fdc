// One test a job of the game, each driven through the example host and its scenes.
using System;
using System.IO;
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// drives the example host from a fresh start, as a player would
public abstract class HostTest
{
    /// <summary>
    /// Deck is the path of the deck controller under the canvas, whose NetworkObject and
    /// CardDeckController the tests read; a card in the hand is addressed by appending
    /// "/Card(Clone)[i]" to it.
    /// </summary>
    protected const string Deck = "Canvas/Deck Controller";
    /// <summary>
    /// A script is a list of commands separated by newlines, which Run passes one at a time to
    /// Host.Do; ToMenu presses Space twice, and every later script starts from it.
    /// </summary>
    protected const string ToMenu = "key Space\nkey Space";
    /// <summary>
    /// MultiPlayer and Host each load a scene, and a load only takes place at the end of the frame,
    /// so each call is followed by "frames 1" before the next one. "join" and two more frames then
    /// bring both seats into the Game scene, as GameStartsWithTheDungeonMastersTurn checks.
    /// </summary>
    protected const string ToGame = ToMenu + "\ncall \"Scene Manager\" MultiPlayer\nframes 1\ncall \"Scene Manager\" Host\nframes 1\njoin\nframes 2";
    // the first card (the cross room with a mobs effect, two entrances) built with the mobs in cell 0
    protected const string DesignRoom = ToGame + "\ncall \"" + Deck + "/Card(Clone)[0]\" PointerClick\nframes 91\nmouse 860 740\n"
        + "call \"Canvas/3 mobs(Clone)\" OnDrag\nframes 1\ncall \"Canvas/3 mobs(Clone)\" OnRelease\n"
        + "call Canvas/cross/Entrance/0 OnClick\ncall Canvas/cross/Entrance/2 OnClick";
    /// <summary>
    /// BuildRoom leaves "0 cross(Clone)" in the scene, where the mouse moves it and a left click
    /// places it, as PlacedRoomFollowsTheMouseAndGoesDownOnValidGround shows.
    /// </summary>
    protected const string BuildRoom = DesignRoom + "\ncall Canvas/RoomBuilder CreateRoom";
    // and placed above the first room, its bottom entrance meeting the first room's top one
    protected const string PlaceRoom = BuildRoom + "\nmouse 960 690\nframes 2\ndown 0\nup 0";
    /// <summary>
    /// HeroTurn ends the dungeon master's turn and hands the turn to the hero: the Waiting panel
    /// shows and P2 reports its turn. DMTurn calls the server RPC that gives the turn back, which
    /// decays the hand and draws new cards.
    /// </summary>
    protected const string HeroTurn = "call \"" + Deck + "\" EndTurn\nframes 1";
    protected const string DMTurn = "call \"" + Deck + "\" EndTurnServerRpc\nframes 1";
    /// <summary>
    /// Collects everything written to Console: the transport's listening and connecting lines, the
    /// loss message, and any exception text that Run checks for.
    /// </summary>
    protected readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts with a fresh Console capture
    /// and a restarted host. Console.Out and Host are shared by the whole process, which is why the
    /// assembly turns off parallel test runs.
    /// </summary>
    protected HostTest()
    {
        // Redirected before Host.Start so that output written during startup is captured as well.
        Console.SetOut(output);
        Host.Start();
    }

    /// <summary>
    /// The check reads all output since the test began, not only this script's output, so an
    /// exception in an earlier Run also fails every later Run in the same test. It is a
    /// case-sensitive substring match.
    /// </summary>
    protected void Run(string script)
    {
        foreach (var line in script.Split('\n')) Host.Do(line);
        Assert.DoesNotContain("Exception", output.ToString());
    }

    protected static GameObject Find(string path) => Host.Find(path);
    /// <summary>
    /// Returns GetComponent's result unchanged, so tests can use a null here to show that a
    /// component such as Room has been removed.
    /// </summary>
    protected static T Get<T>(string path) => Find(path).GetComponent<T>();
    protected static string Text(string path) => Get<TextMeshProUGUI>(path).text;
    protected static Vector3 Position(string path) => Find(path).transform.position;
    /// <summary>
    /// Only x and y count, so the camera depth or z offset cannot inflate the result; a step of (3,
    /// 4, 9) gives 5.
    /// </summary>
    protected static float Distance(Vector3 from, string path)
    {
        var step = Position(path) - from;
        return MathF.Sqrt(step.x * step.x + step.y * step.y);
    }
    /// <summary>
    /// Reads the active scene, which changes only after the end of the frame in which a load was
    /// requested, so tests run frames before they read it.
    /// </summary>
    protected static string Scene => SceneManager.GetActiveScene().name;
    /// <summary>
    /// Counts only the direct children of the deck object, which is the number of cards in the
    /// hand.
    /// </summary>
    protected static int Cards => Find(Deck).transform.Cast<Transform>().Count();
    /// <summary>
    /// The 30 frames let the step finish. HeroMoveIsRefused shows that a second request sent
    /// without this wait is refused.
    /// </summary>
    protected static string Move(string direction) => $"call \"Player 2\" RequestMoveServerRpc {direction}\nframes 30";
}

public class JobTests : HostTest
{
    [Fact]
    public void IntroFadesEachImageAndSkipsToTheMainMenu()
    {
        // After 900 frames the first intro image is fully faded in, with alpha 1 to three
        // decimals.
        Run("frames 900");
        Assert.Equal(1, Get<UnityEngine.UI.Image>("Intro/intro 1").color.a, 3);
        // Space ends the current image at once, so its alpha drops to 0.
        Run("key Space");
        Assert.Equal(0, Get<UnityEngine.UI.Image>("Intro/intro 1").color.a);
        // Taken together, these bound the end of the intro: still Intro after 1790 more frames,
        // and MainMenu 20 frames later.
        Run("frames 1790");
        Assert.Equal("Intro", Scene);
        Run("frames 20");
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void MenuButtonsLoadTheirScenes()
    {
        Run(ToMenu);
        // Each pair is the Scene Manager method called and the scene it must load; MultiPlayer
        // loads the scene named "Multi".
        foreach (var (button, scene) in new[] { ("Tutorial", "Tutorial"), ("Credits", "Credits"), ("MultiPlayer", "Multi") })
        {
            Run($"call \"Scene Manager\" {button}\nframes 1");
            Assert.Equal(scene, Scene);
        }
        // Captured before going back. Afterwards both compare equal to null, meaning Unity
        // destroyed them, yet a Scene Manager exists again and exactly one Esc-tagged object
        // remains.
        var (manager, esc) = (Find("Scene Manager"), Find("Esc"));
        Run("call \"Scene Manager\" MainMenu\nframes 1");
        Assert.Equal("MainMenu", Scene);
        Assert.True(manager == null && esc == null);
        Assert.NotNull(Find("Scene Manager"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Esc"));
    }

    [Fact]
    public void EscapeTogglesTheBackToMainPanelOutsideTheMainMenu()
    {
        // In the main menu Escape leaves the panel hidden; in Credits each press toggles it.
        Run(ToMenu + "\nkey Escape");
        Assert.False(Find("Esc/back to main").activeSelf);
        Run("call \"Scene Manager\" Credits\nframes 1\nkey Escape");
        Assert.True(Find("Esc/back to main").activeSelf);
        Run("key Escape");
        Assert.False(Find("Esc/back to main").activeSelf);
        // After MainMenu is loaded directly through SceneManager, the single Esc-tagged object
        // found is the same instance that was captured before the load.
        var esc = Find("Esc");
        SceneManager.LoadScene("MainMenu");
        Run("frames 2");
        Assert.Same(esc, GameObject.FindGameObjectsWithTag("Esc").Single());
    }

    [Fact]
    public void HostStartsOnTheGamePortAndJoinUsesTheTypedAddress()
    {
        Run(ToMenu + "\ncall \"Scene Manager\" MultiPlayer\nframes 1\ncall \"Scene Manager\" Host\nframes 1");
        Assert.Contains("host listening on 0.0.0.0:54321", output.ToString());
        Assert.True(NetworkManager.Singleton.IsServer);
        Assert.Equal("Lobby", Scene);

        foreach (var (typed, address) in new[] { ("", "127.0.0.1"), ("localhost", "localhost") })
        {
            Host.Start();
            Run(ToMenu + $"\ncall \"Scene Manager\" MultiPlayer\nframes 1\ntype IP {typed}\ncall \"Scene Manager\" Client");
            Assert.Contains($"client connecting to {address}:54321", output.ToString());
            // StartClient sets this seat to client id 1.
            Assert.Equal(1ul, NetworkManager.Singleton.LocalClientId);
        }
    }

    [Fact]
    public void LobbyTurnsItsArtAndLoadsTheGameOnceTheSecondPlayerJoins()
    {
        // Eleven frames after Host, the lobby art's Rigidbody2D rotation is -1, and the Game scene
        // loads only once "join" reports the second seat.
        Run(ToMenu + "\ncall \"Scene Manager\" MultiPlayer\nframes 1\ncall \"Scene Manager\" Host\nframes 11");
        Assert.Equal(-1, Get<Rigidbody2D>("lobby art").rotation, 3);
        Assert.Equal("Lobby", Scene);
        Run("join\nframes 1");
        Assert.Equal("Game", Scene);
    }

    [Fact]
    public void GameStartsWithTheDungeonMastersTurn()
    {
        Run(ToGame);
        // The deck belongs to the server (id 0) and Player 2 to client 1. IsOwner therefore holds
        // for the deck on the host's seat and for Player 2 on the client's seat.
        Assert.Equal(0ul, Get<NetworkObject>(Deck).OwnerClientId);
        Assert.Equal(1ul, Get<NetworkObject>("Player 2").OwnerClientId);
        Assert.True(Get<CardDeckController>(Deck).IsPlayerTurn());
        Assert.False(Find("Canvas/Waiting").activeSelf);
        // The opening state: three cards in hand, three tiles to spend, and the hero at 100 of 100
        // energy.
        Assert.Equal(3, Cards);
        Assert.Equal("Tiles: 3", Text("Canvas/DM Energy"));
        Assert.Equal("100    100", Text("Canvas/Champion UI/energy"));
    }

    [Fact]
    public void HoveredCardGrowsAndTheDeckHidesAfterASecondWithoutOne()
    {
        Run(ToGame);
        // The x positions of the three cards before any hover, used as the baseline for the
        // spreading and returning checks.
        var before = Enumerable.Range(0, 3).Select(i => Position($"{Deck}/Card(Clone)[{i}]").x).ToArray();
        // After 60 frames of hovering, card 1 is at scale 1.5 and each neighbour has moved more
        // than 100 units away from it.
        Run($"call \"{Deck}/Card(Clone)[1]\" PointerEnter\nframes 60");
        Assert.Equal(1.5f, Find($"{Deck}/Card(Clone)[1]").transform.localScale.x, 3);
        Assert.True(Position($"{Deck}/Card(Clone)[0]").x < before[0] - 100 && Position($"{Deck}/Card(Clone)[2]").x > before[2] + 100);
        // After leaving, scales and positions return to the baseline. The deck still sits at local
        // y -400 and drops to -700 after another 60 frames without a hover.
        Run($"call \"{Deck}/Card(Clone)[1]\" PointerExit\nframes 60");
        Assert.Equal(1, Find($"{Deck}/Card(Clone)[1]").transform.localScale.x, 3);
        Assert.Equal(before[0], Position($"{Deck}/Card(Clone)[0]").x, 1);
        Assert.Equal(-400, Find(Deck).transform.localPosition.y, 1);
        Run("frames 60");
        Assert.Equal(-700, Find(Deck).transform.localPosition.y, 1);
    }

    [Fact]
    public void PickingATileCardOpensTheRoomBuilderAndARightClickCancels()
    {
        Run(ToGame + $"\ncall \"{Deck}/Card(Clone)[0]\" PointerClick\nframes 1");
        // Captured one frame after the click. One frame later each has moved less than 30, so they
        // travel to the builder over many frames instead of jumping there.
        var (room, effect) = (Position("Canvas/cross"), Position("Canvas/3 mobs(Clone)"));
        Run("frames 1");
        Assert.True(Distance(room, "Canvas/cross") < 30 && Distance(effect, "Canvas/3 mobs(Clone)") < 30);
        Run("frames 88");
        Assert.True(Find("Canvas/RoomBuilder/background").activeSelf && Find("Canvas/RoomBuilder/Create Room").activeSelf);
        Assert.Equal(4, Find("Canvas/cross").transform.localScale.x, 3);
        Assert.Equal(new Vector3(1760, 590, 0), Position("Canvas/3 mobs(Clone)"));
        // A right click closes the builder, returns the room to scale 1 under the card, and puts
        // the effect back under the card's Effects.
        Run("click 1\nframes 90");
        Assert.False(Find("Canvas/RoomBuilder/background").activeSelf);
        Assert.Equal(1, Find($"{Deck}/Card(Clone)[0]/Rooms/cross").transform.localScale.x, 3);
        Assert.NotNull(Find($"{Deck}/Card(Clone)[0]/Effects/3 mobs(Clone)"));
        // the second effect of a card goes back from where it was shown
        Run(HeroTurn + "\n" + DMTurn + $"\ncall \"{Deck}/Card(Clone)[3]\" PointerClick\nframes 90");
        var shown = Position("Canvas/1 poison(Clone)");
        // One frame after the right button goes down, the poison effect is still within 20 of the
        // position recorded while it was shown.
        Run("down 1\nframes 1");
        Assert.True(Distance(shown, $"{Deck}/Card(Clone)[3]/Effects/1 poison(Clone)") < 20);
    }

    [Fact]
    public void CreateRoomMakesTheRoomOnTheCard()
    {
        // Clicking Entrance/1 twice undoes the first click, so only entrances 0 and 2 end up open,
        // with alpha 1, 0, 1, 0.
        Run(DesignRoom + "\ncall Canvas/cross/Entrance/1 OnClick\ncall Canvas/cross/Entrance/1 OnClick");
        Assert.Equal(new Vector3(860, 740, 0), Position("Canvas/3 mobs(Clone)"));
        Assert.Equal(new[] { 1f, 0, 1, 0 }, Enumerable.Range(0, 4).Select(i => Get<UnityEngine.UI.Image>("Canvas/cross/Entrance/" + i).color.a));
        Run("call Canvas/RoomBuilder CreateRoom");
        // The effect dropped in cell 0 becomes "3(Clone)" at local (-0.5, 0.5).
        // RoomFromTheOtherMachine relies on this cell offset.
        var room = Find("0 cross(Clone)");
        Assert.Equal(new[] { true, false, true, false }, room.GetComponent<Room>().Entrance.Select(e => e != null && e.activeSelf));
        Assert.Equal(new Vector3(-0.5f, 0.5f, 0), Find("0 cross(Clone)/Effects/3(Clone)").transform.localPosition);
    }

    [Fact]
    public void PlacedRoomFollowsTheMouseAndGoesDownOnValidGround()
    {
        // At (975, 640) the room snaps to (0, 1) and is tinted red and translucent, meaning it
        // cannot go down there. Each R turns it 90 degrees, the first to 270, so four presses
        // bring it back to 0.
        Run(BuildRoom + "\nmouse 975 640\nframes 2");
        Assert.Equal(new Vector3(0, 1, 0), Position("0 cross(Clone)"));
        Assert.Equal(new Color(1, 0.5f, 0.5f, 0.7f), Get<SpriteRenderer>("0 cross(Clone)").color);
        Run("key R");
        Assert.Equal(270, Find("0 cross(Clone)").transform.eulerAngles.z, 3);
        Run("key R\nkey R\nkey R\nmouse 960 690\nframes 2");
        Assert.Equal(new Color(1, 1, 1, 1), Get<SpriteRenderer>("0 cross(Clone)").color);
        // Placing removes the Room component so the room stops following the mouse, spends one
        // tile, uses up the card, and leaves the room at (0, 1.5).
        Run("click 0\nframes 1");
        Assert.Null(Get<Room>("0 cross(Clone)"));
        Assert.Equal("Tiles: 2", Text("Canvas/DM Energy"));
        Assert.Equal(2, Cards);
        Assert.Equal(new Vector3(0, 1.5f, 0), Position("0 cross(Clone)"));
    }

    [Fact]
    public void RoomFromTheOtherMachineIsBuiltTheSameWay()
    {
        // Worked example: effect 0 sits in cell 0 at local (-0.5, 0.5). Turned by 270 degrees this
        // becomes (0.5, 0.5), and adding the room at (1.5, 0) gives (2, 0.5). Effects keep a z
        // angle of 0 while the room is turned.
        Run(ToGame + "\ncall MasterGameManager BuildRoomClientRpc 1 true,false,true 0,-1,-1,-1,-1,-1,-1,-1,2 1.5,0 1 1\nframes 2");
        var room = Find("1 tee(Clone)");
        Assert.Equal(new Vector3(1.5f, 0, 0), room.transform.position);
        Assert.Equal(270, room.transform.eulerAngles.z, 3);
        Assert.Null(room.GetComponent<Room>());
        Assert.Equal(new[] { "entrance 1", "entrance 7" }, room.transform.Find("Entrances").Cast<Transform>().Where(e => e.gameObject.activeSelf).Select(e => e.name));
        Assert.Equal(new Vector3(2, 0.5f, 0), Position("1 tee(Clone)/Effects/0(Clone)"));
        Assert.Equal(0, Find("1 tee(Clone)/Effects/2(Clone)").transform.eulerAngles.z, 3);
        // After this second call, with room 0 at (-1.5, 0), no object named "0 cross(Clone)" is in
        // the scene.
        Run("call MasterGameManager BuildRoomClientRpc 0 true,true,true,true 0,-1,-1,-1,-1,-1,-1,-1,-1 -1.5,0 0 0\nframes 2");
        Assert.Null(GameObject.Find("0 cross(Clone)"));
    }

    [Fact]
    public void EndTurnPassesTheTurnAndTheDungeonMastersNewTurnDecaysAndDraws()
    {
        // Traced: PlaceRoom uses one of the three starting cards, leaving two at decay 3. The
        // dungeon master's new turn lowers both to 2 and draws two cards at 3, for four cards and
        // decays 2, 2, 3, 3, with the tiles reset to 3.
        Run(PlaceRoom + "\n" + HeroTurn);
        Assert.True(Find("Canvas/Waiting").activeSelf);
        Assert.True(Get<P2>("Player 2").IsPlayerTurn());
        Run(DMTurn);
        Assert.False(Find("Canvas/Waiting").activeSelf);
        Assert.False(Get<P2>("Player 2").IsPlayerTurn());
        Assert.Equal(4, Cards);
        Assert.Equal(new[] { "2", "2", "3", "3" }, Enumerable.Range(0, 4).Select(i => Text($"{Deck}/Card(Clone)[{i}]/Decay")));
        Assert.Equal("Tiles: 3", Text("Canvas/DM Energy"));
        Assert.All(Enumerable.Range(0, 4), i => Assert.Distinct(Find($"{Deck}/Card(Clone)[{i}]/Effects").transform.Cast<Transform>().Select(e => e.name)));
    }

    [Fact]
    public void HeroStepsWithTheKeysOnPlayerTwosMachine()
    {
        Run(ToMenu + "\ncall \"Scene Manager\" MultiPlayer\nframes 1\ncall \"Scene Manager\" Client\ncall \"Scene Manager\" StartGame\nframes 1\n"
            + "call \"Player 2\" ChangeOwnership 1\nframes 1\ncall \"" + Deck + "\" EndTurnClientRpc\nkey W");
        // Key W moves the owned hero up 0.5, sets the animator direction to 2, and spends 5
        // energy, so the bar's x scale becomes 0.95.
        Assert.Equal(new Vector3(0, 0.5f, 0), Position("Player 2"));
        Assert.Equal(2, Get<Animator>("Player 2").GetInteger("direction"));
        Assert.Equal("95    100", Text("Canvas/Champion UI/energy"));
        Assert.Equal(0.95f, Find("Canvas/Champion UI/bar").transform.localScale.x, 3);
        // the server's next move, then mobs: the energy counts on from the server's
        Run("call \"Player 2\" MoveClientRpc 0,1 90 100\ncall \"Player 2\" ReduceEnergyClientRpc 25");
        // 65 is 90 minus 25: the server's 90 replaces the local 95 before the reduction.
        Assert.Equal("65    100", Text("Canvas/Champion UI/energy"));
    }

    [Fact]
    public void HeroMeetingAnEffectPaysForItAndTheEffectGoes()
    {
        Run(PlaceRoom + "\n" + HeroTurn + "\n" + Move("0,1") + "\n" + Move("0,1") + "\n" + Move("0,1") + "\n" + DMTurn + "\n" + HeroTurn
            + "\n" + Move("-1,0") + "\n" + Move("0,1"));
        // Trace: up three times to (0, 1.5), then left and up to (-0.5, 2), which is the cell of
        // the placed room at (0, 1.5) plus (-0.5, 0.5), where the mobs were built.
        Assert.Equal(new Vector3(-0.5f, 2, 0), Position("Player 2"));
        Assert.Equal("50    100", Text("Canvas/Champion UI/energy"));
        Assert.Empty(Find("0 cross(Clone)/Effects").transform.Cast<Transform>());
    }

    [Fact]
    public void ScrollZoomsWithinItsLimitsAndTheRightButtonPans()
    {
        Run(ToGame + "\nscroll 1");
        // Scrolling changes the orthographic size, which is clamped to the range 0.5 to 6.5
        // however far the wheel turns.
        Assert.Equal(4.4f, Get<Camera>("Main Camera").orthographicSize, 3);
        Run("scroll 10");
        Assert.Equal(0.5f, Get<Camera>("Main Camera").orthographicSize, 3);
        // The right-button drag goes +6 pixels in x and -6 in y, and the camera ends at (-6.5,
        // 6.5), moving against the drag.
        Run("scroll -10\nmouse 960 540\nframes 1\ndown 1\nmouse 966 534\nframes 1\nup 1");
        Assert.Equal(6.5f, Get<Camera>("Main Camera").orthographicSize, 3);
        Assert.Equal(-6.5f, Position("Main Camera").x, 3);
        Assert.Equal(6.5f, Position("Main Camera").y, 3);
    }

    [Fact]
    public void WaitingTextGainsADotEachSecond()
    {
        Run(ToGame + "\n" + HeroTurn);
        Assert.Equal("Waiting For Your Turn", Text("Canvas/Waiting"));
        // Every 60 frames another " ." is added, up to three; the fourth step clears them.
        foreach (var text in new[] { " .", " . .", " . . .", "" })
        {
            Run("frames 60");
            Assert.Equal("Waiting For Your Turn" + text, Text("Canvas/Waiting"));
        }
    }
}
