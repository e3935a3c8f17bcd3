// Stand-in for the chess engine server that ChessBoard asks at http://127.0.0.1:8000. It holds one
// game and does no chess of its own: Debian's stockfish (/usr/games/stockfish), one process with one
// thread, answers over UCI from the position that the pushed moves built. Squares are numbered as
// ChessBoard numbers them, file + rank * 8: a1 is 0, e2 is 12, h8 is 63.
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Text;

public static class EngineServer
{
    private static readonly List<string> moves = new List<string>();
    private static Process stockfish;

    public static void Main()
    {
        Start();
        Console.WriteLine("Engine server listening on http://127.0.0.1:8000");
        Thread.Sleep(Timeout.Infinite);
    }

    // Starts stockfish and answers requests one at a time on a background thread.
    public static void Start()
    {
        stockfish = Process.Start(new ProcessStartInfo("/usr/games/stockfish") { RedirectStandardInput = true, RedirectStandardOutput = true });
        Send("uci");
        ReadUntil("uciok");
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:8000/");
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string body;
                try
                {
                    body = Answer(path, context.Request.QueryString);
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 400;
                    body = e.Message;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
    }

    private static string Answer(string[] path, NameValueCollection query) => path[0] switch
    {
        "new" => NewGame(),
        "legalmovesfromsq" => "[" + string.Join(",", LegalMoves().Where(m => Square(m, 0) == int.Parse(path[1])).Select(m => Square(m, 2)).Distinct().Order()) + "]",
        "pushmove" => Push(int.Parse(query["from_square"]), int.Parse(query["to_square"])),
        "incheck" => InCheck() ? "true" : "false",
        "ischeckmate" => InCheck() && LegalMoves().Count == 0 ? "true" : "false",
        // 1 is Hard, 2 Normal and any other value Easy, as ChessBoard.updateMyText names them.
        "searchbestmove" => Search(path[1] switch { "1" => 12, "2" => 8, _ => 4 }),
        _ => throw new ArgumentException("unknown request " + string.Join("/", path)),
    };

    private static string NewGame()
    {
        moves.Clear();
        Send("ucinewgame");
        Send("isready");
        ReadUntil("readyok");
        return "true";
    }

    // Only squares are sent, so a pawn that reaches the last rank becomes a queen.
    private static string Push(int from, int to)
    {
        string move = LegalMoves().FirstOrDefault(m => Square(m, 0) == from && Square(m, 2) == to && (m.Length == 4 || m[4] == 'q'))
            ?? throw new ArgumentException("illegal move " + from + " " + to);
        moves.Add(move);
        return move;
    }

    private static List<string> LegalMoves()
    {
        Position();
        Send("go perft 1");
        return ReadUntil("Nodes searched").Where(l => l.EndsWith(": 1")).Select(l => l.Split(':')[0]).ToList();
    }

    private static bool InCheck()
    {
        Position();
        Send("d");
        Send("isready");
        return ReadUntil("readyok").First(l => l.StartsWith("Checkers:")).Substring("Checkers:".Length).Trim() != "";
    }

    // The best line for the side to move, in the form that ChessBoard.decodestr reads: the line as
    // square pairs, the line as UCI moves, the best move's squares and the seconds the search took.
    private static string Search(int depth)
    {
        if (LegalMoves().Count == 0)
        {
            return "[]";
        }
        Position();
        Stopwatch watch = Stopwatch.StartNew();
        Send("go depth " + depth);
        string[] line = ReadUntil("bestmove").Last(l => l.Contains(" pv ")).Split(" pv ")[1].Split(' ');
        string seconds = watch.Elapsed.TotalSeconds.ToString("0.0000", CultureInfo.InvariantCulture);
        string pairs = string.Join(",", line.Select(m => "[" + Square(m, 0) + "," + Square(m, 2) + "]"));
        string uci = string.Join(",", line.Select(m => "\"" + m + "\""));
        return "[[" + pairs + "],\"|\",[" + uci + "],\"|\"," + Square(line[0], 0) + "," + Square(line[0], 2) + ",\"|\"," + seconds + "]";
    }

    private static int Square(string move, int at) => move[at] - 'a' + (move[at + 1] - '1') * 8;

    private static void Position() => Send("position startpos moves " + string.Join(" ", moves));

    private static void Send(string command) => stockfish.StandardInput.WriteLine(command);

    private static List<string> ReadUntil(string prefix)
    {
        List<string> lines = new List<string>();
        string line;
        do
        {
            line = stockfish.StandardOutput.ReadLine();
            lines.Add(line);
        }
        while (!line.StartsWith(prefix));
        return lines;
    }
}
