/*
 * Names four directions a linear gradient can run: two diagonals, vertical and horizontal.
 */
namespace OfflineHost
{
	public enum LinearGradientMode 
	{
        BackwardDiagonal,
        ForwardDiagonal,
        Vertical,
        Horizontal
	}
} // namespace OfflineHost
