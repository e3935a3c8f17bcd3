/// <summary>
/// Piece kinds numbered one to six, with None as zero.
/// </summary>
public enum ChessPieceType
{
    None = 0,
    Pawn = 1,
    Rook = 2,
    Knight = 3,
    Bishop = 4,
    Queen = 5,
    King = 6
}
