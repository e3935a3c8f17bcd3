// The rules that the jobs rest on: reading the engine's reply, matching legal squares and naming
// the difficulty.
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a new instance, and so a ChessBoard on its own inactive object.
/// </summary>
public class RuleTests
{
    private readonly ChessBoard board = Inactive().AddComponent<ChessBoard>();

    // The board's Awake does not run, so no scene is needed.
    private static GameObject Inactive()
    {
        GameObject gameObject = new GameObject("ChessBoard");
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Reads a private instance field by name; a wrong name makes GetField return null and the call
    /// throw.
    /// </summary>
    private T Field<T>(string name) => (T)typeof(ChessBoard).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(board);

    [Fact]
    public void DecodestrReadsTheEnginesReply()
    {
        // The reply has sections split by "|": square pairs, UCI moves, the chosen from and to
        // squares, and the time.
        board.decodestr("[[[52,36],[6,21],[57]],\"|\",[\"e7e5\",\"g1f3\"],\"|\",52,36,\"|\",0.07125]");
        ChessBoard.JSONdata data = Field<ChessBoard.JSONdata>("botdatamoves");
        // The one-number entry [57] leaves both of its slots at 0 instead of storing 57.
        Assert.Equal(new[] { 52, 36, 6, 21, 0, 0 }, new[] { data.movessq[0, 0], data.movessq[0, 1], data.movessq[1, 0], data.movessq[1, 1], data.movessq[2, 0], data.movessq[2, 1] });
        Assert.Equal(2, data.length);
        Assert.Equal("\"g1f3\"", data.movesuci[1]);
        Assert.Equal((52, 36), (data.movefrom, data.moveto));
        // The time 0.07125 is kept as the two-decimal text "0.07".
        Assert.Equal("0.07", data.time);
        Assert.True(data.hasData);
    }

    [Fact]
    public void GetMoveTakesAFailedRequestAsNoLegalMoves()
    {
        // A request for no square fails, whether or not the engine server runs.
        board.GetMove("http://127.0.0.1:8000/legalmovesfromsq/");
        // Frames run until no coroutine or continuation is pending and the reply field has been
        // filled.
        while (PlayerLoop.pending || Field<string>("json_click") == "")
        {
            PlayerLoop.Frame();
        }
        Assert.False(board.jsonContain(0));
    }

    [Theory]
    [InlineData("[12,16]", 1, false)]
    [InlineData("[8,12]", 12, true)]
    public void JsonContainMatchesWholeSquaresOnly(string json, int square, bool found)
    {
        typeof(ChessBoard).GetField("json_click", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(board, json);
        // "[12,16]" must not match square 1 even though both numbers contain the digit 1; only a
        // whole number counts.
        Assert.Equal(found, board.jsonContain(square));
    }

    [Theory]
    [InlineData(1, "Hard")]
    [InlineData(2, "Normal")]
    [InlineData(3, "Easy")]
    [InlineData(7, "Easy")]
    public void UpdateMyTextNamesTheDifficulty(int type, string name)
    {
        ChessBoard.type = type;
        string text = board.updateMyText();
        // type is static and shared by every test, so it is set back to 1 before the assertion can
        // fail.
        ChessBoard.type = 1;
        // Any value above 3, such as 7, is named Easy.
        Assert.Contains("Difficult: " + name + "\r\n", text);
    }
}
