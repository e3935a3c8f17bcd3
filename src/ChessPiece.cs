/*
 * Holds a piece's team, board coordinates and type, and each frame eases its transform toward a
 * target position and scale, which SetPosition and SetScale set or, with force, apply at once.
 */
using UnityEngine;

public class ChessPiece : MonoBehaviour
{
    public int team;
    public int currentX;
    public int currentY;
    public ChessPieceType type;

    private Vector3 desiredPosition;
    private Vector3 desiredScale = Vector3.one;

    // The piece glides to where it should stand and to the size it should have.
    private void Update()
    {
        // Each frame closes deltaTime × 10 of the remaining gap, so the piece slows near its
        // target.
        transform.position = Vector3.Lerp(transform.position, desiredPosition, Time.deltaTime * 10);
        transform.localScale = Vector3.Lerp(transform.localScale, desiredScale, Time.deltaTime * 10);
    }

    public void SetPosition(Vector3 position, bool force = false)
    {
        desiredPosition = position;
        if (force)
        {
            transform.position = desiredPosition;
        }
    }

    public void SetScale(Vector3 scale, bool force = false)
    {
        desiredScale = scale;
        if (force)
        {
            transform.localScale = desiredScale;
        }
    }
}
