// The rules and refusals that the jobs rest on.
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : HostTest
{
    [Fact]
    public void RoomStaysRedAndIsNotPlacedOverARoomFacingAWallOrMeetingNoEntrance()
    {
        // At each of these three points a left click leaves the room red and still following the
        // mouse, and no tile is spent.
        Run(BuildRoom);
        foreach (var screen in new[] { "960 590", "1010 690", "960 990" })
        {
            Run($"mouse {screen}\nframes 2\nclick 0");
            Assert.Equal(new Color(1, 0.5f, 0.5f, 0.7f), Get<SpriteRenderer>("0 cross(Clone)").color);
            Assert.NotNull(Get<Room>("0 cross(Clone)"));
        }
        Assert.Equal("Tiles: 3", Text("Canvas/DM Energy"));
    }

    [Fact]
    public void ShortRightClickDeletesTheRoomAndALongOneKeepsIt()
    {
        // Holding the right button for 10 frames keeps the room. A quick right click deletes it
        // and returns the card, with its mobs effect, to the hand.
        Run(BuildRoom + "\nmouse 960 990\nframes 2\ndown 1\nframes 10\nup 1\nframes 10");
        Assert.NotNull(GameObject.Find("0 cross(Clone)"));
        Run("click 1\nframes 10");
        Assert.Null(GameObject.Find("0 cross(Clone)"));
        Assert.Equal(3, Cards);
        Assert.NotNull(Find(Deck + "/Card(Clone)[0]/Effects/3 mobs(Clone)"));
    }

    [Fact]
    public void CreateRoomIsRefusedUntilEveryEffectHasACellAndTheCardsEntrancesAreOpen()
    {
        // Refused at each step: first the effect has no cell, then Entrance/1 is open as well as 0
        // and 2. Toggling it closed again lets CreateRoom succeed.
        Run(ToGame + $"\ncall \"{Deck}/Card(Clone)[0]\" PointerClick\nframes 91\ncall Canvas/cross/Entrance/0 OnClick\ncall Canvas/cross/Entrance/2 OnClick\ncall Canvas/RoomBuilder CreateRoom");
        Assert.Null(GameObject.Find("0 cross(Clone)"));
        Run("mouse 860 740\ncall \"Canvas/3 mobs(Clone)\" OnDrag\nframes 1\ncall \"Canvas/3 mobs(Clone)\" OnRelease\ncall Canvas/cross/Entrance/1 OnClick\ncall Canvas/RoomBuilder CreateRoom");
        Assert.Null(GameObject.Find("0 cross(Clone)"));
        Run("call Canvas/cross/Entrance/1 OnClick\ncall Canvas/RoomBuilder CreateRoom");
        Assert.NotNull(GameObject.Find("0 cross(Clone)"));
    }

    [Fact]
    public void PickingACardIsRefusedOutOfTurn()
    {
        Run(ToGame + "\n" + HeroTurn + $"\ncall \"{Deck}/Card(Clone)[0]\" PointerClick\nframes 1");
        // On the hero's turn, clicking a card does not open the builder.
        Assert.False(Find("Canvas/RoomBuilder/background").activeSelf);
    }

    [Fact]
    public void HeroMoveIsRefusedOutOfTurnTooSoonThroughAWallAndAfterThreeSteps()
    {
        // Steps taken: left, up, right. The immediate second left, the second up and the second
        // right are refused, so three steps at 5 each leave 85.
        Run(ToGame + "\n" + Move("-1,0"));
        Assert.Equal(new Vector3(0, 0, 0), Position("Player 2"));
        Run(HeroTurn + "\ncall \"Player 2\" RequestMoveServerRpc -1,0\n" + Move("-1,0"));
        Assert.Equal(new Vector3(-0.5f, 0, 0), Position("Player 2"));
        Run(Move("0,1") + "\n" + Move("0,1"));
        Assert.Equal(new Vector3(-0.5f, 0.5f, 0), Position("Player 2"));
        Run(Move("1,0") + "\n" + Move("1,0"));
        Assert.Equal(new Vector3(0, 0.5f, 0), Position("Player 2"));
        Assert.Equal("85    100", Text("Canvas/Champion UI/energy"));
    }

    [Fact]
    public void CardsDecayEachDungeonMasterTurnAndGoAtZero()
    {
        Run(ToGame);
        for (int round = 0; round < 3; round++) Run(HeroTurn + "\n" + DMTurn);
        // The three starting cards decay 3, 2, 1 and go at zero. Each round draws two cards, which
        // leaves decays 1, 1, 2, 2, 3, 3.
        Assert.Equal(new[] { "1", "1", "2", "2", "3", "3" }, Enumerable.Range(0, 6).Select(i => Text($"{Deck}/Card(Clone)[{i}]/Decay")));
    }

    [Fact]
    public void BleedPoisonAndSleepShowTheirIconsAndCostWhatTheySay()
    {
        const string status = "Canvas/Champion UI/status/";
        Run(ToGame + "\ncall MasterGameManager BuildRoomClientRpc 0 false,false,false,false -1,0,-1,1,-1,2,-1,-1,-1 0,0 0 1\nframes 2\n"
            + HeroTurn + "\n" + Move("0,1"));
        // The hero's step onto bleed leaves 85 energy and one bleed stack; poison then leaves 75
        // of a maximum of 80.
        Assert.Equal("85    100", Text("Canvas/Champion UI/energy"));
        Assert.True(Find(status + "0 bleed(Clone)").activeSelf);
        Assert.Equal("1", Text(status + "0 bleed(Clone)/effect stacks"));
        Run(Move("0,-1") + "\n" + Move("-1,0"));
        Assert.Equal("75    80", Text("Canvas/Champion UI/energy"));
        Assert.Equal("1", Text(status + "1 poison(Clone)/effect stacks"));
        Run(DMTurn + "\n" + HeroTurn + "\n" + Move("1,0") + "\n" + Move("1,0") + "\n" + Move("0,1"));
        // The hero ends at (0.5, 0), so the final up move did not move it, and the sleep icon is
        // showing.
        Assert.Equal(new Vector3(0.5f, 0, 0), Position("Player 2"));
        Assert.True(Find(status + "2 sleep(Clone)").activeSelf);
        Run(DMTurn + "\n" + HeroTurn);
        Assert.False(Find(status + "2 sleep(Clone)").activeSelf);
        // The loss message is written to Console, so the captured output shows it.
        Run("call \"Player 2\" ReduceEnergyServerRpc 100");
        Assert.Contains("You Lose !!!", output.ToString());
    }
}
